// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A day cell of a RadCalendar as DayRender sees it.
    /// </summary>
    public class RadCalendarDay
    {
        public DateTime Date { get; set; }
        public bool IsToday { get; set; }
        public bool IsSelected { get; set; }
        public bool IsOtherMonth { get; set; }
    }
}
