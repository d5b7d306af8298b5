/*
 * Supplies a skin-driven panel item with the application's virtual path, a per-panel session key
 * and a check of which panels the client reports as loaded. It also has builders that turn a menu
 * item into a drop-down of targets for new notes, contacts, calendar events or tasks. FillAutoKey
 * picks a builder from a key. Each builder checks enterprise functionality and the domain's
 * matching sharing switch, then reads the user's full-access share connectors from UserCache. When
 * there is something to offer, it switches the item to template mode and adds an entry for the
 * user's own store plus one per share, each opening the matching form in a popup.
 */
using ZallaLio.Config;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses.Users;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace RenbeRix.HelperClasses.Misc
{
    /// <summary>
    /// Custom panel item that exposes the virtual directory for use in skin XML.
    /// </summary>
    public class ZallaLioPanelItem : SmarterPanelItem
    {
        /// <summary>
        /// Provides Virtual Directory name for use in skin XML.
        /// </summary>
        public string VR => WebPath.VirtualAppPath;

        /// <summary>
        /// This panel's key for its grid data in the session, made once and kept in the view state.
        /// </summary>
        protected string SessionKey
        {
            get
            {
                // The "n" format gives 32 hex digits without hyphens; keeping it in view state
                // lets postbacks of the same page reuse the key.
                if (ViewState["sessionKey"] == null)
                    ViewState["sessionKey"] = System.Guid.NewGuid().ToString("n");
                return (string)ViewState["sessionKey"];
            }
        }

        /// <summary>
        /// PanelLoadedJson is read as a JSON object mapping panel names to ids; a missing name,
        /// null JSON or any parse failure returns false with idLoaded left null.
        /// </summary>
        protected bool IsPanelLoaded(string panelName, out string idLoaded)
        {
            idLoaded = null;
            try
            {
                var serializer = new JavaScriptSerializer();
                var dictionary = serializer.Deserialize<Dictionary<string, string>>(PanelLoadedJson);
                if (dictionary != null && dictionary.ContainsKey(panelName))
                {
                    idLoaded = dictionary[panelName];
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Fills an auto key for the panel item
        /// </summary>
        public static void FillAutoKey(MenuItem item, string autoKey)
        {
            // A null autoKey throws here; "domains" and any unknown key leave the item unchanged.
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
                case "domains":
                    break;
            }
        }

        private static void FillContacts(MenuItem item)
        {
            if (!CustomMailPage.HasEnterpriseFunctionality) return;
            if (UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedContacts == false) return;

            // ToArray runs the filter once, so the Count and loop below see the same snapshot;
            // read-only shares are excluded.
            IEnumerable<ShareConnectorData> sharedContacts =
                UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.AddressBook && share.Access == ShareAccess.Full).ToArray();
            // With no full-access shares the item stays a plain item, without even the entry for
            // the user's own contacts.
            if (sharedContacts.Count() == 0) return;

            item.Mode = MenuItem.Modes.ItemTemplate;
            item.Items.Add(new MenuItem() { ID = "menuNewMyContacts", Text = GlobalStrings.MyContacts, ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmContact.aspx?popup=true', 600, 650); return false;", WebPath.VirtualAppPath) });
            // The menu ID uses only the owner name, so two shared sources from the same owner get
            // the same ID. The friendly name is URL-escaped because it goes
            // into the query string.
            foreach (ShareConnectorData sc in sharedContacts)
                item.Items.Add(new MenuItem() { ID = "menuNewContact" + sc.OwnerUsername, Text = sc.FriendlyName, ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmContact.aspx?user={1}&mapped=true&popup=true&friendlyName={2}', 600, 650); return false;", WebPath.VirtualAppPath, sc.OwnerUsername, System.Uri.EscapeDataString(sc.FriendlyName)) });
        }

        private static void FillCalendars(MenuItem item)
        {
            if (!CustomMailPage.HasEnterpriseFunctionality) return;
            if (UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedCalendars == false) return;

            // Only personal calendar views count here; these queries are not materialized, so
            // Count and the loops below each run the filter again.
            IEnumerable<CalendarTaskViewSettings> calViews = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar);
            IEnumerable<ShareConnectorData> sharedCalendars = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Calendar && p.Access == ShareAccess.Full);
            // One personal calendar and no full-access shared calendar leave the item unchanged,
            // because there would be nothing to choose between; two calendars, or one plus a
            // share, build the menu.
            if (calViews.Count() < 2 && (sharedCalendars == null || sharedCalendars.Count() == 0))
                return;

            item.Mode = MenuItem.Modes.ItemTemplate;

            // The default calendar sends an empty cal value, while other calendars send their UID;
            // the pipe-joined ID combines user name and UID.
            foreach (CalendarTaskViewSettings cals in calViews)
                item.Items.Add(new MenuItem() { ID = string.Format("{0}|{1}|{2}", "menuNewCal", Global.CurrentUser.UserName, cals.UID), Text = cals.FriendlyName, ClientSideCommand = string.Format("OpenNewMessage('{0}Main/Calendar/frmEvent.aspx?user={1}&popup=true&cal={2}', 800, 600); return false;", WebPath.VirtualAppPath, Global.CurrentUser.UserName, cals.IsDefault ? "" : cals.UID) });

            // Shared domain resources and non-default shared calendars pass their ItemID, and a
            // share of an owner's default calendar passes the literal "default".
            if (sharedCalendars != null)
                foreach (ShareConnectorData sc in sharedCalendars)
                    item.Items.Add(new MenuItem() { ID = string.Format("{0}|{1}|{2}", "menuNewCal", sc.OwnerUsername, sc.ItemID), Text = sc.FriendlyName, ClientSideCommand = string.Format("OpenNewMessage('{0}Main/Calendar/frmEvent.aspx?user={1}&mapped=true&popup=true&cal={2}', 800, 600); return false;", WebPath.VirtualAppPath, sc.OwnerUsername, (sc.IsDomainResource || !sc.IsDefault) ? sc.ItemID : "default") });
        }

        private static void FillNotes(MenuItem item)
        {
            if (!CustomMailPage.HasEnterpriseFunctionality) return;
            if (UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedNotes == false) return;

            // Same pattern as contacts: only full-access notes shares, taken once into an array.
            IEnumerable<ShareConnectorData> sharedNotes =
                UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.Notes && share.Access == ShareAccess.Full).ToArray();
            if (sharedNotes.Count() == 0) return;

            item.Mode = MenuItem.Modes.ItemTemplate;
            item.Items.Add(new MenuItem() { ID = "menuNewMyNote", Text = GlobalStrings.MyNotes, ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmNote.aspx?popup=true', 600, 400); return false;", WebPath.VirtualAppPath) });
            // Notes entries use the same owner-based IDs and escaped friendly names as the contact
            // entries.
            foreach (ShareConnectorData sn in sharedNotes)
                item.Items.Add(new MenuItem() { ID = "menuNewNote" + sn.OwnerUsername, Text = sn.FriendlyName, ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmNote.aspx?user={1}&mapped=true&popup=true&friendlyName={2}', 600, 400); return false;", WebPath.VirtualAppPath, sn.OwnerUsername, System.Uri.EscapeDataString(sn.FriendlyName)) });
        }

        private static void FillTasks(MenuItem item)
        {
            if (!CustomMailPage.HasEnterpriseFunctionality) return;
            if (UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedTasks == false) return;

            // Same pattern for tasks shares; without any, the item is left as it was.
            IEnumerable<ShareConnectorData> sharedTasks =
                UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == SharingItem.Tasks && share.Access == ShareAccess.Full).ToArray();
            if (sharedTasks.Count() == 0) return;

            item.Mode = MenuItem.Modes.ItemTemplate;
            item.Items.Add(new MenuItem() { ID = "menuNewMyTasks", Text = GlobalStrings.MyTasks, ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmTask.aspx?popup=true', 600, 400); return false;", WebPath.VirtualAppPath) });
            foreach (ShareConnectorData st in sharedTasks)
                item.Items.Add(new MenuItem() { ID = "menuNewTask" + st.OwnerUsername, Text = st.FriendlyName, ClientSideCommand = string.Format("OpenNewMessage('{0}Main/frmTask.aspx?user={1}&mapped=true&popup=true&friendlyName={2}', 600, 400); return false;", WebPath.VirtualAppPath, st.OwnerUsername, System.Uri.EscapeDataString(st.FriendlyName)) });
        }
    }
}
