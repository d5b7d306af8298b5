// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// The time list of a time picker: StartTime to EndTime every Interval, in Columns columns.
    /// </summary>
    public class RadTimeView : RadWebControl
    {
        public TimeSpan StartTime { get; set; } = TimeSpan.Zero;
        public TimeSpan EndTime { get; set; } = new TimeSpan(23, 59, 59);
        public TimeSpan Interval { get; set; } = new TimeSpan(1, 0, 0);
        public int Columns { get; set; } = 3;
    }
}
