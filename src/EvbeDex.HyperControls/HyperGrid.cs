using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A grid of rows bound to a list, a DataTable or a DataView, one cell a visible column, each
    /// cell the column's rendered string. An <see cref="HGCheckBoxColumn"/> gives each row its
    /// ID and check box (posted back as <see cref="CheckedRows"/>), an <see cref="HGUrlColumn"/>
    /// the row's URL (data-url, opened on double click). Sortable headers post back a new sort
    /// string (<see cref="SortChanged"/>).
    /// </summary>
    [ToolboxData("<{0}:HyperGrid runat=\"server\" />")]
    public class HyperGrid : WebControl, IPostBackEventHandler, INamingContainer
    {
        public delegate void SortChangedEventHandler(object sender, SortChangedEventArgs args);
        public delegate void RegenerateGridEventHandler(object sender, EventArgs args);
        public delegate void DragDropEventHandler(object sender, DragDropEventArgs args);
        public delegate void MoveItemEventHandler(object ID);

        public class SortChangedEventArgs : EventArgs
        {
            public string SortString { get; private set; }

            public SortChangedEventArgs(string sortString)
            {
                SortString = sortString;
            }
        }

        public class DragDropEventArgs : EventArgs
        {
            public string DropFolder { get; private set; }

            public DragDropEventArgs(string dropFolder)
            {
                DropFolder = dropFolder;
            }
        }

        /// <summary>
        /// The preview address used when no row is selected.
        /// </summary>
        public static string previewUrlDefault = string.Empty;

        public event SortChangedEventHandler SortChanged;
        public event RegenerateGridEventHandler RegenerateGrid;
        public event DragDropEventHandler DragDropped;
        /// <summary>An HGSortColumn's up or down arrow was clicked; the argument is the row's id.</summary>
        public event MoveItemEventHandler OnMoveItemUp;
        public event MoveItemEventHandler OnMoveItemDown;

        public List<HGDataColumn> Columns = new List<HGDataColumn>();

        /// <summary>
        /// The row IDs (check box column values) of the rows bound last.
        /// </summary>
        public List<string> rowIds = new List<string>();

        public object DataSource { get; set; }

        public string SortString
        {
            get { return (string)ViewState["SortString"] ?? string.Empty; }
            set { ViewState["SortString"] = value; }
        }

        public string SortUpImg { get; set; }
        public string SortDownImg { get; set; }

        public HGUrlColumn DoubleClickUrlColumn { get; set; }
        public HGUrlColumn PreviewUrlColumn { get; set; }
        public HGFlagsColumn FlagsColumn { get; set; }

        /// <summary>
        /// Names of client functions: called with the row's URL and ID on double click, with the
        /// row's preview URL on selection, on the delete key.
        /// </summary>
        public string DoubleClickCallback { get; set; }
        public string PreviewPaneCallback { get; set; }
        public string DeleteKeyCallback { get; set; }

        public bool UseAutoSelect { get; set; }
        /// <summary>The grid takes the keyboard focus when the page loads.</summary>
        public bool UseAutoFocus { get; set; }
        public bool ShowHeader { get; set; }
        public bool DragDropEnabled { get; set; }
        /// <summary>Rows are shown only: no double-click action.</summary>
        public bool IsStaticGrid { get; set; }
        public int DragDropColumn { get; set; }
        public string TreeViewWrapper { get; set; }

        /// <summary>
        /// The row the client last selected (posted back), or empty.
        /// </summary>
        public string SelectedRow
        {
            get { return Page != null ? Page.Request.Form[UniqueID + "$selected"] ?? string.Empty : string.Empty; }
        }

        private List<string> _checkedRows;

        /// <summary>
        /// The IDs of the rows checked in the posted form.
        /// </summary>
        public List<string> CheckedRows
        {
            get
            {
                if (_checkedRows == null)
                {
                    string[] values = Page != null && Page.IsPostBack ? Page.Request.Form.GetValues(UniqueID + "$cb") : null;
                    _checkedRows = values != null ? values.ToList() : new List<string>();
                }
                return _checkedRows;
            }
        }

        public List<int> CheckedRowIntegers
        {
            get
            {
                var result = new List<int>();
                foreach (string row in CheckedRows)
                {
                    int number;
                    if (Int32.TryParse(row, out number))
                        result.Add(number);
                }
                return result;
            }
        }

        /// <summary>
        /// Forgets the posted check marks, so that rebound rows render unchecked.
        /// </summary>
        public void ClearInternalCheckedRows()
        {
            _checkedRows = new List<string>();
        }

        public int RowCount
        {
            get { return rows.Count; }
        }

        public HGDataColumn LastColumn
        {
            get { return Columns.LastOrDefault(); }
        }

        public T AddColumn<T>(T column) where T : HGDataColumn
        {
            Columns.Add(column);
            return column;
        }

        public void QuickBind(object dataSource)
        {
            DataSource = dataSource;
            DataBind();
        }

        private List<object> rows = new List<object>();

        public HyperGrid()
        {
            ShowHeader = true;
        }

        /// <summary>
        /// The index of the selected row: posted back by the client, else the one set.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                int index;
                string posted = Page != null && Page.IsPostBack ? Page.Request.Form[UniqueID + "$selectedindex"] : null;
                if (Int32.TryParse(posted, out index))
                    return index;
                return (int)(ViewState["SelectedIndex"] ?? -1);
            }
            set { ViewState["SelectedIndex"] = value; }
        }

        /// <summary>
        /// Whether the row of this ID renders checked.
        /// </summary>
        protected internal virtual bool IsRowChecked(string rowId)
        {
            return CheckedRows.Contains(rowId);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            rows = new List<object>();
            IEnumerable source = DataSource as IEnumerable;
            if (DataSource is System.Data.DataTable)
                source = ((System.Data.DataTable)DataSource).DefaultView;
            if (source != null)
                foreach (object item in source)
                    rows.Add(item);

            HGCheckBoxColumn idColumn = Columns.OfType<HGCheckBoxColumn>().FirstOrDefault();
            rowIds = idColumn == null ? new List<string>() : rows.Select(r => idColumn.RowId(r)).ToList();
        }

        /// <summary>
        /// The arrows of an HGSortColumn post back "&lt;grid&gt;_moveup,&lt;id&gt;" (or _movedown) to their
        /// target control, so the grid reads the posted argument itself and raises the move.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Page == null || !Page.IsPostBack)
                return;
            string argument = Page.Request.Form["__EVENTARGUMENT"] ?? string.Empty;
            if (argument.StartsWith(ClientID + "_moveup,") && OnMoveItemUp != null)
                OnMoveItemUp(argument.Substring(ClientID.Length + "_moveup,".Length));
            else if (argument.StartsWith(ClientID + "_movedown,") && OnMoveItemDown != null)
                OnMoveItemDown(argument.Substring(ClientID.Length + "_movedown,".Length));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page == null)
                return;
            Page.ClientScript.GetPostBackEventReference(this, string.Empty);
            // A click selects a row (posted back as SelectedRow and SelectedIndex) and shows its
            // preview; the delete key calls DeleteKeyCallback.
            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), ClientID + "_select",
                "(function(){var g=document.getElementById('" + ClientID + "');if(!g)return;g.tabIndex=0;"
                + "g.addEventListener('click',function(e){var r=e.target.closest('tr[data-id]');if(!r)return;"
                + "g.querySelector('input[name$=\"$selected\"]').value=r.getAttribute('data-id');"
                + "g.querySelector('input[name$=\"$selectedindex\"]').value=r.sectionRowIndex;"
                + (string.IsNullOrEmpty(PreviewPaneCallback) ? "" : "if(window." + PreviewPaneCallback + ")" + PreviewPaneCallback + "(r.getAttribute('data-preview')||r.getAttribute('data-url'));")
                + "});"
                + (string.IsNullOrEmpty(DeleteKeyCallback) ? "" : "g.addEventListener('keydown',function(e){if(e.keyCode==46&&window." + DeleteKeyCallback + "){" + DeleteKeyCallback + "();e.preventDefault();}});")
                + (UseAutoFocus ? "g.focus();" : "")
                + "})();\r\n", true);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (CssClass.Length == 0)
                CssClass = "HyperGrid";
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (HGDataColumn column in Columns)
                column.HGGrid = this;
            List<HGDataColumn> visible = Columns.Where(c => c.Visible && !(c is HGUrlColumn)).ToList();
            HGUrlColumn urlColumn = DoubleClickUrlColumn ?? Columns.OfType<HGUrlColumn>().FirstOrDefault();
            HGCheckBoxColumn idColumn = Columns.OfType<HGCheckBoxColumn>().FirstOrDefault();
            StringBuilder script = new StringBuilder();

            writer.Write("<input type=\"hidden\" name=\"{0}$selected\" value=\"\" />", UniqueID);
            writer.Write("<input type=\"hidden\" name=\"{0}$selectedindex\" value=\"{1}\" />", UniqueID, SelectedIndex);
            writer.Write("<table class=\"hgTable\" cellspacing=\"0\"><thead><tr{0}>", ShowHeader ? "" : " style=\"display:none\"");
            foreach (HGDataColumn column in visible)
            {
                writer.Write("<th{0}{1}>", ClassAttribute(column), StyleAttribute(column));
                HGMultiColumnData multi = column as HGMultiColumnData;
                if (multi != null && multi.HeaderItems != null && multi.ShowMultipleHeaderItems)
                {
                    foreach (HGMultiColumnData.HGMultiHeaderItem header in multi.HeaderItems)
                        RenderHeader(writer, header.HeaderText, header.Sortable && !string.IsNullOrEmpty(header.SortAsc), header.SortAsc, header.SortDesc, header.SortDefault ?? header.SortAsc);
                }
                else
                    RenderHeader(writer, column.HeaderText, column.SortingEnabled, column.SortOrderAsc, column.SortOrderDesc, column.SortOrderDefault);
                writer.Write("</th>");
                script.Append(column.RenderedJavascriptPre(ClientID));
            }
            writer.Write("</tr></thead><tbody>");
            RenderRows(writer, visible, urlColumn, idColumn, script);
        }

        private void RenderHeader(HtmlTextWriter writer, string text, bool sortable, string asc, string desc, string first)
        {
            if (!sortable)
            {
                writer.Write(text);
                return;
            }
            string next = first;
            if (SortString.Equals(asc, StringComparison.OrdinalIgnoreCase))
                next = desc;
            else if (SortString.Equals(desc, StringComparison.OrdinalIgnoreCase))
                next = asc;
            writer.Write("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, "sort:" + next)), text);
            string arrow = SortString.Equals(asc, StringComparison.OrdinalIgnoreCase) ? SortUpImg
                : SortString.Equals(desc, StringComparison.OrdinalIgnoreCase) ? SortDownImg : null;
            if (!string.IsNullOrEmpty(arrow))
                writer.Write(" <img src=\"{0}\" alt=\"\" />", HttpUtility.HtmlAttributeEncode(arrow));
        }

        private void RenderRows(HtmlTextWriter writer, List<HGDataColumn> visible, HGUrlColumn urlColumn, HGCheckBoxColumn idColumn, StringBuilder script)
        {
            for (int rowNum = 0; rowNum < rows.Count; rowNum++)
            {
                object item = rows[rowNum];
                string rowClass = (rowNum % 2 == 1 ? "alt " : "") + (FlagsColumn != null ? FlagsColumn.RowClasses(item) : "");
                writer.Write("<tr class=\"{0}\"", rowClass.Trim());
                string rowId = idColumn != null ? idColumn.RowId(item) : rowNum.ToString(CultureInfo.InvariantCulture);
                writer.Write(" data-id=\"{0}\"", HttpUtility.HtmlAttributeEncode(rowId));
                if (urlColumn != null && !IsStaticGrid)
                {
                    string url = urlColumn.GetUrl(item);
                    writer.Write(" data-url=\"{0}\"", HttpUtility.HtmlAttributeEncode(url));
                    // A click's preview shows the preview column's page, a double click the row's own.
                    if (PreviewUrlColumn != null && PreviewUrlColumn != urlColumn)
                        writer.Write(" data-preview=\"{0}\"", HttpUtility.HtmlAttributeEncode(PreviewUrlColumn.GetUrl(item)));
                    if (!string.IsNullOrEmpty(DoubleClickCallback))
                        writer.Write(" ondblclick=\"{0}\"", HttpUtility.HtmlAttributeEncode(DoubleClickCallback + "('" + HttpUtility.JavaScriptStringEncode(url) + "', '" + HttpUtility.JavaScriptStringEncode(rowId) + "');"));
                    else
                        writer.Write(" ondblclick=\"{0}\"", HttpUtility.HtmlAttributeEncode("location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';"));
                }
                writer.Write(">");
                foreach (HGDataColumn column in visible)
                {
                    writer.Write("<td{0}>", ClassAttribute(column));
                    writer.Write(column.RenderedString(item, ClientID, rowNum));
                    writer.Write("</td>");
                    script.Append(column.RenderedJavascript(item, ClientID, rowNum));
                }
                writer.Write("</tr>");
            }
            writer.Write("</tbody></table>");

            foreach (HGDataColumn column in visible)
                script.Append(column.RenderedJavascriptPost(ClientID));
            if (script.Length > 0 && Page != null)
                ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), ClientID + "_columns", script.ToString(), true);
        }

        private static string ClassAttribute(HGDataColumn column)
        {
            string css = column.CssClass;
            if (column.NoWrap)
                css = (css + " nowrap").Trim();
            if (column.HorizontalAlign != HorizontalAlign.NotSet)
                css = (css + " align" + column.HorizontalAlign.ToString().ToLowerInvariant()).Trim();
            return string.IsNullOrEmpty(css) ? string.Empty : " class=\"" + HttpUtility.HtmlAttributeEncode(css) + "\"";
        }

        private static string StyleAttribute(HGDataColumn column)
        {
            StringBuilder style = new StringBuilder();
            if (!column.MinWidth.IsEmpty && column.MinWidth.Value > 0)
                style.Append("min-width:" + column.MinWidth + ";");
            if (!column.MaxWidth.IsEmpty && column.MaxWidth.Value > 0)
                style.Append("max-width:" + column.MaxWidth + ";");
            if (!column.Width.IsEmpty && column.Width.Value > 0)
                style.Append("width:" + column.Width + ";");
            return style.Length == 0 ? string.Empty : " style=\"" + style + "\"";
        }

        /// <summary>
        /// "sort:EXPR" sets the sort and raises SortChanged, "drop:FOLDER" raises DragDropped,
        /// "regenerate" raises RegenerateGrid.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            eventArgument = eventArgument ?? string.Empty;
            if (eventArgument.StartsWith("sort:"))
            {
                SortString = eventArgument.Substring(5);
                if (SortChanged != null)
                    SortChanged(this, new SortChangedEventArgs(SortString));
            }
            else if (eventArgument.StartsWith("drop:"))
            {
                if (DragDropped != null)
                    DragDropped(this, new DragDropEventArgs(eventArgument.Substring(5)));
            }
            else if (eventArgument == "regenerate")
            {
                if (RegenerateGrid != null)
                    RegenerateGrid(this, EventArgs.Empty);
            }
        }
    }
}
