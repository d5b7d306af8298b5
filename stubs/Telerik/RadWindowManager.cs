// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Holds the page's popup windows (its child controls).
    /// </summary>
    public class RadWindowManager : RadWebControl
    {
        public RadWindowManager() : base(HtmlTextWriterTag.Div) { }
    }
}
