// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

namespace Telerik.Web.UI
{
    /// <summary>
    /// The text box part of a date/time picker.
    /// </summary>
    public class DateInput : RadWebControl
    {
    }
}
