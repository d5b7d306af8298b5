using System.Web;
using System.Web.UI;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The link to the site's icon, for a page's head (IconUrl, by default favicon.ico at the
    /// application's root).
    /// </summary>
    [ToolboxData("<{0}:FavIconControl runat=server />")]
    public class FavIconControl : Control
    {
        public string IconUrl { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            string url = string.IsNullOrEmpty(IconUrl) ? WebPath.VirtualAppPath + "favicon.ico" : ResolveUrl(IconUrl);
            writer.Write("<link rel=\"shortcut icon\" href=\"{0}\" />", HttpUtility.HtmlAttributeEncode(url));
        }
    }
}
