// Does SharePoint's part for HelloWP: opens the site at http://localhost/, signs a user in,
// sets the tool pane properties, then writes the rendered web part and its editor parts.
// Each argument is Name=Value:
//   SiteTitle, LoginName, UserName   the site's title, the user's account and display name;
//                                    an empty LoginName= leaves the visitor anonymous
//   FirstName, LastName, PictureURL  the user's profile, created beforehand when any is given
//   any other name                   one of HelloWP's tool pane (WebBrowsable) properties
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using CyroZa.HelloWebPart.HelloWP;
using Microsoft.Office.Server.UserProfiles;
using Microsoft.SharePoint;

namespace HelloHost
{
    /// <summary>
    /// SharePoint's part for HelloWP.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Arguments with these names go to the user profile, not the tool pane, and any one of
        /// them makes Main create a profile before rendering.
        /// </summary>
        private static readonly string[] _profileProperties = { "FirstName", "LastName", "PictureURL" };

        private static int Main(string[] args)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                { "SiteTitle", "Team Site" },
                { "LoginName", "CONTOSO\\jdoe" },
                { "UserName", "Jane Doe" },
            };
            Dictionary<string, string> profile = new Dictionary<string, string>();
            HelloWP part = new HelloWP { ID = "helloWP" };
            // Only properties marked WebBrowsable are found, so an argument cannot set anything
            // HelloWP keeps out of the tool pane.
            PropertyDescriptorCollection toolPane = TypeDescriptor.GetProperties(part, new Attribute[] { WebBrowsableAttribute.Yes });
            foreach (string arg in args)
            {
                // Splits into at most two parts, so a value may itself contain '='; an argument
                // without '=' gets the empty value.
                string[] pair = arg.Split(new[] { '=' }, 2);
                string value = pair.Length > 1 ? pair[1] : "";
                PropertyDescriptor property = toolPane.Find(pair[0], false);
                // Settings take precedence over profile names, and both take precedence over a
                // tool pane property with the same name.
                if (settings.ContainsKey(pair[0]))
                    settings[pair[0]] = value;
                else if (Array.IndexOf(_profileProperties, pair[0]) >= 0)
                    profile[pair[0]] = value;
                else if (property != null)
                    property.SetValue(part, property.Converter.ConvertFromInvariantString(value));
                else
                {
                    // An unknown name stops the run with exit code 1, before the site is opened.
                    Console.Error.WriteLine("Unknown argument: " + pair[0]);
                    return 1;
                }
            }

            using (SPSite site = new SPSite("http://localhost/"))
            {
                SPWeb web = site.RootWeb;
                web.Title = settings["SiteTitle"];
                if (settings["LoginName"] != "")
                    web.CurrentUser = new SPUser(settings["LoginName"], settings["UserName"]);
                if (profile.Count > 0)
                {
                    // The profile is keyed by LoginName, as it stands after the arguments are
                    // read.
                    UserProfile userProfile = new UserProfileManager(SPServiceContext.GetContext(site))
                        .CreateUserProfile(settings["LoginName"], settings["UserName"]);
                    foreach (KeyValuePair<string, string> entry in profile)
                        userProfile[entry.Key].Value = entry.Value;
                }
                // This is set only after the title and user are in place, since HelloWP reads the
                // request through SPContext.Current.
                SPContext.Current = new SPContext(web);

                Console.WriteLine(Render(part));
                // Mono's WebPart lacks CreateEditorParts, so HelloWP's own method is called.
                EditorPartCollection editorParts = (EditorPartCollection)typeof(HelloWP).GetMethod("CreateEditorParts").Invoke(part, null);
                foreach (EditorPart editorPart in editorParts)
                    Console.WriteLine(Render(editorPart));
            }
            return 0;
        }

        /// <summary>
        /// Renders a control into a fresh writer.
        /// </summary>
        public static string Render(Control control)
        {
            StringWriter output = new StringWriter();
            Render(control, new HtmlTextWriter(output));
            return output.ToString();
        }

        /// <summary>
        /// Renders a control into the page's writer; Mono's WebPart.Direction throws NotImplementedException
        /// once the web part's own output is written.
        /// </summary>
        public static void Render(Control control, HtmlTextWriter writer)
        {
            // Only NotImplementedException is swallowed; any other exception reaches the caller.
            // The writer is not disposed, so the caller can go on writing after the part.
            try
            {
                control.RenderControl(writer);
            }
            catch (NotImplementedException)
            {
            }
        }
    }
}
