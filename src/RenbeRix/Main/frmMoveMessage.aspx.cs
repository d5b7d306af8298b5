/*
 * Popup showing the current user's folder tree as targets for moving a message. The Inbox is added
 * as soon as it is met, and the remaining top-level folders follow sorted by name. Subfolders are
 * added recursively, also sorted by name. When enterprise functionality and domain shared folders
 * are both enabled, shared folder connectors are merged into the tree. Their parents are found or
 * created from their backslash-separated friendly names. _folderMap maps lowercased paths to nodes
 * so those parents can be looked up. OK returns the hidden-field selection through ReturnData.
 */
using System;
using System.Linq;

using System.Collections.Generic;

using System.Web;
using System.Web.UI;



using ZallaLio.Config;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.Sharing;

using EvbeDex.Web.WebControls;
using EvbeDex.Web.WebControls.Configuration;
using EvbeDex.Web;
using EvbeDex.HyperControls;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;

using RenbeRix.UserControls;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
	public class frmMoveMessage : CustomPage
	{
        private Dictionary<String, HyperTreeViewNode> _folderMap;

        protected System.Web.UI.WebControls.HiddenField selectedFolder;
        protected EvbeDex.HyperControls.HyperTreeView treeFolders;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClose;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnOK;

        protected override void OnInit(EventArgs e)
        {
            btnOK.Click += btnOK_Click;
            
            base.OnInit(e);
        }
        
		protected void Page_Load(object sender, EventArgs e)
		{
            Title = GlobalStrings.Move;

            // Must run first: it creates _folderMap and fills it with the user's own folders,
            // which shared folders rely on to find their parents.
            AddFoldersRecursive();
            
            ZallaLio.RemoteInterface.DataClasses.DomainSettingsData domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            // Shared folders are added only when both conditions hold.
            if (CustomMailPage.HasEnterpriseFunctionality && domainSettings.SharedFolders)
            {
                RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser)
                    .Where(scd => scd.ShareType == SharingItem.Folder)
                    .Each(AddSharedFolder);
            }
        }
        
		void btnOK_Click(object sender, EventArgs e)
		{
            string cmd = String.Format("ReturnData('{0}');", selectedFolder.Value.Trim().SanitizeForScript());

            ScriptManager.RegisterStartupScript(this, GetType(), "getFolder", cmd + " ClosePopup();", true);
		}
		
		void AddSharedFolder(ShareConnectorData folder)
		{
            string name;
		    // The "sh" prefix keeps shared span ids apart from the "fl" ids given to the user's
		    // own folders.
		    string hash = GenerateHash(folder);
            EvbeDex.HyperControls.HyperTreeViewNodeCollection parentNodes;

		    // Yields the collection to insert into and the last path segment, which is used as the
		    // display name.
		    FindOrCreateParentNode(folder.FriendlyName, out parentNodes, out name);

		    var node = CreateNode(string.Format("<span id='{0}'>{1}</span>", hash, HttpUtility.HtmlEncode(name)));
            
            // if folder is a shared folder and we have owner access then add owner name to value
            if (folder.Access == ShareAccess.Owner)
                node.Attributes["folder"] = folder.ItemID + "*" + folder.OwnerUsername;

            node.Attributes["name"] = name;

		    bool folderInserted = false;

            // The scan starts at index 2, so the first two nodes are never displaced. The node
            // goes before the first later node whose "name" sorts after it. For [A, B, Alpha, Zed]
            // and "Beta", Alpha is passed over and the node is inserted at index 3, before Zed.
            for (int i = 2; i < parentNodes.Count; i++ )
            {
                if (parentNodes[i].Attributes.ContainsKey("name")
                    && parentNodes[i].Attributes["name"] != null
                    && parentNodes[i].Attributes["name"].CompareTo(name) > 0)
                {
                    folderInserted = true;
                    parentNodes.Insert(i, node);
                    break;
                }
            }

            if (!folderInserted)
                parentNodes.Add(node);

		    // Keyed by the lowercased friendly name, so later shared folders can nest under this
		    // one.
		    _folderMap[folder.FriendlyName.ToLowerInvariant()] = node;
		}
		
		void AddFoldersRecursive()
		{
            // Each folder named Inbox is added immediately; the others are collected and added
            // afterwards in name order.
            var folders = RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            var dirtyFolders = new List<Folder>();
		    
            _folderMap = new Dictionary<string, HyperTreeViewNode>();

            foreach (var folder in folders)
            {
                if (folder.Name.EqualsInvariant("Inbox"))
                {
                    AddFoldersRecursive(treeFolders.Nodes, folder);
                    continue;
                }

                dirtyFolders.Add(folder);
            }

            dirtyFolders
                .OrderBy(f => f.Name)
                .Each(f => AddFoldersRecursive(treeFolders.Nodes, f));
		}

		void AddFoldersRecursive(HyperTreeViewNodeCollection nodes, Folder folder)
		{
            string translatedName = folder.TranslatedName;
            string text = string.Format("<span id='{0}'>{1}</span>", GenerateHash(folder), HttpUtility.HtmlEncode(translatedName));

            var folderNode = CreateNode(text);
			
            folderNode.Value = folder.Path; 
            // The "folder" attribute capitalizes the path's first character, while Value keeps the
            // path unchanged.
            folderNode.Attributes["folder"] = char.ToUpper(folder.Path[0]) + folder.Path.Substring(1);
            folderNode.Attributes["name"] = folder.TranslatedName;

            // Add new node to the nodes collection
            nodes.Add(folderNode);

            // Add our new node to the map
		    _folderMap[folder.Path.ToLowerInvariant()] = folderNode;
            
            // Select the default folder
            if (IsSystemFolder(folder) && folder.Path.EqualsInvariant("inbox"))
                folderNode.Selected = true;
            
            // Subfolders are added under this node in name order, and the recursion repeats for
            // each level.
            if (folder.SubFolders.Length != 0)
            {
                folder.SubFolders
                    .OrderBy(f => f.Name)
                    .Each(f => AddFoldersRecursive(folderNode.Nodes, f));
            }
        }
        
        HyperTreeViewNode CreateNode(string text)
        {
            return new HyperTreeViewNode
                       {
                           Text = text,
                           ClientSideCommand = "return false;"
                       };
        }

		/// <summary>
		/// Hashes the lowercased path so that paths differing only in case get the same span id.
		/// </summary>
		string GenerateHash(Folder folder)
		{
            return "fl" + TextHelper.HashString(folder.Path.ToLowerInvariant());
		}

        string GenerateHash(ShareConnectorData folder)
        {
            return "sh" + TextHelper.HashString(folder.FriendlyName.ToLowerInvariant());
        }

		bool IsSystemFolder(Folder folder)
		{
            return folder.Path.EqualsAnyInvariant("inbox", "deleted items", "sent items", "drafts", "junk e-mail");
		}

		void FindOrCreateParentNode(string path, out HyperTreeViewNodeCollection collection, out string name)
        {
            // For "Team\Projects\Q1", name becomes "Q1" and the parent path "Team\Projects". If
            // that path is not mapped, the method recurses on it and repeats the split. The root
            // collection is returned once no backslash remains.
            int index = path.LastIndexOf('\\');
            if (index == -1)
            {
                collection = treeFolders.Nodes;
                name = path;
                return;
            }

            name = path.Substring(index + 1);
            string parentPath = path.Substring(0, index);
            if (_folderMap.ContainsKey(parentPath.ToLowerInvariant()))
            {
                collection = _folderMap[parentPath.ToLowerInvariant()].Nodes;
                return;
            }

            HyperTreeViewNodeCollection grandParentNode;
            string grandParentName;
            FindOrCreateParentNode(parentPath, out grandParentNode, out grandParentName);
            
            // A created parent holds only its encoded name, with no "folder" or "name" attribute.
            // It is mapped so that siblings reuse it.
            var parentNode = CreateNode(HttpUtility.HtmlEncode(grandParentName));
            grandParentNode.Add(parentNode);
            _folderMap[parentPath.ToLowerInvariant()] = parentNode;
            collection = parentNode.Nodes;
        }
    }
}
