// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Collections.Generic;

namespace Telerik.Web.UI
{
    /// <summary>
    /// The selected days of a RadCalendar, kept in date order without duplicates.
    /// </summary>
    [Serializable]
    public class RadDateCollection : List<RadDate>
    {
        public new void Add(RadDate date)
        {
            if (Exists(d => d.Date == date.Date))
                return;
            int i = FindIndex(d => d.Date > date.Date);
            if (i < 0)
                base.Add(date);
            else
                Insert(i, date);
        }

        public bool Contains(DateTime date)
        {
            return Exists(d => d.Date.Date == date.Date);
        }
    }
}
