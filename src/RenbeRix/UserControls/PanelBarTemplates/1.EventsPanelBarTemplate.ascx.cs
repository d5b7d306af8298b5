/*
 * Builds the events side panel: a tree of links to the alerts page, grouped by level (system, user
 * or domain) and then by event group or category, plus an actions menu and a context menu for
 * adding, renaming and deleting event groups. Page_Load configures the menus and tree, fills both
 * menus, then builds the nodes. OnPreRender runs later in the page cycle and applies session
 * toggle state and current-page expansion to the finished tree. Which branches appear follows the
 * same test as AddLevel, so the level sent by "add" matches the branch being shown.
 */
using System;
using System.Collections.Generic;
using System.Web;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Common.XSS;
using EvbeDex.Common.Utilities;

namespace RenbeRix.UserControls.PanelBarTemplates
{
    public partial class Events : SmarterPanelItem
    {
		/// <summary>
		/// Passed with the session to PerformTreeToggle so this tree's toggle state is kept apart
		/// from other panels.
		/// </summary>
		private const string _TOGGLEKEY = "Event";

		/// <summary>
		/// All three popup locations are the same page; the query string added in CreateActionsMenu
		/// (level, editfolder or deletefolder) selects the operation.
		/// </summary>
		public string AddFolderLocation { get { return WebPath.VirtualAppPath + "UserControls/Popups/frmEventGroup.aspx"; } }
		public string RenameFolderLocation { get { return WebPath.VirtualAppPath + "UserControls/Popups/frmEventGroup.aspx"; } }
		public string DeleteFolderLocation { get { return WebPath.VirtualAppPath + "UserControls/Popups/frmEventGroup.aspx"; } }
		/// <summary>
		/// Sanitized because the message is meant to be embedded in client script.
		/// </summary>
		public string CanNotEditMessage { get { return XSSHelper.SanitizeForScript(HelperClasses.GlobalStrings.CanNotEditOrDelete); } }

		/// <summary>
		/// Returns "system" only when the user is a system admin or impersonating and the request
		/// has no "Impersonating" query value. For example, a system admin on a page with
		/// "?Impersonating=1" gets "user".
		/// </summary>
		public string AddLevel
		{
			get
			{
				if (Global.CurrentUser.SecurityFlags.IsSystemAdmin ||  Global.IsImpersonating)
				{
					if (Request.QueryString["Impersonating"] == null)
						return "system";
				}

				return "user";
			}
		}

		/// <summary>
		/// Menus and nodes are rebuilt on every load, postbacks included, because nothing here
		/// checks IsPostBack.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
        {
            HeaderText.Text = PanelText;

            menuEventContext.Options.IsContextMenu = true;
            menuEventActions.Options.ClearFloat = true;
            
            // The context menu is linked by client ID. The expand and collapse handlers are
            // client-side function names, not server events.
            treeEvent.Options.ContextMenuID = menuEventContext.ClientID;
            treeEvent.Options.ClientExpanded = "RecordTreeExpanded";
            treeEvent.Options.ClientCollapsed = "RecordTreeCollapsed";

            // Each call creates new menu items, so the actions menu and the context menu never
            // share item instances.
            CreateActionsMenu(menuEventActionsMenu.Items);
            CreateActionsMenu(menuEventContext.Items);
            LoadNodes();	
        }


        /// <summary>
        /// Runs after Page_Load has built every node, so toggle state and expansion of the node for
        /// PageURL apply to the complete tree.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            PerformTreeToggle(treeEvent, Session, _TOGGLEKEY);

            HyperTreeViewNode foundNode;
            FindAndExpandCurrentNode(treeEvent.Nodes, PageURL, out foundNode);

            base.OnPreRender(e);
        }
		
		private void CreateActionsMenu(HyperMenuItemCollection menu)
        {
            HyperMenuItemCollection Menu = menu;

			HyperMenuItem item = new HyperMenuItem();
			item.ResourceID = "@AddEventGroup";
			item.ID = "menuAdd";
			// The add URL is fixed on the server using AddLevel. The rename and delete commands
			// below build their URLs in the browser from the selected node.
			item.ClientSideCommand = "SpawnHyperWindow('" + AddFolderLocation + "?level=" + AddLevel + "', 400, 220);";

			Menu.Add(item);
			
			// IsSystemFolder is checked first in the browser, and the command returns without
			// opening the popup when it is true.
			Menu.Add(new HyperMenuItem() {
				ResourceID = "@RenameEventGroup", 
				ID = "menuEdit",
				ClientSideCommand = "if (IsSystemFolder()) return; SpawnHyperWindow('" + RenameFolderLocation + "?editfolder=' + GetSelectedFolderEvent() + '&level=' + GetSelectedLevel(), 400, 210);"
			});

            Menu.Add(new HyperMenuItem() { 
				ResourceID = "@DeleteEventGroup", 
				ID = "menuDelete",
				ClientSideCommand = "if (IsSystemFolder()) return; SpawnHyperWindow('" + DeleteFolderLocation + "?deletefolder=' + GetSelectedFolderEvent() + '&level=' + GetSelectedLevel(), 400, 220);"
			});
			
        }
		
		/// <summary>
		/// The node is added to the given collection and also returned, so callers can attach
		/// children or extra attributes. An empty Url still gives a NavigateUrl of the application
		/// root, but no UpdateFrame command, so header nodes do not load the frame.
		/// </summary>
		private HyperTreeViewNode CreateNode(string Text, string Image, bool canEditOrDelete, string Url, HyperTreeViewNodeCollection collection)
        {
            string LocationUrl = WebPath.VirtualAppPath + Url;

			HyperTreeViewNode node = new HyperTreeViewNode() {
				Text = Text,
				ImageName = Image,
				NavigateUrl = LocationUrl
			};
			
			if(Url.HasValue())
			{
				node.ClientSideCommand = "UpdateFrame('" + XSSHelper.SanitizeForScript(LocationUrl) + "');";
			}
			
			// Stored as "true" or "false" in lower case for the client side. Only event group
			// nodes pass true.
			node.Attributes["canedit"] = canEditOrDelete.ToString().ToLower();
			
			collection.Add(node);
			
			return node;
        }

        private void LoadNodes()
        {
			// Same condition as AddLevel: admins and impersonators see only the system branch
			// unless the request carries "Impersonating".
			if(Global.CurrentUser.SecurityFlags.IsSystemAdmin || Global.IsImpersonating)
			{
				if (Request.QueryString["Impersonating"] == null)
				{
					HyperTreeViewNode MyFolderNode = CreateNode(HelperClasses.GlobalStrings.SystemEventAttachments, "servers.gif", false, "", treeEvent.Nodes);
					MyFolderNode.Expanded = true;
            
					CreateNode(HelperClasses.GlobalStrings.AllEvents, "allarticles.gif", false, "Main/Alerts/frmAlerts.aspx?level=system", MyFolderNode.Nodes);
				
					HyperTreeViewNode EventGroups = CreateNode(HelperClasses.Strings.MENU.ByEventGroup, "folders.gif", false, "", MyFolderNode.Nodes);				
					LoadSystemEventGroups(EventGroups);			
				
					HyperTreeViewNode MyCategories = CreateNode(HelperClasses.Strings.MENU.ByCategory, "categories.gif", false, "", MyFolderNode.Nodes);
					LoadSystemCategories(MyCategories);
					// Returning here keeps the user and domain branches out of the system view.
					return;
				}
			}
			
			HyperTreeViewNode MyFolder = CreateNode(HelperClasses.GlobalStrings.MyEventAttachments, "userGreen.gif", false, "", treeEvent.Nodes);
            MyFolder.Expanded = true;

			CreateNode(HelperClasses.GlobalStrings.AllEvents, "allarticles.gif", false, "Main/Alerts/frmAlerts.aspx?level=user", MyFolder.Nodes);
			
			HyperTreeViewNode MyEventGroups = CreateNode(HelperClasses.Strings.MENU.ByEventGroup, "folders.gif", false, "", MyFolder.Nodes);
			LoadUsersEventGroups(MyEventGroups);

			HyperTreeViewNode MyCategories2 = CreateNode(HelperClasses.Strings.MENU.ByCategory, "categories.gif", false, "", MyFolder.Nodes);
			LoadUsersCategories(MyCategories2);
			
			// Domain admins get the domain branch as well as the user branch. Unlike the other top
			// folders, it is not expanded.
			if (Global.CurrentUser.SecurityFlags.IsDomainAdmin)
			{
				HyperTreeViewNode DomainFolder = CreateNode(HelperClasses.GlobalStrings.DomainEventAttachments, "domain.gif", false, "", treeEvent.Nodes);
			
				CreateNode(HelperClasses.GlobalStrings.AllEvents, "allarticles.gif", false, "Main/Alerts/frmAlerts.aspx?level=domain", DomainFolder.Nodes);
				
				HyperTreeViewNode DomainsEventGroups = CreateNode(HelperClasses.Strings.MENU.ByEventGroup, "folders.gif", false, "", DomainFolder.Nodes);
				LoadDomainsEventGroups(DomainsEventGroups);
				
				HyperTreeViewNode DomainsCategories = CreateNode(HelperClasses.Strings.MENU.ByCategory, "categories.gif", false, "", DomainFolder.Nodes);				
				LoadDomainsCategories(DomainsCategories);
			}		
        }

		private void LoadSystemCategories (HyperTreeViewNode parent)
		{
			// The three category loaders differ only in the level in the URL and in these boolean
			// flags: (true, true, true) here, (false, false, true) for users and (false, true,
			// true) for domains.
			List<string> systemCategories = HelperClasses.RemoteWrapper.GetEventCategories(Global.CurrentUser, Global.CurrentUser.Domain, true, true, true);
			
			foreach (string topCategory in systemCategories)
			{
				// Category nodes pass false for canedit, so they are not treated as editable
				// groups.
				CreateNode(GlobalString(topCategory), "folder.gif", false, "Main/Alerts/frmAlerts.aspx?level=system&bycat=" + topCategory, parent.Nodes);
            }
		}
		
		private void LoadUsersCategories (HyperTreeViewNode parent)
		{
			List<string> usersCategories = HelperClasses.RemoteWrapper.GetEventCategories(Global.CurrentUser, Global.CurrentUser.Domain, false, false, true);
			
			foreach (string topCategory in usersCategories)
			{
				CreateNode(GlobalString(topCategory), "folder.gif", false, "Main/Alerts/frmAlerts.aspx?level=user&bycat=" + topCategory, parent.Nodes);
            }
		}
		
		private void LoadDomainsCategories (HyperTreeViewNode parent)
		{
			List<string> domainsCategories = HelperClasses.RemoteWrapper.GetEventCategories(Global.CurrentUser, Global.CurrentUser.Domain, false, true, true);
			
			foreach (string topCategory in domainsCategories)
			{
				CreateNode(GlobalString(topCategory), "folder.gif", false, "Main/Alerts/frmAlerts.aspx?level=domain&bycat=" + topCategory, parent.Nodes);
            }
		}
		
		private void LoadSystemEventGroups(HyperTreeViewNode parent)
        {
            List<string> topFolders = HelperClasses.RemoteWrapper.GetSystemEventGroups(Global.CurrentUser);
			
			// An empty result is seeded with "@DefaultEventGroup" and saved back. Later loads
			// therefore always find at least one group.
			if(topFolders.Count == 0)
			{
				topFolders.Add("@DefaultEventGroup");
				HelperClasses.RemoteWrapper.SetSystemEventGroups(Global.CurrentUser, topFolders);
			}
			
            foreach (string topFolderName in topFolders)
            {
                string displayFolderName = topFolderName;
                // Names starting with "@" are resource keys shown through GlobalString. Other
                // names are user-entered and shown as stored, apart from HTML encoding.
                if(displayFolderName.StartsWith("@"))
                    displayFolderName = GlobalString(topFolderName);

				// The display text is HTML-encoded and the URL carries the URL-encoded name; the
				// "folder" attribute keeps the raw name, e.g. "@DefaultEventGroup" gives
				// "Main/Alerts/frmAlerts.aspx?level=system&bygroup=%40DefaultEventGroup".
				displayFolderName = HttpUtility.HtmlEncode(displayFolderName);
                HyperTreeViewNode node = CreateNode(displayFolderName, "folder.gif", true, "Main/Alerts/frmAlerts.aspx?level=system&bygroup=" + HttpUtility.UrlEncode(topFolderName), parent.Nodes);
				// The raw stored name and the level are kept on the node for client-side rename
				// and delete. Both commands call GetSelectedFolderEvent and GetSelectedLevel for
				// the selected node.
				node.Attributes["folder"] = topFolderName;
				node.Attributes["level"] = "system";
            }
        }
		
		private void LoadDomainsEventGroups(HyperTreeViewNode parent)
        {
            // Domain groups are fetched and saved per current domain. Empty handling and node
            // building match the system version.
            List<string> topFolders = HelperClasses.RemoteWrapper.GetDomainsEventGroups(Global.CurrentUser, Global.CurrentUser.Domain);
			
			if(topFolders.Count == 0)
			{
				topFolders.Add("@DefaultEventGroup");
				HelperClasses.RemoteWrapper.SetDomainsEventGroups(Global.CurrentUser, Global.CurrentUser.Domain, topFolders);
			}
			
            foreach (string topFolderName in topFolders)
            {
                string displayFolderName = topFolderName;
                if(displayFolderName.StartsWith("@"))
                    displayFolderName = GlobalString(topFolderName);

				displayFolderName = HttpUtility.HtmlEncode(displayFolderName);
                HyperTreeViewNode node = CreateNode(displayFolderName, "folder.gif", true, "Main/Alerts/frmAlerts.aspx?level=domain&bygroup=" + HttpUtility.UrlEncode(topFolderName), parent.Nodes);
				node.Attributes["folder"] = topFolderName;
				node.Attributes["level"] = "domain";
            }
        }
		
		private void LoadUsersEventGroups(HyperTreeViewNode parent)
        {
            // User groups are keyed by the user's email address. The default seeding is saved
            // under that same key.
            List<string> topFolders = HelperClasses.RemoteWrapper.GetUsersEventGroups(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			
			if(topFolders.Count == 0)
			{
				topFolders.Add("@DefaultEventGroup");
				HelperClasses.RemoteWrapper.SetUsersEventGroups(Global.CurrentUser, Global.CurrentUser.EmailAddress, topFolders);
			}
			
            foreach (string topFolderName in topFolders)
            {
                string displayFolderName = topFolderName;
                if(displayFolderName.StartsWith("@"))
                    displayFolderName = GlobalString(topFolderName);

				displayFolderName = HttpUtility.HtmlEncode(displayFolderName);
                HyperTreeViewNode node = CreateNode(displayFolderName, "folder.gif", true, "Main/Alerts/frmAlerts.aspx?level=user&bygroup=" + HttpUtility.UrlEncode(topFolderName), parent.Nodes);
				node.Attributes["folder"] = topFolderName;
				node.Attributes["level"] = "user";
            }
        }
    }
}
