/*
 * Code-behind for the system admin page that lists mail domains in a virtual-scrolling grid and
 * lets the admin search, sort, delete or impersonate them. Each page instance gets a GUID key kept
 * in ViewState, and that key selects a DomainMetaData object in session holding search, sort and
 * filter state. Every handler updates that state and then calls GenerateGrid, which reads it back
 * through GetGridDataSource. The static grid methods take only the key, so the grid's web service
 * can rebuild the same view without a page instance.
 */
using System;
using System.Collections.Generic;
using System.Linq; 
using System.Linq.Dynamic.Core;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using Utility = RenbeRix.HelperClasses.Misc.Utility;
using RenbeRix.HelperClasses.Security;
using RenbeRix.Services;
using SmartAssembly.Attributes;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Web.Controls;

namespace RenbeRix.SystemAdmin
{
	public partial class frmDomains : CustomPage
	{
		/// <summary>
		/// Per-page grid state kept in session under SessionKey; marked serializable so session
		/// state can store it.
		/// </summary>
		[Serializable, DoNotObfuscateType]
		public class DomainMetaData
		{
			public string SkinPath { get; set; }
			public string SearchString { get; set; }
			public string SortString { get; set; }
			public string Filter { get; set; }
		}

		/// <summary>
		/// Returns the session object itself, so setting a property here persists it for later
		/// requests with the same key.
		/// </summary>
		private DomainMetaData PageMetaData
		{
			get { return GetDomainMetaData(SessionKey); }
		}

		/// <summary>
		/// A new key is made only on the first request; ViewState carries it across postbacks, so
		/// two open copies of the page keep separate state.
		/// </summary>
		protected string SessionKey
		{
			get
			{
				if (ViewState["sessionKey"] == null)
				{
					ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
				}
				return (string)ViewState["sessionKey"];
			}
		}

		/// <summary>
		/// With no HttpContext or session, a fresh object is returned but not stored, so changes
		/// made to it are lost.
		/// </summary>
		public static DomainMetaData GetDomainMetaData(string sessionKey)
		{
			if (HttpContext.Current == null || HttpContext.Current.Session == null)
				return new DomainMetaData();

			if (HttpContext.Current.Session[sessionKey] == null)
				HttpContext.Current.Session[sessionKey] = new DomainMetaData();

			return (DomainMetaData)HttpContext.Current.Session[sessionKey];
		}

		public string SelectOneItem
		{
			get
			{
				return GlobalStrings.NoItemSelected;
			}
		}
		/// <summary>
		/// The grid's delete key reuses the delete button's script, so it reaches the same server
		/// handler; GetUidsFunc supplies names for range selection.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			Load += frmDomains_Load;
			searchBar.DoSearch += btnGo_Click;
			searchBar.ClearSearch += btnClear_Click;
			lnkRefresh.Click += lnkRefresh_Click;
			btnDelete.Click += btnDelete_Click;
			HyperGrid1.SortChanged += HyperGrid1_SortChanged;
			HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

			HyperGrid1.GetUidsFunc = GetUids;
			btnManage.Click += btnManage_Click;
			base.OnInit(e);
		}

		private void frmDomains_Load(object sender, EventArgs e)
		{
			(Master as Inner).RegisterSuperHyperGridService();
			Title = GlobalStrings.Domains;
			HyperContextMenu1.CreateHyperMenu(HyperGrid1, null, new object[]{btnEdit, btnDelete, btnManage});

			ShowWarnings();

			// First request only: restore the search text, run an impersonation if the query
			// string asks for one, take the filter and reset sorting to name ascending before the
			// first bind.
			if (!IsPostBack)
			{
				searchBar.TextBox.Text = PageMetaData.SearchString;
				if (!string.IsNullOrEmpty(Request.QueryString["ImpersonateDomain"]))
					ImpersonateDomain(Request.QueryString["ImpersonateDomain"]);
				PageMetaData.Filter = Request.QueryString["filter"];
				PageMetaData.SkinPath = SkinImages;
				// GetGridDataSource sorts by the metadata copy, so both the grid and the metadata
				// must get the value.
				HyperGrid1.SortString = PageMetaData.SortString = "name asc";
				GenerateGrid(HyperGrid1, false, SessionKey);
			}

			btnNewDomain.NavigateURL = "javascript:parent.OpenNewMessage('" + WebPath.VirtualAppPath + "SystemAdmin/frmDomain.aspx', 800, 600);";
		}

		/// <summary>
		/// Only the first checked row is impersonated; the rest are ignored.
		/// </summary>
		private void btnManage_Click(object sender, EventArgs e)
		{
			var domain = HyperGrid1.CheckedRows.FirstOrDefault();
			if (domain != null)
				ImpersonateDomain(domain);
			GenerateGrid(HyperGrid1, false, SessionKey);
		}

		private void lnkRefresh_Click(object sender, EventArgs e)
		{
			GenerateGrid(HyperGrid1, false, SessionKey);
		}

		private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
		{
			PageMetaData.SortString = args.SortString;
			GenerateGrid(HyperGrid1, false, SessionKey);
		}

		/// <summary>
		/// DeleteDomain catches its own errors, so one failed domain does not stop the others; the
		/// grid is rebuilt once at the end.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			foreach (var domain in HyperGrid1.CheckedRows)
			{
				DeleteDomain(domain);
			}
			GenerateGrid(HyperGrid1, false, SessionKey);
		}

		#region Page Functions

		private void ShowWarnings()
		{
			if (Request.QueryString["limitexceeded"] != null)
				ResultFailure = Strings.SystemAdmin.frmDomains.NoMoreDomains;
		}
		#endregion
		#region Search

		/// <summary>
		/// Clearing checked rows keeps selections from the previous result set from carrying over
		/// to the new search.
		/// </summary>
		private void btnGo_Click(object sender, EventArgs e)
		{
			HyperGrid1.ClearInternalCheckedRows();
			PageMetaData.SearchString = searchBar.Text;
			GenerateGrid(HyperGrid1, false, SessionKey);
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			HyperGrid1.ClearInternalCheckedRows();
			PageMetaData.SearchString = string.Empty;
			GenerateGrid(HyperGrid1, false, SessionKey);
		}

		/// <summary>
		/// Returns the names from start to end inclusive in current sort order. For names [a, b, c,
		/// d] with start b and end d, indexes are 1 and 3 and GetRange(1, 3) yields b, c, d. A
		/// missing name or reversed bounds give an empty list; all returns every name.
		/// </summary>
		private List<string> GetUids(string start, string end, bool all)
		{
			int virtualCount;
			long lastUpdate;
			// Low 0 and high int.MaxValue make the paging a no-op, so the whole filtered, sorted
			// list comes back.
			var domains = GetGridDataSource(SessionKey, out virtualCount, out lastUpdate, 0, int.MaxValue).Select(n => n.Name).ToList();
			if (all)
				return domains;
			var startIndex = domains.IndexOf(start);
			var endIndex = domains.IndexOf(end);
			if (startIndex == -1 || endIndex == -1 || startIndex > endIndex)
				return new List<string>();

			return domains.GetRange(startIndex, endIndex - startIndex + 1);
		}
		#endregion

		#region Grid Related Functions
		/// <summary>
		/// Rebuilt on every GenerateGrid call; the sort string is taken from the session state.
		/// </summary>
		private static void CreateColumns(SuperHyperGrid hyperGrid1, DomainMetaData pageMetaData)
		{
			hyperGrid1.Columns = new List<HGDataColumn>
			                     	{
			                     		new HGCheckBoxColumn("Name"),
			                     		new HGUrlColumn("Name", "frmDomain.aspx?domain={0}"),
			                     		new HGDataColumn("Name", GlobalStrings.DomainName)
			                     			{
			                     				MinWidth = new Unit(100),
			                     				MaxWidth = new Unit(0),
			                     				AutoSort = "Name"
			                     			},
			                     		new HGTextStatusColumn("IsEnabled") {MinWidth = Unit.Pixel(70), MaxWidth = Unit.Pixel(70) },
			                     		new HGNumberColumn("SizeMB", GlobalStrings.Size, "{0:N0} " + GlobalStrings.MB)
			                     			{
			                     				MinWidth = new Unit(100),
			                     				MaxWidth = new Unit(200),
			                     				DashOnZero = false,
			                     				HorizontalAlign = HorizontalAlign.Right,
			                     				AutoSort = "Size"
			                     			},
			                     		new HGNumberColumn("FileStorageSizeMB", GlobalStrings.FileStorage, "{0:N0} " + GlobalStrings.MB)
			                     			{
			                     				MinWidth = new Unit(100),
			                     				MaxWidth = new Unit(200),
			                     				DashOnZero = false,
			                     				HorizontalAlign = HorizontalAlign.Right,
			                     				AutoSort = "FileStorageSize"
			                     			},
			                     		new HGNumberColumn ("UserCount", GlobalStrings.Users)
			                     			{
			                     				MinWidth = new Unit(100),
			                     				MaxWidth = new Unit(150),
			                     				AutoSort = "UserCount", 
			                     			},
			                     		new HGNumberColumn ("AliasCount", GlobalStrings.Aliases)
			                     			{
			                     				MinWidth = new Unit(100),
			                     				MaxWidth = new Unit(150),
			                     				AutoSort = "AliasCount"
			                     			},
			                     		new HGNumberColumn ("ListCount", GlobalStrings.MailingLists)
			                     			{
			                     				MinWidth = new Unit(100),
			                     				MaxWidth = new Unit(150),
			                     				AutoSort = "ListCount", 
			                     			}
			                     	};

			hyperGrid1.SortString = pageMetaData.SortString;
			hyperGrid1.DoubleClickCallback = "DoubleClick";
			// Relies on the URL column staying at index 1; reordering the list makes this cast
			// yield null.
			hyperGrid1.DoubleClickUrlColumn = hyperGrid1.Columns[1] as HGUrlColumn;
		}

		/// <summary>
		/// Callback mode only wires the grid to the web service and starting row, leaving the data
		/// fetch to the service. Otherwise a window of rows around VisibleRow is loaded and bound
		/// here.
		/// </summary>
		public static SuperHyperGrid GenerateGrid(SuperHyperGrid hyperGrid1, bool isCallback, string sessionKey)
		{
			var pageMetaData = GetDomainMetaData(sessionKey);
			CreateColumns(hyperGrid1, pageMetaData);

			if (isCallback)
			{
				hyperGrid1.SessionKey = sessionKey;
				hyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
				hyperGrid1.StartRow = 0;
			}
			else
			{
				// Window is 50 rows before to 75 after. VisibleRow 30 gives -20, clamped to 0, and
				// 105, so rows 0 to 104; VisibleRow 200 gives rows 150 to 274.
				var startRow = hyperGrid1.VisibleRow - (50);
				var endRow = hyperGrid1.VisibleRow + (75);
				if (startRow < 0)
					startRow = 0;

				int virtualCount;
				long lastUpdate;
				var pagedDataSource = GetGridDataSource(sessionKey, out virtualCount, out lastUpdate, startRow, endRow);

				hyperGrid1.DataSource = pagedDataSource;
				// The newest LastChanged tick count, or 0 when empty, lets the grid tell whether
				// its data has changed.
				hyperGrid1.dirtyKey = lastUpdate.ToString();
				hyperGrid1.SessionKey = sessionKey;
				hyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
				hyperGrid1.WebServiceKey = "frmDomains";
				hyperGrid1.StartRow = startRow;
				hyperGrid1.TotalRows = virtualCount;
				hyperGrid1.DataBind();
			}
			return hyperGrid1;
		}

		/// <summary>
		/// Fetches the full domain list remotely on each call, then filters, counts, sorts and
		/// pages in memory; low is inclusive and high exclusive.
		/// </summary>
		public static List<DomainData> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int low, int high)
		{
			var pageMetaData = GetDomainMetaData(sessionKey);
			
			var domains = string.IsNullOrEmpty(pageMetaData.SearchString)
			              	? new List<DomainData>(RemoteWrapper.ListDomains(Global.CurrentAdmin))
			              	: new List<DomainData>(RemoteWrapper.ListDomains(Global.CurrentAdmin, pageMetaData.SearchString, false));

			// Only the exact value "disabled" filters; any other filter shows all domains.
			if (pageMetaData.Filter == "disabled")
				domains = domains.Where(d => !d.IsEnabled).ToList();
			
			// Count and page come from the same distinct set, so TotalRows matches the rows that
			// can be scrolled to.
			var query = domains.AsQueryable().Distinct();
			virtualCount = query.Count();
			// Max throws on an empty sequence, hence the zero guard.
			lastUpdate = virtualCount == 0 ? 0 : query.Max(d => d.LastChanged.Ticks);

			// Dynamic LINQ parses the sort string, such as "name asc", into an ordering.
			return query.OrderBy(pageMetaData.SortString).Skip(low).Take(high - low).ToList();
		}
		#endregion

		#region Domain Related Functions

		/// <summary>
		/// No settings means the domain cannot be opened: the client closes its impersonation
		/// window and an error is shown. Otherwise the primary domain admin is used; if none is
		/// set, the first user with the domain admin flag becomes primary and is stored remotely.
		/// </summary>
		private void ImpersonateDomain(string impDomain)
		{
			if (RemoteWrapper.GetDomainSettings(Global.CurrentAdmin, impDomain) == null)
			{
				ScriptManager.RegisterStartupScript(this, GetType(), "popup", "CloseImpersonationWindow();", true);
				ResultFailure = Strings.SystemAdmin.frmDomains.ErrorDisabled;
				GenerateGrid(HyperGrid1, false, SessionKey);
				return;
			}

			var impAdmin = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, impDomain);

			// UserData.Empty is the sentinel for "no admin"; GetFirstDomainAdmin returns it too.
			if (impAdmin.Equals(UserData.Empty))
			{
				impAdmin = GetFirstDomainAdmin(impDomain);
				if (impAdmin.Equals(UserData.Empty))
				{
					ResultFailure = Strings.SystemAdmin.frmDomains.ErrorNoDomainAdmin;
					GenerateGrid(HyperGrid1, false, SessionKey);
					return;
				}

				RemoteWrapper.SetPrimaryDomainAdmin(Global.CurrentUser, impDomain, impAdmin.UserName);
			}

			// Replaces the current user with a login as the domain admin; the script below then
			// opens the impersonation window.
			Global.CurrentUser = LoginHelper.DoLogin(impAdmin.EmailAddress, impAdmin.Password, true, "");

			ScriptManager.RegisterStartupScript(this, GetType(), "popup", "OpenImpersonationWindow();", true);
		}

		private void DeleteDomain(string delDomain)
		{
			try
			{
				// Users are read before the delete so their addresses are still at hand for the
				// spell file cleanup.
				var users = RemoteWrapper.ListUsers(Global.CurrentUser, delDomain);
				RemoteWrapper.DeleteDomain(Global.CurrentUser, delDomain, true);
				AdministrativeLog.Instance.Log(string.Format("Domain '{0}' deleted by '{1}'", delDomain, Global.CurrentAdmin), LogLevels.Information);

				var spellDir = WebPath.PhysicalSpellPath;
				if (System.IO.Directory.Exists(spellDir))
				{
					var spellFiles = System.IO.Directory.GetFiles(spellDir);
					foreach (var user in users)
					{
						foreach (var file in spellFiles)
						{
							// Match is a substring test on the full path; break means at most one
							// file is removed per user.
							if (file.Contains(user.EmailAddress))
							{
								System.IO.File.Delete(file);
								break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The error is shown and logged but not rethrown, so the caller's loop goes on.
				ResultFailure = Strings.SystemAdmin.frmDomains.ErrorDeleteFailed;
				Utility.LogError(ex, "Domain Deletion Failed: " + delDomain);
			}
			// Runs whether or not the delete worked, so the cached admin stats are rebuilt on next
			// use.
			HttpContext.Current.Cache.Remove("SystemAdminQuickStats");
		}

		private UserData GetFirstDomainAdmin(string domain)
		{
			return RemoteWrapper.ListUsers(Global.CurrentUser, domain).FirstOrDefault(p => p.SecurityFlags.IsDomainAdmin) ?? UserData.Empty;
		}
		#endregion
	}
}
