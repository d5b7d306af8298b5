/*
 * Lists the sessions currently signed in, in a grid the user can search and sort, and lets an
 * administrator end or disable the selected users. The search text and sort expression live in
 * session state, so they carry over between visits to the page. Every search, sort, refresh or
 * menu action calls GenerateGrid, which queries the online users again and rebinds the grid. Each
 * checked grid row comes back as a pipe-separated string, and the menu handlers turn it into IP
 * address, user, session type and a domain-admin flag. Ending a session works through EndSessions,
 * which flags web sessions in the user cache and kills matching IMAP sessions.
 */
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using ZallaLio;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.SystemAdmin
{
    public class frmOnlineUsers : HelperClasses.CustomPage
    {
        protected MenuBar menuOnlineUsers;
        
        //Menu Items
        protected EvbeDex.Web.WebControls.MenuItem btnEndSession;
        protected EvbeDex.Web.WebControls.MenuItem btnDisable;
        protected EvbeDex.Web.WebControls.MenuItem btnRefresh;
        protected MenuContext contextOnlineUsers;

        protected UserControls.SearchBar SearchBar;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;

        #region Properties
        /// <summary>
        /// Stored in the session, not view state, so the last search stays in force when the page
        /// is opened again in the same session.
        /// </summary>
        private string SearchString
        {
            get
            {
                if (Session["LastOUSearchStrString"] == null)
                {
                    return string.Empty;
                }
                return (string)Session["LastOUSearchStrString"];
            }
            set
            {
                Session["LastOUSearchStrString"] = value;
            }
        }

        /// <summary>
        /// Defaults to sorting by "Username" until the grid reports a new sort.
        /// </summary>
        private string SortString
        {
            get
            {
                if (Session["LastOnlineUsersSortString"] == null)
                {
                    return "Username";
                }
                return (string)Session["LastOnlineUsersSortString"];
            }
            set
            {
                Session["LastOnlineUsersSortString"] = value;
            }
        }
        #endregion

        #region Initialization
        protected override void OnInit(EventArgs e)
        {
            this.SearchBar.DoSearch += new EventHandler<UserControls.SearchBarDoSearchEventArgs>(this.btnGo_Click);
            this.SearchBar.ClearSearch += new EventHandler(this.btnClear_Click);
            this.HyperGrid1.RegenerateGrid += new HyperGrid.RegenerateGridEventHandler(this.HyperGrid1_RegenerateGrid);
            this.HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(this.HyperGrid1_SortChanged);
            this.btnEndSession.Click += new EventHandler(this.EndSessionButton_Click);
            this.btnRefresh.Click += new EventHandler(this.GetReportButton_Click);
            this.btnDisable.Click += new EventHandler(this.DisableButton_Click);
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = HelperClasses.Strings.MENU.UserAccounts;

            // Built on every request, not only the first load, so the context menu stays attached
            // to the grid on postbacks.
            contextOnlineUsers.CreateContext(HyperGrid1, null, new object[] {
                btnEndSession,
                btnDisable });

            if (!IsPostBack)
            {
                SearchBar.TextBox.Text = SearchString;
                GenerateGrid();
            }
        }
        #endregion

        private void GenerateGrid()
        {
            ShowGridFooter = true;
            // An empty or null search is passed as an empty string.
            DataTable ds = RenbeRix.Reports.DataQueries._Predefined.GetOnlineUsers(string.IsNullOrEmpty(SearchString) ? "" : SearchString);
            ds.DefaultView.Sort = SortString;
            // ToTable copies the rows in the sorted order of the view, so the row numbers set
            // below follow the order on screen.
            ds = ds.DefaultView.ToTable("newTable");
            for (int i = 0; i < ds.Rows.Count; i++)
            {
                // Renumbers rows 0, 1, 2 and so on in display order, replacing whatever numbering
                // the query returned.
                ds.Rows[i]["rowNum"] = i;
            }

            // Start date and duration sort on their tick columns, so ordering is by time and not
            // by the formatted text.
            HyperGrid1.Columns = new List<HGDataColumn> {
				new HGCheckBoxColumn("Identifier"), 
				new HGDataColumn("Username",  HelperClasses.GlobalStrings.User) { AutoSort  = "Username" }, 
				new HGDataColumn("Type", HelperClasses.GlobalStrings.Type) { AutoSort  = "Type" }, 
				new HGDataColumn("IP", HelperClasses.GlobalStrings.IPAddress) { AutoSort  = "IP" }, 
				new HGDataColumn("IPLocation", HelperClasses.GlobalStrings.Location) { DashOnEmpty = true, AutoSort = "IPLocation" },				
				new HGDataColumn("StartDate", HelperClasses.GlobalStrings.StartDate) { AutoSort = "StartDateTicks" },				
				new HGDataColumn("Duration", HelperClasses.GlobalStrings.Duration) {  HorizontalAlign = HorizontalAlign.Center , AutoSort = "DurationTicks" }
			};
                      
            HyperGrid1.SortString = SortString;
            HyperGrid1.DataSource = ds;
            HyperGrid1.DataBind();
            SetSecondaryTitleToItemCount(ds.Rows.Count);
        }

        protected void btnGo_Click(object sender, EventArgs e)
        {
            SearchString = SearchBar.TextBox.Text.Trim();
            GenerateGrid();
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            SearchString = "";
            GenerateGrid();
        }

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        protected void GetReportButton_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        protected void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateGrid();
        }

        #region MenuItem Click Events
        protected void EndSessionButton_Click(object sender, EventArgs e)
        {
			bool doEnd = true;
			bool isUserDomainAdmin = false;
			foreach (string strCheckedRow in HyperGrid1.CheckedRows)
			{
				// Row fields are IP address, user, session type and domain-admin flag, in that
				// order; rows with fewer than four fields are skipped.
				string[] checkedValues = strCheckedRow.Split('|');
				if (checkedValues.Length >= 4)
				{
					string user = checkedValues[1];
					// A flag that is not "True" or "False" counts as not a domain admin.
					if (!bool.TryParse(checkedValues[3], out isUserDomainAdmin))
						isUserDomainAdmin = false;
					if (user.EqualsInvariant("system administrator") || isUserDomainAdmin)
					{
						ResultFailure = HelperClasses.Strings.SystemAdmin.frmOnlineUsers.ErrorEndSelf;
						doEnd = false;
						break;
					}
				}
			}

			if (doEnd)
			{
				bool success = false;
				foreach (string strCheckedRow in HyperGrid1.CheckedRows)
				{
					string[] checkedValues = strCheckedRow.Split('|');
					if (checkedValues.Length >= 4)
					{
						string ipAddress = checkedValues[0];
						string user = checkedValues[1];
						string type = checkedValues[2];
						// Anonymous sessions are skipped here without an error, and the success
						// message appears only if at least one session was ended.
						if (!user.EqualsInvariant("system administrator") && !user.EqualsInvariant("anonymous") && !isUserDomainAdmin)
						{
							EndSessions(ipAddress, user, type);
							success = true;
						}
					}
				}
				if (success)
					ResultSuccess = HelperClasses.Strings.SystemAdmin.frmOnlineUsers.SuccessSession;
			}
            GenerateGrid();
        }

        /// <summary>
        /// Follows the same two-pass pattern as EndSessionButton_Click. The refusal check also asks
        /// the remote service whether the user account itself is a domain admin, so that is one
        /// remote lookup per checked row in each pass.
        /// </summary>
        protected void DisableButton_Click(object sender, EventArgs e)
        {
			bool doDisable = true;
            foreach (string strCheckedRow in HyperGrid1.CheckedRows)
            {
                string[] checkedValues = strCheckedRow.Split('|');
                if (checkedValues.Length >= 4)
                {
                    string user = checkedValues[1];
					bool isDomainAdmin = bool.Parse(checkedValues[3]);
                    if (user.EqualsInvariant("system administrator") || HelperClasses.RemoteWrapper.GetUser(Global.CurrentUser, user).SecurityFlags.IsDomainAdmin || isDomainAdmin)
                    {
						ResultFailure = string.Format(HelperClasses.Strings.SystemAdmin.frmOnlineUsers.ErrorDisableDomain);
						doDisable = false;
                        break;
                    }
                } 
            }

			if (doDisable)
            {
				bool success = false;
                foreach (string strCheckedRow in HyperGrid1.CheckedRows)
                {
                    string[] checkedValues = strCheckedRow.Split('|');
                    if (checkedValues.Length >= 4)
                    {
                        string ipAddress = checkedValues[0];
                        string user = checkedValues[1];
                        string type = checkedValues[2];
						bool isDomainAdmin = bool.Parse(checkedValues[3]);
						if (!user.EqualsInvariant("system administrator") && !user.EqualsInvariant("anonymous") && !HelperClasses.RemoteWrapper.GetUser(Global.CurrentUser, user).SecurityFlags.IsDomainAdmin && !isDomainAdmin)
                        {
							EndSessions(ipAddress, user, type);
                            // The mail settings are read, have only the enabled flag cleared, and
                            // are written back whole, so the user's other mail settings keep their
                            // values.
                            UserMailSettingsData userMailSettings = HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, user);
                            userMailSettings.IsEnabled = false;
                            HelperClasses.RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, user, userMailSettings);
							success = true;
                        }
                    }

                }
				if (success)
					ResultSuccess = HelperClasses.Strings.SystemAdmin.frmOnlineUsers.SuccessDisable;
            }

            GenerateGrid();
        }
        #endregion

		///<summary>
		/// End the session of a selected user
		///</summary>
		///<param name="ipAddress">The ip address of the logged in user to end</param>
		///<param name="user">The email address of the logged in user to end</param>
		///<param name="type">The type of session to end</param>
		private static void EndSessions(string ipAddress, string user, string type)
		{
			// For a web session this does not end the session itself. It caches an
			// "EndUserSession:<email>:<ip>" flag for 30 minutes, using the first signed-in user
			// that matches the IP and email and is not impersonating. The flag is left alone if it
			// is already cached, so repeated requests do not restart the 30 minutes.
			List<HelperClasses.Users.LoggedInUserInfo> onlineUsers = Global.GetOnlineUsers();
			string endSessionKey = "";
			foreach (HelperClasses.Users.LoggedInUserInfo userInfo in onlineUsers)
			{
				if (userInfo.ipAddress.EqualsInvariant(ipAddress) && userInfo.emailAddress.EqualsInvariant(user) && type.EqualsInvariant("web") && !userInfo.isImpersonating)
				{
					endSessionKey = "EndUserSession:" + userInfo.emailAddress + ":" + userInfo.ipAddress;
					break;
				}
			}
			if (UserCache.GetCachedItem(endSessionKey) == null)
				UserCache.CacheItem(endSessionKey, "true", new TimeSpan(0, 30, 0));

			// For IMAP sessions, every session with a matching IP and email is killed, not only
			// the first.
			foreach (ZallaLio.RemoteInterface.DataClasses.LoggedInUserInfo loggedInUser in HelperClasses.RemoteWrapper.GetImapLoggedInUsers(Global.CurrentUser))
			{
				if (loggedInUser.IPAddress.EqualsInvariant(ipAddress) && loggedInUser.EmailAddress.EqualsInvariant(user) && type.EqualsInvariant("imap"))
				{
					HelperClasses.RemoteWrapper.KillImapSession(Global.CurrentUser, loggedInUser.SessionId);
				}
			}
		}
    }
}
