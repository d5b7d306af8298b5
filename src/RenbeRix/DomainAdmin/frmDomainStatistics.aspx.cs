/*
 * Builds a domain mail-statistics report page for a chosen date range. Clicking the report button
 * checks the dates, then fills the user, alias and other grids, each from its own remote query,
 * and draws a bar chart for each. The three grid totals then become the rows of a fourth totals
 * grid. Each grid's sort column is kept in ViewState under a per-grid key. Clicking a column
 * header stores the new sort and rebuilds only that grid.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;

using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

namespace RenbeRix.DomainAdmin
{
    public class frmDomainStatistics : CustomPage
    {
        protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
        protected System.Web.UI.WebControls.LinkButton btnGetReport;
        protected RenbeRix.UserControls.CalendarDropDown calStartDate;
        protected RenbeRix.UserControls.CalendarDropDown calEndDate;
        protected System.Web.UI.WebControls.DataGrid dgAliasStats;
        protected System.Web.UI.WebControls.DataGrid dgUserStats;
        protected System.Web.UI.WebControls.DataGrid dgOtherStats;
        protected System.Web.UI.WebControls.DataGrid dgTotals;
        protected System.Web.UI.WebControls.Label lblUserChart;
        protected System.Web.UI.WebControls.Label lblAliasChart;
        protected System.Web.UI.WebControls.Label lblOtherChart;
        protected System.Web.UI.WebControls.Label lblTotalChart;
        protected System.Web.UI.WebControls.Label lblAltMenu;

        /// <summary>
        /// Width and height passed to every bar chart this page draws.
        /// </summary>
        private System.Drawing.Size chartSize { get { return GLOBALDATA_ReportChartSize; } }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // The menu is rebuilt on every request, postbacks included; only the defaults below
            // are limited to the first load.
            RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu( WinXpMenu, this, ref lblAltMenu );
            if ( !IsPostBack )
            {
                Title = "Domain Statistics";
                TipText = "The Domain Statistics page allows you to view mail usage by user. This information can be used to see abuse or usage trends for particular users or for the domain in general. In some cases, the domain admin can use this information to bill customers for excessive usage. Statistics are only calculated for messages sent or received to accounts not on this machine to accurately reflect the bandwidth and usage with outside mail servers.";
                // The default range runs from seven days ago to today, as short date strings in
                // the calendar controls.
                calStartDate.DateValue = ( DateTime.Now.Date.AddDays( -7 ) ).ToShortDateString();
                calEndDate.DateValue = DateTime.Now.Date.ToShortDateString();
                // All grids start hidden until a report is run.
                dgAliasStats.Visible = false;
                dgUserStats.Visible = false;
                dgOtherStats.Visible = false;
                dgTotals.Visible = false;
            }
        }

        /// <summary>
        /// Returns false and sets ErrorText when a date is unparseable or the end lies in the
        /// future; otherwise the range is usable.
        /// </summary>
        private bool VerifyDates()
        {
            DateTime start;
            DateTime end;

            try
            {
                // Any parse failure from either control falls into the catch, so one message
                // covers both fields.
                start = DateTime.Parse( calStartDate.DateValue );
                end = DateTime.Parse( calEndDate.DateValue );
            }
            catch
            {
                ErrorText = "Please provide valid dates or use the calendar to select a date.";
                return false;
            }

            if ( start > end )
            {
                // The swapped dates are written back to the controls as well, because
                // GenerateDataGrid reads the range from the controls, not from these locals.
                calStartDate.DateValue = end.ToShortDateString();
                calEndDate.DateValue = start.ToShortDateString();
                DateTime temp = start;
                start = end;
                end = temp;
            }

            // A date typed without a time parses to midnight, so today's date itself is not later
            // than Now and passes.
            if ( end > DateTime.Now )
            {
                ErrorText = "Please select dates prior to today's date.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Queries one statistics category, binds and charts it, and returns that category's summed
        /// totals. An unrecognised name sets ErrorText and returns null.
        /// </summary>
        private StatisticData GenerateDataGrid( string gridName )
        {
            // Generate datagrid
            ArrayList list;
            switch ( gridName.Trim().ToLower() )
            {
                case "dguserstats":
                    // The end date moves to one millisecond before the next midnight, so the whole
                    // end day is included; an end at midnight becomes 23:59:59.999 on the same
                    // day.
                    list = RemoteWrapper.DomainStatSearchByUser( Global.CurrentUser, Global.CurrentUser.domain, Convert.ToDateTime( calStartDate.DateValue ), Convert.ToDateTime( calEndDate.DateValue ).AddDays( 1 ).AddMilliseconds( -1 ) );
                    break;
                case "dgaliasstats":
                    list = RemoteWrapper.DomainStatSearchByAlias( Global.CurrentUser, Global.CurrentUser.domain, Convert.ToDateTime( calStartDate.DateValue ), Convert.ToDateTime( calEndDate.DateValue ).AddDays( 1 ).AddMilliseconds( -1 ) );
                    break;
                case "dgotherstats":
                    list = RemoteWrapper.DomainStatSearchByOther( Global.CurrentUser, Global.CurrentUser.domain, Convert.ToDateTime( calStartDate.DateValue ), Convert.ToDateTime( calEndDate.DateValue ).AddDays( 1 ).AddMilliseconds( -1 ) );
                    break;
                default:
                    ErrorText = "Cannot generate datagrid: " + gridName;
                    return null;
            }

            // GenerateData
            StatisticData total;
            DataTable data = GetDataTable( list, out total );

            // Bind
            BindToDataTable( gridName, data, total, GetSortString( gridName ) );
            return total;
        }

        /// <summary>
        /// Sorts, charts and binds one grid, then sets its footer and visibility from the real row
        /// count.
        /// </summary>
        private void BindToDataTable( string gridName, DataTable data, StatisticData total, string sortString )
        {
            // Sort
            string sort = sortString.ToLower();
            // Any stored sort other than a title sort is reversed here. A first click on BytesSent
            // stores "BytesSent", which binds as "bytessent desc", largest first. A second click
            // stores "BytesSent desc", which binds ascending.
            if ( !sort.StartsWith( "title" ) )
                sort = SwitchSortOrder( sort );

            // Generate Chart
            int recordCnt = data.Rows.Count;
            if ( recordCnt == 0 )
                data.Rows.Add( data.NewRow() );
            data = Utility.SortDataTable( data, sort );
            preGenerateChart( gridName, data, sort );

            // Bind to data
            DataGrid grid = GetGridByName( gridName.ToLower() );
            grid.DataSource = data;


            // Set Footer
            if ( recordCnt > 0 )
            {
                SetFooter( grid, total );
                grid.Visible = true;
            }
            else
            {
                ClearFooter( grid );
                grid.Visible = false;
            }

            grid.DataBind();
        }

        /// <summary>
        /// Adds or removes a trailing " desc", matching it without regard to case.
        /// </summary>
        private string SwitchSortOrder( string s )
        {
            if ( s.ToLower().EndsWith( " desc" ) )
                return s.Substring( 0, s.Length - 5 );
            else
                return s + " desc";
        }

        /// <summary>
        /// Renders the bar chart for a grid into its label as an img tag. The totals grid has no
        /// case here, so it gets no chart.
        /// </summary>
        private void preGenerateChart( string gridName, DataTable data, string sortString )
        {
            // A title sort gives no numeric column to chart, so the chart uses BytesReceived.
            // Other sorts pass through with any " desc" suffix.
            if ( sortString == "title" )
                sortString = "BytesReceived";

            string uri;
            switch ( gridName.Trim().ToLower() )
            {
                case "dguserstats":
                    // The label is made visible first so that a chart hidden by an earlier failure
                    // can reappear.
                    lblUserChart.Visible = true;
                    try
                    {
                        uri = Charting.GenerateBarChart( data, "User Stats", sortString, chartSize.Width, chartSize.Height );
                    }
                    catch ( Exception )
                    {
                        // Any charting exception becomes an empty URI, which hides the label
                        // instead of failing the page.
                        uri = "";
                    }

                    if ( uri != "" )
                        lblUserChart.Text = "<img src=" + Utility.WebSiteConstants.MailProcessingWebPathNS + "/" + uri + ">";
                    else
                        lblUserChart.Visible = false;
                    break;
                case "dgaliasstats":
                    lblAliasChart.Visible = true;
                    try
                    {
                        uri = Charting.GenerateBarChart( data, "Alias Stats", sortString, chartSize.Width, chartSize.Height );
                    }
                    catch ( Exception )
                    {
                        uri = "";
                    }
                    if ( uri != "" )
                        lblAliasChart.Text = "<img src=" + Utility.WebSiteConstants.MailProcessingWebPathNS + "/" + uri + ">";
                    else
                        lblAliasChart.Visible = false;
                    break;
                case "dgotherstats":
                    lblOtherChart.Visible = true;
                    try
                    {
                        uri = Charting.GenerateBarChart( data, "Other Stats", sortString, chartSize.Width, chartSize.Height );
                    }
                    catch ( Exception )
                    {
                        uri = "";
                    }
                    if ( uri != "" )
                        lblOtherChart.Text = "<img src=" + Utility.WebSiteConstants.MailProcessingWebPathNS + "/" + uri + ">";
                    else
                        lblOtherChart.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Used when a grid has no rows: hides the first column and blanks all seven footer cells,
        /// so the grid must have at least seven columns.
        /// </summary>
        private void ClearFooter( DataGrid grid )
        {
            grid.Columns[0].Visible = false;
            grid.Columns[0].FooterText = "";
            grid.Columns[1].FooterText = "";
            grid.Columns[2].FooterText = "";
            grid.Columns[3].FooterText = "";
            grid.Columns[4].FooterText = "";
            grid.Columns[5].FooterText = "";
            grid.Columns[6].FooterText = "";
        }

        /// <summary>
        /// Footer layout by column index: 0 blank, 1 "Total", 2 bytes received, 3 bytes sent, 4
        /// messages received, 5 messages sent, 6 space used.
        /// </summary>
        private void SetFooter( DataGrid grid, StatisticData total )
        {
            int i = 0;
            grid.Columns[i++].FooterText = "";
            grid.Columns[i++].FooterText = "Total";
            grid.Columns[i++].FooterText = Utility.GetStatsString( total.BytesReceived, GLOBAL_KB );
            grid.Columns[i++].FooterText = Utility.GetStatsString( total.BytesSent, GLOBAL_KB );
            grid.Columns[i++].FooterText = total.MessagesReceived.ToString();
            grid.Columns[i++].FooterText = total.MessagesSent.ToString();
            // The byte and size totals are formatted with GLOBAL_KB, the same way SetDataRow
            // formats each row.
            grid.Columns[i].FooterText = Utility.GetStatsString( total.Size, GLOBAL_KB );

        }

        /// <summary>
        /// Returns the stored sort for a grid, or "title" when none is stored. The lower-cased grid
        /// name keeps the key the same whatever the caller's casing.
        /// </summary>
        private string GetSortString( string gridName )
        {
            object s = ViewState["__SortString-" + gridName.ToLower()];
            if ( s == null || s.ToString() == string.Empty )
                return "title";
            else
                return (string)s;
        }

        /// <summary>
        /// Clicking the column already stored adds " desc"; any other value, including the plain
        /// column after a desc, is stored as given. Repeated clicks on one column therefore
        /// alternate.
        /// </summary>
        private void SetSortString( string gridName, string val )
        {
            if ( GetSortString( gridName ).ToLower() == val.ToLower() )
                ViewState["__SortString-" + gridName.ToLower()] = val + " desc";
            else
                ViewState["__SortString-" + gridName.ToLower()] = val;
        }

        /// <summary>
        /// Maps a grid name to its control without regard to case or surrounding spaces. An unknown
        /// name sets ErrorText and returns null.
        /// </summary>
        private DataGrid GetGridByName( string name )
        {
            switch ( name.Trim().ToLower() )
            {
                case "dguserstats":
                    return dgUserStats;
                case "dgaliasstats":
                    return dgAliasStats;
                case "dgotherstats":
                    return dgOtherStats;
                case "dgtotals":
                    return dgTotals;
                default:
                    ErrorText = string.Format( "Unknown Datagrid: '{0}'", name );
                    return null;
            }
        }

        #region Web Form Designer generated code
        override protected void OnInit( EventArgs e )
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The ItemCreated handlers are attached before base.OnInit runs, alongside the
            // designer wiring.
            AttachEvents();
            base.OnInit( e );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnGetReport.Click += new System.EventHandler( this.btnGetReport_Click );
            this.dgUserStats.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler( this.dgOutput_SortCommand );
            this.dgAliasStats.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler( this.dgOutput_SortCommand );
            this.dgOtherStats.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler( this.dgOutput_SortCommand );
            this.dgTotals.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler( this.dgOutput_SortCommand );
            this.Load += new System.EventHandler( this.Page_Load );

        }

        /// <summary>
        /// Attach events not created by the designer
        /// </summary>
        private void AttachEvents()
        {
            // All four grids share one ItemCreated helper.
            dgAliasStats.ItemCreated += new DataGridItemEventHandler( DataGridHelper.ItemCreatedOuter );
            dgOtherStats.ItemCreated += new DataGridItemEventHandler( DataGridHelper.ItemCreatedOuter );
            dgUserStats.ItemCreated += new DataGridItemEventHandler( DataGridHelper.ItemCreatedOuter );
            dgTotals.ItemCreated += new DataGridItemEventHandler( DataGridHelper.ItemCreatedOuter );
        }
        #endregion

        private void btnGetReport_Click( object sender, System.EventArgs e )
        {
            GenerateDataGrids();
        }

        private void GenerateDataGrids()
        {
            // When the dates fail the check, ErrorText is already set and no grid is touched.
            if ( !VerifyDates() )
                return;

            ArrayList stats = new ArrayList();
            // Each call binds its own grid and returns its totals, which are wrapped here as one
            // summary row. The titles contain no '@', so GetDataTable keeps them whole.
            stats.Add( new UserStatistics( "User Total", GenerateDataGrid( "dguserstats" ) ) );
            stats.Add( new UserStatistics( "Alias Total", GenerateDataGrid( "dgaliasstats" ) ) );
            stats.Add( new UserStatistics( "Misc Total", GenerateDataGrid( "dgotherstats" ) ) );

            StatisticData totals;
            DataTable data = GetDataTable( stats, out totals );
            // The totals grid always binds with "title", which BindToDataTable leaves ascending.
            BindToDataTable( "dgtotals", data, totals, "title" );
        }

        /// <summary>
        /// Builds one row per UserStatistics and adds up their StatisticData with its + operator.
        /// An empty collection gives an empty table and a default total. The column names here are
        /// the values that sort expressions and the chart must use.
        /// </summary>
        private DataTable GetDataTable( ICollection stats, out StatisticData totals )
        {
            DataTable table = new DataTable( "data" );
            table.Columns.Add( "Title", typeof( string ) );
            table.Columns.Add( "BytesReceived", typeof( Int64 ) );
            table.Columns.Add( "BytesReceivedFriendly", typeof( string ) );
            table.Columns.Add( "BytesSent", typeof( Int64 ) );
            table.Columns.Add( "BytesSentFriendly", typeof( string ) );
            table.Columns.Add( "MessagesReceived", typeof( Int64 ) );
            table.Columns.Add( "MessagesSent", typeof( Int64 ) );
            table.Columns.Add( "SpaceUsed", typeof( Int64 ) );
            table.Columns.Add( "SpaceUsedFriendly", typeof( string ) );
            StatisticData runningTotal = new StatisticData();

            foreach ( UserStatistics data in stats )
            {
                DataRow row = table.NewRow();
                // The title is the part of Email before the first '@', or the whole string when it
                // has none.
                SetDataRow( row, data.Email.Split( '@' )[0], data.StatData );
                table.Rows.Add( row );
                runningTotal += data.StatData;
            }

            totals = runningTotal;
            return table;
        }

        /// <summary>
        /// Keeps each raw number, which the sort and chart use, next to a formatted string for
        /// display.
        /// </summary>
        private void SetDataRow( DataRow row, string title, StatisticData data )
        {
            row["Title"] = title;
            row["BytesReceived"] = data.BytesReceived;
            row["BytesReceivedFriendly"] = Utility.GetStatsString( data.BytesReceived, GLOBAL_KB );
            row["BytesSent"] = data.BytesSent;
            row["BytesSentFriendly"] = Utility.GetStatsString( data.BytesSent, GLOBAL_KB );
            row["MessagesReceived"] = data.MessagesReceived;
            row["MessagesSent"] = data.MessagesSent;
            row["SpaceUsed"] = data.Size;
            row["SpaceUsedFriendly"] = Utility.GetStatsString( data.Size, GLOBAL_KB );
        }

        private void dgOutput_SortCommand( object sender, System.Web.UI.WebControls.DataGridSortCommandEventArgs e )
        {

            // The sender's control ID is the grid name, so it must match one of the names
            // GenerateDataGrid and GetGridByName accept.
            string gridName = ( (DataGrid)sender ).ID;
            SetSortString( gridName, e.SortExpression );
            // Only this grid is re-queried and rebound, using the current calendar values.
            // VerifyDates is not called on this path.
            GenerateDataGrid( gridName );

        }





    }
}
