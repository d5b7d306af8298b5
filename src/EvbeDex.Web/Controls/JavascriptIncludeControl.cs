using System.Web;
using System.Web.UI;
using EvbeDex.Web.HttpHandlers;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The script tag of shared scripts (Files: names as the common script handler takes them,
    /// "Specific/_jquery;Specific/Track") or of one script address (Src).
    /// </summary>
    [ToolboxData("<{0}:JavascriptIncludeControl runat=server />")]
    public class JavascriptIncludeControl : Control
    {
        public string Files { get; set; }
        public string Src { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            string src = !string.IsNullOrEmpty(Src) ? ResolveUrl(Src)
                : !string.IsNullOrEmpty(Files) ? CommonJSHandler.GetCommonJSLink(Page, Files) : null;
            if (src != null)
                writer.Write("<script type=\"text/javascript\" src=\"{0}\"></script>", HttpUtility.HtmlAttributeEncode(src));
        }
    }
}
