/*
 * Serves an admin page that lists spooled or quarantined mail messages in a virtual grid and acts
 * on the rows the user checks. A SpoolMetaData object holds the message list, filter, search text
 * and sort order, and is cached per user under a key built from a GUID kept in ViewState, so
 * postbacks and grid callbacks with the same key share one list. The list is fetched from the
 * remote server on first read and kept until Refresh clears it. PopulateSpool then rebuilds the
 * columns and binds one window of sorted rows. Force, priority and resend actions read each
 * checked row's file name, and force and priority first look up its spool name in the cached list.
 */
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Users;
using RenbeRix.Services;
using RenbeRix.UserControls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Unit = System.Web.UI.WebControls.Unit;
using SpoolStrings = RenbeRix.HelperClasses.Strings.SystemAdmin.frmSpool;

namespace RenbeRix.SystemAdmin
{
	public class frmSpool : CustomPage
	{
		#region Members

		/// <summary>
		/// Holds the filter from the query string, HTML-encoded and read once per request; a
		/// missing parameter becomes "", which selects the spool layout.
		/// </summary>
		private string _filter;

		protected EvbeDex.Web.WebControls.MenuBar menuSpool;
		protected EvbeDex.Web.WebControls.MenuItem menuActions;
		protected EvbeDex.Web.WebControls.MenuItem menuForce;
		protected EvbeDex.Web.WebControls.MenuItem menuReset;
		protected EvbeDex.Web.WebControls.MenuItem menuResendQuarantine;
		protected EvbeDex.Web.WebControls.MenuItem menuSetPriority;
		protected EvbeDex.Web.WebControls.MenuItem menuItem10;
		protected EvbeDex.Web.WebControls.MenuItem menuItem9;
		protected EvbeDex.Web.WebControls.MenuItem menuItem8;
		protected EvbeDex.Web.WebControls.MenuItem menuItem7;
		protected EvbeDex.Web.WebControls.MenuItem menuItem6;
		protected EvbeDex.Web.WebControls.MenuItem menuItem5;
		protected EvbeDex.Web.WebControls.MenuItem menuItem4;
		protected EvbeDex.Web.WebControls.MenuItem menuItem3;
		protected EvbeDex.Web.WebControls.MenuItem menuItem2;
		protected EvbeDex.Web.WebControls.MenuItem menuItem1;
		protected EvbeDex.Web.WebControls.MenuItem menuView;
		protected EvbeDex.Web.WebControls.MenuItem menuViewMessage;
		protected EvbeDex.Web.WebControls.MenuItem menuViewRecipients;
		protected EvbeDex.Web.WebControls.MenuItem btnDelete;
		protected EvbeDex.Web.WebControls.MenuItem btnRefresh;
		protected EvbeDex.Web.WebControls.MenuContext contextMenuSpool;
		protected RenbeRix.UserControls.SearchBar SearchBar;
		protected System.Web.UI.WebControls.Literal DeleteLiteral;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected EvbeDex.HyperControls.SuperHyperGrid HyperGrid1;

		#endregion

		#region Properties

		public string NoItemsSelected
		{
			get { return GlobalStrings.NoItemSelected; }
		}

		public string Filter
		{
			get
			{
				// The encoding does not change the plain names compared later, such as
				// "quarantine_spamout".
				if (_filter == null)
					_filter = HttpUtility.HtmlEncode(Request.QueryString["filter"] ?? "");

				return _filter;
			}
		}

		/// <summary>
		/// Sets which menu items are shown. The two quarantine filters hide force, reset and
		/// priority and show resend. Any other filter only removes resend from the context menu and
		/// leaves its Visible flag as it is.
		/// </summary>
		private void InitializeMenu()
		{
			menuSetPriority.Visible = CustomMailPage.HasEnterpriseFunctionality;

			if (Filter == "quarantine_spamout")
			{
				menuForce.Visible = false;
				menuSetPriority.Visible = false;
				menuReset.Visible = false;
				menuResendQuarantine.Visible = true;
				menuForce.ShowInContextMenu = false;
				menuReset.ShowInContextMenu = false;
				menuSetPriority.ShowInContextMenu = false;
			}
			else if (Filter == "quarantine_virus")
			{
				menuSpool.Visible = true;
				menuForce.Visible = false;
				menuSetPriority.Visible = false;
				menuReset.Visible = false;
				menuResendQuarantine.Visible = true;
				menuForce.ShowInContextMenu = false;
				menuReset.ShowInContextMenu = false;
				menuSetPriority.ShowInContextMenu = false;
			}
			else
			{
				menuResendQuarantine.ShowInContextMenu = false;
			}

			// The context menu is built only after the visibility and context flags above have
			// been set.
			contextMenuSpool.CreateContext(HyperGrid1, menuSpool_Click, menuSpool);
		}

		/// <summary>
		/// Returns true when at least one grid row is checked. Otherwise it queues a client alert
		/// and returns false, and each caller then stops.
		/// </summary>
		private bool CheckForSelectedRows()
		{
			if (HyperGrid1.CheckedRows.Count != 0)
				return true;

			// The alert text is placed inside a single-quoted script literal, escaped for it.
			ClientScript.RegisterStartupScript(GetType(), "NoItemScript", "ShowAlertWindow('" + HttpUtility.JavaScriptStringEncode(GlobalStrings.NoItemSelected) + "');", true);
			return false;
		}

		/// <summary>
		/// Removes each checked message by its uid, then writes one audit entry for the whole
		/// batch.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			foreach (string uid in HyperGrid1.CheckedRows)
			{
				RemoteWrapper.RemoveSpoolMessage(Global.CurrentUser, uid, "");
			}
			AdministrativeLog.Instance.Log(string.Format("Messages deleted from spool by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);

			// Checked rows are cleared before Refresh, so the grid keeps no uids for rows that no
			// longer exist.
			HyperGrid1.ClearInternalCheckedRows();
			Refresh();
		}

		/// <summary>
		/// Finds each checked file name in the cached list to get its spool name. A name not found
		/// is skipped and not counted. These lookups have to run before Refresh, which clears the
		/// cached list.
		/// </summary>
		private void btnForce_Click(object sender, EventArgs e)
		{
			if (!CheckForSelectedRows())
				return;

			int pushedMessages = 0;

			foreach (string selectedFileName in HyperGrid1.CheckedRows)
			{
				foreach (SpoolMessageData smd in PageMetaData.Messages)
				{
					if (smd.fileName == selectedFileName)
					{
						pushedMessages++;
						RemoteWrapper.PushSpoolMessageDelivery(Global.CurrentUser, selectedFileName, smd.spoolName);
						break;
					}
				}
			}

			// The message is formatted with the checked count, so 3 checked rows with 2 matches
			// still report 3. It is shown only when at least one message matched.
			string pushMsg = string.Format(SpoolStrings.ForceMsg, HyperGrid1.CheckedRows.Count);

			Refresh();

			if (pushedMessages > 0)
				ResultSuccess = pushMsg;
		}

		/// <summary>
		/// Lowercases the item value and runs "force", "reset" or "resend". Any other value is
		/// parsed as a priority, so "5" calls SetPriority(5), and a value that is not a number does
		/// nothing. Handlers receive null as their EventArgs.
		/// </summary>
		private void hmMenu_Clicked(object sender, EvbeDex.HyperControls.MenuClickedEventArgs args)
		{
			string action = args.ClickedItem.Value.ToLowerInvariant();
			switch (action)
			{
				case "force":
					btnForce_Click(sender, null);
					break;
				case "reset":
					btnReset_Click(sender, null);
					break;
				case "resend":
					btnResend_Click(sender, null);
					break;
				default:
					int priority;
					if (int.TryParse(args.ClickedItem.Value, out priority))
						SetPriority(priority);
					break;
			}
		}

		/// <summary>
		/// Handles clicks from the menu bar and from the context menu built from it. It uses the
		/// same mapping as hmMenu_Clicked: a named action or a numeric priority.
		/// </summary>
		private void menuSpool_Click(object sender, EvbeDex.Web.WebControls.MenuClickedEventArgs args)
		{
			string action = args.ClickedItem.Value.ToLowerInvariant();
			switch (action)
			{
				case "force":
					btnForce_Click(sender, null);
					break;
				case "reset":
					btnReset_Click(sender, null);
					break;
				case "resend":
					btnResend_Click(sender, null);
					break;
				default:
					int priority;
					if (int.TryParse(args.ClickedItem.Value, out priority))
						SetPriority(priority);
					break;
			}
		}

		/// <summary>
		/// Sets the given priority on each checked message found in the cached list, which supplies
		/// the spool name. The success text uses the checked count and the requested priority.
		/// </summary>
		private void SetPriority(int priority)
		{
			if (!CheckForSelectedRows())
				return;

			int prioritizedMessages = 0;

			foreach (string selectedFileName in HyperGrid1.CheckedRows)
			{
				foreach (SpoolMessageData smd in PageMetaData.Messages)
				{
					if (smd.fileName == selectedFileName)
					{
						prioritizedMessages++;

						RemoteWrapper.SetSpoolMessagePriority(Global.CurrentUser, selectedFileName, smd.spoolName, priority);
						break;
					}
				}
			}

			string priorityMsg = string.Format(SpoolStrings.PrioritySet, HyperGrid1.CheckedRows.Count, priority);

			Refresh();

			if (prioritizedMessages > 0)
				ResultSuccess = priorityMsg;
		}

		/// <summary>
		/// A selection must exist, but the remote call resets all spool messages for the current
		/// user, not only the checked ones. PopulateSpool is called directly, so the cached list is
		/// not cleared first.
		/// </summary>
		private void btnReset_Click(object sender, EventArgs e)
		{
			if (!CheckForSelectedRows())
				return;

			RemoteWrapper.ResetAllSpoolMessages(Global.CurrentUser);
			PopulateSpool();
			ResultSuccess = GlobalStrings.OperationCompletedMessage;
		}

		/// <summary>
		/// Resends each checked quarantine message by its uid, then clears the checks and reloads
		/// the list.
		/// </summary>
		private void btnResend_Click(object sender, EventArgs e)
		{
			if (!CheckForSelectedRows())
				return;

			foreach (string uid in HyperGrid1.CheckedRows)
			{
				RemoteWrapper.ResendQuarantineMessage(Global.CurrentUser, uid, "");
			}

			HyperGrid1.ClearInternalCheckedRows();
			Refresh();
		}

		#region Things That Belong Only On the Page, No Need for StaticMethod

		#region SortMetaData

		/// <summary>
		/// Each read goes through the user cache. After the 10-minute entry has expired, it returns
		/// a new empty object, which fetches its messages again.
		/// </summary>
		private SpoolMetaData PageMetaData
		{
			get { return GetSpoolMetaData(SessionKey); }
		}

		/// <summary>
		/// Creates a 32-character GUID with no dashes on first use and keeps it in ViewState.
		/// Postbacks of this page reuse it, while a fresh load gets a new one, so each open page
		/// has its own cached list.
		/// </summary>
		protected string SessionKey
		{
			get
			{
				if (ViewState["sessionKey"] == null)
					ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
				return (string)ViewState["sessionKey"];
			}
		}

		/// <summary>
		/// Keeps the list and its query settings between requests in the user cache. Static grid
		/// methods can rebuild the same view with nothing but the session key.
		/// </summary>
		[Serializable]
		public class SpoolMetaData
		{
			private string filter = "";
			private List<SpoolMessageData> _messages;

			public List<SpoolMessageData> Messages
			{
				get
				{
					// The fetch uses the current Filter, SortString and SearchString. Those must
					// be set before the first read, because later changes only apply after the
					// list is cleared.
					if (_messages == null)
					{
						SpoolListData messages = RemoteWrapper.GetSpoolMessages(Global.CurrentAdmin, -1, SortString, SearchString, Filter);
						_messages = new List<SpoolMessageData>(messages.messages);
					}
					return _messages;
				}
				// Any assignment, even of a non-null list, only clears the cache so that the next
				// read fetches again.
				set { _messages = null; }
			}

			public string SkinPath { get; set; }
			public string SearchString { get; set; }

			public string SortString { get; set; }

			public string Filter
			{
				get { return filter; }
				set { filter = value; }
			}

			public UserData CurrentAdmin { get; set; }
		}

		#endregion

		#endregion

		#endregion

		#region Events

		/// <summary>
		/// Handlers are attached before base.OnInit runs. GetUidsFunc lets the grid ask the page
		/// for uids in a range.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			Load += frmSpool_Load;
			SearchBar.DoSearch += btnSearch_Click;
			SearchBar.ClearSearch += btnClear_Click;
			HyperGrid1.SortChanged += HyperGrid1_SortChanged;
			HyperGrid1.GetUidsFunc = GetUids;
			menuSpool.Clicked += menuSpool_Click;
			btnRefresh.Click += btnRefresh_Click;
			btnDelete.Click += btnDelete_Click;
			base.OnInit(e);
		}

		/// <summary>
		/// Returns file names in the current sort order, either all of them or an inclusive range
		/// between two uids. Passing 0 and int.MaxValue makes GetGridDataSource return the whole
		/// list, not one window.
		/// </summary>
		private List<string> GetUids(string start, string end, bool all)
		{
			int virtualCount;
			long lastUpdated;

			IEnumerable<string> allItems = GetGridDataSource(SessionKey, out virtualCount, out lastUpdated, 0, int.MaxValue).Select(n => n.fileName);

			var uids = allItems.ToList();

			if (all)
				return uids;

			int startPos = uids.IndexOf(start);
			int endPos = uids.IndexOf(end);

			// The end uid is included: selecting from the row at index 3 to the row at index 7
			// returns indexes 3 through 7. A missing uid, or an end before the start, gives an
			// empty list.
			if (startPos != -1 && endPos != -1 && startPos <= endPos)
				return uids.GetRange(startPos, endPos - startPos + 1);
			
			return new List<string>();
		}

		private void frmSpool_Load(object sender, EventArgs e)
		{
			// The grid web service is registered only when the master page is Inner.
			var page = Page.Master as Inner;
			if (page != null)
				page.RegisterSuperHyperGridService();

			Title = Filter.StartsWith("quarantine") ? GlobalStrings.Quarantine : GlobalStrings.Spool;
			InitializeMenu();
			SetExtraHelpId();
			// Filter and skin are stored in the metadata on every load, and the sort is restored
			// from the grid if the cached copy has expired.
			PageMetaData.Filter = Filter;
			PageMetaData.SkinPath = SkinImages;
			if (string.IsNullOrEmpty(PageMetaData.SortString))
				PageMetaData.SortString = string.IsNullOrEmpty(HyperGrid1.SortString) ? "filename asc" : HyperGrid1.SortString;
			// On a first load the search is cleared and the sort is forced to "filename asc",
			// replacing any value restored above. Postbacks skip this step and rely on their event
			// handlers to refresh.
			if (!IsPostBack)
			{
				PageMetaData.SearchString = "";
				HyperGrid1.SortString = PageMetaData.SortString = "filename asc";

				Refresh();
			}
		}
		/// <summary>
		/// Uses the filter, such as "quarantine_virus", as the help topic id, but only when it has
		/// a value.
		/// </summary>
		private void SetExtraHelpId()
		{
			if(Filter.HasValue())
			{
				ExtraHelpID = Filter;
			}
		}

		protected void btnRefresh_Click(object sender, EventArgs e)
		{
			Refresh();
		}

		/// <summary>
		/// Clears the search text and the checks, because the rows may change after the list is
		/// fetched again.
		/// </summary>
		private void btnClear_Click(object sender, EventArgs e)
		{
			HyperGrid1.ClearInternalCheckedRows();
			PageMetaData.SearchString = string.Empty;
			Refresh();
		}

		/// <summary>
		/// Stores the search bar text in the metadata. It applies when Refresh fetches the list
		/// again.
		/// </summary>
		private void btnSearch_Click(object sender, EventArgs e)
		{
			HyperGrid1.ClearInternalCheckedRows();
			PageMetaData.SearchString = SearchBar.Text;
			Refresh();
		}

		/// <summary>
		/// Stores the new sort in the metadata and reloads. GetGridDataSource applies it through
		/// dynamic LINQ.
		/// </summary>
		private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
		{
			PageMetaData.SortString = args.SortString;
			Refresh();
		}

		#endregion

		#region Helper Functions

		/// <summary>
		/// When the spool service is not running, the remote message count is shown in the result
		/// text, but the grid is still built. The secondary title shows the full list count, not
		/// the count of the bound window.
		/// </summary>
		private void PopulateSpool()
		{
			if (!RemoteServers.IsSpoolRunning)
			{
				int count = RemoteWrapper.GetSpoolMessageCount(Global.CurrentUser, true);
				ResultSuccess = string.Format(SpoolStrings.SpoolNotRunning, count);
			}

			GenerateGrid(HyperGrid1, false, SessionKey, Filter);
			Inner page = Page.Master as Inner;
			if (page != null)
				page.SetSecondaryTitle(PageMetaData.Messages.Count.ToString());
		}

		/// <summary>
		/// Replaces all grid columns for the quarantine or spool layout. Columns[0] must stay the
		/// URL column, which fills {0} and {1} from fileName and spoolName, because
		/// DoubleClickUrlColumn casts it. Several columns sort on a field other than the one they
		/// show, such as sizeKB on size.
		/// </summary>
		private static void CreateColumns(HyperGrid hyperGrid1, SpoolMetaData md, string filter)
		{
			HGDateTimeColumn timeCol;
			// The quarantine layout shows date, time in quarantine and removal time. The spool
			// layout shows spool path, attempts, time in spool, priority, status and next attempt.
			if (filter.StartsWith("quarantine"))
			{
				hyperGrid1.Columns = new List<HGDataColumn>()
					{
						new HGUrlColumn("fileName,spoolName",
										WebPath.VirtualAppPath + "Main/frmMessage.aspx?popup=true&spoolmessage={0}&spoolpath={1}"),
						 new HGCheckBoxColumn("fileName"),
						new HGDataColumn("fileName", SpoolStrings.Filename)
						{
							MinWidth = Unit.Pixel(100),
							MaxWidth = Unit.Pixel(200),
							AutoSort = "fileName"
						},
						new HGDataColumn("shortSpool", GlobalStrings.Date)
						{
							MinWidth = Unit.Pixel(100),
							MaxWidth = Unit.Pixel(200),
							AutoSort = "shortSpool"
						},
							new HGDataColumn("from", SpoolStrings.Sender)
							{
								MinWidth = Unit.Pixel(150),
								MaxWidth = Unit.Pixel(300),
								AutoSort = "from"
							},
							new HGNumberColumn("deliveredratio", GlobalStrings.Recipients)
							{
								MinWidth = Unit.Pixel(100),
								MaxWidth = Unit.Pixel(100),
								AutoSort = "totalrecipients"
							},
							new HGNumberColumn("sizeKB", GlobalStrings.Size, "{0} " + GlobalStrings.KB)
							{
								MinWidth = Unit.Pixel(60),
								MaxWidth = Unit.Pixel(100),
								AutoSort = "size"
							},
							new HGTimeSpanColumn("timeinquarantine", SpoolStrings.TimeInQuarantine, HGTimeSpanColumn.Resolutions.Second)
							{
								MinWidth = Unit.Pixel(100),
								MaxWidth = Unit.Pixel(100),
								AutoSort = "timeinquarantine"
							},
							(timeCol = new HGDateTimeColumn("timeuntilremoval", SpoolStrings.QuarantineDuration)
							{
								MinWidth = Unit.Pixel(100),
								MaxWidth = Unit.Pixel(150),
								DataFormatString = "{0:" + CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern + "}",
								AutoSort = "timeuntilremoval"
							})
					};
			}
			else
			{
				hyperGrid1.Columns = new List<HGDataColumn>()
					{
						new HGUrlColumn("fileName,spoolName",
										WebPath.VirtualAppPath + "Main/frmMessage.aspx?popup=true&spoolmessage={0}&spoolpath={1}"),
						 new HGCheckBoxColumn("fileName"),
						new HGDataColumn("fileName", SpoolStrings.Filename)
							{
								MinWidth = Unit.Pixel(100),
								MaxWidth = Unit.Pixel(200),
								AutoSort = "fileName"
							},
						new HGDataColumn("shortSpool", GlobalStrings.SpoolPath)
							{
								MinWidth = Unit.Pixel(100),
								MaxWidth = Unit.Pixel(200),
								AutoSort = "shortSpool"
							},
						new HGDataColumn("from", SpoolStrings.Sender)
							{
								MinWidth = Unit.Pixel(150),
								MaxWidth = Unit.Pixel(300),
								AutoSort = "from"
							},
							new HGNumberColumn("deliveredratio", GlobalStrings.Recipients)
							{
								MinWidth = Unit.Pixel(100),
								MaxWidth = Unit.Pixel(100),
								AutoSort = "totalrecipients"
							},
							new HGNumberColumn("sizeKB", GlobalStrings.Size, "{0} " + GlobalStrings.KB)
							{
								MinWidth = Unit.Pixel(60),
								MaxWidth = Unit.Pixel(100),
								AutoSort = "size"
							},
							new HGNumberColumn("deliveryAttempts", GlobalStrings.Attempts)
							{
								MinWidth = Unit.Pixel(80),
								MaxWidth = Unit.Pixel(100),
								AutoSort = "deliveryAttempts"
							},
							new HGTimeSpanColumn("timeinspool", SpoolStrings.TimeInSpool, HGTimeSpanColumn.Resolutions.Second)
							{
								MinWidth = Unit.Pixel(100),
								MaxWidth = Unit.Pixel(100),
								AutoSort = "timeinspool"
							},
							new HGNumberColumn("priority", GlobalStrings.Priority)
							{
								MinWidth = Unit.Pixel(70),
								MaxWidth = Unit.Pixel(100),
								AutoSort = "priority"
							},
							new HGDataColumn("statusStr", GlobalStrings.Status)
							{
								MinWidth = Unit.Pixel(100),
								MaxWidth = Unit.Pixel(120),
								AutoSort = "status"
							},
							(timeCol = new HGDateTimeColumn("nextDeliveryAttempt", SpoolStrings.NextDeliveryAttempt)
							{
								MinWidth = Unit.Pixel(100),
								MaxWidth = Unit.Pixel(150),
								DataFormatString = "{0:" + CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern + "}",
								AutoSort = "nextDeliveryAttempt"
							})
					};
			}
			// The grid's sort is taken from the metadata, so the grid shows the order the data was
			// sorted in.
			hyperGrid1.DoubleClickCallback = "OpenMessage";
			hyperGrid1.SortString = md.SortString;
			hyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)hyperGrid1.Columns[0];
		}

		/// <summary>
		/// The list must be cleared before PopulateSpool, or the grid would rebind the old cached
		/// list.
		/// </summary>
		private void Refresh()
		{
			PageMetaData.Messages = null;
			PopulateSpool();
		}

		/// <summary>
		/// A callback only sets up the service settings and leaves the data to the web service. A
		/// full render binds a window from 50 rows above to 75 below VisibleRow, starting at 0 at
		/// the least. With VisibleRow 20 that gives rows 0 to 95, and with VisibleRow 200 it gives
		/// 150 to 275.
		/// </summary>
		public static EvbeDex.HyperControls.SuperHyperGrid GenerateGrid(SuperHyperGrid HyperGrid1, bool isCallback, string sessionKey, string filter)
		{
			SpoolMetaData md = GetSpoolMetaData(sessionKey);
			CreateColumns(HyperGrid1, md, filter);

			if (isCallback)
			{
				HyperGrid1.SessionKey = sessionKey;
				HyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
				HyperGrid1.StartRow = 0;
			}
			else
			{
				int startRow = HyperGrid1.VisibleRow - 50;
				if (startRow < 0)
					startRow = 0;
				int endRow = HyperGrid1.VisibleRow + 75;

				int virtualCount;
				long lastUpdate;
				List<SpoolMessageData> results = GetGridDataSource(sessionKey, out virtualCount, out lastUpdate, startRow, endRow);

				HyperGrid1.DataSource = results;
				// The dirty key changes when the cached list is fetched again, so the grid can
				// tell it has new data.
				HyperGrid1.dirtyKey = lastUpdate.ToString();
				HyperGrid1.SessionKey = sessionKey;
				HyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
				HyperGrid1.WebServiceKey = "frmSpool";
				HyperGrid1.StartRow = startRow;
				HyperGrid1.TotalRows = virtualCount;
				HyperGrid1.DataBind();
			}
			return HyperGrid1;
		}

		/// <summary>
		/// Returns the sorted rows from low up to, but not including, high. The virtual count is
		/// the full list size. lastUpdate is the list's hash code, and since List&lt;T&gt; does not
		/// override GetHashCode, it changes only when a new list is fetched.
		/// </summary>
		public static List<SpoolMessageData> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int low, int high)
		{
			SpoolMetaData md = GetSpoolMetaData(sessionKey);

			virtualCount = md.Messages.Count;
			lastUpdate = md.Messages.GetHashCode();
			// Asking for rows past the end resets the window to 0 through 75. With 40 messages and
			// low set to 100, all 40 come back. A low equal to the count is not reset and gives no
			// rows.
			if (low > virtualCount)
			{
				low = 0;
				high = 75;
			}

			var results = md.Messages;

			try
			{
				// OrderBy takes a dynamic LINQ string such as "filename asc". If it throws, for
				// example on an unknown field, the full list is returned unsorted and unpaged.
				results = md.Messages.AsQueryable().OrderBy(md.SortString).Skip(low).Take(high - low).ToList();
			}
			catch
			{
				//if we fail here, just return the original order
			}

			return results;
		}

		/// <summary>
		/// Gets or creates the metadata under "SMD" plus the session key, cached for 10 minutes. A
		/// missing entry gives new empty metadata, whose messages are fetched again on the next
		/// read.
		/// </summary>
		public static SpoolMetaData GetSpoolMetaData(string sessionKey)
		{
			SpoolMetaData md = (SpoolMetaData)UserCache.GetCachedItem("SMD" + sessionKey);
			if (md == null)
			{
				md = new SpoolMetaData();
				UserCache.CacheItem("SMD" + sessionKey, md, TimeSpan.FromMinutes(10));
			}
			return md;
		}

		#endregion
	}
}
