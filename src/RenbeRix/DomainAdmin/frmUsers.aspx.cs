using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using RenbeRix.Services;
using RenbeRix.UserControls;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.DomainAdmin
{
	public class frmUsers : CustomPage
	{
		#region Controls

		protected MenuBar menuUsers;
		protected MenuItem btnAdd;
		protected MenuItem btnEdit;
		protected MenuItem btnDelete;
		protected MenuItem btnReindex;
		protected MenuItem btnImport;
		protected MenuItem btnImpersonate;
		protected MenuItem btnRefresh;
		protected MenuContext contextUsers;
		protected SearchBar SearchBar;
		protected UpdatePanel UpdatePanel1;
		protected SuperHyperGrid HyperGrid1;

		#endregion

		#region Classes

		/// <summary>
		/// Collection of convenience properties and methods to assist with data binding.
		/// </summary>
		[SmartAssembly.Attributes.DoNotObfuscateType]
		public class GridEmailUser
		{
			/// <summary>
			/// UserData object source for the GridEmailUser.
			/// </summary>
			public readonly UserData UserObj;

			/// <summary>
			/// Indicates whether the GridEmailUser is the Primary Admin.
			/// </summary>
			private readonly bool _isPrimaryAdmin;

			/// <summary>
			/// Creates a new instance of the GridEmailUser class with the specified parameters.
			/// </summary>
			public GridEmailUser(UserData u, string primaryAdmin)
			{
				UserObj = u;
				// The primary administrator is matched by email address, and the result is fixed
				// for the lifetime of this row object.
				_isPrimaryAdmin = primaryAdmin.EqualsInvariant(u.EmailAddress);
			}

			/// <summary>
			/// The last time the user has logged in.
			/// </summary>
			public DateTime? LastLogin
			{
				get;
				set;
			}

			/// <summary>
			/// Username of the GridEmailUser.
			/// </summary>
			public string User
			{
				get
				{
					return UserObj.UserName;
				}
			}

			/// <summary>
			/// HTML encoded FullName of the GridEmailUser.
			/// </summary>
			public string Fullname
			{
				get
				{
					// The full name is encoded here because the grid shows the value as it stands.
					return HttpUtility.HtmlEncode(UserObj.FullName);
				}
			}

			/// <summary>
			/// Role of the GridEmailUser.
			/// </summary>
			public string Role
			{
				get
				{
					// The primary administrator is checked before the domain-admin flag, so a
					// primary admin that is also a domain admin shows as Primary Administrator.
					if(_isPrimaryAdmin)
						return GlobalStrings.PrimaryAdministrator;

					if(UserObj.SecurityFlags.IsDomainAdmin)
						return GlobalStrings.Administrator;

					return GlobalStrings.User;
				}
			}

			/// <summary>
			/// Authentication Mode of the GridEmailUser.
			/// </summary>
			public string AuthMode
			{
				get
				{
					if(UserObj.SecurityFlags.AuthType == AuthenticationType.MicrosoftActiveDirectory)
						return GlobalStrings.ActiveDirectory;

					return GlobalStrings.ProductName_Short;
				}
			}

			/// <summary>
			/// HTML encoded user status.
			/// </summary>
			public string Status
			{
				get
				{
					// This returns markup, so only the localized text is encoded; the span wrapper
					// must stay unencoded to keep its CSS class.
					if(UserObj.SecurityFlags.IsDisabled)
						return "<span class='InactiveText'>" + HttpUtility.HtmlEncode(GlobalStrings.Disabled) + "</span>";
					return "<span class='ActiveText'>" + HttpUtility.HtmlEncode(GlobalStrings.Enabled) + "</span>";
				}
			}

			/// <summary>
			/// The name of the GridEmailUser's icon.
			/// </summary>
			public string Img
			{
				get
				{
					// A disabled user always gets the disabled icon, whatever their role.
					if(UserObj.SecurityFlags.IsDisabled)
						return "userDisabled.gif";
					if(_isPrimaryAdmin)
						return "userBlack.gif";
					if(UserObj.SecurityFlags.IsDomainAdmin)
						return "userRed.gif";

					return "userGreen.gif";
				}
			}

		}

		/// <summary>
		/// Metadata of the page.
		/// </summary>
		[Serializable(), SmartAssembly.Attributes.DoNotObfuscateType]
		public class UserMetaData
		{
			/// <summary>
			/// Path to the skin folder.
			/// </summary>
			public string SkinPath
			{
				get;
				set;
			}

			/// <summary>
			/// The search string to use when searching.
			/// </summary>
			public string SearchString
			{
				get;
				set;
			}

			/// <summary>
			/// The sort string used to sort the page.
			/// </summary>
			public string SortString
			{
				get;
				set;
			}

			/// <summary>
			/// User Filter 
			/// </summary>
			public string Filter
			{
				get;
				set;
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets this admin's domain.
		/// </summary>
		public string Domain
		{
			get
			{
				return Global.CurrentUser.Domain;
			}
		}

		/// <summary>
		/// The impersonation warning text that will be shown on the webpage when impersonating.
		/// </summary>
		public string ImpersonationWarning
		{
			get
			{
				return GlobalStrings.ImpersonateErrorText;
			}
		}

		/// <summary>
		/// Gets the page's meta-data from session.
		/// </summary>
		private UserMetaData PageMetaData
		{
			get
			{
				return GetUserMetaData(SessionKey);
			}
		}

		/// <summary>
		/// Returns a unique identifier to be used for multiple tabs.
		/// </summary>
		private string SessionKey
		{
			get
			{
				// The key is stored in ViewState, so each browser tab keeps its own metadata entry
				// in session instead of sharing one.
				if(ViewState["sessionKey"] == null)
					ViewState["sessionKey"] = System.Guid.NewGuid().ToString("n");
				return (string)ViewState["sessionKey"];
			}
		}

		/// <summary>
		/// True if impersonation was just initiated on the page.
		/// </summary>
		public bool JustInitiatedImpersonation
		{
			get
			{
				// An absent value counts as true, so the first impersonated load shows the notice;
				// Page_Load then sets it to false.
				if(Session["JustInitiatedImpersonation"] == null)
					Session["JustInitiatedImpersonation"] = true;

				return (bool)Session["JustInitiatedImpersonation"];
			}
			set
			{
				Session["JustInitiatedImpersonation"] = value;
			}
		}

		#endregion

		/// <summary>
		/// Gets the page's meta-data for the specified session key, creating it in session when missing.
		/// </summary>
		/// <param name="sessionKey"></param>
		public static UserMetaData GetUserMetaData(string sessionKey)
		{
			HttpContext context = HttpContext.Current;
			if (context != null && context.Session != null && context.Session[sessionKey] != null)
				return (UserMetaData)context.Session[sessionKey];

			// Without a session the method returns a throwaway instance, and changes made to it
			// are not kept between requests.
			if (context != null && context.Session != null)
			{
				context.Session[sessionKey] = new UserMetaData();
				return (UserMetaData)context.Session[sessionKey];
			}

			return new UserMetaData();
		}

		/// <summary>
		/// Wires up the page's event handlers.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			SearchBar.DoSearch += new EventHandler<SearchBarDoSearchEventArgs>(btnGo_Click);
			SearchBar.ClearSearch += new EventHandler(btnClear_Click);
			btnAdd.Click += new EventHandler(btnAdd_Click);
			btnDelete.Click += new EventHandler(btnDelete_Click);
			btnReindex.Click += new EventHandler(btnReindexUsers_Click);
			btnImpersonate.Click += new EventHandler(btnImpersonate_Click);
			HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);
			HyperGrid1.GetUidsFunc = new GetUidsDelegate(GetUids);
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{

			// Check limits
			try
			{
				// System limits
				int serverLimit = LicensingHelper.Details.MaxUsers;
				int serverTotal = RemoteWrapper.GetTotalServerUsers(Global.CurrentUser);
				// A server limit of -1 means unlimited users.
				bool hasAvailableServerSlot = (serverLimit == -1) || (serverLimit > serverTotal);

				// Get domain info to check limit
				int maxDomainUsers = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).MaxUsers;
				int usersOnDomain = RemoteWrapper.GetDomain(Global.CurrentUser, Global.CurrentUser.Domain).UserCount;
				// A domain limit of 0 means unlimited users, unlike the server limit, which uses
				// -1.
				bool hasAvailableDomainSlot = (maxDomainUsers == 0) || (maxDomainUsers > usersOnDomain);

				// Test to see if we can add users
				if (hasAvailableServerSlot && hasAvailableDomainSlot)
					Response.Redirect(WebPath.VirtualAppPath + "DomainAdmin/frmUser.aspx");
				else if (!hasAvailableServerSlot)
					ResultFailure = Strings.DomainAdmin.frmUser.UserLimitExceeded;
				else if (!hasAvailableDomainSlot)
					ResultFailure = Strings.DomainAdmin.frmUser.ErrorDomainLimitReached;
			}
			catch
			{
				ResultFailure = GlobalStrings.GeneralPageError;
			}
		}

		/// <summary>
		/// Called when the page loads and sets data that needs to be set every time the page is loaded.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, EventArgs e)
		{
			var masterPage = Master as EvbeDex.MasterPages.V5.Inner;
			masterPage.RegisterSuperHyperGridService();

			Title = GlobalStrings.Users;

			// The refresh button has no click handler wired, so a postback from it is recognized
			// by the posting control's client ID.
			if (Request.Form["__EVENTTARGET"] == btnRefresh.ClientID)
			{
				GenerateGrid();
				ResultSuccess = String.Format(GlobalStrings.UserImportSuccess, UserSessionData.UserCount);
			}

			ShowGridFooter = true;

			if (string.IsNullOrEmpty(Request.QueryString["edituser"]) == false)
				Response.Redirect(WebPath.VirtualAppPath + "DomainAdmin/frmUser.aspx?username="+Request.QueryString["edituser"]+"&mode=edit");

			if (Global.IsImpersonating)
			{
				Title = GlobalStrings.Users + " [" + Global.CurrentUser.Domain + "]";
				btnImpersonate.Visible = true;
				contextUsers.CreateContext(HyperGrid1, null, new Object[] { btnEdit, btnDelete, btnImpersonate });

				if (JustInitiatedImpersonation)
				{
					ResultSuccess = String.Format(GlobalStrings.NowImpersonating, Global.CurrentUser.EmailAddress);
					JustInitiatedImpersonation = false;
				}
			}
			else
			{
				contextUsers.CreateContext(HyperGrid1, null, new Object[] { btnEdit, btnDelete });
			}
			
			// See if impersonation is allowed.
			if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
			{
				// For a system administrator, the admin login's AllowImpersonation setting decides
				// the button's visibility, overriding the value set above. When no login is found,
				// the earlier visibility stays.
				SystemAdminLogin adminLogin = RemoteWrapper.GetSystemAdminLoginByID(Global.CurrentUser, Global.CurrentUser.AdminId);
				if (adminLogin != null)
					btnImpersonate.Visible = adminLogin.AllowImpersonation;
			}

			if (!IsPostBack)
			{
				// PerformSearch lower-cases SearchString, so it must not be null before the grid
				// is generated.
				if (PageMetaData.SearchString == null)
					PageMetaData.SearchString = "";

				SearchBar.TextBox.Text = PageMetaData.SearchString;
				PageMetaData.Filter = Request.QueryString["filter"];
				PageMetaData.SkinPath = SkinImages;

				// A first load always resets the sort to username ascending, both in the grid and
				// in the session metadata.
				HyperGrid1.SortString = PageMetaData.SortString = "User asc";
			}

			GenerateGrid();

			// Reindex is offered when an admin context exists or the user is a domain admin.
			bool enableReindex = Global.CurrentAdmin != null || Global.CurrentUser.SecurityFlags.IsDomainAdmin;
			btnReindex.Visible = enableReindex;

			HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
		}

		/// <summary>
		/// Sets values within the HyperGrid and triggers it to be regenerated on the client
		/// </summary>
		private void GenerateGrid()
		{
			GenerateGrid(HyperGrid1, false, SessionKey);
			SetControlTitle();
		}

		/// <summary>
		/// Sets the Control Title in the header of the page.
		/// </summary>
		public void SetControlTitle()
		{
			long domainSize = RemoteWrapper.GetDomain(Global.CurrentUser, Global.CurrentUser.Domain).SizeMb;
			// MaxSize is divided by 1024 to match SizeMb. For example, 2048 becomes 2, and 0 is
			// shown as Unlimited.
			long domainLimit = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).MaxSize / (long)1024.0;
			int userCount = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain).Length;

			string controlTitle = "";
			try
			{
				// The counter text gets "{0} / {1}" placeholders appended, which the next line
				// fills with size and limit. Any formatting failure falls back to the plain title.
				controlTitle = ResourceStringHelper.FormatItemCounter(userCount, GlobalStrings.UserCounterFormatterSingular, GlobalStrings.UserCounterFormatterPlural) + ", {0} / {1} " + GlobalStrings.MB;
				controlTitle = string.Format(controlTitle, domainSize, (domainLimit == 0 ? GlobalStrings.Unlimited : domainLimit.ToString()));

			}
			catch
			{
				controlTitle = GlobalStrings.Users;
			}

			// ScriptManager keeps one startup script per key in a request, so a repeated call with
			// "SysAdminStats" does not add a second script.
			ScriptManager.RegisterStartupScript(this, GetType(), "SysAdminStats", "SetControlTitle('" + controlTitle + "');", true);
		}


		/// <summary>
		/// Reindexes the selected users
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnReindexUsers_Click(object sender, EventArgs e)
		{
			foreach(string username in HyperGrid1.CheckedRows)
			{
				if (username.HasValueTrimmed())
				{
					RemoteWrapper.ReindexUser(Global.CurrentUser, username, Global.CurrentUser.Domain);
				}
				ResultSuccess = Strings.DomainAdmin.frmUser.UserReindexRequestAccepted;
			}

			GenerateGrid();
		}

		/// <summary>
		/// Performs the search and returns the new user list.
		/// </summary>
		/// <param name="original"></param>
		/// <param name="PageMetaData"></param>
		private static List<GridEmailUser> PerformSearch(UserData[] original, UserMetaData PageMetaData)
		{
			string primaryAdmin = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, Global.CurrentUser.Domain).EmailAddress.ToLowerInvariant();
			List<GridEmailUser> newDataSource = new List<GridEmailUser>();
			// The search is lower-cased once here, and each user's full name and username are
			// tested against it.
			string searchString = PageMetaData.SearchString.ToLowerInvariant();
			foreach (UserData u in original)
			{
				if (u.FullName.ContainsInvariant(searchString) || u.UserName.ContainsInvariant(searchString))
				{
					newDataSource.Add(new GridEmailUser(u, primaryAdmin));
				}
			}

			LastLoginUser[] allUsersLastLogin = RemoteWrapper.GetLastLoginTimes(Global.CurrentUser, DateTime.MaxValue);

			// Case-insensitive keys let login entries that differ only in case merge under one
			// username.
			Dictionary<string, DateTime> usersLastLogin = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
			foreach(LastLoginUser l in allUsersLastLogin)
			{
				// Only entries for this domain are kept, and split[0] is the local part before the
				// '@'.
				if (l.User.EndsWithInvariant("@" + Global.CurrentUser.Domain))
				{
					var split = l.User.Split('@');
					var username = split[0];
					// When a user appears more than once, the latest time wins.
					if (!usersLastLogin.ContainsKey(username))
					{
						usersLastLogin.Add(username, l.Time);
					}
					else if (l.Time > usersLastLogin[username])
					{
						usersLastLogin[username] = l.Time;
					}
				}
			}

			foreach (var user in newDataSource)
			{
				// A user missing from the dictionary yields DateTime.MinValue, which is shown as
				// no last login (null).
				var lastLogin = usersLastLogin.GetValueOrDefault(user.User);
				user.LastLogin = lastLogin == DateTime.MinValue ? (DateTime?)null : lastLogin;
			}

			// Dynamic LINQ parses the sort string, for example "User asc". Its property names must
			// match GridEmailUser members.
			return newDataSource.AsQueryable().OrderBy(PageMetaData.SortString).ToList();
		}

		private static void CreateColumns(SuperHyperGrid hyperGrid1, UserMetaData pageMetaData)
		{
			hyperGrid1.SortString = pageMetaData.SortString;

			// The checkbox column is keyed by User, so CheckedRows holds usernames without the
			// domain.
			hyperGrid1.Columns = new List<HGDataColumn>
				{
					new HGUrlColumn("User", WebPath.VirtualAppPath + "DomainAdmin/frmUser.aspx?username={0}&mode=edit") { UrlEncode = true },
					new HGCheckBoxColumn("User"),
					new HGDataColumn("User", GlobalStrings.Username) { AutoSort = "User"},
					new HGDataColumn("Fullname", GlobalStrings.DisplayName) { AutoSort = "Fullname"},
					new HGDataColumn("Status", GlobalStrings.Status) { AutoSort = "Status"},
					new HGDataColumn("Role", Strings.DomainAdmin.frmUsers.Role) { AutoSort = "Role"},
					new HGDataColumn("AuthMode", GlobalStrings.AuthMode) { AutoSort = "AuthMode", HorizontalAlign = HorizontalAlign.Center},
					new HGDateTimeColumn("LastLogin", GlobalStrings.LastLogin) {AutoSort = "LastLogin", DataFormatString = string.Format("{{0:{0} {1}}}", System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern)},
				};
			// Double-click opens the edit URL of column 0, so that column must stay an
			// HGUrlColumn.
			hyperGrid1.DoubleClickUrlColumn = hyperGrid1.Columns[0] as HGUrlColumn;
		}

		/// <summary>
		/// Raised when the Search button is clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnGo_Click(object sender, EventArgs e)
		{
			// Checked rows are cleared because a new search can hide rows that were selected.
			HyperGrid1.ClearInternalCheckedRows();
			PageMetaData.SearchString = SearchBar.TextBox.Text.Trim();
			GenerateGrid();
		}

		/// <summary>
		/// Raised when the Clear button is clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnClear_Click(object sender, EventArgs e)
		{
			HyperGrid1.ClearInternalCheckedRows();
			PageMetaData.SearchString = string.Empty;
			GenerateGrid();
		}

		/// <summary>
		/// Deletes the selected users.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			string primaryAdmin = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, Global.CurrentUser.Domain).EmailAddress.ToLowerInvariant();
			foreach (string username in HyperGrid1.CheckedRows)
			{
				// CheckedRows holds local parts, so the full address is rebuilt with the admin's
				// domain.
				string emailaddress = string.Format("{0}@{1}", username, Global.CurrentUser.Domain);
				UserData currentUser = RemoteWrapper.GetUser(Global.CurrentUser, emailaddress);

				// The primary admin and the signed-in user are skipped while the other selected
				// users are still processed. Only the last failure message stays visible.
				if (currentUser.EmailAddress.EqualsInvariant(primaryAdmin))
				{
					ResultFailure = Strings.DomainAdmin.frmUsers.ErrorCannotDeletePrimaryAdmin;
					continue;
				}

				if (currentUser.EmailAddress == Global.CurrentUser.EmailAddress)
				{
					ResultFailure = Strings.DomainAdmin.frmUsers.ErrorCannotDeleteCurrent;
					continue;
				}

				if (currentUser.EmailAddress.Trim().EqualsInvariant(string.Empty))
				{
					ResultFailure = GlobalStrings.FailedToSaveSettings;
				}
				else
				{
					try
					{
						RemoteWrapper.DeleteUser(Global.CurrentUser, currentUser.Domain, currentUser.UserName);

						// Check to see if the user had a tmp spell check directory, then delete it.
						string spellFolder = WebPath.PhysicalSpellPath;
						if (Directory.Exists(spellFolder))
						{
							string[] rap = Directory.GetFiles(spellFolder);

							if (rap != null && rap.Length > 0)
							{
								foreach (string item in rap)
								{
									if (item.Contains(currentUser.EmailAddress))
									{
										File.Delete(item);
										break;
									}
								}
							}
						}

						AdministrativeLog.Instance.Log(string.Format("User '{0}' deleted on domain '{1}' by '{2}'", currentUser.EmailAddress, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Error);
					}
					catch
					{
						ResultFailure = GlobalStrings.GeneralPageError;
					}
				}
			}

			HyperGrid1.ClearInternalCheckedRows();
			GenerateGrid();
		}

		/// <summary>
		/// Impersonates the selected user
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnImpersonate_Click(object sender, EventArgs e)
		{
			// Impersonation targets one user, so a multi-selection only triggers a client-side
			// warning.
			if (HyperGrid1.CheckedRows.Count > 1)
			{
				ScriptManager.RegisterStartupScript(this, GetType(), "warn", "TooManySelectWarning();", true);
				return;
			}

			var user = HyperGrid1.CheckedRows.First();

			try
			{
				// The user@domain value is URL-encoded before it is placed in the script string
				// literal.
				string userDomain = HttpUtility.UrlEncode(string.Join("@", new[] { user, Global.CurrentUser.Domain }));
				ScriptManager.RegisterStartupScript(this, GetType(), "impUser", "Impersonate('" + userDomain + "');", true);
			}
			catch { }
		}

		private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
		{
			// The sort is kept in session metadata, so later web-service callbacks for this tab
			// sort the same way.
			PageMetaData.SortString = args.SortString;
			GenerateGrid();
		}

		/// <summary>
		/// Generates the specified hypergrid
		/// </summary>
		/// <param name="hyperGrid1"></param>
		/// <param name="isCallback"></param>
		/// <param name="sessionKey"></param>
		public static SuperHyperGrid GenerateGrid(SuperHyperGrid hyperGrid1, bool isCallback, string sessionKey)
		{
			var pageMetaData = GetUserMetaData(sessionKey);

			// Columns are rebuilt on every generation to keep the grid's SortString in step with
			// the metadata.
			CreateColumns(hyperGrid1, pageMetaData);

			// On a callback no data is bound here. The grid loads rows later through the GetData
			// web service using the session key.
			if (isCallback)
			{
				hyperGrid1.SessionKey = sessionKey;
				hyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
				hyperGrid1.StartRow = 0;
			}
			else
			{
				// A window around the visible row is loaded. For example, VisibleRow 30 gives low
				// -50, clamped to 0, and high 105, so up to 105 rows are bound starting at row 0.
				int low = hyperGrid1.VisibleRow - 50;
				int high = hyperGrid1.VisibleRow + 75;    // we pull extra rows so the rest of the 'normal' data will be in memory when scrolling the grid
				if (low < 0) low = 0;

				int virtualCount;
				long lastUpdate;
				var newDataSource = GetGridDataSource(sessionKey, out virtualCount, out lastUpdate, low, high);


				hyperGrid1.DataSource = newDataSource;

				// This key changes when users are added or removed or reloaded, letting the client
				// tell whether its cached rows are stale.
				hyperGrid1.dirtyKey = lastUpdate.ToString();
				hyperGrid1.SessionKey = sessionKey;
				hyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
				hyperGrid1.WebServiceKey = "frmUsers";
				hyperGrid1.StartRow = low;
				hyperGrid1.TotalRows = virtualCount;
				hyperGrid1.DataBind();
				
			}

			return hyperGrid1;
		}

		private List<string> GetUids(string start, string end, bool all)
		{
			int count;
			long time;
			// Int32.MaxValue as the upper bound returns every matching row in the current search
			// and sort order.
			var results = GetGridDataSource(SessionKey, out count, out time, 0, Int32.MaxValue).Select(n => n.User).ToList();
			if (all)
				return results;
			var low = results.IndexOf(start);
			var high = results.IndexOf(end);
			// An empty list is returned when either endpoint is not among the current rows or
			// start comes after end.
			if (low == -1 || high == -1 || low > high)
				return new List<string>();
			return results.GetRange(low, high - low + 1);
		}

		public static List<GridEmailUser> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int low, int high)
		{
			var pageMetaData = GetUserMetaData(sessionKey);
			// Populate the user list
			UserData[] u = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain);
			LastLoginUser[] allUsersLastLogin = RemoteWrapper.GetLastLoginTimes(Global.CurrentUser, DateTime.MaxValue);

			Dictionary<string, DateTime> usersLastLogin = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
			foreach (LastLoginUser l in allUsersLastLogin)
			{
				if (l.User.EndsWithInvariant("@" + Global.CurrentUser.Domain))
				{
					var split = l.User.Split('@');
					var username = split[0];
					// Here the first entry seen per username is kept.
					if (!usersLastLogin.ContainsKey(username))
					{
						usersLastLogin.Add(username, l.Time);
					}
				}
			}

			List<GridEmailUser> newDataSource = PerformSearch(u, pageMetaData);

			foreach (var user in newDataSource)
			{
				var lastLogin = usersLastLogin.GetValueOrDefault(user.User);
				if (lastLogin == DateTime.MinValue)
				{
					user.LastLogin = null;
				}
				else
				{
					try
					{
						user.LastLogin = UserInformation.ConvertUtcToLocal(lastLogin);
					}
					catch
					{
						user.LastLogin = lastLogin.ToUniversalTime();
					}
				}
			}

			// The count is taken before paging, so it is the total number of matches, not the page
			// size.
			virtualCount = newDataSource.Count;
			if (newDataSource.Count == 0)
			{
				lastUpdate = 0;
			}
			else
			{
				// The sum of the count and the newest Loaded ticks changes on both adds and
				// reloads. For example, 3 users with newest ticks 1000 give 1003.
				lastUpdate = newDataSource.Count + newDataSource.Max(o => o.UserObj.Loaded.Ticks);
			}

			// This returns rows low up to high-1. For example, low 0 and high 125 return at most
			// 125 rows, and a low past the end returns an empty list.
			return newDataSource.Skip(low).Take(high - low).ToList();
		}
	}
}
