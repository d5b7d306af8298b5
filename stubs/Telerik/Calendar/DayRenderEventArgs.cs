// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI.Calendar
{
    public class DayRenderEventArgs : EventArgs
    {
        public DayRenderEventArgs(TableCell cell, RadCalendarDay day)
        {
            Cell = cell;
            Day = day;
        }

        public TableCell Cell { get; private set; }
        public RadCalendarDay Day { get; private set; }
    }
}
