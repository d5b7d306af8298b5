// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Tracks upload progress for a RadProgressArea. Uploads here go through ASP.NET's own request
    /// parsing, so there is no progress to poll and nothing is rendered.
    /// </summary>
    public class RadProgressManager : RadWebControl
    {
        protected override void Render(HtmlTextWriter writer) { }
    }
}
