using System;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI;


namespace CyroZa.HelloWebPart
{
    /// <summary>
    /// Editor part listing the available message placeholders
    /// </summary>
    public class CommonEditorPart : EditorPart
    {

        /// <summary>
        /// Applies the changes to the webpart
        /// </summary>
        /// <returns>if it is successful</returns>

        public override bool ApplyChanges() { return true; }

        /// <summary>
        /// Render the editor part contents
        /// </summary>
        /// <param name="writer">Being used</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {

            // Only the placeholder table below relates to HelloWP. Render replaces each token;
            // [SiteName] is replaced only in the display message, not in the greeting messages.
            writer.Write("&nbsp;&copy; 2012 <a href='http://author-blog.example/' title='My SharePoint Blog Homepage'>John Sample</a>");
            writer.Write("<br><span style='color:gray'>&nbsp;&nbsp;Version 1.1.1</span>");
            // Keep these token names in step with the Replace calls in HelloWP.Render, or the
            // tokens listed here will not match.
            writer.Write(@"<table>
                            <tr><td>Current User Full Name</td><td>[UserName]</td></tr>
                            <tr><td>Current User First Name</td><td>[FirstName]</td></tr>
                            <tr><td>Current User Last Name</td><td>[LastName]</td></tr>
                            <tr><td>Current Site Name</td><td>[SiteName]</td></tr>
                            
                            </table>                                   ");
        }

        /// <summary>
        /// Sync the changes from the web part.
        /// Usually - get the Web part values and set it to the editor part custom controls
        /// </summary>
        public override void SyncChanges() { }
    }
}
