/*
 * Renders a SharePoint web part that shows the current user's profile picture beside a time-of-day
 * greeting and a configurable message, with placeholders filled from user and site values.
 * Personalizable properties wrap protected fields that Render reads directly, and
 * CreateEditorParts adds the placeholder-listing editor part to the tool pane. Render first calls
 * getUserImageFromUserProfile, which also fills the first and last name fields as a side effect,
 * so the name substitutions have to come after that call. It then picks a greeting by hour,
 * HTML-encodes text and CSS, builds a one-row table and writes it in a single call; any exception
 * replaces that output with the encoded error message.
 */
using System;
using System.Security;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using System.Collections;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.Office.Server.UserProfiles;

namespace CyroZa.HelloWebPart.HelloWP
{
    /// <summary>
    /// Passing false keeps this class out of the designer toolbox.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class HelloWP : WebPart
    {
        /// <summary>
        /// Member names are lowercase because Render writes them straight into align attributes
        /// through ToString, so TableAlign.center becomes align='center'.
        /// </summary>
        public enum TableAlign { left, right, center }
        protected string _tableWidth = "100%";
        protected bool _showMsgInCenter = false;
        /// <summary>
        /// The table defaults to right alignment and the message cell to left alignment.
        /// </summary>
        protected TableAlign tableAlign = TableAlign.right;
        protected TableAlign msgAlign = TableAlign.left;
        protected bool _showImage = true;
        /// <summary>
        /// The default greetings and message contain the placeholders that Render replaces; the
        /// greeting texts get no [SiteName] replacement, so that token stays literal there.
        /// </summary>
        protected string _greetingMsgMorning = "Good Morning [UserName] !!!";
        protected string _greetingMsgAfternoon = "Good Afternoon [FirstName] !!!";
        protected string _greetingMsgEvening = "Good Evening [LastName] !!!";
        protected bool _showGreetingMsg = true;
        protected string _msgToDisplay = "Welcome to [SiteName] [UserName]";
        /// <summary>
        /// Each CSS string is HTML-encoded and inserted into a style attribute, so quotes in it
        /// cannot end the attribute early.
        /// </summary>
        protected string _cssForGreetingMsg = "color: #0072bc; font-size : 10pt; font-family : Tahoma;";
        protected string _cssForMsg = "color: #0072bc; font-size : 12pt; font-family : Tahoma; margin-right : 5px;margin-top : 15px;";
        protected string _cssBackground = "background:#CED8F6; border : 1px solid #0072bc ; margin : 5px ; margin-bottom:0;";
        protected string _cssImage = "border:solid 2px #ffffff;-moz-box-shadow:1px 1px 1px  #666;-webkit-box-shadow:1px 1px 1px #666;box-shadow:1px 1px 1px #666;line-height:17px;margin:5px; height:60px; width:50px;";
        protected string _imageColWidth = "55px";
        /// <summary>
        /// When this is empty and the profile has no picture, Render falls back to
        /// /_layouts/images/PERSON.GIF.
        /// </summary>
        protected string _defaultUserImage = "";
        /// <summary>
        /// These are filled by getUserImageFromUserProfile during Render and stay empty if the
        /// profile lookup throws, so [FirstName] and [LastName] then become empty text.
        /// </summary>
        protected string _userFirstName = "";
        protected string _userLastName = "";


        /// <summary>
        /// WebBrowsable exposes the property in the tool pane, and Personalizable has the Web Part
        /// framework store the value set there.
        /// </summary>
        [WebBrowsable(true), WebDisplayName("Show User Picture"),
        WebDescription("Do you want to show user picture in web part ?"),
        Personalizable]
        public Boolean ShowUserPicture
        {
            get { return _showImage; }
            set { _showImage = value; }
        }

        [WebBrowsable(true), WebDisplayName("Morning Greeting Message"),
        WebDescription("Enter a morning greeting message."),
        Personalizable]
        public string GreetingMsgMorning
        {
            get { return _greetingMsgMorning; }
            set { _greetingMsgMorning = value; }
        }

        [WebBrowsable(true), WebDisplayName("Afternoon Greeting Message"),
        WebDescription("Enter a Afternoon greeting message."),
        Personalizable]
        public string GreetingMsgAfternoon
        {
            get { return _greetingMsgAfternoon; }
            set { _greetingMsgAfternoon = value; }
        }

        [WebBrowsable(true), WebDisplayName("Evening Greeting Message"),
        WebDescription("Enter a Evening greeting message."),
        Personalizable]
        public string GreetingMsgEvening
        {
            get { return _greetingMsgEvening; }
            set { _greetingMsgEvening = value; }
        }

        [WebBrowsable(true), WebDisplayName("Show Greeting Message"),
        WebDescription("Do you want to show greeting msg in webpart ?"),
        Personalizable]
        public Boolean ShowGreetingMsg
        {
            get { return _showGreetingMsg; }
            set { _showGreetingMsg = value; }
        }

        [WebBrowsable(true), WebDisplayName("Message to Display"),
        WebDescription("Enter a message to display on webpart."),
        Personalizable]
        public string MsgToDisplay
        {
            get { return _msgToDisplay; }
            set { _msgToDisplay = value; }
        }

        [WebBrowsable(true), WebDisplayName("CSS For Background"),
        WebDescription("Enter CSS for Background."),
        Personalizable]
        public string CSSForBackground
        {
            get { return _cssBackground; }
            set { _cssBackground = value; }
        }

        [WebBrowsable(true), WebDisplayName("CSS For Greeting Message"),
        WebDescription("Enter CSS for greeting message."),
        Personalizable]
        public string CSSForGreetingMsg
        {
            get { return _cssForGreetingMsg; }
            set { _cssForGreetingMsg = value; }
        }

        [WebBrowsable(true), WebDisplayName("CSS For Display Message"),
        WebDescription("Enter CSS for display message."),
        Personalizable]
        public string CSSForMsg
        {
            get { return _cssForMsg; }
            set { _cssForMsg = value; }
        }

        [WebBrowsable(true), WebDisplayName("CSS For Image Display"),
        WebDescription("Enter CSS for Image."),
        Personalizable]
        public string CSSForImage
        {
            get { return _cssImage; }
            set { _cssImage = value; }
        }

        [WebBrowsable(true), WebDisplayName("Image Column Width"),
        WebDescription("Enter width of Image column in px."),
        Personalizable]
        public string ImageColWidth
        {
            get { return _imageColWidth; }
            set { _imageColWidth = value; }
        }

        [WebBrowsable(true), WebDisplayName("Default User Image Path"),
        WebDescription("Enter path of default user image."),
        Personalizable]
        public string DefaultImagePath
        {
            get { return _defaultUserImage; }
            set { _defaultUserImage = value; }
        }



        /// <summary>
        /// This property reads and sets msgAlign, the align value of the message cell, and takes
        /// any of the three TableAlign values.
        /// </summary>
        [WebBrowsable(true), WebDisplayName("Message Alignment"),
        WebDescription("Select Message Alignment."),
        Personalizable]
        public TableAlign ShowMsgInCenter
        {
            get { return msgAlign; }
            set { msgAlign = value; }
        }

        /// <summary>
        /// The value is used as the table's width attribute after encoding, for example "100%" or
        /// "600px".
        /// </summary>
        [WebBrowsable(true), WebDisplayName("Table width"),
        WebDescription("Enter width of table in % or px."),
        Personalizable]
        public string TableWidth
        {
            get { return _tableWidth; }
            set { _tableWidth = value; }
        }

        [WebBrowsable(true), WebDisplayName("Table Alignment"),
        WebDescription("Select Table Alignment."),
        Personalizable]
        public TableAlign TableAlignment
        {
            get { return tableAlign; }
            set { tableAlign = value; }
        }

        #region "Show Editor Part"

        /// <summary>
        /// Returns one CommonEditorPart whose ID is built from this part's ID, for example "g_1"
        /// gives "g_1_editorPart", so two instances on one page get distinct editor IDs.
        /// </summary>
        public override EditorPartCollection CreateEditorParts()
        {
            ArrayList arrayList = new ArrayList();

            CommonEditorPart editorPart = new CommonEditorPart() { ID = this.ID + "_editorPart", };
            arrayList.Add(editorPart);

            return new EditorPartCollection(arrayList);
        }


        #endregion "Show Editor Part"

        #region "Render Hello WebPart"

        /// <summary>
        /// Write the HTML output to render the hello webpart
        /// </summary>

        protected override void Render(HtmlTextWriter writer)
        {
            // The whole render sits in one try so that any failure in the profile, context or
            // string steps shows a message instead of the table.
            try
            {

                // For a request with no signed-in user this is null, the next line throws, and the
                // catch writes the exception message.
                SPUser user = SPContext.Current.Web.CurrentUser;
                // This call must run before the substitutions below because it sets _userFirstName
                // and _userLastName.
                String userImage = getUserImageFromUserProfile(user.LoginName, user.Name);

                StringBuilder htmlOut = new StringBuilder();


                // Replace changes every occurrence, so a placeholder used twice is filled twice;
                // [SiteName] takes the current web's Title.
                string msg = _msgToDisplay.Replace("[UserName]", user.Name);
                msg = msg.Replace("[FirstName]", this._userFirstName);
                msg = msg.Replace("[LastName]", this._userLastName);
                msg = msg.Replace("[SiteName]", SPContext.Current.Web.Title);
                 
                // The greeting comes from getGreetingMsg by hour and gets only the three user
                // placeholders.
                string greetingMsg = getGreetingMsg().Replace("[UserName]", user.Name);
                greetingMsg = greetingMsg.Replace("[FirstName]", this._userFirstName);
                greetingMsg = greetingMsg.Replace("[LastName]", this._userLastName);

                // Encoding comes after substitution so that names or titles containing < or & are
                // escaped along with the configured text.
                msg = SPHttpUtility.HtmlEncode(msg);
                greetingMsg = SPHttpUtility.HtmlEncode(greetingMsg);

                // The picture source falls back in order: profile PictureURL, then
                // DefaultImagePath, then the built-in person image.
                if (string.IsNullOrEmpty(userImage))
                {
                    if (string.IsNullOrEmpty(_defaultUserImage)) userImage = "/_layouts/images/PERSON.GIF";
                    else userImage = _defaultUserImage;
                }

                /*****Table CSS ***/
                htmlOut.AppendLine("<table cellpadding=\"0\" cellspacing=\"0\" width=\"" + SPHttpUtility.HtmlEncode(this._tableWidth) + "\" style=\"" + SPHttpUtility.HtmlEncode(_cssBackground) + "\" align='" + tableAlign + "'>");
                // The table stays a single row: an optional picture cell followed by the message
                // cell.
                htmlOut.AppendLine("<tr>");
                /******Render user pic cell*****/


                if (_showImage)
                    htmlOut.AppendLine("<td valign=\"middle\" align=\"center\" width=\"" + SPHttpUtility.HtmlEncode(_imageColWidth) + "\"><img  alt=\"User\"  src=\"" + SPHttpUtility.HtmlEncode(userImage) + "\" style='" + SPHttpUtility.HtmlEncode(_cssImage) + "'</img></td>");



                /********Render message cell ******/

                htmlOut.AppendLine("<td align=\"" + msgAlign + "\" valign=\"middle\" style='padding:5px;'>");
                // The greeting span and its line break are written only when enabled; the message
                // span below is always written.
                if (_showGreetingMsg)
                    htmlOut.AppendLine("<span style=\"padding-top: 5px; padding-bottom: 5px;" + SPHttpUtility.HtmlEncode(_cssForGreetingMsg) + "\">" + greetingMsg + "</span> <br>");

                htmlOut.AppendLine("<span style=\"" + SPHttpUtility.HtmlEncode(_cssForMsg) + " \">" + msg + "</span>");

                htmlOut.AppendLine("</td>");

                htmlOut.AppendLine("</tr>");
                htmlOut.AppendLine("</table>");
                // The markup is collected in a StringBuilder and written once, so a failure
                // part-way writes no partial table.
                writer.Write(htmlOut.ToString());
            }
            catch (Exception exp)
            {
                // Returning here skips base.Render, so only the encoded message appears when
                // anything above fails.
                writer.Write(SPHttpUtility.HtmlEncode(exp.Message));
                return;
            }
            // Child controls, if any, render after the table.
            base.Render(writer);
        }

        /// <summary>
        /// Get Greeting Msg according to Hour of day.
        /// </summary>
        /// <returns> Greeting Msg as string</returns>
        private string getGreetingMsg()
        {
            // Hours run 0 to 23 in server local time: hour 11 gives the morning text, hours 12 to
            // 17 the afternoon text, and hour 18 onward the evening text.
            if (DateTime.Now.Hour < 12)
            {
                return _greetingMsgMorning;
            }
            else if (DateTime.Now.Hour >= 12 && DateTime.Now.Hour < 18)
                 return _greetingMsgAfternoon;
            else
                return _greetingMsgEvening;
            
        }



        /// <summary>
        /// Get User Image from User's User Profile Picture property
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="userDisplayName"></param>
        /// <returns></returns>
        private string getUserImageFromUserProfile(string loginName, string userDisplayName)
        {
            
            // Stays empty if the profile has no picture or anything in the elevated block throws,
            // and Render treats empty as no picture.
            string imagePath = "";
                try
                {
                    // The delegate runs with the application pool account's rights instead of the
                    // visiting user's rights.
                    SPSecurity.RunWithElevatedPrivileges(delegate()
                        {
                            // A new SPSite is opened inside the elevated block so it carries the
                            // elevated rights; the using block disposes it.
                            using (SPSite currentSite = new SPSite(SPContext.Current.Web.Site.RootWeb.Url))
                            {
                                SPServiceContext context = SPServiceContext.GetContext(currentSite);
                                UserProfileManager profileManager = new UserProfileManager(context);
                                // A missing profile is created first so that GetUserProfile below
                                // finds one for this login.
                                if (!profileManager.UserExists(loginName))
                                    profileManager.CreateUserProfile(loginName, userDisplayName);
                                UserProfile profile = profileManager.GetUserProfile(loginName);
                                // Convert.ToString turns a null property value into an empty
                                // string, so an unset name or picture gives empty text.
                                this._userFirstName = Convert.ToString(profile["FirstName"].Value);
                                this._userLastName = Convert.ToString(profile["LastName"].Value);
                                imagePath= Convert.ToString(profile["PictureURL"].Value);
                            }
                        });
                }
                catch
                {
                }
                return imagePath;
        }

        #endregion "Hello WebPart Render"
    }
}
