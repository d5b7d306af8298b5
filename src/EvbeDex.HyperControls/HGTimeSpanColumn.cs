using System;
using System.Collections.Generic;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A length of time ("2d 3h 5m", down to Resolution) from a TimeSpan field, or from a number
    /// of seconds; a missing or zero length shows the dash.
    /// </summary>
    public class HGTimeSpanColumn : HGDataColumn
    {
        public enum Resolutions
        {
            Day,
            Hour,
            Minute,
            Second
        }

        public Resolutions Resolution;

        public HGTimeSpanColumn(string DataField, string HeaderText, Resolutions resolution) : base(DataField, HeaderText)
        {
            Resolution = resolution;
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            object value = DataBinder.GetPropertyValue(dataItem, DataField);
            TimeSpan span;
            if (value is TimeSpan)
                span = (TimeSpan)value;
            else
            {
                double seconds;
                if (value == null || !Double.TryParse(value.ToString(), out seconds))
                    return DashString;
                span = TimeSpan.FromSeconds(seconds);
            }
            List<string> parts = new List<string>();
            if (span.Days > 0)
                parts.Add(span.Days + "d");
            if (Resolution >= Resolutions.Hour && span.Hours > 0)
                parts.Add(span.Hours + "h");
            if (Resolution >= Resolutions.Minute && span.Minutes > 0)
                parts.Add(span.Minutes + "m");
            if (Resolution >= Resolutions.Second && span.Seconds > 0)
                parts.Add(span.Seconds + "s");
            return parts.Count == 0 ? DashString : string.Join(" ", parts);
        }
    }
}
