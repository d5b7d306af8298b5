/*
 * Stacks several sub-columns into one grid cell, one div per sub-column, under a combined header.
 * The constructor joins the header items' texts into HeaderText and keeps the items for per-part
 * sorting. RenderedString asks each sub-column to render itself, then applies the NoDataStrings
 * and PrefixStrings lookups keyed by that sub-column's DataField. Sub-column order sets both the
 * line order and the lineN class numbering.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    public class HGMultiColumnData : HGDataColumn
    {

        public List<HGDataColumn> SubColumns = new List<HGDataColumn>();

        /// <summary>
        /// If true, multi headers will be shown
        /// </summary>
        public bool ShowMultipleHeaderItems = true;

        /// <summary>
        /// Text to display when the field results in an empty string
        /// </summary>
        public Dictionary<string, string> NoDataStrings;

        /// <summary>
        /// Text to display before the field content
        /// </summary>
        public Dictionary<string, string> PrefixStrings;

        /// <summary>
        /// All the components that make up the combined header, along with
        /// corresponding sorting links
        /// </summary>
        public List<HGMultiHeaderItem> HeaderItems;

        /// <summary>
        /// If true, the text will be cut-off evenly between the two lines (width is based on first row)
        /// </summary>
        public bool HideOverflow;

        //===================================

        private HGMultiColumnData()
        {
        }

        /// <summary>
        /// With the parameterless constructor private, this is the only way to build the column, so
        /// SubColumns and HeaderItems are always assigned; SortingEnabled is turned on whatever the
        /// items' Sortable flags say.
        /// </summary>
        public HGMultiColumnData(List<HGDataColumn> subColumns, params HGMultiHeaderItem[] headers)
            : this()
        {
            this.SubColumns = subColumns;
            this.SortingEnabled = true;

            StringBuilder bld = new StringBuilder();
            foreach (HGMultiHeaderItem hdr in headers)
            {
                bld.Append(hdr.HeaderText + " / ");
            }

            // Each text gets " / " appended, then Trim strips slash and space characters from both
            // ends, so "Name" and "City" become "Name / City"; slashes or spaces at the outer
            // edges of the first or last text are stripped too.
            HeaderText = bld.ToString().Trim('/', ' ');
            HeaderItems = new List<HGMultiHeaderItem>(headers);
        }


        public class HGMultiHeaderItem
        {
            public string HeaderText;
            public string SortAsc;
            public string SortDesc;
            public string SortDefault;
            public bool Sortable = true;

            /// <summary>
            /// A header item built from text alone is not sortable, while the three-argument form
            /// uses the ascending order for the first click.
            /// </summary>
            public HGMultiHeaderItem(string headerText)
            {
                this.HeaderText = headerText;
                this.Sortable = false;
            }

            public HGMultiHeaderItem(string headerText, string sortAsc, string sortDesc)
            {
                this.HeaderText = headerText;
                this.SortAsc = sortAsc;
                this.SortDesc = sortDesc;
                this.SortDefault = sortAsc;
            }

            public HGMultiHeaderItem(string headerText, string sortAsc, string sortDesc, string sortDefault)
            {
                this.HeaderText = headerText;
                this.SortAsc = sortAsc;
                this.SortDesc = sortDesc;
                this.SortDefault = sortDefault;
            }
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            StringBuilder sb = new StringBuilder();
            int linenum = 0;
            foreach (HGDataColumn dc in this.SubColumns)
            {
                bool nodata = false;
                string val = dc.RenderedString(dataItem, gridname, rowNum);
                // An empty result or a lone dash counts as no data, but it is replaced only when
                // NoDataStrings is set; otherwise the dash stays and can still get a prefix.
                if (val.IsNullOrEmpty() || val == "-")
                {
                    if (this.NoDataStrings != null)
                    {
                        // A DataField missing from NoDataStrings gives an empty line that still
                        // carries the nodata class.
                        val = this.NoDataStrings.ContainsKey(dc.DataField) ? this.NoDataStrings[dc.DataField] : "";
                        nodata = true;
                    }
                }
                if (!nodata)
                {
                    if (val.HasValue())
                    {
                        if (this.PrefixStrings != null && PrefixStrings.ContainsKey(dc.DataField) && PrefixStrings[dc.DataField].HasValue())
                        {
                            val = PrefixStrings[dc.DataField] + ": " + val;
                        }
                    }
                }
                // For example, the second sub-column with HideOverflow set and no data gets the
                // classes "multiline line2 shrink nodata"; val goes in as returned, so any
                // encoding comes from the sub-column's own HtmlEncode setting.
                sb.AppendFormat("<div class=\"multiline line{1}{2}{3}\">{0}</div>", val, linenum + 1, (this.HideOverflow ? " shrink" : ""), (nodata ? " nodata" : ""));
                linenum++;
            }
            return sb.ToString();
        }
    }
}
