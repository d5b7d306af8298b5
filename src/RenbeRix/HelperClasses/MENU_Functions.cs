/*
 * Builds and styles ComponentArt menus for the web app. The setup methods set shared timing,
 * orientation and CSS classes. The Add methods create items, separators and groups on a Menu or
 * under a parent item, and the Build methods combine them into navigation, help, context and
 * action menus. Navigation and help menus load XML, localize @-prefixed texts, hide items whose
 * Requires attribute fails hasPermissions, and then wire help commands by item ID. Message action
 * menus clear the menu, then add action, Move/Copy, sharing and search groups whose content
 * depends on the folder name, the sharing state and ShareAccess.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Web;
using ComponentArt.Web.UI;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common;
using RenbeRix.HelperClasses.Paging;
using Unit = System.Web.UI.WebControls.Unit;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config;
using ZallaLio.Config.Delivery;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// MENU_Functions provides the static methods and constants for building and
	/// configuring the application's menus.
	/// </summary>
	public partial class MENU_Functions
	{
		#region Menu constants
		/// <summary>
		/// CSS class names shared by the menus built here: the top-group pair and the menu-item
		/// pair go on items through the setup and add methods, and the two break classes go through
		/// AddMenuBreak.
		/// </summary>
		protected const string CLASS_TOP_GROUP      = "topmenugroup";
		protected const string CLASS_TOP_GROUP_OVER = "topmenugroupover";
		protected const string CLASS_MENU_BREAK     = "menubreak";
		protected const string CLASS_MENU_BREAK_DARK= "menubreakdark";
		protected const string CLASS_MENU_GROUP     = "menugroup";
		protected const string CLASS_MENU_ITEM      = "menuitem";
		protected const string CLASS_MENU_ITEM_OVER = "menuitemover";
		/// <summary>
		/// The class holds only static members, so outside code cannot create an instance.
		/// </summary>
		private MENU_Functions()
		{
			
		}
		#endregion	

		#region Menu Setup Methods
		/// <summary>
		/// Base configuration for the navigation and help menus: vertical orientation, expand and
		/// collapse delays of 200 with collapse animation turned off, and the shared group and item
		/// classes. The Build*Menu methods call this before LoadXml.
		/// </summary>
		public static void SetupMenu(Menu menu)
		{
			menu.BaseUrl   = WebPath.VirtualAppPath;
			menu.ExpandDelay   = 200;
			menu.CollapseDelay = 200;
			menu.CollapseDuration = 0;
			menu.CollapseSlide = SlideType.None;
			menu.CollapseTransition = TransitionType.None;
			menu.Orientation = GroupOrientation.Vertical;
			menu.DefaultGroupCssClass = CLASS_MENU_GROUP;
			menu.DefaultItemLook.CssClass = CLASS_MENU_ITEM;
			menu.DefaultItemLook.HoverCssClass = CLASS_MENU_ITEM_OVER;
			menu.CssClass = CLASS_TOP_GROUP;
			menu.TopGroupItemSpacing = Unit.Pixel(0);
			menu.DefaultItemLookId = "Default";
		}
		/// <summary>
		/// Variant for context menus: horizontal orientation, a longer collapse delay of 400, and
		/// no ExpandDelay or item spacing set. ContextMenuType.ControlSpecific ties the menu to the
		/// control named by ContextControlId.
		/// </summary>
		public static void SetupMenuContext(Menu menu)
		{
			menu.BaseUrl   = WebPath.VirtualAppPath;
			menu.CollapseDelay = 400;
			menu.CollapseDuration = 0;
			menu.CollapseSlide = SlideType.None;
			menu.CollapseTransition = TransitionType.None;
			menu.Orientation = GroupOrientation.Horizontal;
			menu.DefaultGroupCssClass = CLASS_MENU_GROUP;
			menu.DefaultItemLook.CssClass = CLASS_MENU_ITEM;
			menu.DefaultItemLook.HoverCssClass = CLASS_MENU_ITEM_OVER;
			menu.CssClass = CLASS_TOP_GROUP;
			menu.DefaultItemLookId = "Default";
			menu.ContextMenu = ContextMenuType.ControlSpecific;
			menu.ContextControlId = "dummy";
			// Replaces the CLASS_TOP_GROUP value set a few lines earlier; the later assignment
			// wins, so context menus render with contextmenu.
			menu.CssClass = "contextmenu";
		}
		/// <summary>
		/// Button-bar variant used by the action menus: vertical, an expand delay of 100, and
		/// datagridbuttonbarlink as the menu class instead of the top-group class. It sets no
		/// DefaultItemLookId. Callers then raise ExpandDelay to 200.
		/// </summary>
		public static void SetupMenuButtonBar(Menu menu)
		{
			menu.BaseUrl   = WebPath.VirtualAppPath;
			menu.ExpandDelay   = 100;
			menu.CollapseDelay = 200;
			menu.CollapseDuration = 0;
			menu.CollapseSlide = SlideType.None;
			menu.CollapseTransition = TransitionType.None;
			menu.Orientation = GroupOrientation.Vertical;
			menu.DefaultGroupCssClass = CLASS_MENU_GROUP;
			menu.DefaultItemLook.CssClass = CLASS_MENU_ITEM;
			menu.DefaultItemLook.HoverCssClass = CLASS_MENU_ITEM_OVER;
			menu.CssClass = "datagridbuttonbarlink";
			menu.TopGroupItemSpacing = Unit.Pixel(0);
		}
		#endregion

		#region Adding Methods
		/// <summary>
		/// Shorthand for a light break; the three-argument overload describes what that produces.
		/// </summary>
		public static void AddMenuBreak(Menu menu, MenuItem newGroup)
		{
			AddMenuBreak(menu, newGroup, false);
		}
		/// <summary>
		/// Adds a disabled separator to newGroup, or to the menu's top level when newGroup is null.
		/// Only dark breaks create an item: with dark false the method returns without adding
		/// anything. So AddMenuItemWithBreak places no separator, and the manage menus show
		/// separators only where they pass true.
		/// </summary>
		public static void AddMenuBreak(Menu menu, MenuItem newGroup, bool dark)
		{
			if (dark)
			{
				MenuItem newItem  = new MenuItem();
				if (newGroup == null)
					menu.Items.Add(newItem);
				else
					newGroup.Items.Add(newItem);

				// Inside this branch dark is true, so this picks CLASS_MENU_BREAK_DARK. Copying it
				// into the normal, hover and active looks keeps the separator unchanged on hover
				// or click.
				newItem.CssClass = (dark) ? CLASS_MENU_BREAK_DARK : CLASS_MENU_BREAK;
				newItem.Look.CssClass = newItem.CssClass;
				newItem.Look.HoverCssClass = newItem.CssClass;
				newItem.Look.ActiveCssClass = newItem.CssClass;
				// Disabled so the separator cannot be selected or trigger a postback.
				newItem.Enabled = false;
			}
		}

		/// <summary>
		/// Same as AddTopMenuItem, then switches the item's class to the menu-group class; the
		/// hover and active looks keep the top-group-over class.
		/// </summary>
		public static MenuItem AddTopMenuGroup(Menu menu, string labelID, string imagePath, string url)
		{
			MenuItem newGroup = AddTopMenuItem(menu, labelID, imagePath, url);
			newGroup.CssClass = CLASS_MENU_GROUP;
			return newGroup;
		}

		/// <summary>
		/// Appends a top-level item, never under a parent. labelID is a resource key looked up
		/// through ResourceManager; imagePath and url are used as given. An empty string means not
		/// set, and none of the three may be null, since Length is read on each.
		/// </summary>
		public static MenuItem AddTopMenuItem(Menu menu, string labelID, string imagePath, string url)
		{
			MenuItem newItem  = new MenuItem();
			menu.Items.Add(newItem);
			newItem.CssClass = CLASS_TOP_GROUP;
			newItem.Look.HoverCssClass = CLASS_TOP_GROUP_OVER;
			newItem.Look.ActiveCssClass = CLASS_TOP_GROUP_OVER;
			newItem.TextWrap = false;
			// With both a label and an image, the image becomes a left icon beside the text. With
			// only an image it becomes the item's ImageUrl, giving an image-only item. With
			// neither, the item has no text or image.
			if (labelID.Length > 0 && imagePath.Length > 0)
			{
				newItem.Text              = ResourceManager.GetGlobalResourceString(labelID);
				newItem.Look.LeftIconUrl  = imagePath;
			}
			else
			{
				if (labelID.Length > 0)
					newItem.Text = ResourceManager.GetGlobalResourceString(labelID);
				if (imagePath.Length > 0)
					newItem.Look.ImageUrl = imagePath;
			}
	
			// An empty url leaves NavigateUrl unset, so the item does not navigate by itself.
			if (url.Length > 0)
				newItem.NavigateUrl = url;

			return newItem;
		}


		public static MenuItem AddMenuItem(Menu menu, MenuItem parentGroup, string labelID, string url)
		{
			return AddMenuItemNoResource(menu, parentGroup, ResourceManager.GetGlobalResourceString(((labelID == "") ? "@" : labelID)), url);
		}
		/// <summary>
		/// Here labelID holds the display text itself, not a resource key. The item goes under
		/// parentGroup, or at the menu's top level when parentGroup is null, and gets the menu-item
		/// classes with a label padding of 10 on each side.
		/// </summary>
		public static MenuItem AddMenuItemNoResource(Menu menu, MenuItem parentGroup, string labelID, string url)
		{
			MenuItem newItem = new MenuItem();

			if (parentGroup == null)
				menu.Items.Add(newItem);
			else
				parentGroup.Items.Add(newItem);

			newItem.TextWrap    = false;
			newItem.CssClass    = CLASS_MENU_ITEM;
			newItem.Look.HoverCssClass = CLASS_MENU_ITEM_OVER;
			newItem.Look.ActiveCssClass = CLASS_MENU_ITEM_OVER;
			newItem.Look.LabelPaddingLeft  = 10;
			newItem.Look.LabelPaddingRight = 10;
			// Empty text or url leaves the property unset rather than assigning an empty value.
			if (labelID.Length > 0)
				newItem.Text        = labelID;
			if (url.Length > 0)
				newItem.NavigateUrl = url;
			return newItem;
		}
		/// <summary>
		/// Adds a resource-labelled item, then a light break under the same parent. The break call
		/// adds nothing (see AddMenuBreak), so the net effect is the item alone.
		/// </summary>
		public static MenuItem AddMenuItemWithBreak(Menu menu, MenuItem parentGroup, string labelID, string url)
		{
			MenuItem newItem = AddMenuItem(menu, parentGroup, labelID, url);
			AddMenuBreak(menu, parentGroup);
			return newItem;
		}
		/// <summary>
		/// Same pairing as AddMenuItemWithBreak, but with literal text instead of a resource key.
		/// </summary>
		public static MenuItem AddMenuItemWithBreakNoResource(Menu menu, MenuItem parentGroup, string labelID, string url)
		{
			MenuItem newItem = AddMenuItemNoResource(menu, parentGroup, labelID, url);
			AddMenuBreak(menu, parentGroup);
			return newItem;
		}
		#endregion

		#region Build Methods

#region Common Menus
		/// <summary>
		/// Loads the admin navigation from config/MenuAdmin.xml through CacheHelper with a cache
		/// argument of 120. It applies SetupMenu, loads the items, points image URLs at the
		/// selected skin, localizes @ texts and then hides items the current admin may not see. No
		/// domain settings are passed; hasPermissions reads settings only for the SHOW…, REPORTS
		/// and ADI tokens.
		/// </summary>
		public static void BuildAdminMenu(Menu menu, CustomPage thePage)
		{
			string strXml = CacheHelper.GetTextFileVirtual(WebPath.VirtualAppPath + "config/MenuAdmin.xml", 120);
			MENU_Functions.SetupMenu(menu);
			menu.LoadXml(strXml);
			menu.ImagesBaseUrl = Global.SelectedSkinVPath;

			// Localize strings
			LocalizeItems(menu.Items);

			HideNonPermissionedTreeItems(menu.Items, null, Global.CurrentAdmin, thePage);
		}
		/// <summary>
		/// Client navigation follows the same sequence as BuildAdminMenu, using
		/// config/MenuClient.xml. Items are checked against the current user and that user's domain
		/// settings, fetched through RemoteWrapper.
		/// </summary>
		public static void BuildUserMenu(Menu menu, CustomPage thePage)
		{
			string strXml = CacheHelper.GetTextFileVirtual(WebPath.VirtualAppPath + "config/MenuClient.xml", 120);
			MENU_Functions.SetupMenu(menu);
			menu.LoadXml(strXml);
			menu.ImagesBaseUrl = Global.SelectedSkinVPath;

			// Localize strings
			LocalizeItems(menu.Items);

			HideNonPermissionedTreeItems(menu.Items, RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain), Global.CurrentUser, thePage);
		}
		/// <summary>
		/// Both help menus load the same config/MenuHelp.xml. They differ only in whose rights
		/// filter it: CurrentAdmin here and CurrentUser in BuildUserHelpMenu.
		/// HideNonPermissionedTreeItems also fills in the help and about commands by item ID.
		/// </summary>
		public static void BuildAdminHelpMenu(Menu menu, CustomPage thePage)
		{
			string strXml = CacheHelper.GetTextFileVirtual(WebPath.VirtualAppPath + "config/MenuHelp.xml", 120);
			MENU_Functions.SetupMenu(menu);
			menu.LoadXml(strXml);
			menu.ImagesBaseUrl = Global.SelectedSkinVPath;

			LocalizeItems(menu.Items);
			
			HideNonPermissionedTreeItems(menu.Items, null, Global.CurrentAdmin, thePage);
		}
		/// <summary>
		/// User counterpart of BuildAdminHelpMenu; it also passes null settings.
		/// </summary>
		public static void BuildUserHelpMenu(Menu menu, CustomPage thePage)
		{
			string strXml = CacheHelper.GetTextFileVirtual(WebPath.VirtualAppPath + "config/MenuHelp.xml", 120);
			MENU_Functions.SetupMenu(menu);
			menu.LoadXml(strXml);
			menu.ImagesBaseUrl = Global.SelectedSkinVPath;

			LocalizeItems(menu.Items);

			HideNonPermissionedTreeItems(menu.Items, null, Global.CurrentUser, thePage);
		}
#endregion

#region Common action menus (spool, msg, etc)
		public static void BuildActionsMenu_Spool(Menu menu, CustomPage thePage)
		{
			MenuItem group;
			MenuItem item     = null;

			SetupMenuButtonBar(menu);
			menu.AutoPostBackOnSelect = true;
			menu.ExpandOnClick  = false;
			menu.ExpandDelay    = 200;
			// Clears items from an earlier build so repeated calls on the same menu do not
			// duplicate entries.
			menu.Items.Clear();

			// Select an action
			group         = AddMenuItemWithBreak(menu, item, "@ChooseAnAction", "");
			group.Look.LeftIconUrl  = Global.SelectedSkinVPath + "Images/Icons/DropMenu.gif";
			group.Look.RightIconUrl = Global.SelectedSkinVPath + "Images/Misc/ContextMenu.gif";
			group.Look.LabelPaddingLeft  = 1;
			group.Look.LabelPaddingRight = 0;
			// Overrides the menu-wide AutoPostBackOnSelect for the header only, so selecting the
			// header does not post back while its children still do.
			group.AutoPostBackOnSelect = false;
			group.TextWrap = false;
			group.Look.CssClass = "datagridbuttonbarlink";
			group.Look.HoverCssClass = "datagridbuttonbarlinkhover";
			group.Look.ActiveCssClass = "datagridbuttonbarlinkhover";

			// Delete
			item          = AddMenuItemWithBreak(menu, group, "SystemAdmin.frmSpool_Action_Delete", "");
			// Each action's ID tells which action was chosen when the menu posts back.
			item.ID       = "ActionDelete";
			item.TextWrap = false;

			// Force delivery immediately
			item          = AddMenuItemWithBreak(menu, group, "SystemAdmin.frmSpool_Action_Force", "");
			item.ID       = "ActionForce";
			item.TextWrap = false;

			// Delete all
			item          = AddMenuItemWithBreak(menu, group, "SystemAdmin.frmSpool_Action_DeleteAll", "");
			item.ID       = "ActionDeleteAll";
			// Runs the named client-side confirmation function when this item is selected.
			item.ClientSideCommand = "DeleteAllConfirm();";
			item.TextWrap = false;

			// Reset spool
			item          = AddMenuItemWithBreak(menu, group, "SystemAdmin.frmSpool_Action_Reset", "");
			item.ID       = "ActionReset";
			item.TextWrap = false;

		}
		
        /// <summary>
        /// AJAX variant of the message-list menu: items call the client function CallMenu with a
        /// command string rather than posting IDs. From top to bottom it holds an actions group for
        /// Full access, and a Move or Copy group listing own and Full-shared target folders. With
        /// enterprise features and an unshared view it adds a Sharing link, and it ends with a
        /// Search item. folder.Name is normalized in place during the build.
        /// </summary>
        public static void BuildActionsMenu_MessagesCombinedMenusAJAX(Menu menu, CustomPage thePage, Folder folder, bool shared, ShareAccess access)
        {
			// Trimmed, invariant-lowercased name used for the special-folder checks below; for
			// example, " Sent Items " becomes "sent items".
			string folderName = folder.Name.Trim().ToLower(CultureInfo.InvariantCulture);
			MenuItem group;
			MenuItem item=null;
		
			SetupMenuButtonBar(menu);
			menu.AutoPostBackOnSelect = true;
			menu.ExpandOnClick  = false;
			menu.ExpandDelay    = 200;
			menu.Items.Clear();

			// Turns on scrolling, using the button-bar scroll classes and skin images for the up
			// and down arrows.
			menu.ScrollingEnabled = true;
			menu.ScrollUpLook.CssClass = "datagridbuttonbarscroll";
			menu.ScrollUpLook.HoverCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollUpLook.ActiveCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollDownLook.CssClass = "datagridbuttonbarscroll";
			menu.ScrollDownLook.HoverCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollDownLook.ActiveCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollUpLook.ImageUrl = Global.SelectedSkinVPath + "Images/Misc/Up.gif";
			menu.ScrollDownLook.ImageUrl = Global.SelectedSkinVPath + "Images/Misc/Down.gif";


			// Only Full access gets the actions group; any other access level starts directly at
			// the Move/Copy group.
			if (access == ShareAccess.Full)
			{
				// Actions Menu
				group         = AddMenuItemWithBreak(menu, item, "@ChooseAnAction", "");
				group.Look.LeftIconUrl  = Global.SelectedSkinVPath + "Images/Icons/DropMenu.gif";
				group.Look.RightIconUrl = Global.SelectedSkinVPath + "Images/Misc/ContextMenu.gif";
				group.Look.LabelPaddingLeft  = 1;
				group.Look.LabelPaddingRight = 0;
				group.AutoPostBackOnSelect = false;
				group.TextWrap = false;
				group.Look.CssClass = "datagridbuttonbarlink";
				group.Look.HoverCssClass = "datagridbuttonbarlinkhover";
				group.Look.ActiveCssClass = "datagridbuttonbarlinkhover";

				item          = AddMenuItemWithBreak(menu, group, "@DeleteCap", "");
				item.ClientSideCommand =  "CallMenu('delete')";
				item.TextWrap = false;

				// In drafts only Delete, Purge and Delete All are offered; Undelete, read marking
				// and spam marking appear only in other folders.
				if (folderName != "drafts")
				{
					item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_Undelete", "");
					item.ClientSideCommand =  "CallMenu('undelete')";
					item.TextWrap = false;

					item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_MarkRead", "");
					item.ClientSideCommand =  "CallMenu('markread')";
					item.TextWrap = false;

					item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_MarkUnread", "");
					item.ClientSideCommand =  "CallMenu('markunread')";
					item.TextWrap = false;

					// Spam marking is never offered in a shared view. Unmark as spam is hidden
					// only in sent items, while Mark as spam is also hidden in junk e-mail, so
					// junk e-mail shows Unmark but not Mark.
					if (!shared)
					{
						if (folderName != "sent items")
						{
							item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_UnmarkAsSpam", "");
							item.ClientSideCommand =  "CallMenu('unmarkasspam')";
							item.TextWrap = false;
						}

						if (folderName != "sent items" && folderName != "junk e-mail")
						{
							item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_MarkAsSpam", "");
							item.ClientSideCommand =  "CallMenu('markasspam')";
							item.TextWrap = false;
						}
					}
				}

				item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_Purge", "");
				item.ClientSideCommand =  "CallMenu('purgedeleteditems')";
				item.TextWrap = false;

				item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_DeleteAll", "");
				item.ClientSideCommand =  "CallMenu('deleteall')";
				item.TextWrap = false;

				// A disabled, image-only Sep.gif item at the top level serves as a divider between
				// groups; the same block recurs before each later group.
				item                    = new MenuItem();
				item.Look.ImageUrl      = Global.SelectedSkinVPath + "Images/Menu/Sep.gif";
				item.Look.LabelPaddingLeft  = 0;
				item.Look.LabelPaddingRight = 0;
				item.TextWrap           = false;
				item.Look.CssClass = "datagridbuttonbarlink";
				item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
				item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
				item.Enabled            = false;
				menu.Items.Add(item);
			}
			
			// Move To Menu
			group         = null;
			// Only Customized turns the header into Copy; every other access, Read
			// included, keeps Move. The menu built by BuildActionsMenu_MessagesCombinedMenus
			// compares against Full instead.
			if (access == ShareAccess.Customized)
				// Copy Menu
				item = AddMenuItemWithBreak(menu, group, "Main.frmMessages_CopyToFolder", "");
			else
				// Move Menu
				item = AddMenuItemWithBreak(menu, group, "Main.frmMessages_MoveToFolder", "");
			item.Look.LeftIconUrl        = Global.SelectedSkinVPath + "Images/Icons/Forward.gif";
			item.Look.RightIconUrl       = Global.SelectedSkinVPath + "Images/Misc/ContextMenu.gif";
			item.Look.LabelPaddingLeft   = 1;
			item.Look.LabelPaddingRight  = 0;
			item.AutoPostBackOnSelect    = false;
			item.TextWrap                = false;
			item.Look.CssClass = "datagridbuttonbarlink";
			item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
			item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";

			// The folder items that follow become children of this Move/Copy header.
			group = item;

			// List all folders and subfolders.
			string[] folderNames = UserCache.ListFolderNames(Global.CurrentUser, Global.CurrentUser.EmailAddress);

			// Overwrites the caller's Folder.Name with its trimmed, lowercased form. The
			// comparisons below and the Sharing URL use this form, and the caller sees the changed
			// name afterwards.
			folder.Name = folder.Name.Trim().ToLower(CultureInfo.InvariantCulture);

			// In drafts no own folders are listed, but the header and the shared targets still
			// are.
			if (folder.Name != "drafts")
			{
				for (int i=0; i<folderNames.Length; i++)
				{
					string tempName = folderNames[i].Trim().ToLower();
					if (tempName != "drafts")
					{
						// The current folder is left out of its own target list unless shared is
						// true, in which case a same-named folder is listed too.
						if (shared || folder.Name.ToLower() != tempName)
						{
							item          = AddMenuItemWithBreak(menu, group, "", "");
							// Text comes from Folder.GetFriendlyFolderName with "-- " passed in,
							// while Value and the CallMenu argument keep the raw name. The name
							// goes through TextHelper.EscapeString before being embedded in the
							// quoted JavaScript string.
							item.Text     = Folder.GetFriendlyFolderName(folderNames[i], "-- ");
							item.ClientSideCommand = "CallMenu('movemessage \"" + EvbeDex.Common.TextHelper.EscapeString(folderNames[i]) + "\"')";
							item.Value    = folderNames[i];
							item.TextWrap = false;
							// Set on each added folder item, so the menu is shown whenever at
							// least one own folder is listed.
							menu.Visible = true;
						}
					}
				}
			}

			int index = 0;
			if (CustomPage.HasEnterpriseFunctionality)
			{
				// Add items hidden from check boxes in frmMessages
				ShareConnectorData[] shareConnectorDatas = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
				// Only folder shares with Full access become targets. In a shared view, the share
				// whose ItemID matches the current folder name, ignoring case, is skipped.
				foreach (ShareConnectorData sharedItem in shareConnectorDatas)
				{
					if (sharedItem.ShareType == SharingItem.Folder && sharedItem.Access == ShareAccess.Full)
					{
						if (shared && sharedItem.ItemID.ToLower() == folder.Name.ToLower())
						{
							continue;
						}
						// Fetches the shared folder's tree from the owner's mailbox, addressed as
						// owner@current-domain, so its subfolders can be listed too.
						Folder sharedFolder = RemoteWrapper.GetFolder(Global.CurrentUser, sharedItem.OwnerUsername + "@" + Global.CurrentUser.domain, sharedItem.ItemID);
						// Identifier passed to CallMenu for the share, in the form ItemID@owner;
						// for example, ItemID Projects with owner owner1 gives Projects@owner1.
						string sharedFolderForID = sharedItem.ItemID + "@" + sharedItem.OwnerUsername;
						// namePrefix starts as null and parent as empty. C# concatenation treats
						// null as empty, so the top folder's text has no prefix.
						BuildMoveToFolderMenuItemAJAX(menu, sharedFolder, ref index, null, group, sharedFolderForID, "", sharedItem.FriendlyName);
					}

				}
				// The Sharing link appears only for the user's own folders, after a divider. It
				// links to the sharing permissions page for this folder, with the current page as
				// the return path.
				if (!shared)
				{
					item                    = new MenuItem();
					item.Look.ImageUrl      = Global.SelectedSkinVPath + "Images/Menu/Sep.gif";
					item.Look.LabelPaddingLeft  = 0;
					item.Look.LabelPaddingRight = 0;
					item.TextWrap           = false;
					item.Look.CssClass = "datagridbuttonbarlink";
					item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
					item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
					item.Enabled            = false;
					menu.Items.Add(item);
					// Resetting group to null makes the Sharing item top-level rather than a child
					// of Move/Copy.
					group = null;

					item = AddMenuItemWithBreak(menu, group, "@Sharing", "");
					item.Look.LeftIconUrl = Global.SelectedSkinVPath + "Images/Icons/sharing.gif";
					item.Look.LabelPaddingLeft = 2;
					item.Look.LabelPaddingRight = 0;
					item.AutoPostBackOnSelect = false;
					item.TextWrap = false;
					item.Look.CssClass = "datagridbuttonbarlink";
					item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
					item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
					item.NavigateUrl = thePage.AppendReturnPath("Main/frmSharingPermissions.aspx?type=folder&data=" + System.Web.HttpUtility.UrlEncode(folder.Name), thePage.PageFilenameAndQuery);
					group = item;
				}
			}

			// Reset the group
			item                    = new MenuItem();
			item.Look.ImageUrl      = Global.SelectedSkinVPath + "Images/Menu/Sep.gif";
			item.Look.LabelPaddingLeft  = 0;
			item.Look.LabelPaddingRight = 0;
			item.TextWrap           = false;
			item.Look.CssClass = "datagridbuttonbarlink";
			item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
			item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
			item.Enabled            = false;
			menu.Items.Add(item);
			// Resetting group after the divider puts Search at the top level.
			group = null;
			
			// Search Folder Menu
			group         = AddMenuItemWithBreak(menu, group, "@Search", "");
			group.Look.LeftIconUrl       = Global.SelectedSkinVPath + "Images/Icons/Search.gif";
			group.Look.LabelPaddingLeft  = 1;
			group.Look.LabelPaddingRight = 0;
			group.AutoPostBackOnSelect   = false;
			group.TextWrap               = false;
			group.Look.CssClass = "datagridbuttonbarlink";
			group.Look.HoverCssClass = "datagridbuttonbarlinkhover";
			group.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
			// Search toggles client-side through SearchToggle() rather than navigating.
			group.ClientSideCommand = "SearchToggle()";
		}

		/// <summary>
		/// Standalone Move/Copy menu for one folder name. The header is chosen from the access the
		/// current user has to that folder under the sharing WebHelper's resource owner. Own
		/// folders go through BuildMoveToFolderMenuItem and Full shares through
		/// AddMoveToSharedFolderMenuItem, and both share one running index, so the movemessagesN
		/// IDs do not repeat.
		/// </summary>
		public static void BuildMoveMenu(Menu menu, string folder, bool shared, ShareAccess acces)
		{
			ShareAccess selectedFolderAccess = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(Global.CurrentUser, RenbeRix.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername, SharingItem.Folder, folder);

			MenuItem group;
			MenuItem item=null;
		
			SetupMenuButtonBar(menu);
			menu.AutoPostBackOnSelect = true;
			menu.ExpandOnClick  = false;
			menu.ExpandDelay    = 200;
			menu.Items.Clear();

			menu.ScrollingEnabled = true;
			menu.ScrollUpLook.CssClass = "datagridbuttonbarscroll";
			menu.ScrollUpLook.HoverCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollUpLook.ActiveCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollDownLook.CssClass = "datagridbuttonbarscroll";
			menu.ScrollDownLook.HoverCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollDownLook.ActiveCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollUpLook.ImageUrl = Global.SelectedSkinVPath + "Images/Misc/Up.gif";
			menu.ScrollDownLook.ImageUrl = Global.SelectedSkinVPath + "Images/Misc/Down.gif";
			
			// Move To Menu
			group         = null;
			// Relies on the order of the ShareAccess values: anything below Full gets the Copy
			// header, while Full and above get Move.
			if (selectedFolderAccess < ShareAccess.Full)
				// Copy Menu
				item = AddMenuItemWithBreak(menu, group, "Main.frmMessages_CopyToFolder", "");
			else
				// Move Menu
				item = AddMenuItemWithBreak(menu, group, "Main.frmMessages_MoveToFolder", "");
			item.Look.LeftIconUrl        = Global.SelectedSkinVPath + "Images/Icons/Forward.gif";
			item.Look.RightIconUrl       = Global.SelectedSkinVPath + "Images/Misc/ContextMenu.gif";
			item.Look.LabelPaddingLeft   = 0;
			item.Look.LabelPaddingRight  = 0;
			item.AutoPostBackOnSelect    = false;
			item.TextWrap                = false;
			item.Look.CssClass = "datagridbuttonbarlink";
			item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
			item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";

			group = item;

			// Running counter for movemessagesN IDs; every helper call below advances it.
			int index=0;
			string folderLower = folder.Trim().ToLower();

			// For drafts the menu is hidden and the method returns after adding only the header,
			// so no folder or share targets are built.
			if (folder.ToLower() != "drafts")
			{
				Folder[] folderList = RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);

				string tempFolder;
				foreach (Folder f in folderList)
				{
					// Lock out the curr. folder from the move to list
					tempFolder = f.Name.ToLower();
					// The current folder is skipped unless shared is true, and drafts is never a
					// target.
					if (shared || tempFolder != folderLower)
					{
						if (tempFolder != "drafts")
						{
							BuildMoveToFolderMenuItem(menu, f, ref index, null, group);
						}
					}
				}
			}
			else // Skip the rest of the building tasks if the folder is drafts.
			{
				menu.Visible = false;
				return;
			}
			// Add items hidden from check boxes in frmMessages
			if (CustomPage.HasEnterpriseFunctionality)
			{
				ShareConnectorData[] shareConnectorDatas = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
				foreach (ShareConnectorData sharedItem in shareConnectorDatas)
				{
					if (sharedItem.ShareType == SharingItem.Folder && sharedItem.Access == ShareAccess.Full)
					{
						// Outside a shared view every Full folder share is listed; inside one, the
						// share matching the current folder is skipped.
						if (!shared || (folderLower != sharedItem.ItemID.ToLower()))
						{
							// We do not want to see the folder the message is currently being shown in!
							AddMoveToSharedFolderMenuItem(menu, ref index, group, sharedItem.FriendlyName, sharedItem.ItemID, sharedItem.OwnerUsername);
						}
					}
				}
			}

		}

		
		/// <summary>
		/// Postback variant of the message-list menu. Action items carry IDs such as delete,
		/// undelete and markasread, and delete, purge and delete-all first call the client
		/// VerifyPostback. Folder targets get movemessagesN IDs and Values instead of CallMenu
		/// commands. The drafts folder hides the whole menu, and the Sharing link depends on the
		/// sharing WebHelper rather than the shared flag.
		/// </summary>
		public static void BuildActionsMenu_MessagesCombinedMenus(Menu menu, CustomPage thePage, Folder folder, bool shared, ShareAccess access)
		{
			string folderName = folder.Name.Trim().ToLower(CultureInfo.InvariantCulture);
			MenuItem group;
			MenuItem item         = null;
			
			SetupMenuButtonBar(menu);
			menu.AutoPostBackOnSelect = true;
			menu.ExpandOnClick  = false;
			menu.ExpandDelay    = 200;
			menu.Items.Clear();

			menu.ScrollingEnabled = true;
			menu.ScrollUpLook.CssClass = "datagridbuttonbarscroll";
			menu.ScrollUpLook.HoverCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollUpLook.ActiveCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollDownLook.CssClass = "datagridbuttonbarscroll";
			menu.ScrollDownLook.HoverCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollDownLook.ActiveCssClass = "datagridbuttonbarscrollhover";
			menu.ScrollUpLook.ImageUrl = Global.SelectedSkinVPath + "Images/Misc/Up.gif";
			menu.ScrollDownLook.ImageUrl = Global.SelectedSkinVPath + "Images/Misc/Down.gif";
			
			if (access == ShareAccess.Full)
			{
				// Actions Menu
				group         = AddMenuItemWithBreak(menu, item, "@ChooseAnAction", "");
				group.Look.LeftIconUrl  = Global.SelectedSkinVPath + "Images/Icons/DropMenu.gif";
				group.Look.RightIconUrl = Global.SelectedSkinVPath + "Images/Misc/ContextMenu.gif";
				group.Look.LabelPaddingLeft  = 1;
				group.Look.LabelPaddingRight = 0;
				group.AutoPostBackOnSelect = false;
				group.TextWrap = false;
				group.Look.CssClass = "datagridbuttonbarlink";
				group.Look.HoverCssClass = "datagridbuttonbarlinkhover";
				group.Look.ActiveCssClass = "datagridbuttonbarlinkhover";

				item          = AddMenuItemWithBreak(menu, group, "@DeleteCap", "");
				item.ID       = "delete";
				item.ClientSideCommand = "VerifyPostback('delete')";
				item.TextWrap = false;

				item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_Undelete", "");
				item.ID       = "undelete";
				item.TextWrap = false;

				item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_MarkRead", "");
				item.ID       = "markasread";
				item.TextWrap = false;

				item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_MarkUnread", "");
				item.ID       = "markasunread";
				item.TextWrap = false;

				if (!shared)
				{
					// Drafts is excluded item by item here rather than by an outer check, so
					// Undelete and the read markers still appear in drafts.
					if (folderName != "sent items" && folderName != "drafts")
					{
						item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_UnmarkAsSpam", "");
						item.ID       = "unmarkasspam";
						item.TextWrap = false;
					}

					if (folderName != "sent items" && folderName != "drafts" && folderName != "junk e-mail")
					{
						item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_MarkAsSpam", "");
						item.ID       = "markasspam";
						item.TextWrap = false;
					}
				}

				item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_Purge", "");
				item.ID       = "purgedeleteditems";
				item.ClientSideCommand = "VerifyPostback('purge')";
				item.TextWrap = false;

				item          = AddMenuItemWithBreak(menu, group, "Main.frmMessages_Action_DeleteAll", "");
				item.ID       = "deleteallmessages";
				item.ClientSideCommand = "VerifyPostback('deleteall')";
				item.TextWrap = false;

				item                    = new MenuItem();
				item.Look.ImageUrl      = Global.SelectedSkinVPath + "Images/Menu/Sep.gif";
				item.Look.LabelPaddingLeft  = 0;
				item.Look.LabelPaddingRight = 0;
				item.TextWrap           = false;
				item.Look.CssClass = "datagridbuttonbarlink";
				item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
				item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
				item.Enabled            = false;
				menu.Items.Add(item);

			}

			// Move To Menu
			group         = null;
			// Every access level below Full in enum order gets Copy; the AJAX builder instead
			// tests for Customized.
			if (access < ShareAccess.Full)
				item = AddMenuItemWithBreak(menu, group, "Main.frmMessages_CopyToFolder", "");
			else
				item = AddMenuItemWithBreak(menu, group, "Main.frmMessages_MoveToFolder", "");
			item.Look.LeftIconUrl        = Global.SelectedSkinVPath + "Images/Icons/Forward.gif";
			item.Look.RightIconUrl       = Global.SelectedSkinVPath + "Images/Misc/ContextMenu.gif";
			item.Look.LabelPaddingLeft   = 1;
			item.Look.LabelPaddingRight  = 0;
			item.AutoPostBackOnSelect    = false;
			item.TextWrap                = false;
			item.Look.CssClass = "datagridbuttonbarlink";
			item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
			item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";

			group = item;

			int index=0;
			string folderLower = folder.Name.Trim().ToLower();
			// Drafts hides the menu and returns, leaving the actions group and the header built
			// but not shown.
			if (folderLower != "drafts")
			{
				Folder[] folderList = RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);

				string tempFolder;
				foreach (Folder f in folderList)
				{
					// Lock out the curr. folder from the move to list
					tempFolder = f.Name.ToLower();
					if (shared || tempFolder != folderLower)
					{
						if (tempFolder != "drafts")
						{
							BuildMoveToFolderMenuItem(menu, f, ref index, null, group);
						}
					}
				}
			}
			else
			{
				menu.Visible = false;
				return;
			}
			// Add items hidden from check boxes in frmMessages
			if (CustomPage.HasEnterpriseFunctionality)
			{
				ShareConnectorData[] shareConnectorDatas = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
				foreach (ShareConnectorData sharedItem in shareConnectorDatas)
				{
					if (sharedItem.ShareType == SharingItem.Folder && sharedItem.Access == ShareAccess.Full)
					{
						if (!shared || (folderLower != sharedItem.ItemID.ToLower()))
						{
							// We do not want to see the folder the message is currently being shown in!
							AddMoveToSharedFolderMenuItem(menu, ref index, group, sharedItem.FriendlyName, sharedItem.ItemID, sharedItem.OwnerUsername);
						}
					}
				}
				// The Sharing link is offered only when the sharing WebHelper reports that the
				// current resource is not shared.
				if (!RenbeRix.HelperClasses.Sharing.WebHelper.Current.IsSharedResource)
				{
					item                    = new MenuItem();
					item.Look.ImageUrl      = Global.SelectedSkinVPath + "Images/Menu/Sep.gif";
					item.Look.LabelPaddingLeft  = 0;
					item.Look.LabelPaddingRight = 0;
					item.TextWrap           = false;
					item.Look.CssClass = "datagridbuttonbarlink";
					item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
					item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
					item.Enabled            = false;
					menu.Items.Add(item);
					group = null;

					item = AddMenuItemWithBreak(menu, group, "@Sharing", "");
					item.Look.LeftIconUrl = Global.SelectedSkinVPath + "Images/Icons/sharing.gif";
					item.Look.LabelPaddingLeft = 2;
					item.Look.LabelPaddingRight = 0;
					item.AutoPostBackOnSelect = false;
					item.TextWrap = false;
					item.Look.CssClass = "datagridbuttonbarlink";
					item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
					item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
					item.NavigateUrl = thePage.AppendReturnPath("Main/frmSharingPermissions.aspx?type=folder&data=" + HttpUtility.UrlEncode(folder.Name), thePage.PageFilenameAndQuery);
					group = item;

				}
			}

			// Reset the group
			item                    = new MenuItem();
			item.Look.ImageUrl      = Global.SelectedSkinVPath + "Images/Menu/Sep.gif";
			item.Look.LabelPaddingLeft  = 0;
			item.Look.LabelPaddingRight = 0;
			item.TextWrap           = false;
			item.Look.CssClass = "datagridbuttonbarlink";
			item.Look.HoverCssClass = "datagridbuttonbarlinkhover";
			item.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
			item.Enabled            = false;
			menu.Items.Add(item);
			group = null;
			
			// Search Folder Menu
			group         = AddMenuItemWithBreak(menu, group, "@Search", "");
			group.Look.LeftIconUrl       = Global.SelectedSkinVPath + "Images/Icons/search.gif";
			group.Look.LabelPaddingLeft  = 2;
			group.Look.LabelPaddingRight = 0;
			group.AutoPostBackOnSelect   = false;
			group.TextWrap               = false;
			group.Look.CssClass = "datagridbuttonbarlink";
			group.Look.HoverCssClass = "datagridbuttonbarlinkhover";
			group.Look.ActiveCssClass = "datagridbuttonbarlinkhover";
			group.NavigateUrl = thePage.AppendReturnPath("Main/frmSharingPermissions.aspx?type=folder&data=" + System.Web.HttpUtility.UrlEncode(folder.Name), thePage.PageFilenameAndQuery);
			// thePage must be a frmMessages page (bound at run time), or this call throws.
			group.ClientSideCommand = ((dynamic) thePage).BuildSearchButtonClientCode();
		}
		
		/// <summary>
		/// Adds a move target for folder, then recurses into every subfolder, extending the "-- "
		/// prefix and the backslash-joined parent path at each level. The folder itself is skipped
		/// when its name equals currentFolderID ignoring case, but its subfolders are still
		/// visited. For example, with an empty friendly name, Work containing Old yields "Work"
		/// with movemessage "Work" and "-- Old" with movemessage "Work\Old", before escaping.
		/// </summary>
		static void BuildMoveToFolderMenuItemAJAX(Menu menu, Folder folder, ref int index, string namePrefix, MenuItem group, string currentFolderID, string parent, string folderFriendlyName)
        {
            if(folder.Name.ToLower() != currentFolderID.ToLower())
			{
			    MenuItem item    = AddMenuItemWithBreak(menu, group, "", "");
				// A non-empty friendly name sets the text to that name and the command to
				// movemessageshare with currentFolderID. The same friendly name is passed to every
				// subfolder, so subfolders take this branch too.
				if (folderFriendlyName != null && folderFriendlyName.Length > 0)
				{
					item.Text     = folderFriendlyName;
					string encodedFolderName = EvbeDex.Common.TextHelper.EscapeString(currentFolderID);
					item.ClientSideCommand = "CallMenu('movemessageshare \"" + encodedFolderName + "\"')";
				}
				else
				{
					item.Text     = namePrefix + folder.Name;
					string encodedFolderName = EvbeDex.Common.TextHelper.EscapeString(parent + folder.Name);
					item.ClientSideCommand = "CallMenu('movemessage \"" + encodedFolderName + "\"')";
				}
				item.Value    = folder.Name;
				item.TextWrap = false;
			}
			
			foreach(Folder subfolder in folder.SubFolders)
			{
			    BuildMoveToFolderMenuItemAJAX(menu, subfolder, ref index, namePrefix + "-- ", group, currentFolderID, parent + folder.Name + "\\", folderFriendlyName);
			}
		}

		/// <summary>
		/// Adds one shared-folder target without subfolders. Value packs the share ID and owner as
		/// shareID*owner, for example Projects*owner1. ID takes the current index and then
		/// increments it: an index of 3 gives movemessages3 and leaves index at 4.
		/// </summary>
		private static void AddMoveToSharedFolderMenuItem(Menu menu, ref int index, MenuItem group, string folderFriendlyName, string shareID, string owner)
		{
			
			MenuItem item    = AddMenuItemWithBreak(menu, group, "", "");
			item.Text     = folderFriendlyName;
			item.Value    = shareID + "*" + owner; 
			item.TextWrap = false;
			item.ID = "movemessages" + (index)++;
		}

		/// <summary>
		/// Adds folder and then, depth first, each of its subfolders under group, one item per
		/// folder. IDs follow the visiting order: starting at 0 with Inbox containing A, followed
		/// by Sent, gives movemessages0 "Inbox", movemessages1 "-- A" and movemessages2 "Sent".
		/// Value keeps only the folder's own name, not its parent path.
		/// </summary>
		public static void BuildMoveToFolderMenuItem(Menu menu, Folder folder, ref int index, string namePrefix, MenuItem group)
		{
			MenuItem item    = AddMenuItemWithBreak(menu, group, "", "");
			item.Text     = namePrefix + folder.Name;
			item.ID       = "movemessages" + (index)++;
			item.Value    = folder.Name;
			item.TextWrap = false;

			foreach (Folder f in folder.SubFolders)
				BuildMoveToFolderMenuItem(menu, f, ref index, namePrefix + "-- ", group);
				
		}


		/// <summary>
		/// Applies the button-bar setup plus the postback and ExpandDelay 200 settings the action
		/// builders use, without adding any items.
		/// </summary>
		public static void SetupActionsMenuProperties(Menu menu)
		{
			MENU_Functions.SetupMenuButtonBar(menu);
			menu.AutoPostBackOnSelect = true;
			menu.ExpandOnClick  = false;
			menu.ExpandDelay    = 200;
		}
#endregion		

#region Register Menus

#region Manage
		/// <summary>
		/// Context menu for a domain row. Its commands are client-side JavaScript built around the
		/// variable DomainName and the functions DoNav and DoPopup; NavShortcutFunction registers
		/// DoNav.
		/// </summary>
		public static void BuildManageDomainMenu(Menu menu, CustomPage thePage)
		{
			string virtualAppPath = WebPath.VirtualAppPath;
			MenuItem group;

			SetupMenuContext(menu);
			NavShortcutFunction(thePage);
			group = AddMenuItemWithBreak(menu, null, "MENU_EditDomain", "");
			// The current page number is fixed when the menu is built: with page 3 the command is
			// DoNav('frmDomain.aspx?domain=' + DomainName + '&page=' + 3 ), so the edit page
			// receives the list's page.
			group.ClientSideCommand = "DoNav('frmDomain.aspx?domain=' + DomainName + '&page=' + " + PagingBuilder.GetCurrentPageNumber() + " )";
			group.TextWrap = false;
			group = AddMenuItem(menu, null, "MENU_EmailAccounts", "");
			group.ClientSideCommand = "DoPopup(DomainName, 'domainadmin/frmUsers.aspx');";
			group.TextWrap = false;
			group = AddMenuItem(menu, null, "MENU_EmailAliases", "");
			group.ClientSideCommand = "DoPopup(DomainName, 'domainadmin/frmAliases.aspx');";
			group.TextWrap = false;
			group = AddMenuItemWithBreak(menu, null, "MENU_MailingLists", "");
			group.ClientSideCommand = "DoPopup(DomainName, 'domainadmin/frmLists.aspx');";
			group.TextWrap = false;
			// Dark breaks are the only visible separators in this menu; the light ones from
			// AddMenuItemWithBreak add nothing.
			AddMenuBreak(menu, null, true);
			group = AddMenuItemWithBreak(menu, null, "MENU_ReloadDomain", "");
			group.ClientSideCommand = "DoNav('frmDomains.aspx?reloaddomain='+DomainName);";
			group.TextWrap = false;
			group = AddMenuItemWithBreak(menu, null, "MENU_RenameDomain", "");
			// Return path built from the current page URL through PagingBuilder; the domain name
			// is appended in the browser.
			string nextDomainRenamePage = thePage.AppendReturnPath("frmRenameDomain.aspx", PagingBuilder.BuildPageUrl(thePage.PagePathAndQuery));
			group.ClientSideCommand = "DoNav('" + nextDomainRenamePage + "&domain=' + DomainName)";
			group.TextWrap = false;
			group = AddMenuItemWithBreak(menu, null, "MENU_ArchiveMessages", "");
			group.ClientSideCommand = "DoNav('frmMessageArchiveRule.aspx?domain='+DomainName);";
			group.TextWrap = false;
			AddMenuBreak(menu, null, true);
			group = AddMenuItemWithBreak(menu, null, "MENU_DomainAliases", "");
			group.ClientSideCommand = "DoPopup(DomainName, 'domainadmin/frmDomainAliases.aspx');";
			group.TextWrap = false;
			group = AddMenuItemWithBreak(menu, null, "MENU_DomainSpamOptions", "");
			group.ClientSideCommand = "DoPopup(DomainName, 'Main/frmSpamOptions.aspx?level=domain');";
			group.TextWrap = false;
			group = AddMenuItemWithBreak(menu, null, "MENU_DomainContentFiltering", "");
			group.ClientSideCommand = "DoPopup(DomainName, 'Main/frmContentFilters.aspx?level=domain');";
			group.TextWrap = false;
			group = AddMenuItemWithBreak(menu, null, "MENU_DomainDiskSpace", "");
			group.ClientSideCommand = "DoPopup(DomainName, 'domainadmin/frmDomainDiskSpace.aspx');";
			group.TextWrap = false;
	
		}
        
		/// <summary>
		/// Context menu for a mailing-list row; every command calls DoPopup with the client
		/// variable ListName and a page URL ending in listname=.
		/// </summary>
		public static void BuildManageListMenu(Menu menu, CustomPage thePage)
		{
			string virtualAppPath = WebPath.VirtualAppPath;
			MenuItem group;
	
			SetupMenuContext(menu);
	
			// List Settings
			group = AddMenuItem(menu, null, "@ListSettings", "");
			group.ClientSideCommand = "DoPopup(ListName, 'frmListSettings.aspx?listname=');";
			group.TextWrap = false;
			AddMenuBreak(menu, null);
	
			// List Subscribers
			group = AddMenuItem(menu, null, "DomainAdmin.frmLists_Subscribers", "");
			group.ClientSideCommand = "DoPopup(ListName, 'frmListSubscribers.aspx?filetype=listsubscribers&listname=');";
			group.TextWrap = false;
			AddMenuBreak(menu, null);
	
			// Digest Settings
			group = AddMenuItem(menu, null, "DomainAdmin.frmLists_DigestSettings", "");
			group.ClientSideCommand = "DoPopup(ListName, 'frmListDigestSettings.aspx?listname=');";
			group.TextWrap = false;
			AddMenuBreak(menu, null);
	
			// Digest Subscribers
			group = AddMenuItem(menu, null, "DomainAdmin.frmLists_DigestSubscribers", "");
			group.ClientSideCommand = "DoPopup(ListName, 'frmListSubscribers.aspx?filetype=digestlistsubscribers&listname=');";
			group.TextWrap = false;
			// Dark separators split the settings and subscriber items from the poster and file
			// items, and close the menu.
			AddMenuBreak(menu, null, true);
	
			// List Moderators/Posters
			group = AddMenuItem(menu, null, "DomainAdmin.frmLists_Posters", "");
			group.ClientSideCommand = "DoPopup(ListName, 'frmListSubscribers.aspx?filetype=posterlist&listname=');";
			group.TextWrap = false;
			AddMenuBreak(menu, null);
	
			// List KillList
			group = AddMenuItem(menu, null, "DomainAdmin.frmLists_KillList", "");
			group.ClientSideCommand = "DoPopup(ListName, 'frmListSubscribers.aspx?filetype=killlist&listname=');";
			group.TextWrap = false;
			AddMenuBreak(menu, null);
	
			// List File
			group = AddMenuItem(menu, null, "DomainAdmin.frmLists_SubscribeFile", "");
			group.ClientSideCommand = "DoPopup(ListName, 'frmListFile.aspx?filetype=subscriberesponse&listname=');";
			group.TextWrap = false;
			AddMenuBreak(menu, null);
	
			// Help File
			group = AddMenuItem(menu, null, "DomainAdmin.frmLists_HelpFile", "");
			group.ClientSideCommand = "DoPopup(ListName, 'frmListFile.aspx?filetype=helpresponse&listname=');";
			group.TextWrap = false;
			AddMenuBreak(menu, null, true);
	
		}
#endregion
		/// <summary>
		/// Picks the help audience from the signed-in roles and the configured help type, and
		/// returns a base URL plus ?p=audience&amp;v=version. With an admin present, a system admin
		/// gets SA, a domain-admin current user gets DA, and anyone else gets USR; with no admin, a
		/// domain admin gets DA, else USR. Full and unlisted types use the built-in base,
		/// Specialized prefixes the audience with an underscore, and Custom uses Global.HelpURL.
		/// For example, a domain admin with Specialized gets ?p=_DA.
		/// </summary>
		public static string GetHelpURL()
		{
            string helpUrl = String.Format("http://help.example/Help/ZallaLio/v3/Default.aspx");

			if (Global.CurrentAdmin != null)
			{
				if (Global.CurrentAdmin.securityFlags.IsSystemAdmin) 
				{
					// SYSADMIN HELP
					switch (Global.HelpType_SA)
					{
						case Global.HelpTypes.Full:
							return helpUrl + String.Format("?p=SA&v={0}", VersionForHelp());
						case Global.HelpTypes.Specialized:
							return helpUrl + String.Format("?p=_SA&v={0}", VersionForHelp());
						case Global.HelpTypes.Custom:
							return Global.HelpURL + String.Format("?p=SA&v={0}", VersionForHelp());
						default:
							return helpUrl + String.Format("?p=SA&v={0}", VersionForHelp());
					}
				}
				else if (Global.CurrentUser != null && Global.CurrentUser.securityFlags.IsDomainAdmin) 
				{
					// DOMAINADMIN HELP
					switch (Global.HelpType_DA)
					{
						case Global.HelpTypes.Full:
							return helpUrl + String.Format("?p=DA&v={0}", VersionForHelp());
						case Global.HelpTypes.Specialized:
							return helpUrl + String.Format("?p=_DA&v={0}", VersionForHelp());
						case Global.HelpTypes.Custom:
							return Global.HelpURL + String.Format("?p=DA&v={0}", VersionForHelp());
						default:
							return helpUrl + String.Format("?p=DA&v={0}", VersionForHelp());
					}
				}
				else
				{
					// USER HELP
					switch (Global.HelpType_U)
					{
						case Global.HelpTypes.Full:
							return helpUrl + String.Format("?p=USR&v={0}", VersionForHelp());
						case Global.HelpTypes.Specialized:
							return helpUrl + String.Format("?p=_USR&v={0}", VersionForHelp());
						case Global.HelpTypes.Custom:
							return Global.HelpURL + String.Format("?p=USR&v={0}", VersionForHelp());
						default:
							return helpUrl + String.Format("?p=USR&v={0}", VersionForHelp());
					}
				}
			}
			else if (Global.CurrentUser != null && Global.CurrentUser.securityFlags.IsDomainAdmin) 
			{
				// DOMAIN ADMIN
				switch (Global.HelpType_DA)
				{
					case Global.HelpTypes.Full:
						return helpUrl + String.Format("?p=DA&v={0}", VersionForHelp());
					case Global.HelpTypes.Specialized:
						return helpUrl + String.Format("?p=_DA&v={0}", VersionForHelp());
					case Global.HelpTypes.Custom:
						return Global.HelpURL + String.Format("?p=DA&v={0}", VersionForHelp());
					default:
						return helpUrl + String.Format("?p=DA&v={0}", VersionForHelp());
				}
			}
			else
			{
				// USER HELP
				switch (Global.HelpType_U)
				{
					case Global.HelpTypes.Full:
						return helpUrl + String.Format("?p=USR&v={0}", VersionForHelp());
					case Global.HelpTypes.Specialized:
						return helpUrl + String.Format("?p=_USR&v={0}", VersionForHelp());
					case Global.HelpTypes.Custom:
						return Global.HelpURL + String.Format("?p=USR&v={0}", VersionForHelp());
					default:
						return helpUrl + String.Format("?p=USR&v={0}", VersionForHelp());
				}
			}

		}

		/// <summary>
		/// Returns the first three components of this assembly's version (major.minor.build),
		/// dropping the revision.
		/// </summary>
		public static string VersionForHelp()
		{
			return Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
		}

		#region Miscellaneous functions
		/// <summary>
		/// Registers the DoNav and DoNavPop script under the key NavShortcut. DoNav replaces the
		/// current location; DoNavPop opens a named window and focuses it.
		/// </summary>
		public static void NavShortcutFunction(CustomPage thePage)
		{
			thePage.RegisterClientScriptBlock("NavShortcut", @"
				<script language=""javascript"">
				<!--
					function DoNav(newpath)
					{
						window.location.href = newpath;
					}
					function DoNavPop(newpath, windowname)
					{
						myWindow = window.open(newpath, windowname);
						myWindow.focus();
					}
				//-->
				</script>
				");
		}
		#endregion

		#region Helper functions

		static void LocalizeItems(MenuItemCollection items)
		{
			foreach (MenuItem item in items)
			{
				// Localize the text if it starts with the proper flag
				if (item.Text.StartsWith("@") && item.Text.Length > 1)
					item.Text = ResourceManager.GetGlobalResourceString(item.Text.Substring(1));

				item.TextWrap = false;

				if (item.Items.Count > 0)
					LocalizeItems(item.Items);
			}
		}

		/// <summary>
		/// Visits every item in the tree, sets Visible from its Requires attribute, and gives the
		/// help and about items their client commands by ID. Children of hidden items are still
		/// visited and evaluated on their own.
		/// </summary>
		static void HideNonPermissionedTreeItems(MenuItemCollection items, DomainSettingsData settings, UserData user, CustomPage page)
		{
			string requires;

			foreach (MenuItem item in items)
			{
				requires = item.Attributes["Requires"];
				// Hides items that are required to have a certain skin or feature activated
				item.Visible = hasPermissions(requires, settings, user, page);

				switch (item.ID)
				{
					case "HelpForThisPage":
						// GetHelpURL always returns a URL that already has a query string, so the
						// page ID is appended with &. UrlPathEncode turns spaces into %20, so
						// Getting Started becomes Getting%20Started.
						item.ClientSideCommand = "BringUpHelp('" + GetHelpURL() + String.Format("&page={0}", HttpUtility.UrlPathEncode(page.GetPageID())) + "')";
						item.AutoPostBackOnSelect = false;
						break;
					case "HelpTopics":
						item.ClientSideCommand = "BringUpHelp('" + GetHelpURL() + "')";
						item.AutoPostBackOnSelect = false;
						break;
					case "GettingStarted":
						item.ClientSideCommand = "BringUpHelp('" + GetHelpURL() + String.Format("&page={0}", HttpUtility.UrlPathEncode("Getting Started")) + "')";
						item.AutoPostBackOnSelect = false;
						break;
					case "About":
						// About opens the app-relative About/frmAbout.aspx through the client
						// function BringUpAbout.
						item.ClientSideCommand = "BringUpAbout('" + WebPath.VirtualAppPath + "About/frmAbout.aspx')";
						item.AutoPostBackOnSelect = false;
						break;
				}

				if (item.Items.Count > 0)
					HideNonPermissionedTreeItems(item.Items, settings, user, page);
			}
		}
        
		/// <summary>
		/// Evaluates a comma-separated Requires list; a null or empty list allows the item. Tokens
		/// are matched case-insensitively but not trimmed, so " ADMIN" after a space matches no
		/// case and, like any unknown token, is ignored. The first failing token returns false at
		/// once.
		/// </summary>
		static bool hasPermissions(string req, DomainSettingsData settings, UserData user, CustomPage page)
		{
			SpamSettingsData data;

			if (req != null && req.Length > 0)
			{
				foreach (string r in req.Split(','))
				{
					// Swich based on the restriction
					switch (r.ToUpper())
					{
						// Requires Admin
						case "ADMIN":
							// ADMIN needs both the systemadmin skin part and a system-admin user.
							if (page.SkinPart.ToLower(CultureInfo.InvariantCulture) != "systemadmin" || !user.securityFlags.IsSystemAdmin)
								return false;
							break;
						// Requirest the program to be activated
						case "ACTIVATED":
							if (!LicensingHelper.IsLicenseActivated)
								return false;
							break;
						// Requires AutoResponders
						case "AUTORESPONDER":
							// Reads the global mail settings remotely for each item that carries
							// this token.
							GlobalMailSettingsData mailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
							if (mailSettings.DeliverySettings.arRestrictionLevel == AutoResponseRestrictionLevel.Disabled)
								return false;
							break;
						// Requires Decluding
						case "DECLUDE":
							data = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
							// DECLUDE returns the spam-check flag directly, so tokens listed after
							// it in the same list are never checked.
							return data.spamCheckDeclude.Enabled;

						// Requires the free version of the license
						case "FREEVERSION":
							if (!Licensing.Licensing.IsFreeKey(Licensing.Licensing.CurrentLicenseKey))
								return false;
							break;
						// System admins also pass DOMAINADMIN; NOTDOMAINADMIN passes only users
						// who are neither a domain admin nor a system admin.
						case "DOMAINADMIN":
							// Requires Domain Admin
							if (!user.securityFlags.IsDomainAdmin && !user.securityFlags.IsSystemAdmin)
								return false;
							break;
						case "NOTDOMAINADMIN":
							// Requires No Else Admin
							if (user.securityFlags.IsDomainAdmin || user.securityFlags.IsSystemAdmin)
								return false;
							break;
						case "ENTERPRISE":
							// Requires Enterprise
							if (!CustomPage.HasEnterpriseFunctionality)
								return false;
							break;
						// List moderators, domain admins and system admins pass.
						case "LISTMODERATOR":
							// Requires List Moderator
							if ((!user.isListModerator) && (!user.securityFlags.IsDomainAdmin) && (!user.securityFlags.IsSystemAdmin))
								return false;
							break;
						// This and the following settings-based tokens read settings, which only
						// BuildUserMenu supplies; the other build methods pass null.
						case "SHOWLISTMENU":
							// Requires List Menu
							if (!settings.showListMenu)
								return false;
							break;
						case "SHOWDOMAINALIASMENU":
							// Requires Domain Alias Menu
							if (!settings.showDomainAliasMenu)
								return false;
							break;
						case "SHOWCONTENTFILTERMENU":
							// Requires ContentFiltering Menu
							if (!settings.showContentFilteringMenu)
								return false;
							break;
						case "SHOWSPAMMENU":
							// Requires Spam Menu
							if (!settings.showSpamMenu)
								return false;
							break;
						case "REPORTS":
							// Requires Stats
							if (!settings.showStatsMenu)
								return false;
							break;
						case "ADI":
							// Requires ActiveDirectoryIntegration
							if (!settings.ActiveDirectoryIntegration)
								return false;
							break;

					}
				}
			}
			
			// Reached when no token failed.
			return true;
		}

		#endregion
		#endregion
		#endregion
	}
}
