using System;
using System.Web;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The row's address, not shown as a cell: NavigateUrlFormatString filled with the values
    /// of NavigateUrlField's comma-separated fields ({0}, {1}...), or the field's own value when
    /// there is no format.
    /// </summary>
    public class HGUrlColumn : HGDataColumn
    {
        public string NavigateUrlField = string.Empty;
        public string NavigateUrlFormatString = string.Empty;
        public bool UrlEncode;

        public HGUrlColumn()
        {
            Visible = false;
        }

        public HGUrlColumn(string NavigateUrlField) : this()
        {
            this.NavigateUrlField = NavigateUrlField;
        }

        public HGUrlColumn(string NavigateUrlField, string NavigateUrlFormatString) : this(NavigateUrlField)
        {
            this.NavigateUrlFormatString = NavigateUrlFormatString;
        }

        public string GetUrl(object dataItem)
        {
            string[] fields = (NavigateUrlField ?? string.Empty).SplitAndTrim(',');
            object[] values = new object[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                string value = DataBinder.GetPropertyValue(dataItem, fields[i], null) ?? string.Empty;
                values[i] = UrlEncode ? HttpUtility.UrlEncode(value) : value;
            }
            if (string.IsNullOrEmpty(NavigateUrlFormatString))
                return CleanUrl(values.Length > 0 ? (string)values[0] : string.Empty);
            return CleanUrl(string.Format(NavigateUrlFormatString, values));
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            return GetUrl(dataItem);
        }
    }
}
