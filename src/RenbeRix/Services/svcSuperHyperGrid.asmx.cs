using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Script.Services;
using System.Web.Services;
using EvbeDex.Common.Attributes;
using EvbeDex.HyperControls;

namespace RenbeRix.Services
{
    /// <summary>
    /// Further windows of rows for a SuperHyperGrid. The grid's WebServiceKey names the page (or
    /// user control) class that built it; that class holds the static pair the grid was built
    /// with: GenerateGrid(SuperHyperGrid, bool isCallback, string sessionKey) sets the columns,
    /// GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int low,
    /// int high) gives the rows of the window from what the page keeps in the session.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [GenerateScriptType(typeof(SuperHyperData))]
    [ScriptService]
    [WebServiceNoDocument]
    public class svcSuperHyperGrid : WebService
    {
        /// <summary>
        /// The rows startRow to endRow of the grid of webServiceKey kept under sessionKey, or
        /// null when no page of that name serves a grid. A dirtyKey equal to the data's last
        /// update still gets the rows; the client compares dirtyKey itself.
        /// </summary>
        [WebMethod(true)]
        public SuperHyperData GetData(string webServiceKey, string sessionKey, int startRow, int endRow)
        {
            Type page = FindGridType(webServiceKey);
            MethodInfo source = page == null ? null : DataSourceMethod(page);
            if (source == null)
                return null;

            SuperHyperGrid grid = new SuperHyperGrid();
            MethodInfo generate = page.GetMethod("GenerateGrid", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(SuperHyperGrid), typeof(bool), typeof(string) }, null);
            if (generate != null)
                generate.Invoke(null, new object[] { grid, true, sessionKey });

            object[] args = { sessionKey, 0, 0L, Math.Max(0, startRow), Math.Max(0, endRow) };
            IEnumerable items = (IEnumerable)source.Invoke(null, args);

            SuperHyperData data = new SuperHyperData();
            data.totalRows = (int)args[1];
            data.dirtyKey = ((long)args[2]).ToString();
            data.rows = BuildRows(grid, items, Math.Max(0, startRow));
            data.checkedRows = new string[0];

            MethodInfo label = page.GetMethod("GetLabelText", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (label != null)
                data.labelText = (string)label.Invoke(null, new object[] { sessionKey });
            return data;
        }

        private static SuperHyperRow[] BuildRows(SuperHyperGrid grid, IEnumerable items, int firstRow)
        {
            foreach (HGDataColumn column in grid.Columns)
                column.HGGrid = grid;
            List<HGDataColumn> visible = grid.Columns.Where(c => c.Visible && !(c is HGUrlColumn)).ToList();
            HGUrlColumn urlColumn = grid.DoubleClickUrlColumn ?? grid.Columns.OfType<HGUrlColumn>().FirstOrDefault();
            HGCheckBoxColumn idColumn = grid.Columns.OfType<HGCheckBoxColumn>().FirstOrDefault();

            List<SuperHyperRow> rows = new List<SuperHyperRow>();
            int rowNum = firstRow;
            if (items != null)
            {
                foreach (object item in items)
                {
                    SuperHyperRow row = new SuperHyperRow();
                    row.rowNumber = rowNum;
                    row.uid = idColumn != null ? idColumn.RowId(item) : rowNum.ToString();
                    row.columns = visible.Select(c => new SuperHyperColumn { v = c.RenderedString(item, grid.ClientID, rowNum), c = c.CssClass }).ToArray();
                    row.urls = urlColumn != null ? new[] { urlColumn.GetUrl(item) } : new string[0];
                    rows.Add(row);
                    rowNum++;
                }
            }
            return rows.ToArray();
        }

        private static MethodInfo DataSourceMethod(Type page)
        {
            return page.GetMethod("GetGridDataSource", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string), typeof(int).MakeByRefType(), typeof(long).MakeByRefType(), typeof(int), typeof(int) }, null);
        }

        /// <summary>
        /// The class of this assembly named webServiceKey that has the static
        /// GetGridDataSource(string, out int, out long, int, int).
        /// </summary>
        private static Type FindGridType(string webServiceKey)
        {
            if (string.IsNullOrEmpty(webServiceKey))
                return null;
            return typeof(svcSuperHyperGrid).Assembly.GetTypes().FirstOrDefault(t => t.Name == webServiceKey && t.Namespace != null && t.Namespace.StartsWith("RenbeRix")
                && DataSourceMethod(t) != null);
        }
    }
}
