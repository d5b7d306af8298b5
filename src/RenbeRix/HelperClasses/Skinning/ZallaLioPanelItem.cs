/*
 * Builds "new item" submenus for shared contacts, calendars, notes and tasks, and looks up panels
 * in a JSON map of loaded panels. FillAutoKey picks one of four fill methods from a key; each one
 * stops unless enterprise functionality is on, the current user's domain allows sharing of that
 * kind, and the user has at least one full-access share connector of that type. When all three
 * hold, it clears the item's own client command and adds one entry for the user's own items plus
 * one per connector, each opening a popup form through the client function OpenNewMessage.
 * IsPanelLoaded reads PanelLoadedJson as a map from panel name to ID.
 */
namespace RenbeRix.HelperClasses.Skinning
{
    using System;
    using System.Linq;
    using ZallaLio.RemoteInterface.Sharing;
    using System.Web.Script.Serialization;
    using System.Collections.Generic;
    using EvbeDex.HyperControls;
    using EvbeDex.Web;
    using RenbeRix;
    using RenbeRix.HelperClasses.Users;

    /// <summary>
    /// Inherits from SmarterPanelItem
    /// </summary>
    public class ZallaLioPanelItem : SmarterPanelItem
    {

        /// <summary>
        /// Virtual Path
        /// </summary>
        public string VR
        {
            get
            {
                return WebPath.VirtualAppPath;
            }
        }

        /// <summary>
        /// OnInit event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// Determines if we have a panel loaded
        /// </summary>
        /// <param name="panelName">Panel name to look for</param>
        /// <param name="idLoaded">GUID of loaded condition if coming from panel name</param>
        /// <returns>Whether the panel with the given name is loaded</returns>
        protected bool IsPanelLoaded(string panelName, out string idLoaded)
        {
            // Assigned before the try so the out parameter has a value on every path; whenever
            // false is returned, including after an exception, idLoaded is null.
            idLoaded = null;
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();
                // Expects a JSON object of string keys to string values, for example {"Mail":"x1"}
                // gives loadedItems["Mail"] == "x1"; malformed JSON throws and lands in the empty
                // catch below, so the method returns false.
                Dictionary<string, string> loadedItems = jss.Deserialize<Dictionary<string, string>>(PanelLoadedJson);
                // A null result is treated the same as a map without the panel.
                if (loadedItems != null)
                {
                    if (loadedItems.ContainsKey(panelName))
                    {
                        idLoaded = loadedItems[panelName];
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Fill panel with appropriate new menu items
        /// </summary>
        /// <param name="item">Item to use as the AutoKey menu</param>
        /// <param name="autoKey">Autokey to handle</param>
        public static void FillAutoKey(HyperMenuItem item, string autoKey)
        {
            // autoKey must not be null; lowering it makes the match case-insensitive, so
            // "Contacts" and "CONTACTS" both reach FillContacts, while an unknown key leaves the
            // item unchanged.
            switch (autoKey.ToLowerInvariant())
            {
                case "notes":
                    FillNotes(item);
                    break;
                case "contacts":
                    FillContacts(item);
                    break;
                case "calendars":
                    FillCalendars(item);
                    break;
                case "tasks":
                    FillTasks(item);
                    break;
            }
        }

        /// <summary>
        /// Sets up the New menu for popping off contacts
        /// </summary>
        /// <param name="item">Item to use as the AutoKey menu</param>
    private static void FillContacts(HyperMenuItem item)
    {
      // The three checks run in order and any failure returns without touching the item, so it
      // keeps its existing ClientSideCommand and gets no children.
      if (!CustomMailPage.HasEnterpriseFunctionality)
        return;
      if (!UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedContacts)
        return;
      // Only address-book shares with Full access are kept; shares with any other access level get
      // no menu entry.
      ShareConnectorData[] array = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where<ShareConnectorData>(share => share.ShareType == SharingItem.AddressBook && share.Access == ShareAccess.Full).ToArray<ShareConnectorData>();
      if (array.Length == 0)
        return;
      // Cleared only once at least one entry is certain to be added, so the item's own command is
      // replaced by the submenu built below.
      item.ClientSideCommand = "";
      // The first entry has no user, mapped or friendlyName parameters; with a virtual path of
      // "/app/" its command opens "/app/Main/frmContact.aspx?popup=true" at 600 by 400, which
      // means the path must end with a slash.
      item.Items.Add(new HyperMenuItem()
      {
        ID = "menuNewMyContacts",
        Text = GlobalStrings.MyContacts,
        ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmContact.aspx?popup=true', 600, 400); return false;", WebPath.VirtualAppPath)
      });
      // One entry per connector, its ID built from the owner's username, so two shares from the
      // same owner give the same ID; FriendlyName is passed through escape (for example "My Book"
      // becomes "My%20Book") while OwnerUsername is inserted as it is.
      foreach (ShareConnectorData shareConnectorData in array)
        item.Items.Add(new HyperMenuItem()
        {
          ID = "menuNewContact" + shareConnectorData.OwnerUsername,
          Text = shareConnectorData.FriendlyName,
          ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmContact.aspx?user={1}&mapped=true&popup=true&friendlyName={2}', 600, 400); return false;", WebPath.VirtualAppPath, shareConnectorData.OwnerUsername, Microsoft.JScript.GlobalObject.escape(shareConnectorData.FriendlyName))
        });
    }

        /// <summary>
        /// Sets up the New menu for popping off calendars
        /// </summary>
        /// <param name="item">Item to use as the AutoKey menu</param>
    private static void FillCalendars(HyperMenuItem item)
    {
      if (!CustomMailPage.HasEnterpriseFunctionality)
        return;
      if (!UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedCalendars)
        return;
      // Same checks as FillContacts, keyed on the sharedCalendars setting and calendar shares with
      // Full access.
      ShareConnectorData[] array = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where<ShareConnectorData>(share => share.ShareType == SharingItem.Calendar && share.Access == ShareAccess.Full).ToArray<ShareConnectorData>();
      if (array.Length == 0)
        return;
      item.ClientSideCommand = "";
      item.Items.Add(new HyperMenuItem()
      {
        ID = "menuNewMyCal",
        Text = GlobalStrings.MyCalendar,
        ClientSideCommand = string.Format("OpenNewMessage('{0}Main/Calendar/frmEvent.aspx?popup=true', 800, 600); return false;", WebPath.VirtualAppPath)
      });
      // Calendar entries open the event form at 800 by 600 and add a cal parameter: the
      // connector's ItemID when it is a domain resource, otherwise the literal "default".
      foreach (ShareConnectorData shareConnectorData in array)
        item.Items.Add(new HyperMenuItem()
        {
          ID = "menuNewCal" + shareConnectorData.OwnerUsername,
          Text = shareConnectorData.FriendlyName,
          ClientSideCommand = string.Format("OpenNewMessage('{0}Main/Calendar/frmEvent.aspx?user={1}&mapped=true&popup=true&friendlyName={2}&cal={3}', 800, 600); return false;", WebPath.VirtualAppPath, shareConnectorData.OwnerUsername, Microsoft.JScript.GlobalObject.escape(shareConnectorData.FriendlyName), shareConnectorData.IsDomainResource ? shareConnectorData.ItemID : "default")
        });
    }

        /// <summary>
        /// Sets up the New menu for popping off notes
        /// </summary>
        /// <param name="item">Item to use as the AutoKey menu</param>
    private static void FillNotes(HyperMenuItem item)
    {
      if (!CustomMailPage.HasEnterpriseFunctionality)
        return;
      if (!UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedNotes)
        return;
      // Same pattern as FillContacts for notes, with IDs prefixed "menuNewNote" and the note form
      // at 600 by 400.
      ShareConnectorData[] array = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where<ShareConnectorData>(share => share.ShareType == SharingItem.Notes && share.Access == ShareAccess.Full).ToArray<ShareConnectorData>();
      if (array.Length == 0)
        return;
      item.ClientSideCommand = "";
      item.Items.Add(new HyperMenuItem()
      {
        ID = "menuNewMyNote",
        Text = GlobalStrings.MyNotes,
        ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmNote.aspx?popup=true', 600, 400); return false;", WebPath.VirtualAppPath)
      });
      foreach (ShareConnectorData shareConnectorData in array)
        item.Items.Add(new HyperMenuItem()
        {
          ID = "menuNewNote" + shareConnectorData.OwnerUsername,
          Text = shareConnectorData.FriendlyName,
          ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmNote.aspx?user={1}&mapped=true&popup=true&friendlyName={2}', 600, 400); return false;", WebPath.VirtualAppPath, shareConnectorData.OwnerUsername, Microsoft.JScript.GlobalObject.escape(shareConnectorData.FriendlyName))
        });
    }

        /// <summary>
        /// Sets up the New menu for popping off tasks
        /// </summary>
        /// <param name="item">Item to use as the AutoKey menu</param>
    private static void FillTasks(HyperMenuItem item)
    {
      if (!CustomMailPage.HasEnterpriseFunctionality)
        return;
      if (!UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedTasks)
        return;
      // Same pattern as FillContacts for tasks, with IDs prefixed "menuNewTask" and the task form
      // at 600 by 400.
      ShareConnectorData[] array = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where<ShareConnectorData>(share => share.ShareType == SharingItem.Tasks && share.Access == ShareAccess.Full).ToArray<ShareConnectorData>();
      if (array.Length == 0)
        return;
      item.ClientSideCommand = "";
      item.Items.Add(new HyperMenuItem()
      {
        ID = "menuNewMyTasks",
        Text = GlobalStrings.MyTasks,
        ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmTask.aspx?popup=true', 600, 400); return false;", WebPath.VirtualAppPath)
      });
      foreach (ShareConnectorData shareConnectorData in array)
        item.Items.Add(new HyperMenuItem()
        {
          ID = "menuNewTask" + shareConnectorData.OwnerUsername,
          Text = shareConnectorData.FriendlyName,
          ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmTask.aspx?user={1}&mapped=true&popup=true&friendlyName={2}', 600, 400); return false;", WebPath.VirtualAppPath, shareConnectorData.OwnerUsername, Microsoft.JScript.GlobalObject.escape(shareConnectorData.FriendlyName))
        });
    }

        /// <summary>
        /// Constructor for ZallaLioPanelItem
        /// </summary>
        public ZallaLioPanelItem()
        {
        }
    }
}
