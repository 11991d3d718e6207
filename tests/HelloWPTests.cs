/*
 * Each test calls StartRequest to give the shared site a title and a signed-in user and to set
 * SPContext.Current. It then sets HelloWP's properties and asserts on the HTML from
 * Program.Render. Profiles go through UserProfileManager, whose store is static and ignores case,
 * so profiles persist across tests. Each test therefore uses its own account names, because
 * creating the same account twice would make Dictionary.Add throw.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using CyroZa.HelloWebPart;
using CyroZa.HelloWebPart.HelloWP;
using Microsoft.Office.Server.UserProfiles;
using Microsoft.SharePoint;
using Xunit;
using static HelloHost.Program;

namespace HelloWebPart.Tests
{
    /// <summary>
    /// HelloWP as SharePoint joins it: a request's context with a site and a signed-in user.
    /// One class, since SPContext.Current is static.
    /// </summary>
    public class HelloWPTests
    {
        /// <summary>
        /// One site serves every test; StartRequest overwrites its title and current user on each
        /// call.
        /// </summary>
        private static readonly SPSite _site = new SPSite("http://localhost/");

        private static HelloWP StartRequest(string loginName, string userName)
        {
            _site.RootWeb.Title = "Sales";
            _site.RootWeb.CurrentUser = new SPUser(loginName, userName);
            SPContext.Current = new SPContext(_site.RootWeb);
            return new HelloWP { ID = "helloWP" };
        }

        /// <summary>
        /// A page's writer that, like most writers, closes what it writes to once disposed.
        /// </summary>
        private class PageWriter : HtmlTextWriter
        {
            public PageWriter(TextWriter output) : base(output)
            {
            }

            /// <summary>
            /// If anything during Render disposed the writer, the StringWriter would close and the
            /// later Write of "&lt;/body&gt;" would throw ObjectDisposedException.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                InnerWriter.Close();
            }
        }

        private static UserProfileManager Profiles()
        {
            return new UserProfileManager(SPServiceContext.GetContext(_site));
        }

        [Fact]
        public void GreetsByTheHourAndFillsTheEncodedMessage()
        {
            HelloWP part = StartRequest("CONTOSO\\akumar", "Asha Kumar");
            // The account differs in case from the login name, but the store's OrdinalIgnoreCase
            // comparer treats them as one key, so the part should still find this profile.
            UserProfile profile = Profiles().CreateUserProfile("contoso\\AKUMAR", "Asha Kumar");
            profile["FirstName"].Value = "Asha";
            profile["LastName"].Value = "Kumar";
            part.GreetingMsgMorning = "Morning [UserName]/[FirstName]/[LastName]";
            part.GreetingMsgAfternoon = "Afternoon [UserName]/[FirstName]/[LastName]";
            part.GreetingMsgEvening = "Evening [UserName]/[FirstName]/[LastName]";
            part.MsgToDisplay = "<b>[FirstName] [LastName] of [SiteName]</b>";
            int hour = DateTime.Now.Hour;

            // The page goes on writing after the web part, into the same writer.
            StringWriter page = new StringWriter();
            HtmlTextWriter pageWriter = new PageWriter(page);
            Render(part, pageWriter);
            pageWriter.Write("</body>");
            string html = page.ToString();

            string[] greetings = { "Morning", "Afternoon", "Evening" };
            // For example, hour 14 is not below 12 but is below 18, so index 1 selects
            // "Afternoon"; the next line requires that only that greeting appears.
            string expected = greetings[hour < 12 ? 0 : hour < 18 ? 1 : 2];
            Assert.Equal(new[] { expected }, greetings.Where(g => html.Contains(g + " Asha Kumar/Asha/Kumar")));
            // The message is HTML-encoded, and [SiteName] comes from the web title "Sales" set by
            // StartRequest.
            Assert.Contains("&lt;b&gt;Asha Kumar of Sales&lt;/b&gt;", html);
            // The part's output must end with "</table>" and a line break, with the page's later
            // write directly after it.
            Assert.EndsWith("</table>" + Environment.NewLine + "</body>", html);
        }

        [Fact]
        public void ShowsTheProfilePictureThenTheDefaultThenPerson()
        {
            // The first request finds a profile with a PictureURL, so that URL becomes the image
            // source.
            Profiles().CreateUserProfile("CONTOSO\\pic", "Pic")["PictureURL"].Value = "/pics/pic.png";
            Assert.Contains("src=\"/pics/pic.png\"", Render(StartRequest("CONTOSO\\pic", "Pic")));

            // "CONTOSO\new" has no profile yet, so the DefaultImagePath set here is used.
            HelloWP part = StartRequest("CONTOSO\\new", "New");
            part.DefaultImagePath = "/images/default.png";
            Assert.Contains("src=\"/images/default.png\"", Render(part));
            Assert.True(Profiles().UserExists("CONTOSO\\new"));

            // A fresh part has no DefaultImagePath, and the profile created on the previous render
            // has no picture, so the fallback PERSON.GIF appears.
            Assert.Contains("src=\"/_layouts/images/PERSON.GIF\"", Render(StartRequest("CONTOSO\\new", "New")));
        }

        [Fact]
        public void ToolPaneSettingsChangeTheTable()
        {
            HelloWP part = StartRequest("CONTOSO\\pane", "Pane");
            part.ShowUserPicture = false;
            part.ShowGreetingMsg = false;
            part.TableWidth = "50%";
            part.TableAlignment = HelloWP.TableAlign.center;
            part.ShowMsgInCenter = HelloWP.TableAlign.center;

            string html = Render(part);

            Assert.DoesNotContain("<img", html);
            Assert.DoesNotContain("!!!", html);
            Assert.Contains("width=\"50%\"", html);
            Assert.Contains("align='center'", html);
            Assert.Contains("<td align=\"center\"", html);
        }

        [Fact]
        public void EditorPartListsThePlaceholders()
        {
            HelloWP part = StartRequest("CONTOSO\\editor", "Editor");

            // Mono's WebPart lacks CreateEditorParts, so HelloWP's own method is called.
            EditorPartCollection editorParts = (EditorPartCollection)typeof(HelloWP).GetMethod("CreateEditorParts").Invoke(part, null);

            // There must be exactly one editor part, a CommonEditorPart, whose ID is the web
            // part's ID followed by "_editorPart".
            CommonEditorPart editorPart = Assert.IsType<CommonEditorPart>(Assert.Single(editorParts));
            Assert.Equal("helloWP_editorPart", editorPart.ID);
            string html = Render(editorPart);
            foreach (string placeholder in new[] { "[UserName]", "[FirstName]", "[LastName]", "[SiteName]" })
                Assert.Contains("<td>" + placeholder + "</td>", html);
        }

        [Fact]
        public void WithoutAContextWritesTheErrorAndNoTable()
        {
            HelloWP part = StartRequest("CONTOSO\\none", "None");
            // The context is cleared after the part is created, so the failure happens during
            // Render; the part writes the exception's message instead of its table.
            SPContext.Current = null;

            string html = Render(part);

            Assert.StartsWith("Object reference not set to an instance of an object", html);
            Assert.DoesNotContain("<table", html);
        }
    }
}
