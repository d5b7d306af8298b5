/*
 * Skins Telerik controls for pages and prepares navigation trees and menus for the current user.
 * Tree nodes and menu items carry a comma-separated "Requires" attribute, and HasPermissions
 * checks it against the user, domain settings, global mail settings and licensing to decide
 * visibility. Tree helpers rewrite node URLs into frame-navigation script, pick and expand the
 * node best matching a URL, and restore expand state kept in session under a per-tree prefix.
 * BuildMoveMenu fills a Move/Copy menu from the user's folders and owned shared folders, and the
 * editor Setup adds CSS, a dialog script and per-user spell checking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;

using EvbeDex.Web;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.HelperClasses.Skinning {
  public class PrometheusHelper : RadHelper {
    public static void Setup(RadCalendar calendar, System.Web.UI.Page thePage) {
      // The page must be a CustomPage; with any other page the "as" cast yields null and reading
      // SkinPath throws.
      string skinPath = (thePage as CustomPage).SkinPath;
      string skinImages = (thePage as CustomPage).SkinImages;
      SetupInternal(calendar, thePage, skinPath, skinImages);
    }

    public static void Setup(RadDateTimePicker dtpick, CustomPage thePage) {
      SetupInternal(dtpick, thePage.Page, thePage.SkinPath, thePage.SkinImages);
    }

    public static void Setup(RadTimePicker dtpick, CustomPage thePage) {
      SetupInternal(dtpick, thePage.Page, thePage.SkinPath, thePage.SkinImages);
    }

    public static void Setup(RadDatePicker dtpick, CustomPage thePage) {
      SetupInternal(dtpick, thePage.Page, thePage.SkinPath, thePage.SkinImages);
    }

    public static void Setup(RadTreeView tree, System.Web.UI.Page thePage) {
      // Skinning comes first, then every node at any depth is shown or hidden by its own Requires
      // attribute.
      SetupInternal(tree, thePage);
      AdjustTree(tree.Nodes, thePage);
    }

    public static void LoadSavedNodes(RadTreeView RTNC, CustomPage thePage) {
      // Only matters when ActiveSync isn't licensed; the node is kept, but its click command
      // becomes an alert that points to the license manager page.
      if (!LicensingHelper.Details.IsActiveSyncEnabled) {
        RadTreeNode node = RTNC.FindNodeByValue("ActiveSync");
        // The formatted message is passed through SanitizeForScript because it is embedded in a
        // single-quoted JavaScript string literal.
        if (node != null) node.Attributes["ClientSideCommand"] = "ShowAlertWindow('" + EvbeDex.Common.XSS.XSSHelper.SanitizeForScript(string.Format(GlobalStrings.ActiveSyncNotActivated, WebPath.VirtualAppPath + "SystemAdmin/frmLicenseManager.aspx")) + "');";
      }
    }

    public static void AdjustTree(RadTreeNodeCollection RTNC, System.Web.UI.Page thePage) {
      foreach (RadTreeNode rtn in RTNC) {
        string req = rtn.Attributes["Requires"];
        // A node with no Requires attribute gets null here, which HasPermissions treats as
        // allowed.
        rtn.Visible = HasPermissions(req);
        if (rtn.Nodes.Count > 0) {
          // Children are checked even under a hidden parent, so each node's Visible reflects only
          // its own requirement.
          AdjustTree(rtn.Nodes, thePage);
        }
      }
    }

    /// <summary>
    /// Tokens are trimmed and upper-cased ("Admin, FileStorage" becomes "ADMIN" and "FILESTORAGE")
    /// and checked in order, all of which must pass. Tokens that return directly (DECLUDE,
    /// DOMAINSETTINGS, ENABLEMESSAGERETRIEVAL, REPORTEMAIL) settle the result at once and later
    /// tokens aren't checked. Unknown or empty tokens match no case and are ignored, and null or
    /// empty req yields true.
    /// </summary>
    public static bool HasPermissions(string req) {
      UserData ud = Global.CurrentUser;
      DomainSettingsData dsd = new DomainSettingsData();
      ZallaLio.Config.GlobalMailSettingsData globalSet = UserCache.GetGlobalMailSettings(Global.CurrentUser);
      try {
        // If the domain is empty or the lookup throws, dsd stays a default-constructed
        // DomainSettingsData, so checks on it see its default values.
        if (!string.IsNullOrEmpty(ud.domain))
          dsd = UserCache.GetDomainSettings(ud, ud.domain);
      }
      catch { }
      if (req != null && req.Length > 0) {
        foreach (string s in req.Split(',')) {
          switch (s.ToUpperInvariant().Trim()) {
            case "ALLOWDOMAINSKINS":
              try {
                if (!globalSet.SysAdminSettings.allowSkinSettingForDomains)
                  return false;
              }
              catch {
                // Any exception while reading the settings, such as a missing sub-object, counts
                // as not permitted.
                return false;
              }
              break;
            case "ALLOWUSERSKINS":
              try {
                if (!dsd.allowSkinSettingForUsers)
                  return false;
              }
              catch {
                return false;
              }
              break;
            case "ADMIN":
              if (Global.CurrentAdmin != null || ud.securityFlags.IsSystemAdmin)
                break;
              return false;
            case "AUTORESPONDER":
              try {
                if (globalSet.DeliverySettings.arRestrictionLevel == ZallaLio.Config.Delivery.AutoResponseRestrictionLevel.Disabled)
                  return false;
              }
              catch {
                return false;
              }
              break;
            case "DECLUDE":
              try {
                SpamSettingsData sd = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
                // Returns rather than breaks, so with "Declude,Admin" the ADMIN check is never
                // reached.
                return (sd.spamCheckDeclude.Enabled);
              }
              catch {
                return false;
              }
            case "FREEVERSION":
              if (LicensingHelper.IsFreeKey(LicensingHelper.CurrentLicenseKey))
                break;
              return false;
            case "DOMAINFOLDERAUTOCLEAN":
              if (globalSet.AutoCleanSettings.autoCleanAllowDomainOverride) break;
              return false;
            case "DOMAINADMIN":
              if (ud.securityFlags.IsDomainAdmin || ud.securityFlags.IsSystemAdmin)
                break;
              return false;
            case "DOMAINSETTINGS":
              // True for any of the four domain options, but only when the license isn't Lite.
              if ((globalSet.SysAdminSettings.allowSkinSettingForDomains || globalSet.SysAdminSettings.allowDomainsToOverrideUrl || dsd.sharedCalendars || dsd.showListMenu) && !LicensingHelper.Details.IsLite)
                return true;
              return false;

            case "ENABLEMESSAGERETRIEVAL":
              // Either retrieval type is enough, but only if it's enabled for both the domain and
              // the user.
              return ((dsd.enablePopRetrieval && ud.enablePopRetrieval) || (dsd.enableImapRetrieval && ud.enableImapRetrieval));
            case "NOTDOMAINADMIN":
              // Inverse of DOMAINADMIN: system and domain admins are rejected.
              if (ud.securityFlags.IsDomainAdmin || ud.securityFlags.IsSystemAdmin)
                return false;
              break;
            case "SYNCPAGE":
              if (!CustomMailPage.HasEnterpriseFunctionality || !dsd.syncML) return false;
              break;
            case "ENTERPRISE":
              if (CustomMailPage.HasEnterpriseFunctionality) break;
              return false;
            case "NOTLITE":
              if (!LicensingHelper.Details.IsLite) break;
              return false;
            case "FILESTORAGE":
              if (dsd.EnableFileStorage) break;
              return false;
            case "DOMAINKEYS":
              if (dsd.enableMailSigning) break;
              return false;
            case "MAILSIGNING":
              if (dsd.enableMailSigning) break;
              return false;
            case "REPORTEMAIL":
              return (EvbeDex.Reports.ReportHelper.IsEmailEnabled());
            case "LISTMODERATOR":
              if (ud.isListModerator || ud.securityFlags.IsDomainAdmin || ud.securityFlags.IsSystemAdmin) break;
              return false;
            case "SHARING":
              if (dsd.sharedCalendars || dsd.sharedContacts || dsd.sharedFolders || dsd.sharedGlobalAddressList || dsd.sharedTasks || dsd.sharedNotes) break;
              return false;
            case "SHOWLISTMENU":
              if (dsd.showListMenu) break;
              return false;
            case "SHOWDOMAINALIASMENU":
              if (dsd.showDomainAliasMenu) break;
              return false;
            case "SHOWCONTENTFILTERMENU":
              if (dsd.showContentFilteringMenu) break;
              return false;
            case "SHOWSPAMMENU":
              if (dsd.showSpamMenu) break;
              return false;
            case "USERREPORTS":
              if (dsd.showUserReports) break;
              return false;
            case "DOMAINREPORTS":
              if (dsd.showDomainReports) break;
              return false;
            case "ADI":
              if (dsd.ActiveDirectoryIntegration) break;
              return false;
          }
        }
      }
      return true;
    }

    private static void RecursiveFindAndExpandCurrentNode(RadTreeNodeCollection nodes, EvbeDex.Web.UrlComparer uc, ref int bestScore, ref RadTreeNode bestGuess) {
      foreach (RadTreeNode node in nodes) {
        // Ties keep the node found first, because only a strictly higher score replaces the guess.
        int score = uc.Compare(node.NavigateUrl);
        if (score > bestScore) {
          bestScore = score;
          bestGuess = node;
        }
        if (node.Nodes.Count > 0) {
          RecursiveFindAndExpandCurrentNode(node.Nodes, uc, ref bestScore, ref bestGuess);
        }
      }
    }

    /// <summary>
    /// Scores every node at every depth with UrlComparer and returns the highest score with its
    /// node. The node is null when nothing scores above zero, and it is still returned when the
    /// score is too low to expand.
    /// </summary>
    public static int FindAndExpandCurrentNode(RadTreeNodeCollection nodes, string url, out RadTreeNode rtn) {
      RadTreeNode bestGuess = null;
      EvbeDex.Web.UrlComparer uc = new EvbeDex.Web.UrlComparer(url);

      int bestScore = 0;
      foreach (RadTreeNode node in nodes) {
        int score = uc.Compare(node.NavigateUrl);
        if (score > bestScore) {
          bestScore = score;
          bestGuess = node;
        }
        if (node.Nodes.Count > 0) {
          RecursiveFindAndExpandCurrentNode(node.Nodes, uc, ref bestScore, ref bestGuess);
        }
      }

      // Expansion needs a score above 20; a positive score no higher than that is still reported
      // to the caller without touching the tree.
      if (bestScore > 20) {
        Expand(bestGuess, bestGuess.ParentNode);
      }
      rtn = bestGuess;
      return bestScore;
    }

    public static void Expand(RadTreeNode node, RadTreeNode parent) {
      // Expands every ancestor from the parent up to the root, with client-side expand mode so
      // reopening needs no server round trip. The node itself is selected but not expanded.
      for (RadTreeNode rtn = parent; rtn != null; rtn = rtn.ParentNode) {
        rtn.Expanded = true;
        rtn.ExpandMode = TreeNodeExpandMode.ClientSide;
      }
      node.Selected = true;
    }

    public static void SetupURLsForFrame(RadTreeNodeCollection items) {
      foreach (RadTreeNode rtn in items) {
        if (!string.IsNullOrEmpty(rtn.NavigateUrl)) {
          // A ClientSideCommand takes priority over the URL: the node then runs that script
          // instead of navigating.
          if (!string.IsNullOrEmpty(rtn.Attributes["ClientSideCommand"])) {
            string cmd = rtn.Attributes["ClientSideCommand"].Replace("%VPath%", WebPath.VirtualAppPathNS);
            rtn.NavigateUrl = "javascript:" + cmd;
          } else if (string.IsNullOrEmpty(rtn.Target)) {
            // Without a Target, navigation goes through UpdateFrame with the made-safe URL; with a
            // Target, only %VPath% is substituted and the link opens normally.
            rtn.NavigateUrl = "javascript:UpdateFrame('" + MakeUrlSafe(rtn.NavigateUrl.Replace("%VPath%", WebPath.VirtualAppPathNS)) + "');";
          } else {
            rtn.NavigateUrl = rtn.NavigateUrl.Replace("%VPath%", WebPath.VirtualAppPathNS);
          }
        } else if (rtn.Nodes.Count > 0 && string.IsNullOrEmpty(rtn.NavigateUrl)) {
          // Parent nodes without a URL are flagged "Unsel" in their attributes.
          rtn.Attributes["Unsel"] = "true";
        }

        if (rtn.Nodes.Count > 0) {
          SetupURLsForFrame(rtn.Nodes);
        }
      }
    }

    /// <summary>
    /// Main method for the toggle re-expanding
    /// </summary>
    /// <param name="RadTV">The tree to toggle</param>
    /// <param name="session">Session state containing the toggled node state Dictionary</param>
    /// <param name="UID">Unique identifier for this page ("FolderTree", "SettingsTree", etc)</param>
    public static void PerformTreeToggle(RadTreeView RadTV, System.Web.SessionState.HttpSessionState session, string UID) {
      // One dictionary in session is shared by every tree; keys stay apart because each starts
      // with the tree's UID. It is created and stored on first use so later changes persist for
      // the session.
      Dictionary<string, bool> TreeToggleHash = session["TreeToggleState"] as Dictionary<string, bool>;
      if (TreeToggleHash == null) {
        TreeToggleHash = new Dictionary<string, bool>();
        session["TreeToggleState"] = TreeToggleHash;
      }
      RecursiveTreeToggle(RadTV.Nodes, TreeToggleHash, UID);
    }

    /// <summary>
    /// Strips out characters from the input string which will cause problems when using it as a unique node path
    /// </summary>
    public static string TreeToggleSafeify(string input) {
      // Drops spaces, *, ", ;, /, \ and ' and keeps every other character, so "My Folder/Sub"
      // becomes "MyFolderSub". Different inputs can produce the same key.
      StringBuilder build = new StringBuilder(input.Length);
      foreach (char c in input) {
        switch (c) {
          case ' ': break;
          case '*': break;
          case '"': break;
          case ';': break;
          case '/': break;
          case '\\': break;
          case '\'': break;
          default: build.Append(c); break;
        }
      }
      return build.ToString();
    }

    /// <summary>
    /// Recursively toggles nodes based on the Dictionary of toggle states
    /// </summary>
    private static void RecursiveTreeToggle(RadTreeNodeCollection col, Dictionary<string, bool> TreeToggleHash, string UID) {
      foreach (RadTreeNode rtn in col) {
        string path = rtn.Value;
        // Text is the fallback when a node has no Value.
        if (string.IsNullOrEmpty(path)) path = rtn.Text;
        // Keys build on the parent's key: with UID "FolderTree", "Inbox" gives "FolderTreeInbox"
        // and its child "Work Items" gives "FolderTreeInboxWorkItems".
        string fullpath = UID + TreeToggleSafeify(path);
        if (TreeToggleHash.ContainsKey(fullpath)) {
          rtn.Expanded = TreeToggleHash[fullpath];
          // A saved-expanded callback node is switched to client-side expansion, so it isn't
          // expanded again through a server callback.
          if (rtn.Expanded && rtn.ExpandMode == TreeNodeExpandMode.ServerSideCallBack) {
            rtn.ExpandMode = TreeNodeExpandMode.ClientSide;
          }
        }
        if (rtn.Expanded == false && rtn.ExpandMode == TreeNodeExpandMode.ServerSideCallBack) {
          // Children of collapsed callback nodes are cleared, so they aren't sent now and load
          // through the callback when expanded.
          rtn.Nodes.Clear();
        }
        // The node's key is written to its attributes before recursing; children then use it as
        // their prefix.
        rtn.Attributes["TTUID"] = fullpath;
        if (rtn.Nodes.Count > 0) {
          RecursiveTreeToggle(rtn.Nodes, TreeToggleHash, fullpath);
        }
      }
    }

    public static void Setup(RadEditor editor, CustomPage thePage, System.Web.HttpBrowserCapabilities httpBrowserCapabilities) {
      SetupInternal(editor, thePage.Page);
      if (httpBrowserCapabilities.Browser.EqualsInvariant("Opera")) {
        editor.EnableResize = true;
      }

      if (httpBrowserCapabilities.Browser.EqualsInvariant("IE") && httpBrowserCapabilities.MajorVersion <= 6) {
        // IE 6 and older get their own editor stylesheet, and all other browsers get the standard
        // one.
        CommonCssHandler.RegisterCommonCssFile(thePage, "PrometheusEditorIE6");
      } else {
        CommonCssHandler.RegisterCommonCssFile(thePage, "PrometheusEditor");
      }

      editor.DialogsScriptFile = CommonJSHandler.GetCommonJSLink(thePage, "Specific/EditorDiaglogFixer");
      // A fresh GUID in the query string makes the stylesheet URL differ on each render, so a
      // cached copy can't be reused.
      editor.CssFiles.Add(new EditorCssFile(WebPath.VirtualAppPath + "EditorStyleSheetHandler.ashx?g=" + Guid.NewGuid().ToString()));

      try {
        // Setup spell check to use per-user dictionaries and to use a supported dictionary for the user's locale
        editor.SpellCheckSettings.CustomDictionarySuffix = "-" + Global.CurrentUser.EmailAddress;

        UserMailSettingsData umd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        // An empty language setting falls back to the current UI culture, such as "de-DE". The
        // change is made only on the cached settings object.
        if (umd.dictionaryLanguage == "") {
          umd.dictionaryLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name;
        }

        // The language is kept only if its .tdf file exists under App_Data\Dictionaries; otherwise
        // en-US is used.
        if (new FileInfo(WebPath.PhysicalAppPath + "App_Data\\Dictionaries\\" + umd.dictionaryLanguage + ".tdf").Exists) {
          editor.SpellCheckSettings.DictionaryLanguage = umd.dictionaryLanguage;
        } else {
          editor.SpellCheckSettings.DictionaryLanguage = "en-US";
        }

        editor.SpellCheckSettings.DictionaryPath = "~/App_Data/Dictionaries/";
        // en-US uses the phonetic provider and every other language uses edit distance.
        if (editor.SpellCheckSettings.DictionaryLanguage == "en-US") {
          editor.SpellCheckSettings.SpellCheckProvider = SpellCheckProvider.PhoneticProvider;
        } else {
          editor.SpellCheckSettings.SpellCheckProvider = SpellCheckProvider.EditDistanceProvider;
        }
      }
      catch (Exception ex) {
        // A failure anywhere in this block is only logged, and the settings applied before it stay
        // in place.
        Utility.LogError(ex, "Unable to set spell check dictionary");
      }
    }

    public static void AdjustMenu(RadMenuItemCollection RMIC, CustomPage thePage) {
      foreach (RadMenuItem rmi in RMIC) {
        string req = rmi.Attributes["Requires"];
        string MenuID = rmi.Attributes["MenuID"];
        // Visibility uses the same token rules as the tree; the special MenuID cases below then
        // replace the link with script.
        rmi.Visible = HasPermissions(req);
        switch (MenuID) {
          case "HelpForThisPage":
            if (thePage != null)
              rmi.NavigateUrl = "javascript:BringUpHelp('" + String.Format(Utility.GetHelpURL() + "&page={0}", System.Web.HttpUtility.UrlPathEncode(thePage.GetPageID())) + "')";
            rmi.PostBack = false;
            break;
          case "HelpTopics":
            rmi.NavigateUrl = "javascript:BringUpHelp('" + Utility.GetHelpURL() + "')";
            rmi.PostBack = false;
            break;
          case "GettingStarted":
            rmi.NavigateUrl = "javascript:BringUpHelp('" + String.Format(Utility.GetHelpURL() + "&page={0}", System.Web.HttpUtility.UrlPathEncode("Getting Started")) + "')";
            // As with the other cases, PostBack is turned off so clicking runs the script instead
            // of posting back.
            rmi.PostBack = false;
            break;
          case "About":
            rmi.NavigateUrl = "javascript:BringUpAbout('" + WebPath.VirtualAppPath + "About/frmAbout.aspx')";
            rmi.PostBack = false;
            break;
          case "EvbeDexSite":
            rmi.NavigateUrl = string.Format("javascript:BringUpWindow_SSVersion('http://www.vendor.example/default.aspx?_prg={0}&_camp=1')", "SM" + Utility.VersionForHelp());
            rmi.PostBack = false;
            break;
          default: break;
        }
        if (rmi.Items.Count > 0) {
          AdjustMenu(rmi.Items, thePage);
        }
        // All attributes are removed after the item and its children have been handled, so
        // Requires and MenuID aren't kept on the item.
        rmi.Attributes.Clear();
      }
    }

    private static void AddMoveToSharedFolderMenuItem(RadMenuItem menu, string folderFriendlyName, string shareID, string owner) {
      RadMenuItem nameItem = new RadMenuItem();
      // Defaults to appending at the end. Otherwise the item goes before the first one whose text
      // sorts after it: with "Alpha" and "Gamma", "Beta" goes in at index 1.
      int insertPlace = menu.Items.Count;
      for (int i = 0; i < menu.Items.Count; i++) {
        if (menu.Items[i].Text.CompareTo(folderFriendlyName) > 0) {
          insertPlace = i;
          break;
        }
      }
      nameItem.Text = folderFriendlyName;
      // The Value holds the share ID and owner joined by "*".
      nameItem.Value = shareID + "*" + owner;
      menu.Items.Insert(insertPlace, nameItem);
    }

    private static void BuildMoveToFolderMenuItem(RadMenuItem menu, ZallaLio.RemoteInterface.DataClasses.Folder folder, string namePrefix, bool ajax) {
      RadMenuItem nameItem = new RadMenuItem();

      // Top-level calls pass a null prefix, and concatenating with null gives just the translated
      // name.
      nameItem.Text = namePrefix + folder.TranslatedName;
      nameItem.Value = folder.Path;

      if (ajax)
        nameItem.NavigateUrl = "javascript:MoveMenu('" + EvbeDex.Common.XSS.XSSHelper.SanitizeForScript(folder.Path) + "');";

      menu.Items.Add(nameItem);
      foreach (ZallaLio.RemoteInterface.DataClasses.Folder cfolder in folder.SubFolders) {
        // Subfolders are nested as children of their parent's item, in the order the folder lists
        // them.
        BuildMoveToFolderMenuItem(nameItem, cfolder, "", ajax);
      }
    }

    public static void BuildMoveMenu(RadMenuItem rmi, CustomPage thePage, string folder, bool shared, ZallaLio.RemoteInterface.Sharing.ShareAccess acces, bool Ajax) {
      ZallaLio.RemoteInterface.Sharing.ShareAccess sa = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(Global.CurrentUser, RenbeRix.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername, ZallaLio.RemoteInterface.Sharing.SharingItem.Folder, folder);
      folder.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      rmi.PostBack = false;
      // Hidden until the menu is fully built. The early return for drafts leaves it hidden.
      rmi.Visible = false;
      // Access below Owner turns the label into Copy; owners see Move.
      if (sa < ZallaLio.RemoteInterface.Sharing.ShareAccess.Owner)
        rmi.Text = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Copy");
      else
        rmi.Text = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Move");
      string onlyTranslatedFolder = folder.Trim().ToLowerInvariant();

      switch (folder.ToLowerInvariant()) {
        case "drafts":
          return;
      }

      foreach (ZallaLio.RemoteInterface.DataClasses.Folder f in RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress)) {
        switch (f.Name.ToLowerInvariant()) {
          // Only top-level folders named drafts (any case) are skipped as targets; subfolders of
          // other folders are kept.
          case "drafts":
            break;
          default:
            BuildMoveToFolderMenuItem(rmi, f, null, Ajax);
            break;
        }
      }

      if (CustomMailPage.HasEnterpriseFunctionality) {
        foreach (ZallaLio.RemoteInterface.Sharing.ShareConnectorData share in RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser)) {
          // Only folder shares with Owner access are offered as targets.
          if (share.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Folder && share.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Owner) {
            // A share is skipped only when the current folder is shared, the share has the same
            // owner, and its ItemID matches the current folder, which keeps the folder being
            // viewed out of its own list.
            if (!shared
               || !share.OwnerUsername.EqualsInvariant(RenbeRix.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername)
               || (onlyTranslatedFolder != share.ItemID.ToLowerInvariant())) {
              // A backslash-separated friendly name becomes nested submenus: "Team\Projects\Q"
              // gives "Team" > "Projects" with "Q" as the leaf.
              string[] splitTree = share.FriendlyName.Split('\\');
              RadMenuItem cMenu = rmi;
              for (int i = 0; i < splitTree.Length - 1; i++) {
                int menuInsertPlace = cMenu.Items.Count;
                string curname = splitTree[i];
                RadMenuItem nMenu = null;
                for (int m = 0; m < cMenu.Items.Count; m++) {
                  RadMenuItem mi = cMenu.Items[m];
                  // An existing submenu is reused when its text matches exactly (invariant);
                  // otherwise a new one is inserted before the first item that sorts after it,
                  // ignoring case.
                  if (mi.Text.EqualsInvariant(curname)) {
                    nMenu = mi;
                    break;
                  } else if (mi.Text.ToLowerInvariant().CompareTo(curname.ToLowerInvariant()) > 0) {
                    menuInsertPlace = m;
                    break;
                  }
                }
                if (nMenu == null) {
                  nMenu = new RadMenuItem(curname);
                  cMenu.Items.Insert(menuInsertPlace, nMenu);
                }
                cMenu = nMenu;
              }
              // The last part of the path is added as the selectable leaf, placed in sorted order
              // within its submenu.
              AddMoveToSharedFolderMenuItem(cMenu, splitTree[splitTree.Length - 1], share.ItemID, share.OwnerUsername);
            }
          }
        }
      }

      rmi.Visible = true;
    }

    public static void Setup(RadMenu menu, System.Web.UI.Page thePage) {
      SetupInternal(menu, thePage);
    }

    public static void Setup(RadPanelBar pb, System.Web.UI.Page thePage) {
      SetupInternal(pb, thePage);
    }

    public static void Setup(RadProgressArea RPA, System.Web.UI.Page thePage) {
      SetupInternal(RPA, thePage);
    }

    public static void Setup(RadComboBox rcb, System.Web.UI.Page thePage) {
      SetupInternal(rcb, thePage);
    }

    public static void Setup(RadWindowManager window, System.Web.UI.Page thePage) {
      SetupInternal(window, thePage);
    }

    public static void Setup(RadSplitter splitter, System.Web.UI.Page thePage) {
      SetupInternal(splitter, thePage);
    }

    public static void Setup(RadTabStrip RTS, Telerik.Web.UI.RadMultiPage MP1, System.Web.UI.Page thePage) {
      // The multipage is passed along with the tab strip so both are skinned together.
      SetupInternal(RTS, MP1, thePage);
    }

  }

}
