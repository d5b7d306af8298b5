// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;

namespace Telerik.Web.UI.Calendar
{
    public class DefaultViewChangedEventArgs : EventArgs
    {
        public DefaultViewChangedEventArgs(DateTime oldFocusedDate, DateTime newFocusedDate)
        {
            OldFocusedDate = oldFocusedDate;
            NewFocusedDate = newFocusedDate;
        }

        public DateTime OldFocusedDate { get; private set; }
        public DateTime NewFocusedDate { get; private set; }
    }
}
