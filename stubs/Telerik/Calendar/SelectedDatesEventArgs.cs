// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;

namespace Telerik.Web.UI.Calendar
{
    public class SelectedDatesEventArgs : EventArgs
    {
        public SelectedDatesEventArgs(RadDateCollection selectedDates)
        {
            SelectedDates = selectedDates;
        }

        public RadDateCollection SelectedDates { get; private set; }
    }
}
