/*
 * Fills a "move to" menu with the user's mail folders and, when enterprise functionality is
 * enabled, with folders shared with the user. BuildMoveMenu hides the root item and adds one item
 * for each listed folder other than drafts, through a builder that recurses into subfolders. It
 * then nests full-access shared folders under submenus built from their backslash-separated
 * friendly names, with each leaf placed alphabetically. The root item is shown again only when the
 * method runs to its end.
 */
using System;
using EvbeDex.Web.Controls;
using EvbeDex.Web;
using EvbeDex.HyperControls;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses.Sharing;

namespace RenbeRix.HelperClasses.Skinning
{
  public class MoveMenuCreator
  {
    /// <summary>
    /// Inserts before the first item whose text sorts after the name, so "Beta" added to Alpha,
    /// Gamma lands at index 1. The value packs the share ID and owner as "id*owner".
    /// </summary>
    private static void AddMoveToSharedFolderMenuItem(HyperMenuItem menu, string folderFriendlyName, string shareID, string owner)
    {
      HyperMenuItem item = new HyperMenuItem();

      // Find the index to insert the item into the menu
      // This will insert it alphabetically
      int insertIndex = menu.Items.Count;
      for (int i = 0; i < menu.Items.Count; i++)
      {
        if (menu.Items[i].Text.CompareTo(folderFriendlyName) > 0)
        {
          insertIndex = i;
          break;
        }
      }

      item.Text = folderFriendlyName;
      item.Value = shareID + "*" + owner;

      menu.Items.Insert(insertIndex, item);
    }


    private static void BuildMoveToFolderMenuItem(HyperMenuItem menu, ZallaLio.RemoteInterface.DataClasses.Folder folder, string namePrefix)
    {
      HyperMenuItem item = new HyperMenuItem();

      item.Text = namePrefix + folder.TranslatedName;
      item.Value = folder.Path;

      // On mobile browsers, parents with subfolders keep the menu open when tapped so their
      // children can be reached.
      if (BrowserHelper.IsMobileBrowser())
      {
        // Apple Hyper Menus don't have arrows, so we need to allow clicking the parent
        if (BrowserHelper.IsMobileAppleBrowser())
        {
          // If a folder has children, we cannot close the menu (thus preventing them from seeing the children)
          if (folder.m_subfolders.Count > 0)
            item.ClientSideCommand = "event.doNotCloseMenu = true;return true;";
        }
        else
          if (folder.m_subfolders.Count > 0)
            item.ClientSideCommand = @"event.doNotCloseMenu = true; return true; //var links = $(a.hmHasChildren, hmArrow);//  alert(links); alert($('hmMenuBar').find('a.hmHasChildren:contains('Inbox')).html());";
      }

      menu.Items.Add(item);

      // Children are added under this item with no name prefix.
      foreach (ZallaLio.RemoteInterface.DataClasses.Folder folderItem in folder.SubFolders)
        BuildMoveToFolderMenuItem(item, folderItem, "");
    }

    public static void BuildMoveMenu(HyperMenuItem rmi, CustomPage thePage, string folder, bool shared, ShareAccess acces)
    {
      WebHelper.Current.GetAccessToShare(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername, SharingItem.Folder, folder);

      string currentFolder = folder.Trim().ToLowerInvariant();
      rmi.Visible = false;

      // When the current folder is drafts, the method returns with the menu still hidden.
      if (!currentFolder.EqualsInvariant("drafts"))
      {
        foreach (ZallaLio.RemoteInterface.DataClasses.Folder f in RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress))
        {
          // Don't move to this folder if it is the drafts folder in any case
          if (f.Name.EqualsInvariant("drafts"))
            continue;

          BuildMoveToFolderMenuItem(rmi, f, null);
        }
      }
      else
        return;

      // Can share folders move messages to other share connections (Special case for enterprise)
      if (CustomMailPage.HasEnterpriseFunctionality)
      {
        foreach (ShareConnectorData data in RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser))
        {
          if (data.ShareType == SharingItem.Folder && data.Access == ShareAccess.Full)
          {
            // Skips only the share that is the current folder itself, meaning a shared folder is
            // being viewed with the same owner and the same item ID.
            if (shared == false || data.OwnerUsername.EqualsInvariant(WebHelper.Current.ResourceOwnerUsername) == false || currentFolder.EqualsInvariant(data.ItemID) == false)
            {
              // For "Team\Projects\Q1" this finds or creates the submenus Team and Projects, then
              // adds Q1 as the leaf.
              string[] parts = data.FriendlyName.Split(new char[] { '\\' });
              HyperMenuItem menu = rmi;
              for (int i = 0; i < parts.Length - 1; i++)
              {
                int insertIndex = menu.Items.Count;
                string subPartName = parts[i];
                HyperMenuItem subMenu = null;
                // Scanning stops at the first item with the same text, which is reused, or at the
                // first item whose lowercased text sorts after the part, which becomes the insert
                // position.
                for (int j = 0; j < menu.Items.Count; j++)
                {
                  HyperMenuItem item = menu.Items[j];
                  if (item.Text.EqualsInvariant(subPartName))
                  {
                    subMenu = item;
                    break;
                  }
                  else if (item.Text.ToLowerInvariant().CompareTo(subPartName.ToLowerInvariant()) > 0)
                  {
                    insertIndex = j;
                    break;
                  }
                }

                if (subMenu == null)
                {
                  subMenu = new HyperMenuItem();
                  subMenu.Text = subPartName;
                  menu.Items.Insert(insertIndex, subMenu);
                }

                menu = subMenu;
              }

              AddMoveToSharedFolderMenuItem(menu, parts[parts.Length - 1], data.ItemID, data.OwnerUsername);
            }
          }
        }
      }
      rmi.Visible = true;
    }
  }
}
