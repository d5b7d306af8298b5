// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

namespace Telerik.Web.UI.Calendar
{
    /// <summary>
    /// Which part of a date/time picker posts back when its value changes.
    /// </summary>
    public enum AutoPostBackControl
    {
        None,
        Both,
        TimeView,
        Calendar
    }
}
