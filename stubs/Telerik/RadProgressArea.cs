// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// The upload progress panel; rendered as an empty div the page's script may fill.
    /// </summary>
    public class RadProgressArea : RadWebControl
    {
        public RadProgressArea() : base(HtmlTextWriterTag.Div) { }
    }
}
