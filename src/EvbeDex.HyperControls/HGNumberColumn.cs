using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A right-aligned number, formatted with DataFormatString ("{0:N0} MB"); zero shows as the
    /// dash unless DashOnZero is off.
    /// </summary>
    public class HGNumberColumn : HGDataColumn
    {
        public bool DashOnZero = true;

        public HGNumberColumn(string DataField, string HeaderText) : base(DataField, HeaderText)
        {
            HorizontalAlign = HorizontalAlign.Right;
        }

        public HGNumberColumn(string DataField, string HeaderText, string DataFormatString) : this(DataField, HeaderText)
        {
            this.DataFormatString = DataFormatString;
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            object value = DataBinder.GetPropertyValue(dataItem, DataField);
            double number;
            if (DashOnZero && value != null && value != DBNull.Value
                && Double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out number)
                && number == 0)
                return DashString;
            return base.RenderedString(dataItem, gridname, rowNum);
        }
    }
}
