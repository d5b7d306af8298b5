// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// One page of a MultiPage: a div around its child controls.
    /// </summary>
    public class PageView : WebControl
    {
        public PageView() : base(HtmlTextWriterTag.Div) { }
    }
}
