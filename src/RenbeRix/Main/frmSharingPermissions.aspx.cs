/*
 * Shows who a shared item or domain resource is shared with, as a grid of user and group entries
 * with their access levels, and lets the viewer add or remove entries. OnInit reads the
 * domainResource flag and wires the handlers, and Page_Load then reads the sharing item and share
 * id from the query on every request, so _item and _data are set before any click handler runs.
 * SetForm fills the grid, and each row key has the form "true|user" or "false|groupUid".
 * DeleteIcon_Click splits that key. For domain resources it also disconnects each affected user
 * and removes that user's matching calendar view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;

namespace RenbeRix.Main
{
	public class frmSharingPermissions : CustomPage
	{
		/// <summary>
		/// Share id taken from the query's data value; it is passed as shareID to the remote calls
		/// and compared with view UIDs when deleting.
		/// </summary>
		private string _data;
		private SharingItem _item;

		protected MenuBar menuSharePermissions;
		protected EvbeDex.Web.WebControls.MenuItem btnAddUser;
		protected EvbeDex.Web.WebControls.MenuItem btnAddGroup;
		protected EvbeDex.Web.WebControls.MenuItem btnEdit;
		protected EvbeDex.Web.WebControls.MenuItem btnDelete;
		protected EvbeDex.Web.WebControls.MenuItem btnBack;
		protected MenuContext contextSharePermissions;
		protected UpdatePanel UP1;
		protected HyperGrid HyperGrid1;
		protected LinkButton lnkRefresh;

		/// <summary>
		/// Taken from the domainResource query value, false when absent; it selects the domain
		/// resource calls over the personal share calls and sets the back link.
		/// </summary>
		private bool IsDomainResource { get; set; }

		protected override void OnInit(EventArgs e)
		{
			IsDomainResource = Request.QueryBool("domainResource", false);

			lnkRefresh.Click += lnkRefresh_Click;
			btnAddUser.Click += btnAddUser_Click;
			btnAddGroup.Click += btnAddGroup_Click;
			btnEdit.Click += EditIcon_Click;
			btnDelete.Click += DeleteIcon_Click;

			Load += Page_Load;

			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.SharedResources;

			contextSharePermissions.CreateContext(HyperGrid1, new object[] {btnEdit, btnDelete});

			// Both values must parse, otherwise the redirect ends the request. This runs on
			// postbacks too, because the click handlers run after Load and depend on these fields.
			if (!WebHelper.Current.GetSharingItemFromQuery(out _item) || !WebHelper.Current.GetDataFromQuery(out _data))
				Response.Redirect(WebPath.VirtualAppPath, true);

			if (!IsPostBack)
			{
				btnBack.NavigateUrl = !IsDomainResource ? "frmMySharedResources.aspx" : VPath + "DomainAdmin/frmDomainResources.aspx";

				// If the grid fails to load on the first request, the user is sent to the
				// application root.
				try
				{
					SetForm(_item, _data);
				}
				catch (Exception)
				{
					Response.Redirect(WebPath.VirtualAppPath, true);
				}
			}
		}

		private void lnkRefresh_Click(object sender, EventArgs e)
		{
			SetForm(_item, _data);
		}

		/// <summary>
		/// Share entries with User set become user rows, otherwise entries with Group set become
		/// group rows, and entries with neither are skipped.
		/// </summary>
		private void SetForm(SharingItem sharingItem, string shareID)
		{
			ShowGridFooter = true;

			var data = new List<GridItem>();

			var users = IsDomainResource
				? RemoteWrapper.GetDomainResourceShares(Global.CurrentUser, Global.CurrentUser.Domain, shareID)
				: RemoteWrapper.GetShareUsers(Global.CurrentUser, sharingItem, shareID);

			foreach (var shareUser in users)
			{
				if (shareUser.User != null)
				{
					data.Add(new GridItem
					{
						GUID = "true|" + shareUser.User,
						Name = shareUser.User + "@" + Global.CurrentUser.Domain,
						EditURL = BuildEditShareEntryPath(true, shareUser.User) + "&from=DS",
						Permission = GlobalString("@Sharing_" + shareUser.Access)
					});
					// Skips the group branch, so an entry carrying both a user and a group yields
					// one row.
					continue;
				}

				if (shareUser.Group != null)
				{
					// The share names the group by its uid.
					var group = RemoteWrapper.GetUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, shareUser.Group) ?? new UserGroup { Uid = shareUser.Group, Name = shareUser.Group };
					var name = group.Name;

					// Built-in groups show localized names instead of their stored names.
					if (group.Type == UserGroupType.Administrator)
						name = GlobalStrings.AdministratorGroup;
					else if (group.Type == UserGroupType.Everyone)
						name = GlobalStrings.EveryoneGroup;

					data.Add(new GridItem
					{
						GUID = "false|" + group.Uid,
						Name = name,
						EditURL = BuildEditShareEntryPath(false, group.Uid) + "&from=DS",
						Permission = GlobalString("@Sharing_" + shareUser.Access)
					});
				}
			}

			// Columns are rebuilt on each bind; the first one is the URL column reused for
			// double-click navigation.
			HyperGrid1.Columns = new List<HGDataColumn>
			{
				new HGUrlColumn("EditURL", "{0}"),
				new HGCheckBoxColumn("GUID"),
				new HGDataColumn("Name", GlobalStrings.EmailAddress),
				new HGDataColumn("Permission", GlobalStrings.Access)
			};
			HyperGrid1.DoubleClickUrlColumn = HyperGrid1.Columns[0] as HGUrlColumn;
			HyperGrid1.DoubleClickCallback = "DoubleClick";

			HyperGrid1.DataSource = data;
			HyperGrid1.DataBind();

			SetSecondaryTitleToItemCount(data.Count);
		}

		private void btnAddUser_Click(object sender, EventArgs e)
		{
			var url = BuildAddShareEntryPath(true) + "&from=DS";

			// this script argument is "SpawnHyperWindow" instead of "SpawnWindowReloadHost" to maintain search criteria
			ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow", string.Format("SpawnHyperWindow('{0}',450,205,UpdateGrid);", url), true);

			// Rebinds the grid during the same postback that registers the popup script.
			SetForm(_item, _data);
		}

		private void btnAddGroup_Click(object sender, EventArgs e)
		{
			// Adding a group navigates the whole page instead of opening a popup.
			Response.Redirect(BuildAddShareEntryPath(false), true);
		}

		/// <summary>
		/// The type value is the SharingItem's string form and data is URL-encoded. showautomap is
		/// true only for a domain resource that is not a room, and isRoom is true only for one that
		/// is; personal shares get false for both.
		/// </summary>
		private string BuildAddShareEntryPath(bool isTypeUser)
		{
			var people = isTypeUser ? "user" : "group";
			return
				string.Format(
					WebPath.VirtualAppPath +
					"Main/frmSharingPeople.aspx?mode=add&people={0}&type={1}&data={2}&domainResource={3}&showautomap={4}&isRoom={5}",
					people, _item, HttpUtility.UrlEncode(_data), IsDomainResource,
					IsDomainResource && !RemoteWrapper.GetDomainResource(Global.CurrentUser, Global.CurrentUser.Domain, _data).isRoom ? "true" : "false",
					IsDomainResource && RemoteWrapper.GetDomainResource(Global.CurrentUser, Global.CurrentUser.Domain, _data).isRoom ? "true" : "false");
		}

		/// <summary>
		/// The id is URL-encoded because user names and group uids go into the query string.
		/// </summary>
		private string BuildEditShareEntryPath(bool isTypeUser, string id)
		{
			var people = isTypeUser ? "user" : "group";
			return string.Format(WebPath.VirtualAppPath + "Main/frmSharingPeople.aspx?mode=edit&people={0}&id={1}&type={2}&data={3}&domainResource={4}",
				people, HttpUtility.UrlEncode(id), _item, HttpUtility.UrlEncode(_data), IsDomainResource);
		}

		/// <summary>
		/// Each checked key is split at its first '|': "true" marks a user and "false" a group.
		/// Every row has its own try, so a failure sets ResultFailure and the remaining rows are
		/// still processed before the grid is rebound.
		/// </summary>
		protected void DeleteIcon_Click(object sender, EventArgs e)
		{
			var checkedRows = HyperGrid1.CheckedRows;

			foreach (var guidString in checkedRows)
			{
				try
				{
					var splitterIndex = guidString.IndexOf('|');
					var type = guidString.Substring(0, splitterIndex);
					var guid = guidString.Substring(splitterIndex + 1);

					if (IsDomainResource)
					{
						// delete the share-user
						RemoteWrapper.RemoveDomainResourceShareUser(Global.CurrentUser, Global.CurrentUser.Domain, _data, type == "false", guid);

						// next we're going to remove the resource from the user's mail settings
						// so while we're at it, let's figure out the individual users that come from a group
						var users = new List<string>();
						// A group is expanded into user names so that each member's calendar
						// connection and view can be removed; administrator and everyone groups
						// are resolved from the domain's user list.
						if (type == "false")
						{
							var group = RemoteWrapper.GetUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, guid);
							switch (group.Type)
							{
								// if administrator group, it's all domain admins
								case UserGroupType.Administrator:
									users.AddRange(RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain).Where(p => p.SecurityFlags.IsDomainAdmin).Select(p => p.UserName));
									break;
								// if everyone, it's all domain users 
								case UserGroupType.Everyone:
									users.AddRange(RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain).Select(p => p.UserName));
									break;
								// if custom group, it's the list of users 
								case UserGroupType.Custom:
									users.AddRange(group.UserNames);
									break;
							}
						}
						else // user
							users.Add(guid);

						// now that we have our list of users, remove the resource from the user.
						foreach (var user in users)
						{
							// Each name is a local part joined to the current user's domain.
							var emailAddress = string.Format("{0}@{1}", user, Global.CurrentUser.Domain);

							// disconnect the user from the share
							RemoteWrapper.DisconnectFromShare(Global.CurrentUser, emailAddress, Global.CurrentUser.Domain, SharingItem.Calendar, _data);

							// update the user's settings
							var settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, emailAddress);
							if (settings != null)
							{
								var views = settings.CalendarSettings.ViewSettings;

								// remove the user's view
								var view = views.FirstOrDefault(p => p.UID == _data);
								// Settings are written back only when a view whose UID equals the
								// share id was found and removed.
								if (view != null)
								{
									views.Remove(view);
									RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, emailAddress, settings);
								}
							}
						}
					}
					else
					{
						// delete the share-user
						RemoteWrapper.RemoveShareuserFromShare(Global.CurrentUser, _item, _data, type == "false", guid);
					}
				}
				catch
				{
					ResultFailure = "Could not remove share-user.";
				}
			}

			SetForm(_item, _data);
		}

		protected void EditIcon_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Rebinds the grid from the current item and share id.
		/// </summary>
		protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			SetForm(_item, _data);
		}

		/// <summary>
		/// Row shape bound to the grid; its property names match the data fields named in SetForm's
		/// column list.
		/// </summary>
		[Serializable]
		[SmartAssembly.Attributes.DoNotObfuscateType]
		private class GridItem
		{
			public string GUID { get; set; }
			public string Name { get; set; }
			public string Permission { get; set; }
			public string EditURL { get; set; }
		}
	}
}
