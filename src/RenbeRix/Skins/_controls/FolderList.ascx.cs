/*
 * Builds the left navigation panel of the mail pages. For the standard skin it builds a
 * ComponentArt tree of mail folders, mapped shares, contacts, calendar, tasks, notes and RSS
 * feeds. For the system admin skin it builds an HTML summary of server statistics, notifications
 * and drive usage instead. The build runs in PreRender through BuildTreeview, and again in the
 * FolderCallback handler, which clears and rebuilds the tree, reapplies the client's expand states
 * and renders the parts straight into the callback output. The Add helpers each create
 * TreeViewNode2 nodes and attach them to the given parent, or to the tree root when that parent is
 * null, and RecursiveSetNode then gives every node an ID hashed from its content so callbacks can
 * refer to nodes across requests.
 */
namespace RenbeRix.Skins._controls
{
	using System;
	using System.Web;
	using System.Web.UI; 
	using System.Web.UI.WebControls;
	using ComponentArt.Web.UI; 
	using System.Collections;
	using System.Drawing;
	using System.Text;
	using EvbeDex.ZallaLio.Remoting;
    using ZallaLio.RemoteInterface.Sharing;
	using Nevron.GraphicsCore;
	using Nevron.NChart;
	using Nevron.NChartServer;
	using EvbeDex.Standards;
	using System.Data;
	using RenbeRix.HelperClasses;
	using RenbeRix.HelperClasses.Users;
	using RenbeRix.Services;
	using EvbeDex.Common.RSS;
	using global::ZallaLio.RemoteInterface.DataClasses;

	public class FolderList : RenbeRix.HelperClasses.WebUserControlBase
	{
		public const char AjaxMsgListCallbackDelimiter = ' ';

		/// <summary>
		/// Markup rendered before the tree: the opening of the framing table for the standard skin,
		/// or the whole statistics panel for the system admin skin.
		/// </summary>
		protected System.Web.UI.WebControls.Literal FolderDataLiteral;
		protected ComponentArt.Web.UI.TreeView TV;
		protected ComponentArt.Web.UI.CallBack FolderRefresh;
		protected ComponentArt.Web.UI.CallBack FolderCallback;
		protected System.Web.UI.WebControls.TextBox IDToSelect;
		/// <summary>
		/// Closes the table opened in FolderDataLiteral; it is rendered after the tree so the tree
		/// sits inside that table's cell, and it is hidden for the system admin skin.
		/// </summary>
		protected System.Web.UI.WebControls.Literal FolderDataPostLiteral;

		/// <summary>
		/// Scratch state for LoadRSS and AddRSSNode, rebuilt on each LoadRSS call: ht maps a feed
		/// group segment to its tree node, sl holds the feeds sorted by name.
		/// </summary>
		private Hashtable ht;
		private SortedList sl;

		#region
        /// <summary>
        /// Tree node that also carries the plain, unencoded folder name, because Text may be
        /// HTML-encoded or wrapped in unread-count markup and so cannot be compared with folder
        /// path segments.
        /// </summary>
        public class TreeViewNode2 : TreeViewNode
        {
            private string folderName = "";

            public string FolderName
            {
                get { return folderName; }
                set { folderName = value; }
            }
        }

		#endregion


		#region Properties

		/// <summary>
		/// Walks up the Parent chain from this control and returns the first CustomPage it meets,
		/// or null if the chain ends first; most builders here call GlobalString on the result, so
		/// they need the control to sit inside a CustomPage.
		/// </summary>
		public CustomPage ParentPage
		{
			get
			{
				CustomPage p = null;
				Control c = this;
				while(!(c is CustomPage) && c != null)
				{
					c = c.Parent;
					if(c is CustomPage)
					{
						p = (CustomPage)c;
					}
				}
				return p;			
			}
		}

		#endregion

		#region Public Events


		#endregion
		
		#region Protected Functions

		/// <summary>
		/// View state is turned off, so the tree is rebuilt from the server data on every request
		/// rather than restored from posted state.
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			// Set session information 
			EnableViewState = false;

            // The startup script is registered only on full page loads from capable browsers;
            // during a callback the page is not re-rendered, so registering it there would have no
            // effect.
            if (!FolderCallback.IsDownLevelBrowser && !FolderCallback.IsCallback)
            {
                // The mail setting is in seconds and the script expects milliseconds, so a
                // 60-second refresh rate is passed as 60000.
                int autoCallbackTime = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).messageRefreshRateInSeconds * 1000;
                Page.RegisterStartupScript("AutoCallbackFL",
                "<script language=\"javascript\"> " +
                "SetupAutoCallbackFL(" +
                autoCallbackTime +
                "); </script>");
            }
		}

		/// <summary>
		/// Looks up a resource string scoped to this control, so PageString("Edit") reads the key
		/// "Skins._controls.FolderList_Edit".
		/// </summary>
		protected string PageString(string ID)
		{
			return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Skins._controls.FolderList_" + ID);
		}

		/// <summary>
		/// Picks a tree icon by folder name, matched case-insensitively, and adds the "-shared"
		/// variant when the folder is shared. For example, "Inbox" shared gives the skin path plus
		/// "Images/Tree/inbox-shared.gif". Junk e-mail and sent items use their own file names, and
		/// an unshared junk folder falls back to the plain folder icon.
		/// </summary>
		public string GetFolderImage(string foldername, bool isShared)
		{
			string ret = "";

			string sharedExt = (isShared ? "-shared" : "");
			switch (foldername.ToLower())
			{
				case "trash":
				case "deleted items":
					ret = "Images/Tree/deleted" + sharedExt + ".gif";
					break;
                case "drafts":
                    ret = "Images/Tree/drafts" + sharedExt + ".gif";
                    break;
				case "inbox":
                    ret = "Images/Tree/inbox" + sharedExt + ".gif";
                    break;
				case "junk e-mail":
                    ret = (isShared ? "Images/Tree/junk-shared.gif" : "Images/Tree/folder.gif");
                    break;
				case "sent items":
                    ret = (isShared ? "Images/Tree/sentItems-shared.gif" : "Images/Tree/sentitems.gif");
                    break;
				default:
					ret = "Images/Tree/folder" + sharedExt + ".gif";
					break;
			}
				

			return Global.SelectedSkinVPath + ret;
		}

		/// <summary>
		/// Creates the node for one mail folder, attaches it, then recurses into its subfolders, so
		/// a single call adds the folder's whole subtree.
		/// </summary>
		public TreeViewNode2 AddNode(TreeViewNode2 parentNode, Folder folder)
		{
			bool isFolderShared = RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Folder, folder.Path);
			string friendlyName = folder.Name;
			int unreadItems = folder.UnRead;

			TreeViewNode2 node = new TreeViewNode2();
			// Text is HTML-encoded for display, while FolderName keeps the raw name that
			// BuildTreeview compares against path segments.
			node.Text = HttpUtility.HtmlEncode(friendlyName);
			node.FolderName = friendlyName;
			node.ImageUrl = GetFolderImage(friendlyName, isFolderShared);

			// An unread count is shown after a bold name, in square brackets for junk mail and in
			// parentheses otherwise; "Inbox" with 3 unread gives "<b>Inbox</b> <font
			// class=treefolderlistlinkunread>(3)</font>".
			if(unreadItems > 0)
			{
				if(friendlyName.ToLower() == "junk e-mail")
					node.Text = "<b>" + node.Text + "</b> <font class=treefolderlistlinkunreadjunk>[" + unreadItems + "]</font>";
				else
					node.Text = "<b>" + node.Text + "</b> <font class=treefolderlistlinkunread>(" + unreadItems + ")</font>";

			}

			// The node is attached before its children are added below, so each recursive call has
			// a parent already in the tree.
			if(parentNode != null)
			{
				parentNode.Nodes.Add(node);
			}
			else
			{
				TV.Nodes.Add(node);
			}				


			// The folder path is lowercased and URL-encoded, and any apostrophe still left after
			// encoding is replaced with %27.
			node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage + "?user=" + HttpUtility.UrlEncode(Global.CurrentUser.userName) + "&folder=" + HttpUtility.UrlEncode((folder.Path.ToLower())).Replace("'", "%27") + "&mapped=false" + "&leftnav=true";

			//prepare to go through all of the subfolders and add the nodes
			Array.Sort(folder.SubFolders);
			// SubFolders is sorted in place by Array.Sort, so child nodes are added in that sorted
			// order.
			foreach(Folder f in folder.SubFolders)
			{
				AddNode(node, f);
			}

			return node;
		}

		/// <summary>
		/// Adds the global address list entry only when enterprise functionality is present and the
		/// domain shares its global address list; otherwise it adds nothing.
		/// </summary>
		private void AddGlobalAddressList(TreeViewNode2 parent, DomainSettingsData domainSettings)
		{
			if(!CustomPage.HasEnterpriseFunctionality || !domainSettings.sharedGlobalAddressList)
				return;

			TreeViewNode2 node = new TreeViewNode2();
			node.Text = GlobalString("@GlobalAddressList");
			node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/contacts-mapped.gif";
			node.NavigateUrl = "~/Main/frmGAL.aspx?ab=global&mapped=true";

			// Check to see if it is selected
			if((Request.Url.AbsolutePath.ToLower().EndsWith("main/frmcontact.aspx")) && 
				(Request.QueryString["guid"] != null) && 
				(Request.QueryString["ReturnPath"] != null) && 
				(Request.QueryString["ReturnPath"].ToLower().IndexOf("frmgal.aspx") > -1))
			{
				TV.SelectedNode = node;
			}

			if(parent != null)
			{
				parent.Nodes.Add(node);
			}
			else
			{
				TV.Nodes.Add(node);
			}
		}

		/// <summary>
		/// Adds a Contacts branch with two children, a "new contact" link and the user's own
		/// address book, and returns the branch so BuildTreeview can append mapped address books to
		/// it.
		/// </summary>
		public TreeViewNode2 AddContactsNodes(TreeViewNode2 parentNode)
		{
			#region Member Initialization
			SharingItem shareItem = SharingItem.AddressBook;
			bool isFolderShared = RemoteWrapper.IsItemShared(Global.CurrentUser, shareItem, "");
			string friendlyName = ParentPage.GlobalString("MENU_Contacts");
			#endregion

			#region Parent
			TreeViewNode2 contactsNode = new TreeViewNode2();
			contactsNode.Text = friendlyName;
			contactsNode.FolderName = friendlyName;
			contactsNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/contacts.gif";

			if(parentNode != null)
			{
				parentNode.Nodes.Add(contactsNode);
			}
			else
			{
				TV.Nodes.Add(contactsNode);
			}
			#endregion

			#region New Contact
			TreeViewNode2 node = new TreeViewNode2();
			node.Text = ParentPage.GlobalString("MENU_NewContact");
			node.FolderName = node.Text;
			node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/write.gif";
			node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmContact.aspx?nc=true";
			contactsNode.Nodes.Add(node);
			#endregion

			#region Folder
			node = new TreeViewNode2();
            // The resource key comes from the enum member name, so SharingItem.AddressBook reads
            // "MENU_MyAddressBook".
            node.Text = node.FolderName = ParentPage.GlobalString("MENU_My" + shareItem.ToString());

			if(isFolderShared)
				node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/contacts-shared.gif";
			else
                node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/contacts.gif";

			node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmContacts.aspx?mapped=false&friendlyName=" + HttpUtility.UrlEncode(node.FolderName);

			contactsNode.Nodes.Add(node);

			// Selects the address book node when a single contact is open and its ReturnPath
			// points back to the contacts list.
			if((Request.Url.AbsolutePath.ToLower().EndsWith("main/frmcontact.aspx")) && 
				(Request.QueryString["guid"] != null) && 
				(Request.QueryString["ReturnPath"] != null) && 
				(Request.QueryString["ReturnPath"].ToLower().IndexOf("frmcontacts.aspx") > -1))
			{
				TV.SelectedNode = node;
			}

			#endregion

			return contactsNode;
		}

		/// <summary>
		/// Adds a Calendar branch with a "new appointment" link and the user's own calendar, and
		/// returns the branch so mapped calendars can be added under it.
		/// </summary>
		public TreeViewNode2 AddCalendarNodes(TreeViewNode2 parentNode)
		{
			#region Member Initialization
			SharingItem shareItem = SharingItem.Calendar;
			bool isFolderShared = RemoteWrapper.IsItemShared(Global.CurrentUser, shareItem, "");
			string friendlyName = ParentPage.GlobalString("MENU_Calendar");
			#endregion

			#region Parent
            TreeViewNode2 calNode = new TreeViewNode2();
			calNode.Text = friendlyName;
			calNode.FolderName = friendlyName;
			calNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/calendar.gif";

			if(parentNode != null)
			{
				parentNode.Nodes.Add(calNode);
			}
			else
			{
				TV.Nodes.Add(calNode);
			}
			#endregion

			#region New Event
            TreeViewNode2 node = new TreeViewNode2();
			node.Text = ParentPage.GlobalString("MENU_NewAppointment");
			node.FolderName = node.Text;
			node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/write.gif";
			node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx?nc=true";
			calNode.Nodes.Add(node);
			#endregion

			#region Folder
            node = new TreeViewNode2();
            node.Text = node.FolderName = ParentPage.GlobalString("MENU_My" + shareItem.ToString());

			if(isFolderShared)
				node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/calendar-shared.gif";
			else
                node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/calendar.gif";

			node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=false";

			calNode.Nodes.Add(node);

			if(Request.Url.AbsolutePath.ToLower() == (EvbeDex.Web.WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=false").ToLower())
				TV.SelectedNode = node;

			#endregion

			return calNode;
		}

		/// <summary>
		/// Adds a Tasks branch with a "new task" link and the user's own task list, and returns the
		/// branch for mapped task lists.
		/// </summary>
		public TreeViewNode2 AddTasksNodes(TreeViewNode2 parentNode)
		{
		
			#region Member Initialization
			SharingItem shareItem = SharingItem.Tasks;
			bool isFolderShared = RemoteWrapper.IsItemShared(Global.CurrentUser, shareItem, "");
			string friendlyName = ParentPage.GlobalString("MENU_Tasks");
			#endregion

			#region Parent
            TreeViewNode2 tasksNode = new TreeViewNode2();
			tasksNode.Text = friendlyName;
			tasksNode.FolderName = friendlyName;
			tasksNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/tasks.gif";

			if(parentNode != null)
			{
				parentNode.Nodes.Add(tasksNode);
			}
			else
			{
				TV.Nodes.Add(tasksNode);
			}
			#endregion

			#region New Task
            TreeViewNode2 node = new TreeViewNode2();
			node.Text = ParentPage.GlobalString("MENU_NewTask");
			node.FolderName = node.Text;
			node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/write.gif";
			node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmTasks.aspx?newtask=true&nc=true";
			tasksNode.Nodes.Add(node);
			#endregion

			#region Folder
            node = new TreeViewNode2();
            node.Text = node.FolderName = ParentPage.GlobalString("MENU_My" + shareItem.ToString());

			if(isFolderShared)
				node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/tasks-shared.gif";
			else
                node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/tasks.gif";

			node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmTasks.aspx?mapped=false";

			tasksNode.Nodes.Add(node);
			#endregion

			return tasksNode;
		}

		/// <summary>
		/// Adds a Notes branch with a "new note" link and the user's notes; unlike the other
		/// branches, the folder's resource key is the literal "MENU_MyNotes".
		/// </summary>
		public TreeViewNode2 AddNotesNodes(TreeViewNode2 parentNode)
		{
			#region Member Initialization
			SharingItem shareItem = SharingItem.Notes;
			bool isFolderShared = RemoteWrapper.IsItemShared(Global.CurrentUser, shareItem, "");
			string friendlyName = ParentPage.GlobalString("MENU_Notes");
			#endregion

			#region Parent
            TreeViewNode2 notesNode = new TreeViewNode2();
			notesNode.Text = friendlyName;
			notesNode.FolderName = friendlyName;
			notesNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/notes.gif";

			if(parentNode != null)
			{
				parentNode.Nodes.Add(notesNode);
			}
			else
			{
				TV.Nodes.Add(notesNode);
			}
			#endregion

			#region New Note
            TreeViewNode2 node = new TreeViewNode2();
			node.Text = ParentPage.GlobalString("MENU_NewNote");
			node.FolderName = node.Text;
			node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/write.gif";
			node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmNote.aspx";
			notesNode.Nodes.Add(node);
			#endregion

			#region Folder
            node = new TreeViewNode2();
            node.Text = node.FolderName = ParentPage.GlobalString("MENU_MyNotes");

			if(isFolderShared)
				node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/notes-shared.gif";
			else
                node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/notes.gif";

			node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmNotes.aspx";

			notesNode.Nodes.Add(node);
			#endregion

			return notesNode;
		}

		/// <summary>
		/// Adds an RSS Feeds branch and fills it through LoadRSS, which also resets the ht and sl
		/// scratch fields.
		/// </summary>
		public TreeViewNode2 AddRSSNodes(TreeViewNode2 parentNode)
		{
			#region Member Initialization
            string friendlyName = ParentPage.GlobalString("MENU_RSSFeeds");
			#endregion

			#region Parent
            TreeViewNode2 rssNode = new TreeViewNode2();
			rssNode.Text = friendlyName;
			rssNode.FolderName = friendlyName;
			rssNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/globe.gif";

			if(parentNode != null)
			{
				parentNode.Nodes.Add(rssNode);
			}
			else
			{
				TV.Nodes.Add(rssNode);
			}
			#endregion

			LoadRSS(rssNode);

			return rssNode;
		}

		/// <summary>
		/// Adds a top-level link to the mapped folders page only when at least one of the five
		/// sharing settings is on and enterprise functionality is present; otherwise it returns
		/// null without touching the tree.
		/// </summary>
		public TreeViewNode2 AddSharedItemsNode(DomainSettingsData domainSettings)
		{
			if(!domainSettings.sharedCalendars && !domainSettings.sharedContacts && !domainSettings.sharedFolders && !domainSettings.sharedGlobalAddressList && !domainSettings.sharedTasks)
				return null;

			if(!CustomPage.HasEnterpriseFunctionality)
				return null;
			
			TreeViewNode2 parentNode = new TreeViewNode2();
            parentNode.Text = parentNode.FolderName = ParentPage.GlobalString("MENU_MappedFolders");
			parentNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/shared_folders.gif";
			parentNode.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/Sharing/frmMappedFolders.aspx";

			TV.Nodes.Add(parentNode);

			return parentNode;
		}

        /// <summary>
        /// Adds a link to the shared folders page under the given parent, or at the tree root when
        /// the parent is null.
        /// </summary>
        public TreeViewNode2 AddSharedFolderNodes(TreeViewNode2 parentNode)
        {
            TreeViewNode2 node = new TreeViewNode2();
            node.Text = ParentPage.GlobalString("MENU_SharedFolders");
            node.FolderName = ParentPage.GlobalString("MENU_SharedFolders");
            node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/folders.gif";
            node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmSharedFolders.aspx";

            if(parentNode != null)
            {
                parentNode.Nodes.Add(node);
            }
            else
            {
                TV.Nodes.Add(node);
            }

            return node;
        }

		/// <summary>
		/// Creates a node with the write icon; its Text is taken as given, with no HTML encoding,
		/// and the caller sets NavigateUrl.
		/// </summary>
		public TreeViewNode2 AddNewMessageNode(TreeViewNode2 parentNode, string foldername, int unreaditems)
		{
			TreeViewNode2 node = new TreeViewNode2();

			node.Text = foldername;
            node.FolderName = foldername;
			node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/Write.gif";

			if(parentNode != null)
			{
				parentNode.Nodes.Add(node);
			}
			else
			{
				TV.Nodes.Add(node);
			}			

			return node;
		}

		/// <summary>
		/// Fills the tree or the statistics panel according to the parent page's skin part, then
		/// assigns node IDs. The callback handler calls this after clearing TV.Nodes; calling it
		/// twice without clearing would add every node twice.
		/// </summary>
		public void BuildTreeview()
		{
			StringBuilder sb = new StringBuilder();

			CustomPage p = ParentPage;

			if(p.SkinPart.ToLower() == "standard")
			{
				// A fixed seed makes the random suffixes below repeat the same sequence on every
				// request, while still keeping the SortedList keys distinct when two share
				// connectors have the same ItemID.
				Random r = new Random(1);
				DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

				TV.Visible = true;
				TV.LineImagesFolderUrl = Global.SelectedSkinVPath + "Images/Tree/";
				TV.CollapseImageUrl = Global.SelectedSkinVPath + "Images/Tree/exp.gif";
				TV.ExpandImageUrl = Global.SelectedSkinVPath + "Images/Tree/col.gif";
				TV.ParentNodeImageUrl = Global.SelectedSkinVPath + "Images/Tree/folders.gif";
				TV.LeafNodeImageUrl = Global.SelectedSkinVPath + "Images/Tree/folder.gif";

				TV.DragAndDropEnabled = false;
				TV.NodeEditingEnabled = false;
				TV.KeyboardEnabled = false;

				TV.CssClass = "diskspaceusage";

				TV.NodeCssClass = "treefolderlistitem";
				TV.HoverNodeCssClass = "treefolderlistitemhover";
				TV.SelectedNodeCssClass = "treefolderlistitemselected";

				TV.DefaultImageWidth = 16;
				TV.DefaultImageHeight = 16;
				TV.ExpandCollapseImageWidth = 15;
				TV.ExpandCollapseImageHeight = 15;

				TV.NodeIndent = 16;
                TV.ItemSpacing = 3;
                TV.NodeLabelPadding = 3;

				TV.ShowLines = false;

				bool oldNodeVisibility = true;

				#region New Message
				TreeViewNode2 node = AddNewMessageNode(null, p.GlobalString("MENU_NewMessage"), 0);
				node.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmComposeInner.aspx?nc=true";

				if(Request.Url.AbsolutePath.ToLower() == (EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmComposeInner.aspx?nc=true").ToLower())
				{
					TV.SelectedNode = node;
					node.Text = node.Text.Replace("class=treefolderlistlinkunread", "class=treefolderlistlinkselunread");
				}
				#endregion

                #region Root Mail Folder
                // All mail folders and mapped mail folders are placed under this expanded root
                // node.
                TreeViewNode2 rootNode = new TreeViewNode2();
                rootNode.Text = p.GlobalString("MENU_MailFolders");
                rootNode.FolderName = rootNode.Text;
                rootNode.Expanded = true;
                rootNode.ImageUrl = GetFolderImage("Mail Folders", false);
                TV.Nodes.Add(rootNode);
                #endregion

				// Build temporary collections to hold other pertinent data
				ShareConnectorData[] shareConnectorData = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
				SortedList contactsMapped = new SortedList();
				SortedList calendarMapped = new SortedList();
				SortedList tasksMapped = new SortedList();
				SortedList notesMapped = new SortedList();
                // Sorts share connectors of each non-folder type into their own lists, keyed by
                // ItemID plus a random suffix, so the contacts, calendar and tasks sections below
                // can list them. The notes list is filled here but is not read later in this
                // method.
                foreach(ShareConnectorData sharedItem in shareConnectorData)
				{
                    string id = sharedItem.ItemID + r.Next();
					switch(sharedItem.ShareType)
					{
						case SharingItem.AddressBook:
							contactsMapped.Add(id, sharedItem);
							break;
						case SharingItem.Calendar:
							calendarMapped.Add(id, sharedItem);
							break;
						case SharingItem.Tasks:
							tasksMapped.Add(id, sharedItem);
							break;
						case SharingItem.Notes:
							notesMapped.Add(id, sharedItem);
							break;
						case SharingItem.Folder:
						default:
							break;
					}
				}

				// Build temporary collections to hold other pertinent data
				Folder[] mailFolders = RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				// Ordinary folders and every share connector go into one sorted list keyed by
				// lowercased name or ItemID plus a running counter; SortedList.Add throws on
				// duplicate keys, and the counter keeps equal names distinct.
				SortedList folders = new SortedList(mailFolders.Length + shareConnectorData.Length);
				int iFolderPosition = 0;

				// Inbox is always first - so lets add it first!
                foreach(Folder folder in mailFolders)
				{
					if(folder.Name.ToLower() == "inbox")
					{
						node = AddNode(rootNode, folder);
					}
					else
					{
                        folders.Add(folder.Name.ToLower() + (iFolderPosition++), folder);
					}
				}

				// Add mapped folders in sorted order
                foreach (ShareConnectorData mapFolder in shareConnectorData)
				{
                    folders.Add(mapFolder.ItemID.ToLower() + (iFolderPosition++), mapFolder);
                }

                // add folders as nodes
                foreach (object o in folders.Values)
                {
                    if (o is Folder)
                    {
                        Folder folder = (Folder)o;
						bool isFolderShared = RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Folder, folder.Name);

                        TreeViewNode2 parentFolder = rootNode;
                        // A backslash-separated name is matched segment by segment against
                        // FolderName, starting at the root. For "Projects\Q1", the loop looks for
                        // a child named "projects" and adds the folder there. If a segment is not
                        // found, parentFolder stays at the deepest match so far.
                        string[] folders2 = folder.Name.Split('\\');
                        if (folders2.Length >= 2)
                        {
                            oldNodeVisibility = true;
                        }
                        for (int x = 0; x < folders2.Length - 1; x++)
                        {   // -1 because the last folder is for the new folder to be created under.
                            
                            TreeViewNodeCollection temp;
                            if (parentFolder == null)
                            {
                                temp = TV.Nodes;
                            }
                            else
                            {
                                temp = parentFolder.Nodes;
                            }
                            foreach (TreeViewNode2 fn in temp)
                            {
                                if (fn.FolderName.ToLower() == folders2[x].ToLower())
                                {
                                    parentFolder = fn;
                                    break;
                                }
                            }
                        }
                        node = AddNode(parentFolder, folder);
                    }
                    else if(o.GetType() == typeof(ShareConnectorData))
                    {
                        // generate shared link nodes
                        if(CustomPage.HasEnterpriseFunctionality && domainSettings.sharedFolders)
                        {
                            ShareConnectorData folder = (ShareConnectorData)o;
						    if(folder.ShareType == SharingItem.Folder)
						    {
							    TreeViewNode2 sharedNode = new TreeViewNode2();
							    sharedNode.FolderName = folder.FriendlyName;
							    sharedNode.Text = HttpUtility.HtmlEncode(folder.FriendlyName);
							    sharedNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/folder-mapped.gif";
								// Mapped folder links carry the owner's user name and the share's
								// ItemID, with mapped=true, so the mail page opens the other
								// user's folder.
								sharedNode.NavigateUrl = String.Format("~/Main/{0}?user={1}&folder={2}&mapped=true&leftnav=true", UserInformation.UsersMailPage, HttpUtility.UrlEncode(folder.OwnerUsername), HttpUtility.UrlEncode(folder.ItemID));
							    rootNode.Nodes.Add(sharedNode);
						    }
                        }
                    }
                }

				// Contacts
                #region Add Contacts node
                TreeViewNode2 contactNode = AddContactsNodes(null);
				AddGlobalAddressList(contactNode, domainSettings);
                // Mapped address books are listed only when enterprise functionality is present
                // and the domain allows shared folders; the sharedContacts setting is not
                // consulted here.
                if(CustomPage.HasEnterpriseFunctionality && domainSettings.sharedFolders)
                {
                    #region Add shared contacts nodes
                    foreach(ShareConnectorData folder in contactsMapped.Values)
					{
						TreeViewNode2 sharedNode = new TreeViewNode2();
						sharedNode.FolderName = folder.FriendlyName;
						sharedNode.Text = HttpUtility.HtmlEncode(folder.FriendlyName);
						sharedNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/contacts-mapped.gif";
						sharedNode.NavigateUrl = "~/Main/frmContacts.aspx?mapped=true&user=" + HttpUtility.UrlEncode(folder.OwnerUsername) + "&friendlyName=" + HttpUtility.UrlEncode(folder.FriendlyName);
						contactNode.Nodes.Add(sharedNode);
					}
                    #endregion
                }
                #endregion

                // Calendar
				#region Add Calendar nodes
				TreeViewNode2 calNode = AddCalendarNodes(null);
				// Mapped calendars link to the overview page with the owner's user name; like
				// contacts, they depend on the sharedFolders setting.
				if(CustomPage.HasEnterpriseFunctionality && domainSettings.sharedFolders)
                {
                    #region Add shared calendar nodes
                    foreach (ShareConnectorData folder in calendarMapped.Values)
					{
						TreeViewNode2 sharedNode = new TreeViewNode2();
						sharedNode.FolderName = folder.FriendlyName;
						sharedNode.Text = HttpUtility.HtmlEncode(folder.FriendlyName);
						sharedNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/calendar-mapped.gif";
						sharedNode.NavigateUrl = "~/Main/Calendar/frmOverview.aspx?mapped=true&user=" + HttpUtility.UrlEncode(folder.OwnerUsername);
						calNode.Nodes.Add(sharedNode);
					}
                    #endregion
                }
				#endregion

                // Tasks
				#region Add Task nodes
				TreeViewNode2 tasksNode = AddTasksNodes(null);
				if(CustomPage.HasEnterpriseFunctionality && domainSettings.sharedFolders)
                {
                    #region Add shared tasks nodes
                    foreach (ShareConnectorData folder in tasksMapped.Values)
					{
						TreeViewNode2 sharedNode = new TreeViewNode2();
						sharedNode.FolderName = folder.FriendlyName;
						sharedNode.Text = HttpUtility.HtmlEncode(folder.FriendlyName);
						sharedNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/tasks-mapped.gif";
						sharedNode.NavigateUrl = "~/Main/frmTasks.aspx?mapped=true&user=" + HttpUtility.UrlEncode(folder.OwnerUsername);
						tasksNode.Nodes.Add(sharedNode);
					}
                    #endregion
                }
				#endregion

				// RSS
				AddRSSNodes(null);

				AddSharedItemsNode(domainSettings);

				TV.NodeIndent = (oldNodeVisibility ? 16 : 0);


				sb.Length = 0;
				// Only {0} appears in the format string, so the Edit text and the application path
				// are passed but not used. The table opened here is closed by
				// FolderDataPostLiteral, which renders after the tree.
				sb.AppendFormat(
					"<table cellpadding=0 cellspacing=0 class=lbgroup>\r\n" + 
					"	<tr><th class=lbgroupl>&nbsp;</th><th class=lbgrouptwostepleft>{0}</th><th class=lbgrouptwostepright nowrap align=right></th><th class=lbgroupr>&nbsp;</th></tr>\r\n" + 
					"	<tr><td class=lbgroup colspan=4>\r\n" + 
					"	<table class=lbitem cellpadding=2 cellspacing=0 width=100%>\r\n" + 
					"		<tr><td class=lbitem>", 
					p.GlobalString("@Folders"), 
					PageString("Edit"), 
					EvbeDex.Web.WebPath.VirtualAppPath);


				FolderDataPostLiteral.Visible = true;
				FolderDataPostLiteral.Text = 
					"</td></tr></table></td></tr></table>";
			}
			else if(p.SkinPart.ToLower() == "systemadmin")
			{
				// The admin skin shows no tree; the whole panel is HTML in FolderDataLiteral.
				FolderDataPostLiteral.Visible = false;
				TV.Visible = false;

				#region SMQuickStatsClass Setup
				// Any exception while gathering or formatting statistics is swallowed, and the
				// panel then shows whatever HTML was appended before the failure.
				try
				{
					SystemAdminQuickStats stats = QuickStatsCollector.GetSystemAdminQuickStats(Global.CurrentUser);

					
					// A null result gets a placeholder panel with the "Gathering" text instead of
					// figures.
					if(stats == null)
						sb.AppendFormat(
						"\r\n<table cellpadding=0 cellspacing=0 class=lbgroup>\r\n" +
							"		<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr>&nbsp;</th></tr>\r\n" +
							"		<tr><td class=lbgroup colspan=3>\r\n" +
							"		<table class=lbitem cellpadding=2 cellspacing=0 width=100%>\r\n" +
							"			<tr><td class=lbitem>{1}</td></tr>\r\n" +
							"		</table>\r\n" +
							"	</td></tr>\r\n" +
							"</table>\r\n", 
							PageString("GeneralData"),
							PageString("Gathering"));
	
					else
					{
						Notification[] notifications = Notification.GetAll();
						Notification.WarningLevel maxLevel = Notification.WarningLevel.None;
						int warningCount = 0, infoCount = 0, errorCount = 0;
						// Counts notifications per level and keeps the highest level. The
						// comparison with > relies on the enum's numeric order, with None below
						// every real level.
						foreach(Notification n in notifications)
						{
							if(n.Level == Notification.WarningLevel.Error)
								++errorCount;
							else if(n.Level == Notification.WarningLevel.Warning)
								++warningCount;
							else if(n.Level == Notification.WarningLevel.Information)
								++infoCount;

							if(n.Level > maxLevel)
								maxLevel = n.Level;
						}

						// The notifications box header and footer are written only when some
						// notification is above None, so with no notifications the whole box is
						// left out.
						if(maxLevel != Notification.WarningLevel.None)
							sb.AppendFormat(
							"\r\n" +
							"							<table cellpadding=0 cellspacing=0 class=lbgroup>\r\n" +
							"								<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr>&nbsp;</th></tr>\r\n" +
							"								<tr><td class=lbgroup colspan=3>\r\n" +
							"									<table class=lbitem cellpadding=2 cellspacing=0 width=100%>\r\n" +
							"									",
							PageString("Notifications"));
						if(errorCount > 0)
							sb.AppendFormat(
								"<tr><td class=lbitem>{0}</td><td align=right class=lbitem>{1:N0}</td></tr>",
								PageString("Errors"), errorCount);
						if(warningCount > 0)
							sb.AppendFormat(
								"<tr><td class=lbitem>{0}</td><td align=right class=lbitem>{1:N0}</td></tr>",
								PageString("Warnings"), warningCount);
						if(infoCount > 0)
							sb.AppendFormat(
								"<tr><td class=lbitem>{0}</td><td align=right class=lbitem>{1:N0}</td></tr>",
								PageString("Notices"), infoCount);
						if(maxLevel != Notification.WarningLevel.None)
						{
							sb.AppendFormat(
								"<tr><td class=lbitem colspan=2 align=center><a href=\"{1}\">[{0}]</a></td></tr>",
								PageString("ClickToRead"), EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmNotifications.aspx");
							sb.Append("</table>\r\n" +
								"								</td></tr>\r\n" +
								"							</table>"
								);
						}


						sb.AppendFormat(
							"\r\n" +
							"							<table cellpadding=0 cellspacing=0 class=lbgroup>\r\n" +
							"								<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr>&nbsp;</th></tr>\r\n" +
							"								<tr><td class=lbgroup colspan=3>\r\n" +
							"									<table class=lbitem cellpadding=2 cellspacing=0 width=100%>\r\n" +
							"										<tr><td class=lbitem>{1}</td><td align=right class=lbitem>{2:N0}</td></tr>\r\n" +
							"										<tr><td class=lbitem>{3}</td><td align=right class=lbitem>{4:N0}</td></tr>\r\n" +
							"									</table>\r\n" +
							"								</td></tr>\r\n" +
							"							</table>\r\n" +
							"							",
							PageString("GeneralData"),
							PageString("Sites"),
							stats.totalSites,
							GlobalString("@Users"),
							stats.totalUsers
							);


						// A value of -1 for CPU or process memory leaves its row out, because an
						// empty string is substituted into the table below.
						string cpuStr = "";
						if(stats.CPU != -1)
							cpuStr = string.Format("<tr><td class=lbitem>{0}</td><td align=right class=lbitem>{1:N0}%</td></tr>",
								PageString("CPU"), stats.CPU);

						string memStr = "";
						// Process memory is in bytes and divided by 1048576 (1024 × 1024) to get
						// megabytes, so 524288000 shows as 500.
						if(stats.ProcessMemory != -1)
							memStr = string.Format("<tr><td class=lbitem>{0}</td><td align=right class=lbitem>{1:N0} {2}</td></tr>",
								PageString("ProcessMemory"), Math.Round(Convert.ToDecimal(stats.ProcessMemory)/1048576), EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MB"));


						string ldapStr = "";
						if(CustomPage.HasEnterpriseFunctionality)
							ldapStr = string.Format("<tr><td class=lbitem>{0}</td><td align=right class=lbitem>{1:N0}</td></tr>",
								PageString("LDAPThreads"), stats.LDAP_Threads);

						// The optional rows are passed in as ready-made strings: {16} is the LDAP
						// row after the IMAP threads, and {14} and {15} are the CPU and memory
						// rows at the end. The spool row with {13} sits inside an HTML comment, so
						// it is sent but not displayed.
						sb.AppendFormat(
							"\r\n" +
							"							<table cellpadding=0 cellspacing=0 class=lbgroup>\r\n" +
							"								<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr>&nbsp;</th></tr>\r\n" +
							"								<tr><td class=lbgroup colspan=3>\r\n" +
							"									<table class=lbitem cellpadding=2 cellspacing=0 width=100%>\r\n" +
							"										<!-- <tr><td class=lbitem><a class=lbitem href=\"{13}\">{1}</a></td><td align=right class=lbitem>{2:N0}</td></tr> -->\r\n" +
							"										<tr><td class=lbitem>{3}</td><td align=right class=lbitem>{4:N0}</td></tr>\r\n" +
							"										<tr><td class=lbitem>{5}</td><td align=right class=lbitem>{6:N0}</td></tr>\r\n" +
							"										{16}\r\n" +
							"										<tr><td class=lbitem>{7}</td><td align=right class=lbitem>{8:N0}</td></tr>\r\n" +
							"										<tr><td class=lbitem>{9}</td><td align=right class=lbitem>{10:N0}</td></tr>\r\n" +
							"										<tr><td class=lbitem>{11}</td><td align=right class=lbitem>{12:N0}</td></tr>\r\n" +
							"										{14}\r\n" +
							"										{15}\r\n" +
							"									</table>\r\n" +
							"								</td></tr>\r\n" +
							"							</table>\r\n" +
							"							",
							PageString("CurrentActivity"),
							PageString("SpoolSize"),
							stats.spoolSize,
							PageString("UsersOnline"),
							Global.UsersInWebMail,
							PageString("IMAPThreads"),
							stats.imapThreads,
							PageString("POPThreads"),
							stats.popThreads,
							PageString("SMTPThreads"),
							stats.smtpThreads,
							PageString("RelayThreads"),
							stats.relayThreads,
							EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmSpool.aspx",
							cpuStr,
							memStr,
							ldapStr);

						// Setup drive display
						StringBuilder driveSB = new StringBuilder();
						
						// Drive HTML goes into its own builder, so a failure here discards only
						// the drive box and the rest of the panel still renders.
						try
						{
							driveSB.AppendFormat(
								"\r\n" +
								"							<table cellpadding=0 cellspacing=0 class=lbgroup>\r\n" +
								"								<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr>&nbsp;</th></tr>\r\n" +
								"								<tr><td class=lbgroup colspan=3>\r\n" +
								"									<table class=lbitem cellpadding=2 cellspacing=0 width=100%>\r\n" +
								"							",
								PageString("HardDrives"));
			

							// Lays out two drives per table row. For three drives, colCount goes 1
							// (opens a row), 2, then 3, which closes the row and resets to 1 to
							// open the next. After the loop, a non-zero count means a row is still
							// open.
							int colCount = 0;

							foreach(DriveData drive in stats.driveData)
							{
								colCount++;
								if(colCount == 3)
								{
									driveSB.Append("</tr>");
									colCount = 1;
								}
			
								// Percent free is rounded to an integer; 25 GB free of 100 GB
								// gives 25, so the chart gets 75 full and 25 empty. A total of
								// zero yields a non-finite value, Convert.ToInt32 throws, and the
								// drive box is dropped by the catch below.
								int iPercentFree = Convert.ToInt32(System.Math.Round((drive.freespace * 100d) / drive.totalspace));
				

								// GENERATE CHART
								object o = Cache["chartURLDriveSpace" + drive.letter + "_" + Global.SelectedSkin];
								string imgPieChart = "";
				
								// Chart images are cached per drive letter and skin for 30 minutes
								// with an absolute expiry, so the pie may lag the freshly computed
								// "percent full" text by up to that long.
								if(o != null)
								{
									imgPieChart = (string)o;
								}
								else
								{
									// Row order matters: the full slice comes first and takes the
									// first fill colour set in setsidebarcharts, and the empty
									// slice takes the second.
									DataTable dt = new DataTable("data");

									dt.Columns.Add("rank");
									dt.Columns.Add("percent", typeof(int));

									DataRow dr = dt.NewRow();
									dr["rank"] = "full";
									dr["percent"] = 100 - iPercentFree;
									dt.Rows.Add(dr);
					
									dr = dt.NewRow();
									dr["rank"] = "empty";
									dr["percent"] = iPercentFree;
									dt.Rows.Add(dr);

									imgPieChart = EvbeDex.Web.ChartHelper.GeneratePieChart(EvbeDex.Web.ChartHelper.PieChartTemplate.SidebarFolderList, new System.Drawing.Size(60, 40), dt, "rank", "percent", 0, new EvbeDex.Web.ChartHelper.SetCustomChartProperties(this.setsidebarcharts), "jpg");

									Cache.Insert("chartURLDriveSpace" + drive.letter + "_" + Global.SelectedSkin, imgPieChart, null, DateTime.Now.AddMinutes(30), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.AboveNormal, null);
								}

								if(colCount == 1)
								{
									driveSB.Append("<tr>");
								}
								// The PercentFull resource is a format string that receives the
								// used percentage, as in 75 for the example above.
								string strPercentFull = System.String.Format(PageString("PercentFull"), (100-iPercentFree).ToString("N0"));
								driveSB.AppendFormat(
									"<td align=center class=lbitem><img align=absmiddle src=\"{1}\"><br>{0} {2}</td>",
									drive.letter, imgPieChart, strPercentFull);
							}
							if(colCount > 0)
							{
								driveSB.Append("</tr>");
							}
							else
							{
								driveSB.AppendFormat("<tr><td class=lbitem>{0}</td></tr>", PageString("DriveDataNotAvailable"));
							}
							driveSB.Append(
								"</table>\r\n" +
								"								</td></tr>\r\n" +
								"							</table>");
						}
						catch
						{
							// Clearing the builder drops the partly written drive table, which
							// would otherwise leave unclosed tags in the panel.
							driveSB.Length = 0;
						}



						// Append proessing drives to data
						sb.Append(driveSB);
					}
            
				}
				catch
				{
				}

					#endregion

			}	

			// Finally! The HTML is created, lets set it and mark it to render
			FolderDataLiteral.Text = sb.ToString();

			// IDs are hashed only after every node exists, so they are ready for the callback's
			// lookups and for IDToSelect.
			RecursiveSetNode(TV.Nodes);
		}

		public string InternalTitle
		{
			get
			{
				// A null title from the parent page is returned as an empty string.
				object o = ParentPage.InternalTitle;
				string ret = (o == null? String.Empty : (string)o);
				return ret;
			}
		}

		/// <summary>
		/// Passed to GeneratePieChart as its customisation hook for the drive charts. Colours come
		/// from the skin's HardDriveSpace chart style, falling back to white, dark red and light
		/// yellow. A transparent background in the style keeps the white default.
		/// </summary>
		public void setsidebarcharts(NChartServerControl chartcontrol, NChart chart)
		{
			EvbeDex.Web.SkinXml skin = EvbeDex.Web.SkinXml.GetSkinXml(EvbeDex.Web.WebPath.PhysicalSkinPath + Global.SelectedSkin + "/Skin.xml");
			EvbeDex.Web.SkinXml.ChartStyle chs = (EvbeDex.Web.SkinXml.ChartStyle)skin.ChartStyles["HardDriveSpace"];

			Color ForegroundColor = Color.White;
			Color color1 = Color.DarkRed;
			Color color2 = Color.FromArgb(255, 255, 140);
            
			if(chs != null)
			{
				if(chs.BackgroundColor != Color.Transparent)
					ForegroundColor = chs.BackgroundColor;

				if(chs.PointColors.Length >= 1)
					color1 = chs.PointColors[0];

				if(chs.PointColors.Length >= 2)
					color2 = chs.PointColors[1];
			}

            chartcontrol.BackColor = ForegroundColor;
			chartcontrol.Background.FillEffect.SetSolidColor(ForegroundColor);
			chart.Wall(ChartWallType.Back).FillEffect.SetSolidColor(ForegroundColor);

			// Casts the first series to a pie series, so the chart template must put a pie series
			// first.
			NPieSeries ser = (NPieSeries)chart.Series[0];
			ser.LabelMode = PieLabelMode.None;
			ser.DataLabels.Mode = DataLabelsMode.None;

			chart.LightModel.SetPredefinedScheme(LightScheme.BusinessBig);
			ser.Appearance.FillMode = AppearanceFillMode.Custom;
			// The two fill effects map to the two data rows in order, full first and empty second.
			ser.Appearance.FillEffects.Add(new NFillEffect(color1));
			ser.Appearance.FillEffects.Add(new NFillEffect(color2));

			ser.Shadow.Type = ShadowType.None;

		}

		#region Web Form Designer generated code

		/// <summary>
		/// InitializeComponent runs before base.OnInit so that the Load, PreRender and callback
		/// handlers are attached before those events can fire.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: the ASP.NET Web Form Designer requires this call.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.FolderCallback.Callback += new ComponentArt.Web.UI.CallBack.CallbackEventHandler(this.FolderCallback_Callback);
			this.Load += new System.EventHandler(this.Page_Load);
            this.PreRender += new EventHandler(FolderList_PreRender);
        }

		#endregion

        void FolderList_PreRender(object sender, EventArgs e)
        {
            // On every normal request the tree is built late, in PreRender, after other page
            // events have run.
            BuildTreeview();
        }

        private void TreeView1_PreRender(object sender, System.EventArgs e)
        {
        }

		/// <summary>
		/// Adds a "new feed" link, then the user's feeds in name order. Feeds with a null or empty
		/// name are skipped. Two feeds with the same name share one key in sl, so only the last one
		/// read is shown.
		/// </summary>
		public void LoadRSS(TreeViewNode parentNode)
		{
			#region Parent
            TreeViewNode2 newFeedNode = new TreeViewNode2();
            newFeedNode.Text = ParentPage.GlobalString("MENU_NewRSS");
            newFeedNode.FolderName = ParentPage.GlobalString("MENU_NewRSS");
			newFeedNode.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/write.gif";
			newFeedNode.NavigateUrl = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmRSS.aspx?newfeed=true&nc=true";
			parentNode.Nodes.Add(newFeedNode);

            if (Request.Url.AbsolutePath.ToLower() == (EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmRSS.aspx?newfeed=true&nc=true").ToLower())
            {
                TV.SelectedNode = newFeedNode;
            }
			#endregion

			// ht and sl are recreated here, so nodes from an earlier LoadRSS call cannot be
			// reused.
			RSSData feeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);
			ht = new Hashtable();

			// first, sort the list
			sl = new SortedList();
			foreach (RSSFeedData feed in feeds.Feeds)
			{
				if (feed.Name != null && feed.Name.Length >= 1)
				{
					sl[feed.Name] = feed;
				}
			}


			// Add nodes for each feed
			foreach (string k in sl.Keys)
			{
				RSSFeedData item = (RSSFeedData)sl[k];
				AddRSSNode(parentNode, item.Name, item.UID, parentNode, item.UID, item);
			}
		}

        /// <summary>
        /// Adds one feed, treating backslashes in its name as group levels. "News\Tech\Feed"
        /// creates or reuses a "News" node, then a "Tech" node, then adds the "Feed" leaf. Group
        /// nodes are looked up in ht by segment text alone, so a segment name seen at any depth
        /// reuses the node first made for it.
        /// </summary>
        public TreeViewNode AddRSSNode(TreeViewNode parentNode, string NodeText, string NodeID, TreeViewNode root, string UID, RSSFeedData item)
		{
			string RSSCachePath = System.IO.Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, "Config\\RSS");
			string physIconPath = System.IO.Path.Combine(RSSCachePath, string.Format("{0}.png", UID));

			int z = NodeText.IndexOf('\\');
			if (z > -1)
			{
				string part1 = NodeText.Substring(0, z);
				string remander = NodeText.Substring(z + 1);
				// Extra backslashes after the separator are dropped, so "News\\Feed" behaves like
				// "News\Feed".
				while (remander.StartsWith("\\"))
					remander = remander.Substring(1);

				string nodeKey = part1;
				if (ht[nodeKey] != null)
				{
					return AddRSSNode((TreeViewNode)ht[nodeKey], remander, NodeID, root, UID, item);
				}
				else
				{
					TreeViewNode2 node = new TreeViewNode2();
					node.Text = HttpUtility.HtmlEncode(part1);
					node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/folder.gif";
					parentNode.Nodes.Add(node);

					ht[nodeKey] = node;

					return AddRSSNode(node, remander, NodeID, root, UID, item);
				}
			}
			else
			{
				string displayString = NodeText;
				// Names longer than 25 characters are cut to 24 characters plus "...", so a
				// 30-character name shows as 27 characters.
				if (displayString.Length > 25)
					displayString = displayString.Substring(0, 24) + "...";
				displayString = HttpUtility.HtmlEncode(displayString);

                TreeViewNode2 node = new TreeViewNode2();

				RSS feedData = UserCache.RSSFeed(UID, item.Data);

				// The name is made bold when the cached feed is allowed on the left bar, has
				// items, and its first item's title differs from the one stored as LastRefreshed.
				if (feedData != null && feedData.SafeForLeftBar && feedData.Items.Length > 0 && feedData.Items[0].Title != item.LastRefreshed)
					displayString = "<b>" + displayString + "</b>";

				node.Text = displayString;



				string processingIconPath = System.IO.Path.Combine(RenbeRix.HelperClasses.ZallaLioPaths.MailProcessingPath, UID + ".png");
				System.IO.FileInfo fiPicDest = new System.IO.FileInfo(processingIconPath);

				// The feed icon is served from the processing directory. If it is missing there,
				// it is copied from Config\RSS when a non-empty source exists. A failed copy is
				// ignored, but the node still points at the processing URL.
				if (!fiPicDest.Exists)
				{
					System.IO.FileInfo fiPicSrc = new System.IO.FileInfo(physIconPath);
					if (fiPicSrc.Exists && fiPicSrc.Length > 0)
					{
						try
						{
							// Picture not in processing, but we have it
							System.IO.File.Copy(physIconPath, processingIconPath, true);
						}
						catch { }
						node.ImageUrl = string.Format("{0}MailProcessing/{1}.png", EvbeDex.Web.WebPath.VirtualAppPath, UID);
					}
					else
					{
						// No picture
						node.ImageUrl = Global.SelectedSkinVPath + "Images/Tree/globe.gif";
					}
				}
				else
				{
					// Up-date the cache time of it
					fiPicDest.LastWriteTime = DateTime.Now;

					// Use the cached picture
					node.ImageUrl = string.Format("{0}MailProcessing/{1}.png", EvbeDex.Web.WebPath.VirtualAppPath, UID);
				}


				node.NavigateUrl = string.Format("{0}Main/frmRSS.aspx?id={1}", EvbeDex.Web.WebPath.VirtualAppPath, NodeID);
				parentNode.Nodes.Add(node);
				return node;
			}
		}

		/// <summary>
		/// Depth-first search, parent before children, that returns the first node whose ID equals
		/// the given one, or null when none matches.
		/// </summary>
		private TreeViewNode RecursiveFindNode(TreeViewNodeCollection tvnc, string ID)
		{
			foreach (TreeViewNode tvn in tvnc)
			{
				if (tvn.ID == ID)
				{
					return tvn;
				}

				if (tvn.Nodes.Count > 0)
				{
					TreeViewNode node = RecursiveFindNode(tvn.Nodes, ID);
					if (node != null)
					{
						return node;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Sets each node's ID to a hash of the first 20 characters of its Text followed by its
		/// command, image and URL. Identical nodes get identical IDs. Text includes unread markup,
		/// so "Inbox" and "&lt;b&gt;Inbox&lt;/b&gt; &lt;font c" hash differently, and a folder's ID
		/// changes when it gains or loses unread mail.
		/// </summary>
		private void RecursiveSetNode(TreeViewNodeCollection tvnc)
		{
			foreach (TreeViewNode tvn in tvnc)
			{
				string realName = tvn.Text;
				if (realName.Length > 20)
				{
					realName = realName.Substring(0, 20);
				}
				string uniqueNodeID = EvbeDex.Common.TextHelper.HashString(String.Format("{3}{0}{1}{2}", tvn.ClientSideCommand, tvn.ImageUrl, tvn.NavigateUrl, realName)).ToString(); 
				tvn.ID = uniqueNodeID;

				if (tvn.Nodes.Count > 0)
				{
					RecursiveSetNode(tvn.Nodes);
				}
			}
		}

		/// <summary>
		/// Finds the node whose NavigateUrl equals the request path and query exactly, expands all
		/// its ancestors, selects it and copies its ID into IDToSelect for the client. The return
		/// ends only the current level's loop; outer levels keep scanning.
		/// </summary>
		private void RecursiveExpandNode(TreeViewNodeCollection tvnc, string url)
		{
			foreach (TreeViewNode tvn in tvnc)
			{
				if (tvn.NavigateUrl != "" && url == tvn.NavigateUrl)
				{
					TreeViewNode parent = tvn.ParentNode;
					while (parent != null)
					{
						parent.Expanded = true;
						parent = parent.ParentNode;
					}
					TV.SelectedNode = tvn;
					IDToSelect.Text = tvn.ID;
					return;
				}
				else
				{
					if (tvn.Nodes.Count > 0)
					{
						RecursiveExpandNode(tvn.Nodes, url);
					}
				}
			}
		}

		#endregion

		#region AJAX List Callbacks

		/// <summary>
		/// Handles a client refresh. It rebuilds the tree from scratch, then applies the parameter,
		/// a list of entries such as "ex=ID" separated by semicolons. "ex" expands the node with
		/// that hashed ID, and any other prefix collapses it. Entries without "=" and IDs no longer
		/// present are ignored.
		/// </summary>
		private void FolderCallback_Callback(object sender, ComponentArt.Web.UI.CallBackEventArgs e)
		{
			try
			{
				try
				{
					// Clearing first is needed because BuildTreeview only adds nodes.
					TV.Nodes.Clear();
					BuildTreeview();

					string[] split = e.Parameter.Split(';');

					foreach (string s in split)
					{
						string[] expSplit = s.Split('=');
						if (expSplit.Length >= 2)
						{
							TreeViewNode tvn = RecursiveFindNode(TV.Nodes, expSplit[1]);
							if (tvn != null)
							{
								tvn.Expanded = expSplit[0] == "ex";
							}
						}
					}
				}
				catch
				{
				}
			}
			finally
			{
				// The finally block renders even if the rebuild failed, so the client always gets
				// a response. The parts go out in page order: leading markup, tree, closing
				// markup, then the selected node's ID.
				RecursiveExpandNode(TV.Nodes, Request.Url.PathAndQuery);
				TV.ReloadTemplates();
				FolderDataLiteral.RenderControl(e.Output);
				TV.RenderControl(e.Output);
				FolderDataPostLiteral.RenderControl(e.Output);
				IDToSelect.RenderControl(e.Output);
			}
		}

		#endregion
	}
}
