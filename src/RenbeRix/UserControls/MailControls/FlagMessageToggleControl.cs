/*
 * A button drawn as a flag icon inside a link that posts back through this control, with Checked
 * choosing the on or off image. Hidden instances render nothing.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.UserControls.MailControls
{
    public class FlagMessageToggleControl : Button
    {
        public bool Checked { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!Visible)
                return;

            // The cast requires the hosting page to be a CustomPage so that SkinImages can be
            // read.
            string image = ((CustomPage)Page).SkinImages + "16x16/" + (Checked ? "MessageFlagIndicatorOn.gif" : "MessageFlagIndicatorOff.gif");

            writer.Write("<div class='PreviewFlagged'>");
            // An empty argument gives a plain postback hyperlink that raises this button's click
            // handling on the server.
            writer.Write("<a href=\"{0}\">", Page.ClientScript.GetPostBackClientHyperlink(this, ""));
            writer.Write("<img src='{0}' />", image);
            writer.Write("</a>");
            writer.Write("</div>");
        }
    }
}
