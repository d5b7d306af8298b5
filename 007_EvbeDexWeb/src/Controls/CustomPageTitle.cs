using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The page's heading: its PageTitle (a <see cref="CustomPageBase"/>), else its title.
    /// </summary>
    [ToolboxData("<{0}:CustomPageTitle runat=server />")]
    public class CustomPageTitle : WebControl
    {
        public CustomPageTitle() : base(HtmlTextWriterTag.H1)
        {
            CssClass = "PageTitle";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            CustomPageBase page = Page as CustomPageBase;
            string title = page != null && !string.IsNullOrEmpty(page.PageTitle) ? page.PageTitle : Page != null ? Page.Title : string.Empty;
            writer.Write(HttpUtility.HtmlEncode(title));
        }
    }
}
