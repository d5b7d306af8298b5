// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// One page of a RadMultiPage: a container of controls.
    /// </summary>
    public class RadPageView : RadWebControl
    {
        public RadPageView() : base(HtmlTextWriterTag.Div) { }
    }
}
