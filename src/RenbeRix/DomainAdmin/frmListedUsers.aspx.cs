/*
 * Manages the blacklisted or whitelisted poster addresses of one mailing list, chosen by the
 * "list" query value ("blacklist" or "whitelist"). OnInit reads the list ID, wires the menu
 * buttons, defines the grid and limits access to domain admins or the list's moderator. BindForm
 * loads the matching entries from RemoteWrapper into the grid. Add and upload open popup windows
 * that call UpdateGrid; edit and cancel redirect; delete removes the checked rows and rebinds;
 * download streams the addresses as CSV.
 */
#region

using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using ZallaLio.Config.MailingLists;
using EvbeDex.Common.IO.Csv;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using DomainAdminStrings = RenbeRix.HelperClasses.Strings.DomainAdmin.frmListedUsers;

#endregion

namespace RenbeRix.DomainAdmin
{
	public class frmListedUsers : CustomPage
	{
		protected MenuBar menuListedUsers;
		protected MenuItem btnAdd;
		protected MenuItem btnEdit;
		protected MenuItem btnDelete;
		protected MenuItem btnUpload;
		protected MenuItem btnDownload;
		protected MenuItem btnCancel;
		protected MenuContext contextListedUsers;
		protected UpdatePanel GridUpdatePanel;
		protected HyperGrid ListedGrid;
		/// <summary>
		/// From the "listid" query value; every remote call and URL on this page uses it.
		/// </summary>
		private int PassedListId { get; set; }
		/// <summary>
		/// "blacklist" or "whitelist"; it selects which entries are loaded, deleted or exported.
		/// </summary>
		private string PassedList { get; set; }
		protected System.Web.UI.WebControls.LinkButton lnkRefresh;
		/// <summary>
		/// Holds entries only for the current request; they are fetched again each time they are
		/// needed.
		/// </summary>
		private List<PosterBlacklistEntry> _blackListEntries;
		private List<PosterWhitelistEntry> _whiteListEntries;

		/// <summary>
		/// Override the Init
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			PassedListId = Request.QueryInt("listid");
			PassedList = Request.QueryString["list"];
			// With no list ID, init stops here, so base init, event wiring and the security check
			// are all skipped.
			if (PassedListId == 0)
				return;

			base.OnInit(e);

			lnkRefresh.Click += lnkRefresh_Click;

			btnAdd.Click += AddIconOnClick;
			btnEdit.Click += EditIconOnClick;
			btnDelete.Click += DeleteIconOnClick;
			btnUpload.Click += UploadIconOnClick;
			btnDownload.Click += DownloadIconOnClick;
			btnCancel.Click += CancelIconOnClick;
			ListedGrid.RegenerateGrid += ListedGridOnRegenerateGrid;

			ListedGridOnRegenerateGrid(this, e);

			var list = RemoteWrapper.GetMailListById(Global.CurrentUser, PassedListId);
			// Access is granted to domain admins or to the user whose address matches the list's
			// moderator address.
			base.DoSecurityCheck(ud => ud.SecurityFlags.IsDomainAdmin || list.ModeratorAddress.EqualsInvariant(ud.EmailAddress));
		}

		/// <summary>
		/// Override the load
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Page_Load(object sender, EventArgs e)
		{
			// set the title
			Title = PassedList == "blacklist" ? GlobalStrings.BlacklistedPosters : DomainAdminStrings.WhitelistedUsers;

			// Ties the grid's context menu to the edit and delete items.
			contextListedUsers.CreateContext(ListedGrid, btnEdit, btnDelete);
			if (!IsPostBack)
			{
				BindForm();
			}
		}

		private void lnkRefresh_Click(object sender, EventArgs e)
		{
			BindForm();
		}

		/// <summary>
		/// bind the form
		/// </summary>
		private void BindForm()
		{
			// Any other list value leaves the grid unbound.
			switch (PassedList)
			{
				case "blacklist":
					_blackListEntries = RemoteWrapper.GetMailListBlackListedUsers(Global.CurrentUser, PassedListId);
					ListedGrid.QuickBind(_blackListEntries);
					break;
				case "whitelist":
					_whiteListEntries = RemoteWrapper.GetMailListWhiteListedUsers(Global.CurrentUser, PassedListId);
					ListedGrid.QuickBind(_whiteListEntries);
					break;
			}
		}

		/// <summary>
		/// Called when the grid regenerates
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void ListedGridOnRegenerateGrid(object sender, EventArgs args)
		{
			ListedGrid.Columns = new List<HGDataColumn>
				{
					new HGUrlColumn("ID", WebPath.VirtualAppPath + "DomainAdmin/frmListedUser.aspx?listtype=" + PassedList + "&entryid={0}&listid=" + PassedListId),
					new HGCheckBoxColumn("ID"),
					new HGDataColumn("EmailAddress", GlobalStrings.EmailAddress)
				};

			ListedGrid.DoubleClickUrlColumn = (HGUrlColumn)ListedGrid.Columns[0];
			ListedGrid.DoubleClickCallback = "DoubleClick";
		}

		/// <summary>
		/// Cancel icon clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void CancelIconOnClick(object sender, EventArgs args)
		{
			Response.Redirect(VPath + "DomainAdmin/frmListSettings.aspx?id=" + PassedListId);
		}

		/// <summary>
		/// Upload icon clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void UploadIconOnClick(object sender, EventArgs args)
		{
			string url = VPath + "DomainAdmin/frmListedUpload.aspx?listid=" + PassedListId + "&listtype=" + PassedList;
			// The URL is JavaScript-encoded because it sits inside a single-quoted script literal;
			// UpdateGrid is passed as the window's callback.
			ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow", "SpawnHyperWindow('" + HttpUtility.JavaScriptStringEncode(url) + "',450,150,UpdateGrid);", true);
			BindForm();
		}

		/// <summary>
		/// Download icon clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void DownloadIconOnClick(object sender, EventArgs args)
		{
			var ctx = HttpContext.Current;
			// Output is unbuffered and all headers and content cleared, so the CSV goes out
			// directly as the attachment "subscribers.csv".
			ctx.Response.BufferOutput = false;
			ctx.Response.Clear();
			ctx.Response.ClearHeaders();
			ctx.Response.ClearContent();
			ctx.Response.ContentType = "application/octet-stream";
			ctx.Response.AddHeader("content-disposition", "attachment; filename=\"subscribers.csv\"");
			// One "EmailAddress" header row, then one row per entry.
			var csv = new CsvWriter(Response.OutputStream);
			csv.Headers.Add("EmailAddress");
			csv.WriteHeader();
			switch (PassedList)
			{
				case "blacklist":
					_blackListEntries = RemoteWrapper.GetMailListBlackListedUsers(Global.CurrentUser, PassedListId);
					foreach (PosterBlacklistEntry entry in _blackListEntries)
					{
						string email = entry.EmailAddress;
						var columns = new List<string> {email};
						csv.Write(columns);
					}
					break;
				case "whitelist":
					_whiteListEntries = RemoteWrapper.GetMailListWhiteListedUsers(Global.CurrentUser, PassedListId);
					foreach (PosterWhitelistEntry entry in _whiteListEntries)
					{
						string email = entry.EmailAddress;
						var columns = new List<string> { email };
						csv.Write(columns);
					}
					break;
			}
			// The writer is closed, then the response flushed and closed, so nothing follows the
			// CSV data.
			csv.Close();
			ctx.Response.Flush();
			ctx.Response.Close();
		}

		/// <summary>
		/// Delete icon clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void DeleteIconOnClick(object sender, EventArgs args)
		{
			switch (PassedList)
			{
				case "blacklist":
					// Removes the entries whose IDs are checked in the grid.
					RemoteWrapper.DeleteMailListBlackListedUsers(Global.CurrentUser, PassedListId, ListedGrid.CheckedRowIntegers);
					break;
				case "whitelist":
					RemoteWrapper.DeleteMailListWhiteListedUsers(Global.CurrentUser, PassedListId, ListedGrid.CheckedRowIntegers);
					break;
			}
			// The columns are rebuilt and the data reloaded so the grid shows the remaining
			// entries.
			ListedGridOnRegenerateGrid(sender, args);
			BindForm();
		}

		/// <summary>
		/// Edit icon clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void EditIconOnClick(object sender, EventArgs args)
		{
			// Only the first checked entry is edited.
			Response.Redirect(VPath + "DomainAdmin/frmListedUser.aspx?listtype=" + PassedList + "&listid=" + PassedListId + "&entryid=" + ListedGrid.CheckedRowIntegers[0]);
		}

		/// <summary>
		/// Add icon clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void AddIconOnClick(object sender, EventArgs args)
		{
			// Opens the same edit page as the grid links, with entryid 0.
			string url = VPath + "DomainAdmin/frmListedUser.aspx?listtype=" + PassedList + "&listid=" + PassedListId + "&entryid=0";
			ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow", "SpawnHyperWindow('" + HttpUtility.JavaScriptStringEncode(url) + "',450,125,UpdateGrid);", true);
			BindForm();
		}
	}
}
