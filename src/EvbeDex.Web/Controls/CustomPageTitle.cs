using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The page's heading: its PageTitle (a <see cref="CustomPageBase"/>), else its title,
    /// followed by the SecondaryTitle (an item count, a folder name) when one is set.
    /// </summary>
    [ToolboxData("<{0}:CustomPageTitle runat=server />")]
    public class CustomPageTitle : WebControl
    {
        public CustomPageTitle() : base(HtmlTextWriterTag.H1)
        {
            CssClass = "PageTitle";
        }

        public string SecondaryTitle
        {
            get { return (string)ViewState["SecondaryTitle"] ?? string.Empty; }
            set { ViewState["SecondaryTitle"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            CustomPageBase page = Page as CustomPageBase;
            string title = page != null && !string.IsNullOrEmpty(page.PageTitle) ? page.PageTitle : Page != null ? Page.Title : string.Empty;
            writer.Write(HttpUtility.HtmlEncode(title));
            if (SecondaryTitle.Length > 0)
                writer.Write(" <span class=\"SecondaryTitle\">" + HttpUtility.HtmlEncode(SecondaryTitle) + "</span>");
        }
    }
}
