using System;
using System.Collections.Generic;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A <see cref="HyperGrid"/> over a window of a long list: the page binds rows StartRow on of
    /// TotalRows, the client posts back the first row it shows (VisibleRow). The client gets the
    /// web service, session key and dirty key that fetch further windows as data attributes.
    /// A posted check of "all" stands for every row, got from GetUidsFunc.
    /// </summary>
    [ToolboxData("<{0}:SuperHyperGrid runat=\"server\" />")]
    public class SuperHyperGrid : HyperGrid
    {
        /// <summary>
        /// Rows that render checked besides the posted ones.
        /// </summary>
        public List<string> _actualCheckedRows = new List<string>();

        public string WebService { get; set; }
        public string WebServiceKey { get; set; }
        public string SessionKey { get; set; }
        public string dirtyKey { get; set; }
        public string EmptyPreviewUrl { get; set; }
        public string DragMultipleText { get; set; }
        /// <summary>
        /// Kept across postbacks, so a postback's handler knows whether the list it acts on had rows.
        /// </summary>
        public int TotalRows
        {
            get { return (int)(ViewState["TotalRows"] ?? 0); }
            set { ViewState["TotalRows"] = value; }
        }
        public int StartRow { get; set; }
        public bool UseAutoFocus { get; set; }
        public bool AutoMarkAsRead { get; set; }
        public GetUidsDelegate GetUidsFunc { get; set; }

        /// <summary>
        /// The first row the client showed when it posted back, else StartRow.
        /// </summary>
        public int VisibleRow
        {
            get
            {
                int row;
                string posted = Page != null && Page.IsPostBack ? Page.Request.Form[UniqueID + "$visiblerow"] : null;
                return Int32.TryParse(posted, out row) ? row : StartRow;
            }
        }

        public new List<string> CheckedRows
        {
            get
            {
                List<string> posted = base.CheckedRows;
                if (posted.Count == 1 && posted[0] == "all" && GetUidsFunc != null)
                {
                    List<string> all = GetUidsFunc(null, null, true);
                    posted.Clear();
                    posted.AddRange(all);
                }
                return posted;
            }
        }

        public new void ClearInternalCheckedRows()
        {
            base.ClearInternalCheckedRows();
            _actualCheckedRows.Clear();
        }

        protected internal override bool IsRowChecked(string rowId)
        {
            return _actualCheckedRows.Contains(rowId) || base.IsRowChecked(rowId);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute("data-webservice", WebService ?? string.Empty);
            writer.AddAttribute("data-webservicekey", WebServiceKey ?? string.Empty);
            writer.AddAttribute("data-sessionkey", SessionKey ?? string.Empty);
            writer.AddAttribute("data-dirtykey", dirtyKey ?? string.Empty);
            writer.AddAttribute("data-totalrows", TotalRows.ToString());
            writer.AddAttribute("data-startrow", StartRow.ToString());
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" name=\"{0}$visiblerow\" value=\"{1}\" />", UniqueID, VisibleRow);
            base.RenderContents(writer);
        }
    }
}
