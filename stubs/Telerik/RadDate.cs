// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;

namespace Telerik.Web.UI
{
    /// <summary>
    /// One selected day of a RadCalendar.
    /// </summary>
    [Serializable]
    public class RadDate
    {
        public RadDate() { }

        public RadDate(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; set; }
    }
}
