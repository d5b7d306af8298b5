using System;
using System.Web;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A date and time, formatted with DataFormatString (else the short date and time); a
    /// missing value, or with DashOnZero DateTime.MinValue, shows the dash. A UTC time is shown
    /// in the viewer's zone by MinutesToAdjustTimeFromUTC.
    /// </summary>
    public class HGDateTimeColumn : HGDataColumn
    {
        public bool DashOnZero;
        public int MinutesToAdjustTimeFromUTC;
        /// <summary>As the message list shows dates: a time of today without its date.</summary>
        public bool UseMessageDateTimeFormatting;

        public HGDateTimeColumn(string DataField, string HeaderText) : base(DataField, HeaderText)
        {
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            object value = DataBinder.GetPropertyValue(dataItem, DataField);
            if (value == null || value == DBNull.Value || (DashOnZero && value is DateTime && (DateTime)value == DateTime.MinValue))
                return DashString;
            if (value is DateTime && MinutesToAdjustTimeFromUTC != 0 && (DateTime)value != DateTime.MinValue)
                value = ((DateTime)value).AddMinutes(MinutesToAdjustTimeFromUTC);
            string text;
            if (value is DateTime && string.IsNullOrEmpty(DataFormatString))
            {
                DateTime date = (DateTime)value;
                text = date.ToString(UseMessageDateTimeFormatting && date.Date == DateTime.Today ? "t" : "g");
            }
            else
                text = string.Format(string.IsNullOrEmpty(DataFormatString) ? "{0}" : DataFormatString, value);
            return HtmlEncode ? HttpUtility.HtmlEncode(text) : text;
        }
    }
}
