// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Part of the splitter layout (RadSplitter holds RadPanes divided by RadSplitBars); rendered as a div
    /// around its child controls.
    /// </summary>
    public class RadPane : RadWebControl
    {
        public RadPane() : base(HtmlTextWriterTag.Div) { }
    }
}
