/*
 * Lists the current user's synchronization entries in three tabbed grids: SyncML devices, calendar
 * maps, and ActiveSync devices. Each grid has its own context menu and edit and delete buttons.
 * OnInit attaches the delete handlers and Page_Load. Page_Load builds the menus on every request,
 * but fills the grids and picks the tab from the query string only on the first request. Each
 * delete handler removes the checked rows through RemoteWrapper and then rebuilds all three grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config.Calendaring;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.Main
{
	/// <summary>
	/// Provides the user interface for synchronization utilities.
	/// </summary>
	public class frmSyncMLList : CustomPage
	{
		protected HyperTabStrip TabStrip;
		protected HyperTabItem Tab2;
		protected HyperTabItem Tab1;
		protected HyperTabItem Tab3;
		protected ButtonBarEditIcon btnEditSyncML;
		protected ButtonBarDeleteIcon btnDeleteSyncML;
		protected ButtonBarEditIcon btnEditAddToOutlook;
		protected ButtonBarDeleteIcon btnDeleteAddToOutlook;
		protected ButtonBarEditIcon btnEditActiveSync;
		protected ButtonBarDeleteIcon btnDeleteActiveSync;
		protected HyperContextMenu HyperContextMenu1;
		protected HyperContextMenu HyperContextMenu2;
		protected HyperContextMenu HyperContextMenu3;
		protected HyperMultiPage MP1;
		protected HyperPageView pvAddToOutlook;
		protected UpdatePanel UpdatePanel1;
		protected HyperGrid grdAddToOutlook;
		protected HyperPageView pvSyncML;
		protected UpdatePanel UP1;
		protected HyperGrid grdSyncML;
		protected HyperPageView pvActiveSync;
		protected UpdatePanel UpdatePanel2;
		protected HyperGrid grdActiveSync;

		/// <summary>
		/// The delete buttons post back, and these subscriptions route those postbacks to the
		/// matching handler.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			btnDeleteAddToOutlook.Click += btnDeleteAddToOutlook_Click;
			btnDeleteActiveSync.Click += btnDeleteActiveSync_Click;
			btnDeleteSyncML.Click += btnDeleteSyncML_Click;
			Load += Page_Load;
			base.OnInit(e);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.Synchronization;
			var domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
			// Tab1 is hidden whenever the domain's SyncML setting is false.
			Tab1.Visible = domainSettings.SyncML;

			TabStrip.Options.TabChanged = "TabChanged";
			// Each menu ties a grid to its edit and delete buttons, and this runs on postbacks
			// too.
			HyperContextMenu1.CreateHyperMenu(grdSyncML, null, btnEditSyncML, btnDeleteSyncML);
			HyperContextMenu2.CreateHyperMenu(grdAddToOutlook, null, btnEditAddToOutlook, btnDeleteAddToOutlook);
			HyperContextMenu3.CreateHyperMenu(grdActiveSync, null, btnEditActiveSync, btnDeleteActiveSync);

			ShowGridFooter = true;
			if (!IsPostBack)
			{
				GenerateGrids();

				// A missing "tab" parameter becomes an empty string, so the Trim call in SelectTab
				// never sees null.
				var tab = Request.QueryString["tab"] ?? "";
				SelectTab(tab);
			}
		}

		private void SelectTab(string tab)
		{
			// A value of " ActiveSync " is trimmed and lowercased to "activesync", which selects
			// index 2; any unrecognized value leaves SelectedIndex unchanged.
			switch (tab.Trim().ToLowerInvariant())
			{
				case "sts":
					TabStrip.SelectedIndex = 0;
					break;
				case "syncml":
					TabStrip.SelectedIndex = 1;
					break;
				case "activesync":
					TabStrip.SelectedIndex = 2;
					break;
			}
		}

		private void btnDeleteAddToOutlook_Click(object sender, EventArgs e)
		{
			// Each checked row yields the key bound to the Guid check-box column, and that key
			// identifies the map to delete.
			foreach (string guid in grdAddToOutlook.CheckedRows)
				RemoteWrapper.DeleteStsMap(Global.CurrentUser, Global.CurrentUser.EmailAddress, guid);
			// All three grids are rebound, not only this one, so every tab shows current data
			// after the postback.
			GenerateGrids();
		}

		private void btnDeleteActiveSync_Click(object sender, EventArgs e)
		{
			foreach (string device in grdActiveSync.CheckedRows)
				RemoteWrapper.DeleteActiveSyncDevice(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, device);
			GenerateGrids();
		}

		private void btnDeleteSyncML_Click(object sender, EventArgs e)
		{
			foreach (string device in grdSyncML.CheckedRows)
				RemoteWrapper.DeleteSyncMLDevice(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, device);
			GenerateGrids();
		}

		private void GenerateGrids()
		{
			GenerateGridSyncML();
			GenerateGridAddToOutlook();
			GenerateGridActiveSync();
		}

		private void GenerateGridSyncML()
		{
			// The remote result is copied into a List before it becomes the grid's data source.
			var devices = new List<ZallaLio.RemoteInterface.DataClasses.SyncMLDevice>(RemoteWrapper.GetSyncMLDevices(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName));
			// The columns are replaced on each call. The last-sync column shifts UTC times by the
			// user's time-zone bias at this moment, truncated to whole minutes, so a bias of 90
			// minutes gives 90.
			grdSyncML.Columns = new List<HGDataColumn>
			{
				new HGCheckBoxColumn("DeviceId"),
				new HGDataColumn("Name", GlobalStrings.Name),
				new HGDataColumn("Type", GlobalStrings.Type),
				new HGDateTimeColumn("LastSyncTimeUTC", GlobalStrings.LastSync) { MinutesToAdjustTimeFromUTC = (int)UserInformation.GetUserTimeZoneBias(DateTime.UtcNow).TotalMinutes }
			};
			// On double-click, the row's DeviceId is substituted for {0}, which opens that device
			// in frmSyncML.aspx.
			grdSyncML.DoubleClickUrlColumn = (HGUrlColumn)grdSyncML.AddColumn(new HGUrlColumn("DeviceId", "frmSyncML.aspx?device={0}"));

			// Pressing the Delete key in the grid runs the same script as the delete button.
			grdSyncML.DeleteKeyCallback = btnDeleteSyncML.GetJavascriptCommand();
			grdSyncML.DataSource = devices;
			grdSyncML.DataBind();
		}

		private void GenerateGridAddToOutlook()
		{
			var calendars = RemoteWrapper.GetCalendarLookupDataByUser(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			// Only calendars whose StsVersion is exactly "1.1" or "3.0" are kept, so a value such
			// as "2.0" is dropped. ToArray puts the result back into the same variable.
			calendars = (from c in calendars
						 where c.StsVersion == "1.1" || c.StsVersion == "3.0"
						 select c).ToArray();

			grdAddToOutlook.Columns = new List<HGDataColumn>
			{
				new HGCheckBoxColumn("Guid"),
				new HGDataColumn("FriendlyName", GlobalStrings.OutlookDisplayName),
				new HGDataColumn("Description", GlobalStrings.Description),
				new HGDateTimeColumn("LastSyncTimeUTC", GlobalStrings.LastSync) { MinutesToAdjustTimeFromUTC = (int)UserInformation.GetUserTimeZoneBias(DateTime.UtcNow).TotalMinutes }
			};
			// On double-click, the row's Guid opens frmStsSync.aspx.
			grdAddToOutlook.DoubleClickUrlColumn = (HGUrlColumn)grdAddToOutlook.AddColumn(new HGUrlColumn("Guid", "frmStsSync.aspx?guid={0}"));

			grdAddToOutlook.DeleteKeyCallback = btnDeleteAddToOutlook.GetJavascriptCommand();
			grdAddToOutlook.DataSource = calendars;
			grdAddToOutlook.DataBind();
		}

		private void GenerateGridActiveSync()
		{
			// ActiveSync devices are loaded for the user's domain and user name, the same way as
			// the SyncML devices.
			var devices = new List<EvbeDex.ActiveSync.Storage.ActiveSyncDevice>(RemoteWrapper.GetActiveSyncDevices(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName));
			grdActiveSync.Columns = new List<HGDataColumn>
			{
				new HGCheckBoxColumn("DeviceId"),
				new HGDataColumn("Name", GlobalStrings.Name),
				new HGDateTimeColumn("LastSyncTimeUTC", GlobalStrings.LastSync) { MinutesToAdjustTimeFromUTC = (int)UserInformation.GetUserTimeZoneBias(DateTime.UtcNow).TotalMinutes }
			};
			// On double-click, the DeviceId opens frmActiveSync.aspx.
			grdActiveSync.DoubleClickUrlColumn = (HGUrlColumn)grdActiveSync.AddColumn(new HGUrlColumn("DeviceId", "frmActiveSync.aspx?device={0}"));

			grdActiveSync.DeleteKeyCallback = btnDeleteActiveSync.GetJavascriptCommand();
			grdActiveSync.DataSource = devices;
			grdActiveSync.DataBind();
		}
	}
}
