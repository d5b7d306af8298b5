using System.Web;
using System.Web.UI;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The link to the site's icon, for a page's head (Text, else IconUrl, by default
    /// favicon.ico at the application's root).
    /// </summary>
    [ToolboxData("<{0}:FavIconControl runat=server />")]
    public class FavIconControl : System.Web.UI.WebControls.Label
    {
        public string IconUrl { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            string icon = string.IsNullOrEmpty(Text) ? IconUrl : Text;
            string url = string.IsNullOrEmpty(icon) ? WebPath.VirtualAppPath + "favicon.ico" : ResolveUrl(icon);
            writer.Write("<link rel=\"shortcut icon\" href=\"{0}\" />", HttpUtility.HtmlAttributeEncode(url));
        }
    }
}
