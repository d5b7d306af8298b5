using System.Web;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The row's ID (one or more fields, joined with "|") and its check box; the grid posts the
    /// checked IDs back as its CheckedRows.
    /// </summary>
    public class HGCheckBoxColumn : HGDataColumn
    {
        public HGCheckBoxColumn(string DataField)
        {
            this.DataField = DataField;
            MinWidth = new System.Web.UI.WebControls.Unit(0);
            CssClass = "hgCheck";
        }

        public string RowId(object dataItem)
        {
            string[] values = System.Array.ConvertAll(DataField.SplitAndTrim(','), f => DataBinder.GetPropertyValue(dataItem, f, null) ?? string.Empty);
            return string.Join("|", values);
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string id = RowId(dataItem);
            bool isChecked = HGGrid != null && HGGrid.IsRowChecked(id);
            return string.Format("<input type=\"checkbox\" name=\"{0}$cb\" value=\"{1}\"{2} />",
                HGGrid != null ? HGGrid.UniqueID : gridname, HttpUtility.HtmlAttributeEncode(id), isChecked ? " checked=\"checked\"" : "");
        }
    }
}
