/*
 * Shows the signed-in user's own mail statistics for a chosen date range in a one-row grid. On the
 * first request Page_Load fills the two calendars with the last seven days. The report button then
 * runs GenerateDataGrid, which checks the dates through VerifyDates and asks
 * RemoteWrapper.StatSearch for the user's totals. It builds a DataTable holding both raw and
 * friendly values and hands it to DisplayDataGrid for binding. SetLinks relabels the grid headers
 * on every load, and SortString keeps the sort expression in view state, adding or dropping a desc
 * suffix when the same column is chosen again.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.Controls;

using EvbeDex.ZallaLio;

using RenbeRix;
using RenbeRix.UserControls;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

namespace RenbeRix.Main
{
    /// <summary>
    /// Summary description for frmMyStatistics.
    /// </summary>
    public class frmMyStatistics : CustomPage
    {

        /* replace all page-specific text with these variables so we */
        /* extract all text at once */
        private const string PAGE_ReceivedMessages = "ReceivedMessages";
        private const string PAGE_SentMessages = "SentMessages";

        private const string PAGE_BandwidthReceived = "BandwidthReceived";
        private const string PAGE_BandwidthSent = "BandwidthSent";

        /// <summary>
        /// Also used as a DataTable column name in both GenerateDataGrid overloads, so changing
        /// this value renames that column as well as the header lookup key.
        /// </summary>
        private const string PAGE_SpaceUsed = "SpaceUsed";

        private const string PAGE_ErrorInvalidDates = "ErrorInvalidDates";
        private const string PAGE_ErrorDateInFuture = "ErrorDateInFuture";

        protected System.Web.UI.WebControls.Label lblAltMenu;
        protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;
        protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
        protected System.Web.UI.WebControls.DropDownList SortList;
        protected System.Web.UI.WebControls.CheckBox SortDescendingCheck;
        protected RenbeRix.UserControls.SkinTextImageButton GetReportButton;
        protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle2;
        protected RenbeRix.UserControls.PopupCalendar calStartDate;
        protected RenbeRix.UserControls.PopupCalendar calEndDate;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;

        /// <summary>
        /// DisplayDataGrid switches this table visible after each bind.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTable UserStatsTable;


        private System.Drawing.Size chartSize;

        /// <summary>
        /// SetLinks runs before the postback check, so the headers are assigned on every request.
        /// The default range is set only on the first request so that a postback keeps the dates
        /// the user picked; on a day D the fields start as D minus seven days through D, in the
        /// server's short date format.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {

            SetLinks();

            if (!IsPostBack)
            {
                calEndDate.DateValue = DateTime.Now.Date.ToShortDateString();
                calStartDate.DateValue = DateTime.Now.Date.AddDays(-7).ToShortDateString();
            }
        }

        // ============================================================    
        /// <summary>
        /// SetLinks
        /// </summary>
        public void SetLinks()
        {

            HoverGridResults.Columns[0].HeaderText = PageString(PAGE_ReceivedMessages);
            HoverGridResults.Columns[1].HeaderText = PageString(PAGE_SentMessages);
            HoverGridResults.Columns[2].HeaderText = PageString(PAGE_BandwidthReceived);
            HoverGridResults.Columns[3].HeaderText = PageString(PAGE_BandwidthSent);
            HoverGridResults.Columns[4].HeaderText = PageString(PAGE_SpaceUsed);


        }

        // ============================================================  
        /// <summary>
        /// VerifyDates
        /// </summary>
        private bool VerifyDates()
        {
            // Both calendar strings go through DateTime.Parse under the current culture; an empty
            // or unparsable value lands in the catch, sets ResultFailure and reports failure.
            DateTime dtStart, dtEnd;
            try
            {
                dtStart = DateTime.Parse(this.calStartDate.DateValue);
                dtEnd = DateTime.Parse(this.calEndDate.DateValue);
            }
            catch
            {
                this.ResultFailure = GlobalString("@ErrorNoDates");
                return false;
            }

            // A reversed range is repaired rather than rejected: the calendars are rewritten in
            // order, so callers that read them afterward get the corrected values. For example,
            // start on the 20th and end on the 10th becomes start on the 10th and end on the 20th.
            if (dtStart > dtEnd)
            {
                this.calStartDate.DateValue = dtEnd.ToShortDateString();
                this.calEndDate.DateValue = dtStart.ToShortDateString();
                DateTime dtTmp = dtStart;
                dtStart = dtEnd;
                dtEnd = dtTmp;
            }

            // Parsed dates carry a midnight time, so an end date of today passes and only a later
            // day fails here.
            if (dtEnd > DateTime.Now)
            {
                this.ResultFailure = GlobalString("@ErrorDateInFuture");
                return false;
            }

            return true;
        }

        // ============================================================    
        private void GenerateDataGrid()
        {
            long lTotBytesRecv = 0;
            long lTotBytesSent = 0;
            long lTotMsgsRecv = 0;
            long lTotMsgsSent = 0;
            long lTotSpaceUsed = 0;

            StatisticData sd;
            DataRow row;
            DataTable dt;

            // Must run before the calendars are read below, since VerifyDates may have swapped
            // them into order.
            if (!VerifyDates())
                return;

            // The query covers whole days: the end is pushed to the last millisecond of the end
            // date, so an end of the 10th becomes the 10th at 23:59:59.999. The user's address is
            // built as userName@domain.
            sd = RemoteWrapper.StatSearch(Global.CurrentUser, Global.CurrentUser.userName+"@"+Global.CurrentUser.domain,
                Convert.ToDateTime(this.calStartDate.DateValue),
                DateTime.Parse(this.calEndDate.DateValue).AddDays(1).AddMilliseconds(-1));

            dt = new DataTable("DomainStatistics");
            dt.Columns.Add("Email", typeof(string));
            dt.Columns.Add("BytesReceived", typeof(long));
            dt.Columns.Add("BytesReceivedFriendly", typeof(string));
            dt.Columns.Add("BytesSent", typeof(long));
            dt.Columns.Add("BytesSentFriendly", typeof(string));
            dt.Columns.Add("MessagesReceived", typeof(long));
            dt.Columns.Add("MessagesSent", typeof(long));
            dt.Columns.Add(PAGE_SpaceUsed, typeof(long));
            dt.Columns.Add("SpaceUsedFriendly", typeof(string));

            // The column was added as Email; DataTable column lookup ignores case, so this indexer
            // reaches it.
            row = dt.NewRow();
            row["email"] = Global.CurrentUser.userName+"@"+Global.CurrentUser.domain;
            row["BytesReceived"] = sd.BytesReceived;
            // Each byte count is stored twice: the long for sorting, and a text form from
            // Utility.GetStatsString labelled with the global KB string for display.
            row["BytesReceivedFriendly"] = Utility.GetStatsString(sd.BytesReceived, GlobalString(GLOBAL_KB));
            row["BytesSent"] = sd.BytesSent;
            row["BytesSentFriendly"] = Utility.GetStatsString(sd.BytesSent, GlobalString(GLOBAL_KB));
            row["MessagesReceived"] = sd.MessagesReceived;
            row["MessagesSent"] = sd.MessagesSent;
            row[PAGE_SpaceUsed] = sd.Size;
            row["SpaceUsedFriendly"] = Utility.GetStatsString(sd.Size, GlobalString(GLOBAL_KB));
            dt.Rows.Add(row);

            lTotBytesRecv += sd.BytesReceived;
            lTotBytesSent += sd.BytesSent;
            lTotMsgsRecv += sd.MessagesReceived;
            lTotMsgsSent += sd.MessagesSent;
            lTotSpaceUsed += sd.Size;

            DisplayDataGrid(dt);
        }


        /// <summary>
        /// Builds the same single-row table as the parameterless overload.
        /// </summary>
        private void GenerateDataGrid(string colName)
        {
            long lTotBytesRecv = 0;
            long lTotBytesSent = 0;
            long lTotMsgsRecv = 0;
            long lTotMsgsSent = 0;
            long lTotSpaceUsed = 0;

            StatisticData sd;
            DataRow row;
            DataTable dt;

            if (!VerifyDates())
                return;

            sd = RemoteWrapper.StatSearch(Global.CurrentUser, Global.CurrentUser.userName+"@"+Global.CurrentUser.domain,
                Convert.ToDateTime(this.calStartDate.DateValue),
                DateTime.Parse(this.calEndDate.DateValue).AddDays(1).AddMilliseconds(-1));

            dt = new DataTable("DomainStatistics");
            dt.Columns.Add("Email", typeof(string));
            dt.Columns.Add("BytesReceived", typeof(long));
            dt.Columns.Add("BytesReceivedFriendly", typeof(string));
            dt.Columns.Add("BytesSent", typeof(long));
            dt.Columns.Add("BytesSentFriendly", typeof(string));
            dt.Columns.Add("MessagesReceived", typeof(long));
            dt.Columns.Add("MessagesSent", typeof(long));
            dt.Columns.Add(PAGE_SpaceUsed, typeof(long));
            dt.Columns.Add("SpaceUsedFriendly", typeof(string));

            row = dt.NewRow();
            row["email"] = Global.CurrentUser.userName+"@"+Global.CurrentUser.domain;
            row["BytesReceived"] = sd.BytesReceived;
            row["BytesReceivedFriendly"] = Utility.GetStatsString(sd.BytesReceived, GlobalString(GLOBAL_KB));
            row["BytesSent"] = sd.BytesSent;
            row["BytesSentFriendly"] = Utility.GetStatsString(sd.BytesSent, GlobalString(GLOBAL_KB));
            row["MessagesReceived"] = sd.MessagesReceived;
            row["MessagesSent"] = sd.MessagesSent;
            row[PAGE_SpaceUsed] = sd.Size;
            row["SpaceUsedFriendly"] = Utility.GetStatsString(sd.Size, GlobalString(GLOBAL_KB));
            dt.Rows.Add(row);

            lTotBytesRecv += sd.BytesReceived;
            lTotBytesSent += sd.BytesSent;
            lTotMsgsRecv += sd.MessagesReceived;
            lTotMsgsSent += sd.MessagesSent;
            lTotSpaceUsed += sd.Size;

            DisplayDataGrid(dt);
        }

        // ============================================================    
        private void DisplayDataGrid(DataTable Table)
        {
            // An empty table gets one blank row, so the grid still renders a row rather than
            // nothing.
            if (Table.Rows.Count == 0)
                Table.Rows.Add(Table.NewRow());

            this.HoverGridResults.DataSource = Table;
            this.HoverGridResults.DataBind();
            this.UserStatsTable.Visible = true;
        }



        #region Properties

        // ============================================================
        /// <summary>
        /// SortString
        /// </summary>
        private string SortString
        {
            // Falls back to the email column when nothing has been stored yet.
            get
            {
                object o = ViewState["__SortName"];
                if (o != null)
                    return (string)o;
                return "email";
            }
            set
            {
                // A repeat of the current expression, compared ignoring case, is stored with a
                // desc suffix. If email is stored, setting Email stores Email desc. Setting Email
                // again compares unequal to Email desc and stores Email, so repeated clicks
                // alternate.
                if (string.Compare(value, this.SortString, true) == 0)
                    ViewState["__SortName"] = (value + " desc");
                else
                    ViewState["__SortName"] = value;
            }
        }


        // ============================================================
        /// <summary>
        /// CurrentPage
        /// </summary>
        private int CurrentPage
        {
            get
            {
                // Unboxes straight from view state, so the setter must have run earlier for this
                // page's view state; a missing entry makes the cast throw NullReferenceException.
                return (int)ViewState["__PageNum"];
            }
            set
            {
                ViewState["__PageNum"] = value;
            }
        }

        #endregion



        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The handlers are wired by InitializeComponent before base.OnInit, so they are in
            // place before the Load event fires.
            AttachEvents();
            base.OnInit(e);
        }

        /// <summary>
        /// AttachEvents
        /// </summary>
        private void AttachEvents()
        {
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.GetReportButton.Click += new System.EventHandler(this.GetReportButton_Click);
            /* Title setup */
            this.Title = "[$TITLE]";
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void HoverGridResults_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
        {
            // The new sort is stored first so that the toggle in SortString compares against the
            // previous value; the report is then rebuilt.
            this.SortString = e.SortExpression;
            this.GenerateDataGrid(e.SortExpression);
        }

        private void GetReportButton_Click(object sender, EventArgs e)
        {
            // Each click reruns date validation and the remote query; nothing from an earlier
            // report is reused.
            GenerateDataGrid();
        }



    }
}
