/*
 * Builds a per-user disk-space report for the current user's domain, shown as a grid and a bar
 * chart. On the first request Page_Load fills the sort list and hides the report. When the report
 * button is clicked, GenerateDataGrid fetches user statistics from the remote service and
 * GetDataTable turns them into rows plus a running total. BindToDataTable then sorts the rows by
 * the chosen option, draws the chart from them, binds the grid and fills or clears its footer.
 * Sort state for column-header sorting is kept in ViewState under a key built from the grid's ID.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;
using ZallaLio.RemoteInterface.DataClasses;

using RenbeRix.HelperClasses;

namespace RenbeRix.DomainAdmin
{
    public class frmDomainDiskSpace : CustomPage
    {
        /// <summary>
        /// Keys passed to PageString for localized text; PAGE_SpaceUsed also names the Int64 column
        /// that GetDataTable creates and that the chart and the "spaceused desc" sort option refer
        /// to.
        /// </summary>
        private const string PAGE_SpaceUsed = "SpaceUsed";
        private const string PAGE_Rank = "Rank";
        private const string PAGE_UserName = "UserName";
        private const string PAGE_Total = "Total";
        #region Controls
        protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
        protected RenbeRix.UserControls.SkinTextImageButton GetReportButton;
        protected System.Web.UI.WebControls.DropDownList SortList;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected System.Web.UI.WebControls.Image imgUserChart;
        protected EvbeDex.Web.Controls.HoverGrid HoverGridUser;
        
        #endregion
        protected System.Web.UI.HtmlControls.HtmlTable UserStatsTable;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected HtmlTableCell UserChartCell;

        public frmDomainDiskSpace()
        {
            SkinPart = "Standard";
        }


        #region Page Population

        #region Page Events

        /// <summary>
        /// SetLinks runs on every request before the postback check, so the grid headers are
        /// localized on postbacks too; the list setup and hiding happen only on the first load.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            SetLinks();
            if (!IsPostBack)
            {
                imgUserChart.Visible = false;
                // The item values are sort expressions, not display text: "title" and "spaceused
                // desc" name the Title and SpaceUsed columns built by GetDataTable, and
                // BindToDataTable hands the selected value straight to Utility.SortDataTable.
                SortList.Items.Add(new ListItem(PageString(PAGE_UserName), "title"));
                SortList.Items.Add(new ListItem(PageString(PAGE_SpaceUsed), "spaceused desc"));
                // Index 1 is the "spaceused desc" item, so the default report lists the largest
                // users first.
                SortList.SelectedIndex = 1;
                // The stats table stays hidden until preGenerateChart makes it visible for the
                // user grid.
                UserStatsTable.Visible = false;
            }
        }
        #endregion
        #region Localization
        public void SetLinks()
        {
            HoverGridUser.Columns[0].HeaderText = PageString(PAGE_Rank);
            HoverGridUser.Columns[1].HeaderText = PageString(PAGE_UserName);
            HoverGridUser.Columns[2].HeaderText = PageString(PAGE_SpaceUsed);
        }
        #endregion
        #endregion
        #region Imagemap
        #region Data
        /// <summary>
        /// Only "hovergriduser" (any case, surrounding spaces ignored) loads data. For any other
        /// name stats stays null and the foreach in GetDataTable fails, so callers must pass that
        /// grid name. Returns the summed statistics that also fill the footer.
        /// </summary>
        private StatisticData GenerateDataGrid(string gridName)
        {
            ArrayList stats = null;
            switch (gridName.Trim().ToLower())
            {
                case "hovergriduser":
                    // The window runs from 24 hours before now to 24 hours after now less one
                    // millisecond. For example, a click at 10:00 on day D asks for D-1 10:00
                    // through D+1 09:59:59.999.
                    stats = RemoteWrapper.DomainStatSearchByUser(Global.CurrentUser, Global.CurrentUser.domain, System.Convert.ToDateTime(DateTime.Now.AddDays(-1)), System.Convert.ToDateTime(System.DateTime.Now).AddDays(1).AddMilliseconds(-1));
                    break;
            }
            StatisticData totals;
            DataTable data = GetDataTable(stats, out totals);
            BindToDataTable(gridName, data, totals, GetSortString(gridName));
            return totals;
        }
        /// <summary>
        /// The row count is taken before the placeholder row is added, so the footer and visibility
        /// choice below depend on the real data and not on the padded table.
        /// </summary>
        private void BindToDataTable(string gridName, DataTable data, StatisticData total, string sortString)
        {
            string sortBy = SortList.SelectedValue;
            int rows = data.Rows.Count;
            if (rows == 0)
                data.Rows.Add(data.NewRow());
            // Sorting uses the value of the SortList drop-down, for example "spaceused desc".
            data = Utility.SortDataTable(data, sortBy);
            preGenerateChart(gridName, data, sortBy);
            DataGrid dg = GetGridByName(gridName.ToLower());
            dg.DataSource = data;
            // With real rows the footer gets the total and the grid is shown; with none the footer
            // is cleared and the grid hidden, though it is still bound to the one-row placeholder
            // table.
            if (rows > 0)
            {
                SetFooter(dg, total);
                dg.Visible = true;
            }
            else
            {
                ClearFooter(dg);
                dg.Visible = false; ;
            }
            dg.DataBind();
        } 
        #endregion
        /// <summary>
        /// Callback handed to ChartHelper.GenerateBarChart to adjust the chart before rendering. It
        /// casts the first series to a bar series, so the template must put a bar series at index
        /// 0. It shows values with two decimals, hides data labels, sets the margins and paints the
        /// background in ChartBackgroundColor.
        /// </summary>
        protected void SetCustomChartProperties(Nevron.NChartServer.NChartServerControl chartcontrol, Nevron.NChart.NChart chart)
        {
            Nevron.NChart.NBarSeries barSeries = (Nevron.NChart.NBarSeries)chart.Series[0];
            barSeries.Values.ValueFormat.Format = Nevron.Utility.ValueFormat.TwoFractions;
            barSeries.DataLabels.Mode = Nevron.NChart.DataLabelsMode.None;
            chart.Margins = new Rectangle(15, 10, 75, 80);
            chartcontrol.Background.FillEffect.SetSolidColor(ColorTranslator.FromHtml(CustomPage.ChartBackgroundColor));
        }
        private void preGenerateChart(string gridName, DataTable data, string sortString)
        {
            // Any exception from chart generation is swallowed. Because UserStatsTable is made
            // visible before the chart call, a failure leaves the table shown while imgUserChart
            // keeps the hidden state set by GetReportButton_Click.
            try
            {
                EvbeDex.Web.ChartHelper.BarChartTemplate template = EvbeDex.Web.ChartHelper.BarChartTemplate.Heavy3D;
                switch (gridName.Trim().ToLower())
                {
                    case "hovergriduser":
                        UserStatsTable.Visible = true;
                        // Builds a Heavy3D bar chart as a jpg from the sorted table, using "rank"
                        // for the plot labels and "spaceused" for the values, limited to the first
                        // 10 entries in the current sort order, and points the image at the
                        // returned URL.
                        imgUserChart.ImageUrl = EvbeDex.Web.ChartHelper.GenerateBarChart(
                            // main parameters
                            template,
                            GLOBALDATA_ReportChartSize,
                            // datasource
                            data,
                            // data labels for plot and value
                            "rank",
                            "spaceused",
                            // number of entries to show
                            10,
                            new EvbeDex.Web.ChartHelper.SetCustomChartProperties(SetCustomChartProperties),
                            "jpg");
                        imgUserChart.Visible = true;
                        break;
                    default:
                        break;

                }

            }
            catch { }
        }
        /// <summary>
        /// Used when there are no rows: it hides the first (rank) column and blanks all three
        /// footers, so a total from an earlier report is not shown.
        /// </summary>
        private void ClearFooter(DataGrid grid)
        {
            grid.Columns[0].Visible = false;
            grid.Columns[0].FooterText = "";
            grid.Columns[1].FooterText = "";
            grid.Columns[2].FooterText = "";
        }
        private void SetFooter(DataGrid grid, StatisticData total)
        {
            int col = 0;
            grid.Columns[col++].FooterText = "";
            grid.Columns[col++].FooterText = GlobalString("@Total");
            grid.Columns[col].FooterText = Utility.GetStatsString(total.Size, GlobalString(GLOBAL_KB));
        }

        #region Sortable Columns
        /// <summary>
        /// Reads the per-grid sort expression from ViewState, using the key "__SortString-" plus
        /// the lowercased grid name. A missing or empty entry yields "title".
        /// </summary>
        private string GetSortString(string gridName)
        {
            object val = ViewState["__SortString-" + gridName.ToLower()];
            if (val != null && val.ToString() != string.Empty)
                return (string)val;
            return "title";
        }
        /// <summary>
        /// Toggles the sort direction when the same expression is chosen twice. Starting from the
        /// default "title", clicking "Title" stores "Title desc"; clicking "Title" again compares
        /// against "title desc", finds no match and stores "Title".
        /// </summary>
        private void SetSortString(string gridName, string val)
        {
            if (GetSortString(gridName).ToLower() == val.ToLower())
                ViewState["__SortString-" + gridName.ToLower()] = val + " desc";
            else
                ViewState["__SortString-" + gridName.ToLower()] = val;
        }
        #endregion
        /// <summary>
        /// Maps a grid name to its control, matching case-insensitively after trimming; unknown
        /// names return null.
        /// </summary>
        private DataGrid GetGridByName(string name)
        {
            switch (name.Trim().ToLower())
            {
                case "hovergriduser":
                    return HoverGridUser;
            }
            return null;
        }
        private void GenerateDataGrids()
        {
            GenerateDataGrid("hovergriduser");
        }
        /// <summary>
        /// Creates one row per UserStatistics entry with the columns Title, SpaceUsed (raw size)
        /// and SpaceUsedFriendly (formatted text), and adds every entry's StatData into totals. An
        /// empty collection gives an empty table and a fresh StatisticData total.
        /// </summary>
        private DataTable GetDataTable(ICollection stats, out StatisticData totals)
        {
            DataTable ret = new DataTable("data");
            ret.Columns.Add("Title", typeof(string));
            ret.Columns.Add(PAGE_SpaceUsed, typeof(Int64));
            ret.Columns.Add("SpaceUsedFriendly", typeof(string));
            StatisticData rettotals = new StatisticData();

            foreach (UserStatistics entry in stats)
            {
                DataRow row = ret.NewRow();
                // The title is the part of the email before the first '@'; an address with no '@'
                // is used whole.
                SetDataRow(row, entry.Email.Split('@')[0], entry.StatData);
                ret.Rows.Add(row);
                rettotals += entry.StatData;
            }
            totals = rettotals;
            return ret;
        }
        private void SetDataRow(DataRow row, string title, StatisticData data)
        {
            row["Title"] = title;
            row[PAGE_SpaceUsed] = data.Size;
            row["SpaceUsedFriendly"] = Utility.GetStatsString(data.Size, GlobalString(GLOBAL_KB));
        }
        #endregion
        #region DataGrid Sorting
        /// <summary>
        /// Uses the grid's control ID as the name, so the ID must match a name GenerateDataGrid and
        /// GetGridByName accept. It records the toggled sort expression and then rebuilds that
        /// grid.
        /// </summary>
        private void dgOutput_SortCommand(object sender, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
        {
            string gridname = ((DataGrid)sender).ID; ;
            SetSortString(gridname, e.SortExpression);
            GenerateDataGrid(gridname);
        }
        #endregion
        #region UI Controls
        /// <summary>
        /// Gives the table cell holding the chart the same color that SetCustomChartProperties uses
        /// for the chart background.
        /// </summary>
        private void frmDomainStatistics_PreRender(object sender, System.EventArgs e)
        {
            UserChartCell.BgColor = CustomPage.ChartBackgroundColor;
        }
        #endregion
        #region Post/Get Handling

        #region GET

        /// <summary>
        /// Hides the chart first so it only reappears if preGenerateChart produces a new image for
        /// this request.
        /// </summary>
        private void GetReportButton_Click(object sender, System.EventArgs e)
        {
            imgUserChart.Visible = false;
            GenerateDataGrids();
        }


        #endregion
        #endregion

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.GetReportButton.Click += new System.EventHandler(this.GetReportButton_Click);
            this.Title = "[$TITLE]";
            this.Load += new System.EventHandler(this.Page_Load);
            

        }
        #endregion
    }
}
