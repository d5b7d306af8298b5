using System.Collections.Generic;
using System.Linq;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A cell of several fields, one a line (DataFields, comma-separated), under one header per
    /// field (<see cref="HGMultiColumnData.HGMultiHeaderItem"/>).
    /// </summary>
    public class HGMultiLineData : HGMultiColumnData
    {
        public HGMultiLineData(string dataFields, params HGMultiHeaderItem[] headers)
            : base(Lines(dataFields), headers)
        {
        }

        private static List<HGDataColumn> Lines(string dataFields)
        {
            return (dataFields ?? string.Empty).Split(',').Select(f => f.Trim()).Where(f => f.Length > 0)
                .Select(f => new HGDataColumn(f, f)).ToList();
        }

        public string DataFields
        {
            get { return string.Join(",", SubColumns.Select(c => c.DataField)); }
            set { SubColumns = Lines(value); }
        }

        /// <summary>
        /// Adds a line of the field, with its header.
        /// </summary>
        public void AddMultiHeaderItem(string dataField, HGMultiHeaderItem header)
        {
            SubColumns.Add(new HGDataColumn(dataField, header.HeaderText));
            HeaderItems.Add(header);
            HeaderText = string.Join(" / ", HeaderItems.Select(h => h.HeaderText));
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            foreach (HGDataColumn line in SubColumns)
            {
                line.HtmlEncode = HtmlEncode;
                line.InsertWBRs = InsertWBRs;
                line.HGGrid = HGGrid;
            }
            return base.RenderedString(dataItem, gridname, rowNum);
        }
    }
}
