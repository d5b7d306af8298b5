/*
 * Shows the messages in the mail spool and lets the admin delete them, push their delivery, or
 * clear the whole spool. UpdateStoredData fetches up to the chosen number of messages and keeps
 * them in a DataTable in session state. It also keeps the spool's total count there. PopulateSpool
 * sorts a copy of that table by the sort string in view state and binds the grid. Sorting reuses
 * the session table, while Refresh and every completed action fetch the spool again first.
 */
namespace RenbeRix {
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using EvbeDex;
    using EvbeDex.ZallaLio;
    using EvbeDex.ZallaLio.Remoting;
    using RenbeRix.HelperClasses;
    using global::ZallaLio.RemoteInterface.DataClasses;

    public class frmManageSpool : CustomPage {
        protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
        protected System.Web.UI.WebControls.LinkButton btnRefresh;
        protected System.Web.UI.WebControls.DropDownList lstListLength;
        protected System.Web.UI.WebControls.DataGrid dgMessages;
        protected System.Web.UI.WebControls.DropDownList lstRefresh;
        protected System.Web.UI.WebControls.ListBox lbMessages;
        protected System.Web.UI.WebControls.Label lblFileName;
        protected System.Web.UI.WebControls.Label lblIsProcessing;
        protected System.Web.UI.WebControls.Label lblIsWriting;
        protected System.Web.UI.WebControls.Label lblSize;
        protected System.Web.UI.WebControls.Label lblDeliveryAttempts;
        protected System.Web.UI.WebControls.Label lblSuccess;
        protected System.Web.UI.WebControls.Label lblPending;
        protected System.Web.UI.WebControls.LinkButton btnPushMessageDelivery;
        protected System.Web.UI.WebControls.LinkButton btnRemoveMessage;
        protected System.Web.UI.WebControls.Label lblTotalCount;
        protected System.Web.UI.WebControls.LinkButton btnDeselectAll;
        protected System.Web.UI.WebControls.LinkButton btnDoAction;
        protected System.Web.UI.WebControls.LinkButton btnSelectAll;
        protected System.Web.UI.WebControls.DropDownList lstActions;
        protected System.Web.UI.WebControls.LinkButton btnClearAllMessages;

        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            AttachEvents();
            base.OnInit(e);
        }

        private void AttachEvents() {
            this.dgMessages.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(RenbeRix.DataGridHelper.ItemCreatedInner);
        }
		
		#region Web Form Designer generated code

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            this.btnDoAction.Click += new System.EventHandler(this.btnDoAction_Click);
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            this.btnDeselectAll.Click += new System.EventHandler(this.btnDeselectAll_Click);
            this.dgMessages.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.dgMessages_SortCommand);
            this.Load += new System.EventHandler(this.Page_Load);

        }
		#endregion

		/// <summary>
		/// Data is fetched only on the first request; postbacks such as sorting rely on the table
		/// already held in session.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e) {
            RenbeRix.HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);
            
            if(!IsPostBack) {
                //populate the stored data
                this.UpdateStoredData(int.Parse(lstListLength.SelectedValue));

                this.TipText = "From this page you are able to monitor and maintain messages in the spool directory.  In addition, you can " +
                    "monitor the status of your server and possibly force messages to deliver, if necessary.";
                this.Title = "Manage Spool/Queue";
                this.PopulateSpool();
            }
        }

        /// <summary>
        /// Remote delivery reads as "Remote Delivery" while the message is being processed and
        /// "Waiting to retry" otherwise; unlisted statuses become "Unknown".
        /// </summary>
        private string GetMessageStatusFriendlyStr(SpoolMessageData msg) {
            switch(msg.status) {
                case(SpoolMessageStatus.Delay):
                    return "Delay";
                case(SpoolMessageStatus.LocalDelivery):
                    return "Local Delivery";
                case(SpoolMessageStatus.RemoteDelivery):
                    if(msg.isProcessing)
                        return "Remote Delivery";
                    else
                        return "Waiting to retry";
                case(SpoolMessageStatus.SpamCheck):
                    return "Spam Check";
                case(SpoolMessageStatus.Writing):
                    return "Writing";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// With nothing stored, the grid sorts newest first by creation date.
        /// </summary>
        private string SortString {
            get {
                object s = this.ViewState["__SortString"];
                if(s != null)
                    return (string)s;
                else
                    return "creationdate desc";
            }
            set {
                string newString = value.ToLower();
                // Clicking the same column twice flips the direction: stored "from" plus a new
                // "from" gives "from desc", and the next click stores "from" again. From the
                // default, clicking creationdate gives ascending order.
                if(newString == SortString.ToLower() && !newString.EndsWith(" desc")) {
                    this.ViewState["__SortString"] = value + " desc";
                }
                else {
                    this.ViewState["__SortString"] = value;
                }
            }
        }

        private void PopulateSpool() {
            //table is kept with all the values, realtime
            DataTable data = this.StoredData.Copy();
            //sort data
            DataView dv = data.DefaultView;
            // The view is created before the filler row is added, and it still shows that row
            // because a DataView reflects later changes to its table.
            dv.Sort = this.SortString;

            // Counted before any filler row, so an empty spool reports "0 row(s)".
            int c = data.Rows.Count;

            //add a filler row if there is no data
            if(c == 0) {
                DataRow f = data.NewRow();

                data.Rows.Add(f);
            }

            dgMessages.Columns[1].FooterText = c.ToString() + " row(s)";

            //bind and databind
            dgMessages.DataSource = dv;
            dgMessages.DataBind();

            // The server's total spool count can be larger than the rows listed, since the fetch
            // is capped by the list length drop-down.
            this.lblTotalCount.Text = this.TotalSpoolCount.ToString();

            //hide fields if there is no data
            if(c == 0) {
                // For the filler row the checkbox column is hidden and the second cell is blanked
                // so no empty link shows.
                this.dgMessages.Columns[0].Visible = false; //checkboxes
                //hide all links
                ((TableRow)this.dgMessages.Items[0]).Cells[1].Text = "&nbsp;";
            }
        }

        protected SpoolMessageData[] RMDs {
            set { Session["--spool--"] = value; }
            get { return (SpoolMessageData[])Session["--spool--"]; }
        }

        private void btnRefresh_Click(object sender, System.EventArgs e) {
            this.Refresh();
        }

        /// <summary>
        /// Rebinds the data, updates the server info, and updates the datagrids
        /// </summary>
        private void Refresh() {
            // Fetches again with the current list length and then rebuilds the grid, so changes
            // made on the server show up.
            this.UpdateStoredData(System.Convert.ToInt16(this.lstListLength.SelectedValue));

            //and update the datagrids
            this.PopulateSpool();
        }

        /// <summary>
        /// Kept in session state and "0" when unset; lstRefresh_SelectedIndexChanged stores the
        /// chosen value.
        /// </summary>
        protected string RefreshValue {
            set { Session["_-_SpoolRefreshValue"] = value; }
            get {
                object val = Session["_-_SpoolRefreshValue"];
                if(val != null)
                    return(string)val;
                else
                    return "0";
            }
        }

        #region Event Handlers
        private void lstRefresh_SelectedIndexChanged(object sender, System.EventArgs e) {
            this.RefreshValue = lstRefresh.SelectedItem.Value;
        }
        #endregion

        private DataTable StoredData {
            // Session state holds the table between requests, so it is shared by every page
            // request in the same session.
            get { return (DataTable)Session["_-_StoredSpoolData"]; }
            set { Session["_-_StoredSpoolData"] = value; }
        }

        private int TotalSpoolCount {
            // Unboxed directly, so it needs UpdateStoredData to have run earlier in the session.
            get { return (int)Session["_-_TotalSpoolCount"]; }
            set { Session["_-_TotalSpoolCount"] = value; }
        }

        private void UpdateStoredData(int maxLength) {
            SpoolListData messages;

            // The message count is read from the drop-down again.
            messages = RemoteWrapper.GetSpoolMessages(Global.CurrentAdmin, int.Parse(this.lstListLength.SelectedValue));
            SpoolMessageData[] RMDs = messages.messages;

            DataTable data = new DataTable();

		    // Typed raw columns such as timeinspool and size sit beside string "friendly" columns,
		    // so sorting can use the raw values while the grid shows the formatted ones.
		    data.Columns.Add(new DataColumn("creationdate", Type.GetType("System.DateTime")));
		    data.Columns.Add(new DataColumn("timeinspool", Type.GetType("System.TimeSpan")));
            data.Columns.Add(new DataColumn("timeinspoolfriendly", Type.GetType("System.String")));
		    data.Columns.Add(new DataColumn("from", Type.GetType("System.String")));
		    data.Columns.Add(new DataColumn("deliveryattempts", Type.GetType("System.Int32")));
		    data.Columns.Add(new DataColumn("filename", Type.GetType("System.String")));
		    data.Columns.Add(new DataColumn("status", Type.GetType("System.String")));
            data.Columns.Add(new DataColumn("nextdeliveryattempt", Type.GetType("System.DateTime")));
            data.Columns.Add(new DataColumn("nextdeliveryattemptfriendly", Type.GetType("System.String")));            
            data.Columns.Add(new DataColumn("pending", Type.GetType("System.Int32")));
            data.Columns.Add(new DataColumn("size", Type.GetType("System.Int32")));
            data.Columns.Add(new DataColumn("sizefriendly", Type.GetType("System.String")));
            data.Columns.Add(new DataColumn("deliveredratio", Type.GetType("System.String")));
            data.Columns.Add(new DataColumn("completed", Type.GetType("System.Int32")));
            data.Columns.Add(new DataColumn("totalrecipients", Type.GetType("System.Int32")));
            data.Columns.Add(new DataColumn("url", Type.GetType("System.String")));

		    // Taken once so every row's time in spool is measured from the same moment.
		    System.DateTime now = DateTime.Now;
		    foreach(SpoolMessageData smd in RMDs){
		        DataRow r = data.NewRow();
                r["completed"] = smd.completed;
                TimeSpan inSpoolTime = now - smd.creationDate;
                r["timeinspool"] = inSpoolTime;
                // Whole hours, then minutes and seconds: 26 h 5 m 3 s shows as "26:05:03", and the
                // n0 format adds a group separator past 999 hours.
                r["timeinspoolfriendly"] = string.Format("{0:n0}:{1:00}:{2:00}", (int)inSpoolTime.TotalHours, inSpoolTime.Minutes, inSpoolTime.Seconds);
                r["from"] = smd.from;
			    r["creationdate"] = smd.creationDate;
                r["deliveryattempts"] = smd.deliveryAttempts;
                r["filename"] = smd.fileName;
                r["status"] = this.GetMessageStatusFriendlyStr(smd);
                r["nextdeliveryattempt"] = smd.nextDeliveryAttempt;
                // A message still being written gets plain file text instead of a link, and "n/a"
                // for its next attempt.
                if (smd.status == SpoolMessageStatus.Writing) {
                    r["url"] = smd.fileName + ".eml";
                    r["nextdeliveryattemptfriendly"] = "n/a";
                } else {
                    // The link opens the read-mail page in a popup with the spool file name and
                    // prev/next hidden.
                    string linkStr = Utility.WebSiteConstants.VirtualAppPath + "main/MailReadFiles/frmReadMail.aspx?spoolmessage=" + smd.fileName + "&hideprevnext=true";
                    r["url"] = string.Format("<a href=\"#\" onclick=\"javascript:openpopupwotoolbar('{0}', '{2}', 625, 725)\">{1}.eml</a>", linkStr, smd.fileName, Global.ReadMessageWindowTitle);
                    r["nextdeliveryattemptfriendly"] = smd.nextDeliveryAttempt.ToShortDateString() + " " + smd.nextDeliveryAttempt.ToShortTimeString().ToLower();
                }
                r["pending"] = smd.pending;
                r["size"] = smd.size;
                r["sizefriendly"] = Utility.GetStatsString(smd.size, GlobalString(GLOBAL_KB));
                r["totalrecipients"] = smd.TotalRecipients;
                // Delivered over total recipients, for example "2/5".
                r["deliveredratio"] = string.Format("{0}/{1}", smd.completed, smd.TotalRecipients);
			    data.Rows.Add(r);
            }

            // The total from the server is stored with the table for PopulateSpool to show.
            this.StoredData = data;
            this.TotalSpoolCount = messages.messageCount;
        }

        private void dgMessages_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e) {
            // Sorting only reorders the data already in session; it does not fetch the spool
            // again.
            this.SortString = e.SortExpression;
            this.PopulateSpool();
        }

        private void btnSelectAll_Click(object sender, System.EventArgs e) {
            foreach(System.Web.UI.WebControls.DataGridItem i in this.dgMessages.Items) {
                ((System.Web.UI.WebControls.CheckBox)((System.Web.UI.WebControls.TableRow)i).Cells[0].Controls[1]).Checked = true;
            }
        }

        private void btnDeselectAll_Click(object sender, System.EventArgs e) {
            foreach(System.Web.UI.WebControls.DataGridItem i in this.dgMessages.Items) {
                ((System.Web.UI.WebControls.CheckBox)((System.Web.UI.WebControls.TableRow)i).Cells[0].Controls[1]).Checked = false;
            }
        }

        private void btnDoAction_Click(object sender, System.EventArgs e) {

            // Index 0 counts as no selection, so the first entry of the list is never run as an
            // action.
            if(this.lstActions.SelectedIndex <= 0) {
                this.ErrorText = "Please select an action before continuing.";
                return;
            }

            switch(this.lstActions.SelectedValue.ToLower()) {
                case("delete"):
                    foreach(System.Web.UI.WebControls.DataGridItem i in this.dgMessages.Items) {
                        if(((System.Web.UI.WebControls.CheckBox)((System.Web.UI.WebControls.TableRow)i).Cells[0].Controls[1]).Checked) {
                            // The spool file name is read from the text of the third cell of each
                            // checked row.
                            RemoteWrapper.RemoveSpoolMessage(Global.CurrentAdmin, ((System.Web.UI.WebControls.TableRow)i).Cells[2].Text, "");
                        }
                    }
                    break;
                case("force"):
                    foreach(System.Web.UI.WebControls.DataGridItem i in this.dgMessages.Items) {
                        if(((System.Web.UI.WebControls.CheckBox)((System.Web.UI.WebControls.TableRow)i).Cells[0].Controls[1]).Checked) {
                            RemoteWrapper.PushSpoolMessageDelivery(Global.CurrentAdmin, ((System.Web.UI.WebControls.TableRow)i).Cells[2].Text, "");
                        }
                    }
                    break;
                case("clearall"):
                    foreach(System.Web.UI.WebControls.DataGridItem i in this.dgMessages.Items) {
                        if(((System.Web.UI.WebControls.CheckBox)((System.Web.UI.WebControls.TableRow)i).Cells[0].Controls[1]).Checked) {
                            // Runs once for each checked row, and not at all when no row is
                            // checked.
                            RemoteWrapper.RemoveAllSpoolMessages(Global.CurrentAdmin);
                        }
                    }
                    break;
                default:
                    this.ErrorText = "Unknown Action: " + this.lstActions.SelectedValue;
                    return;
            }

            // Refreshes only after a known action; an unknown value returns early with an error
            // and leaves the grid unchanged.
            this.Refresh();
        }
	}
}
