/*
 * Drives a contacts panel whose grid lists contacts from the user's own address book, from shared
 * address books and, in one mode, from the domain's global address list (GAL). Every piece of view
 * state is held in one ContactsMetaData object kept in session: sort, search text, category, the
 * enabled sources and GAL mode. Each handler fetches that object through GetContactsMetaData,
 * changes it, and then calls GenerateGrid to rebuild the columns and load a window of rows.
 * Page_Load runs LoadSources to fill the source menu before the first grid build, and OnPreRender
 * copies the metadata back into the checked state of the menus. Delete, e-mail and export act on
 * checked row values, which are either a bare contact guid or "owner|guid".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using ZallaLio.Config;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.BrowsableWindows;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Contacts;
using RenbeRix.HelperClasses.GridColumn;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using EvbeDex.Common.XSS;
using MenuClickedEventArgs = EvbeDex.Web.WebControls.MenuClickedEventArgs;

namespace RenbeRix.UserControls.PanelBarTemplates
{
    /// <summary>
    /// SessionKey, IsPanelLoaded and GlobalString are used unqualified and come from the base panel
    /// class. The data members are static and take a session key, so grid rows can be rebuilt from
    /// session state alone, with no control instance.
    /// </summary>
    public class ContactsView : ZallaLioPanelItem
    {
        /// <summary>
        /// Control fields whose names match markup IDs, so ASP.NET assigns them when it parses the
        /// user control.
        /// </summary>
        protected MenuBar menuContactsSourceTitle;
        protected MenuItem menuContactsSource;
        protected System.Web.UI.WebControls.Label lblCount;
        protected MenuBar menuContacts;
        protected MenuItem btnNew;
        protected MenuItem btnDelete;
        protected MenuItem menuContactsActions;
        protected MenuItem menuSelectAll;
        protected MenuItem menuDelete;
        protected MenuItem menuEmailSelected;
        protected MenuItem menuSendVCards;
        protected MenuItem menuAddToOutlook;
        protected MenuItem menuImportExport;
        protected MenuItem menuImport;
        protected MenuItem menuExport;
        protected MenuItem menuExportAll;
        protected MenuItem menuExportCSV;
        protected MenuItem menuExportCSVAll;
        protected MenuItem menuContactsViews;
        protected MenuItem menuFilter;
        protected MenuItem menuContactsFilterCategory;
        protected MenuItem menuFilterSep;
        protected MenuItem menuContactsFilterClear;
        protected MenuItem menuSort;
        protected MenuItem menuAsc;
        protected MenuItem menuDesc;
        protected MenuItem menuSortSep;
        protected MenuItem menuName;
        protected MenuItem menuEmail;
        protected MenuItem menuCompany;
        protected MenuItem menuViewSep;
        protected MenuItem menuVisibleFields;
        protected MenuItem menuOverlay;
        protected MenuContext contextContacts;
        protected SearchBar searchBarContacts;
        protected System.Web.UI.WebControls.LinkButton lnkFilter;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ShareInfo;
        /// <summary>
        /// Holds the category picked on the client. Handlers copy its Value into metadata.Category
        /// before a rebuild so the filter survives the postback.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hfCatFilter;
        /// <summary>
        /// CheckedRows yields a bare contact guid for rows the current user owns. For rows from
        /// another owner it yields "owner|guid", and the delete and e-mail code splits that on '|'.
        /// </summary>
        protected SuperHyperGrid grdContacts;
        protected EvbeDex.Web.Controls.ScriptBlock ScriptBlock1;

        public string ResourceOwner
        {
            get { return Global.CurrentUser.EmailAddress; }
        }

        /// <summary>
        /// Example: if Page.Theme is "Blue", the result is WebPath.VirtualSkinPath followed by
        /// "Blue/". The value is copied into metadata.SkinPath whenever the grid's view is reset.
        /// </summary>
        public string SkinPath
        {
            get
            {
                return WebPath.VirtualSkinPath + Page.Theme + "/";
            }
        }

        public string SelectOneItem
        {
            get { return GlobalStrings.NoItemSelected; }
        }

        public string NoMultipleItems
        {
            get { return GlobalStrings.EditErrorText; }
        }

        /// <summary>
        /// The handlers are attached before base.OnInit so they exist before postback events are
        /// raised. GetUidsFunc gives the grid a way to turn a start/end pair of guids, or an "all"
        /// flag, into row guids.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            grdContacts.GetUidsFunc = GetUids;
            searchBarContacts.DoSearch += btnFilter_Click;
            lnkFilter.Click += btnRefresh_Click;
            searchBarContacts.ClearSearch += btnClear_Click;
            menuContacts.Clicked += menuContacts_Clicked;
            menuContactsSourceTitle.Clicked += menuContactsSourceTitle_Clicked;
            btnDelete.Click += btnDelete_Click;
            base.OnInit(e);
        }

        /// <summary>
        /// Opens the contact form at 800x700. btnNew is given the NewContactUrl property instead,
        /// which uses a height of 725.
        /// </summary>
        public string GetNewContactUrl()
        {
            return string.Format("javascript:parent.OpenNewMessage('{0}Main/frmContact.aspx', 800, 700);", WebPath.VirtualAppPath);
        }

        #region Private Methods
        /// <summary>
        /// Loads the whole list by passing 0 and Int32.MaxValue. GetGridDataSource clamps the end
        /// to the contact count, so the guids follow the same filter and sort order as the grid the
        /// user sees.
        /// </summary>
        private List<string> GetUids(string start, string end, bool all)
        {
            int virtualCount;
            long lastUpdate;
            List<string> allGuids = GetGridDataSource(SessionKey, out virtualCount, out lastUpdate, 0, Int32.MaxValue).Select(n => n.Guid).ToList();

            if (all)
                return allGuids;

            int startIndex = allGuids.IndexOf(start);
            int endIndex = allGuids.IndexOf(end);
            if (startIndex == -1 || endIndex == -1 || startIndex > endIndex)
                return new List<string>();

            // The range includes the row whose guid is end. Example: with guids [a,b,c,d],
            // start "b" and end "d" give [b,c,d]. Either guid missing, or start after end, gives
            // an empty list.
            return allGuids.GetRange(startIndex, endIndex - startIndex + 1);
        }

        /// <summary>
        /// On licences without enterprise functionality the button is only hidden. Its client
        /// command is still set in both cases.
        /// </summary>
        private void SetupOutlookButton()
        {
            if (!LicensingHelper.Details.HasEnterpriseFunctionality)
                menuAddToOutlook.Visible = false;

            menuAddToOutlook.ClientSideCommand = "javacript: OpenPopup('contacts')";
        }

        /// <summary>
        /// Splits the checked rows into owner-tagged guids and bare guids, then deletes each group
        /// where access allows. It reports failures and rebuilds the grid with the checked rows
        /// cleared.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Where is deferred, so each FirstOrDefault below runs the AddressBook filter again
            // over the collection returned here.
            IEnumerable<ShareConnectorData> databaseShares = UserCache.GetUsersShareConnectors(Global.CurrentUser)
                .Where(p => p.ShareType == SharingItem.AddressBook);
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            // The category comes from the hidden field so that the rebuild at the end keeps the
            // filter.
            metadata.Category = hfCatFilter.Value;

            //Parse out which contacts to delete
            Dictionary<string, List<string>> selCategoryEmails = new Dictionary<string, List<string>>();
            List<string> selEmails = new List<string>();
            // Example: checked ["bob|g1", "bob|g2", "g3"] gives selCategoryEmails {bob: [g1, g2]}
            // and selEmails [g3].
            foreach (string val in grdContacts.CheckedRows)
            {
                if (val.IndexOf('|') > -1) //User guid|Contact guid
                {
                    string username = val.Split('|')[0];
                    string guid = val.Split('|')[1];
                    if (!selCategoryEmails.ContainsKey(username))
                        selCategoryEmails.Add(username, new List<string>());

                    selCategoryEmails[username].Add(guid);
                }
                else //Contact guid
                {
                    selEmails.Add(val);
                }
            }

            //gets number of contacts being deleted
            int selCount = selEmails.Count;
            foreach (KeyValuePair<string, List<string>> kvp in selCategoryEmails)
            {
                foreach (string guid in kvp.Value)
                {
                    selCount++;
                }
            }

            //Stores number of contacts actually deleted
            int numDeleted = 0;
            ///////DELETION LOGIC///////
            foreach (KeyValuePair<string, List<string>> kvp in selCategoryEmails)
            {
                // An empty owner name is skipped, so its guids count as asked for but never as
                // deleted.
                if (!String.IsNullOrEmpty(kvp.Key))
                {
                    ShareConnectorData share = databaseShares.FirstOrDefault(p => p.OwnerUsername == kvp.Key);
                    // When the owner has an address book share connector, that share must grant
                    // Full access. Without a connector, only the current user's own name passes.
                    if (share != null ? share.Access >= ShareAccess.Full : kvp.Key.EqualsInvariant(Global.CurrentUser.UserName))
                    {
                        string user = kvp.Key + "@" + Global.CurrentUser.Domain;
                        // The remote notification is sent once per owner before any delete. The
                        // address book is then saved once after all of that owner's guids are
                        // removed.
                        RemoteWrapper.OnDeletedContacts(Global.CurrentUser, user, kvp.Value);
                        AddressBook ab = WebHelper.Current.GetUserAddressBook(kvp.Key);
                        foreach (string guid in kvp.Value)
                        {
                            ab.DeleteContact(guid);
                            // numDeleted counts every guid passed to DeleteContact. The call's
                            // outcome is not checked here.
                            numDeleted++;
                        }
                        ab.Save();
                    }
                }
            }

            //Explicitly selected emails
            if (selEmails.Count > 0)
            {
                //MY CONTACTS
                foreach (KeyValuePair<string, bool> kvp in metadata.Accounts)
                {
                    if (!String.IsNullOrEmpty(kvp.Key))
                    {
                        ShareConnectorData share = databaseShares.FirstOrDefault(p => p.OwnerUsername == kvp.Key);
                        // The same access rule as for owner-tagged rows. Accounts switched off
                        // still enter this loop, but GetContactsForUser returns no contacts for
                        // them, so nothing matches.
                        if (share != null ? share.Access >= ShareAccess.Full : kvp.Key.EqualsInvariant(Global.CurrentUser.UserName))
                        {
                            AddressBook ab = WebHelper.Current.GetUserAddressBook(kvp.Key);
                            List<string> emails = new List<string>(selEmails);
                            // Keeps only the selected guids that belong to this account. Example:
                            // selEmails [g3, g4] where the account shows g3 gives emails [g3].
                            emails = emails.Intersect(GetContactsForUser(metadata).Where(p => p.Account.EqualsInvariant(kvp.Key)).Select(p => p.Guid)).ToList();

                            if (emails.Count > 0)
                                RemoteWrapper.OnDeletedContacts(Global.CurrentUser, kvp.Key + "@" + Global.CurrentUser.Domain, emails);

                            foreach (string guid in emails)
                            {
                                ab.DeleteContact(guid);
                                numDeleted++;
                            }

                            if (emails.Count > 0)
                                ab.Save();

                            //Remove the ones deleted in this account.
                            selEmails = selEmails.Except(emails).ToList();
                            if (selEmails.Count == 0)
                                break;
                        }
                    }
                }
            }

            // No alert is shown when nothing was selected. Example: 5 selected and 3 deleted
            // formats the partial message with 3 and 2. 0 deleted shows the generic failure text.
            if (selCount > 0)
            {
                if (numDeleted == 0)
                {
                    //Show message stating no contacts were deleted
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ErrorDeleting", "ShowAlertWindow('" + XSSHelper.SanitizeForScript(GlobalStrings.GenericDeleteAllFailed) + "');", true);
                }
                else if (numDeleted != selCount)
                {
                    //Show message stating they were only partially deleted
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ErrorDeleting", "ShowAlertWindow('" + string.Format(GlobalStrings.GenericDeleteSomeFailed, numDeleted, (selCount - numDeleted)) + "');", true);
                }
            }

            // When at least as many rows were checked as the view holds, the view returns to its
            // defaults: no category, empty search, ascending sort, and DisplayName if no sort type
            // is set. The client's DeSelectAll runs after 200 ms.
            if (grdContacts.CheckedRows.Count >= grdContacts.TotalRows)
            {
                metadata.Category = "";
                metadata.SkinPath = SkinPath;
                if (metadata.SortType.IsNullOrEmpty())
                    metadata.SortType = "DisplayName";
                metadata.SortAscending = true;
                metadata.SearchString = "";
                searchBarContacts.TextBox.Text = metadata.SearchString;

                ScriptManager.RegisterStartupScript(Page, GetType(), "DeSelect", "setTimeout(DeSelectAll, 200);", true);
            }

            grdContacts.ClearInternalCheckedRows();
            GenerateGrid(grdContacts, false, SessionKey);
            lblCount.Text = grdContacts.TotalRows.ToString();
        }

        /// <summary>
        /// The search text is cleared in both the metadata and the box before the rebuild. The
        /// category from the hidden field is stored only after GenerateGrid, so this rebuild uses
        /// the category already in the metadata.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            searchBarContacts.TextBox.Text = metadata.SearchString = "";
            grdContacts.ClearInternalCheckedRows();
            GenerateGrid(grdContacts, false, SessionKey);
            lblCount.Text = grdContacts.TotalRows.ToString();
            metadata.Category = hfCatFilter.Value;
        }

        /// <summary>
        /// Re-reads the category and rebuilds. Unlike the filter and clear handlers, it keeps the
        /// checked rows.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            metadata.Category = hfCatFilter.Value;
            grdContacts.UseAutoFocus = false;
            GenerateGrid(grdContacts, false, SessionKey);
            lblCount.Text = grdContacts.TotalRows.ToString();
        }

        /// <summary>
        /// Checked rows are cleared because the new search text can change which rows exist.
        /// </summary>
        private void btnFilter_Click(object sender, EventArgs e)
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            metadata.Category = hfCatFilter.Value;
            metadata.SearchString = searchBarContacts.TextBox.Text;
            grdContacts.UseAutoFocus = false;
            grdContacts.ClearInternalCheckedRows();
            GenerateGrid(grdContacts, false, SessionKey);
            lblCount.Text = grdContacts.TotalRows.ToString();
        }

        /// <summary>
        /// Toggles one source. With overlay off, the other sources are switched off so only one
        /// stays shown. The category is reset and the grid rebuilt, and the menus are refreshed
        /// because GAL mode changes which actions are allowed.
        /// </summary>
        private void menuContactsSourceTitle_Clicked(object sender, MenuClickedEventArgs args)
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            UpdateSource(args.ClickedItem.Value, metadata);
            if (!metadata.OverlayContacts)
                RemoveOverlays();
            metadata.Category = "";
            grdContacts.ClearInternalCheckedRows();
            GenerateGrid(grdContacts, false, SessionKey);
            lblCount.Text = grdContacts.TotalRows.ToString();
            btnNew.NavigateUrl = NewContactUrl;
            CreateActionsMenu();
            HideMenuItems();
        }

        /// <summary>
        /// Key "" stands for the GAL. Example: with {me: true, bob: false, "": false}, clicking ""
        /// gives "" true, UseGAL true and me false. Clicking bob next gives bob true,
        /// LastClickedItem bob, UseGAL false and "" false.
        /// </summary>
        private static void UpdateSource(string key, ContactsMetaData metadata)
        {
            if (metadata.Accounts.ContainsKey(key))
            {
                // LastClickedItem is set only when a source is switched on, never when it is
                // switched off.
                metadata.Accounts[key] = !metadata.Accounts[key];
                if (metadata.Accounts[key])
                    metadata.LastClickedItem = key;

                if (key.IsNullOrEmpty() && metadata.Accounts[""])
                {
                    metadata.UseGAL = true;
                    foreach (string account in metadata.Accounts.Keys.ToList())
                    {
                        if (!account.IsNullOrEmpty())
                            metadata.Accounts[account] = false;
                    }
                }
                else if (metadata.UseGAL)
                {
                    metadata.UseGAL = false;
                    metadata.Accounts[""] = false;
                }
            }

            //Update the settings when a user checks/unchecks their own contacts or another user's contacts
            if (key.EqualsInvariant(Global.CurrentUser.UserName))
            {
                //Have to update the config object then do a save since they are stored on different levels.
                UserMailSettingsData umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                // For the user's own contacts, the flag lives on the default entry of type
                // ShareType.Calendar in ViewSettings, the same entry LoadSources reads.
                var settings = umsd.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ShareType.Calendar && p.IsDefault);
                if (settings != null)
                {
                    if (settings.ShowInContacts != metadata.Accounts[key])
                    {
                        settings.ShowInContacts = metadata.Accounts[key];
                        RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
                    }
                }
            }
            else if (!key.IsNullOrEmpty())
            {
                // For another user's key, the flag lives on the address book share. ConnectToShare
                // is how the changed flag is sent back.
                var share = RemoteWrapper.GetAvailableShare(Global.CurrentUser, key, SharingItem.AddressBook, "AddressBook_");
                if (share != null)
                {
                    if (share.ShowInContacts != metadata.Accounts[key])
                    {
                        share.ShowInContacts = metadata.Accounts[key];
                        RemoteWrapper.ConnectToShare(Global.CurrentUser, share);
                    }
                }
            }
            else
            {
                //Check local and shared
                UserMailSettingsData umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                var settings = umsd.CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ShareType.Calendar && p.IsDefault);
                if (settings != null)
                {
                    if (settings.ShowInContacts)
                    {
                        settings.ShowInContacts = false;
                        RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
                    }
                }

                foreach (ShareConnectorData share in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.AddressBook))
                {
                    if (share.ShowInContacts)
                    {
                        share.ShowInContacts = false;
                        RemoteWrapper.ConnectToShare(Global.CurrentUser, share);
                    }
                }
            }
        }

        /// <summary>
        /// The metadata call only makes sure the session object exists, and its result is
        /// discarded. The upload window opens as a 700x425 modal aimed at the current user's book,
        /// and auto-select is turned off so the grid does not jump to a row meanwhile.
        /// </summary>
        private void SetupImport()
        {
            GetContactsMetaData(SessionKey);
            string url = WebPath.VirtualAppPath + "Main/frmUploadContacts.aspx?dest=user&user=" + Global.CurrentUser.UserName + "&mapped=true";
            grdContacts.UseAutoSelect = false;
            ScriptManager.RegisterStartupScript(this, GetType(), "importModal", string.Format("SpawnHyperWindow('{0}', 700, 425);",
                 url), true);
        }

        /// <summary>
        /// Looks up each checked row's guid in the current source list: the GAL in GAL mode,
        /// otherwise the enabled user and share books. Guids with no matching contact are dropped.
        /// The compose window receives only a cache id.
        /// </summary>
        private void NewMessageWithVCard()
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            List<ContactData> selContacts = new List<ContactData>();
            List<ContactData> allContacts = metadata.UseGAL ? GetContactsForGAL(metadata) : GetContactsForUser(metadata);
            List<string> emails = new List<string>();
            foreach (string val in grdContacts.CheckedRows)
            {
                string guid = val;
                if (val.IndexOf('|') > -1)  //If there is a |, then it is likely a multi-checkbox pipe delimited value: User|Guid
                    guid = val.Split('|')[1];

                // The guid is compared here with ==. NewMessage lowercases both sides before
                // comparing.
                ContactData cd = allContacts.FirstOrDefault(p => p.Guid == guid);
                if (cd != null)
                    selContacts.Add(cd);
            }

            // Format "n" gives 32 hex digits with no hyphens, so the id goes into the query string
            // as it is.
            string id = Guid.NewGuid().ToString("n");
            // DateTime.MaxValue is Cache.NoAbsoluteExpiration, so only the 15-minute sliding
            // expiry applies. The entry stays while it keeps being read within 15 minutes of the
            // last read.
            System.Web.HttpContext.Current.Cache.Insert(
                "--ContactListData" + id,
                selContacts,
                null, DateTime.MaxValue,
                TimeSpan.FromMinutes(15));

            string url = string.Format("frmCompose.aspx?cardguid={0}", id);
            ScriptManager.RegisterStartupScript(Page, GetType(), "PopupNewMsg", "setTimeout(function(){parent.OpenNewMessage('" + WebPath.VirtualAppPath + "Main/" + XSSHelper.SanitizeForScript(url) + "', 800, 600);}, 1); ", true);
        }

        private void NewMessage()
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            ContactData[] allContacts = new ContactData[0];

            if (metadata.UseGAL)
                allContacts = GetContactsForGAL(metadata).ToArray();
            else
                allContacts = GetContactsForUser(metadata).ToArray();

            // Removes any "owner|" prefix and lowercases. Example: ["bob|G1", "g2"] gives ["g1",
            // "g2"].
            string[] guidsLow = grdContacts.CheckedRows.Select(c => (c.IndexOf('|') > -1 ? c.Split('|')[1] : c).ToLowerInvariant()).ToArray();

            string[] fullEmails = allContacts.Where(c => guidsLow.Contains(c.Guid.ToLowerInvariant())).Select(c => c.NameAndEmail).ToArray();
            // The NameAndEmail strings of the matched contacts, in source-list order, joined with
            // "; ". This recipient string is cached and passed to compose as toguid.
            string selEmails = String.Join("; ", fullEmails);

            string id = Guid.NewGuid().ToString("n");
            System.Web.HttpContext.Current.Cache.Insert(
                "--ContactListData" + id,
                selEmails,
                null, DateTime.MaxValue,
                TimeSpan.FromMinutes(15));

            string url = string.Format("frmCompose.aspx?toguid={0}", id);
            ScriptManager.RegisterStartupScript(Page, GetType(), "PopupNewMsg", "setTimeout(function(){parent.OpenNewMessage('" + WebPath.VirtualAppPath + "Main/" + XSSHelper.SanitizeForScript(url) + "', 800, 600);}, 1); ", true);
        }

        /// <summary>
        /// The item value is lowercased before the switch. Sort, category and overlay cases only
        /// change the metadata. Import, export and e-mail cases register client script. In every
        /// case, including values no case matches, the grid is rebuilt afterwards.
        /// </summary>
        private void menuContacts_Clicked(object sender, MenuClickedEventArgs args)
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            metadata.Category = hfCatFilter.Value;

            switch (args.ClickedItem.Value.ToLowerInvariant())
            {
                case "sortasc":
                    metadata.SortAscending = true;
                    break;
                case "sortdesc":
                    metadata.SortAscending = false;
                    break;
                case "sortdisplayname":
                    // SortType is stored in lower case here, while the defaults elsewhere use
                    // "DisplayName". OnPreRender lowercases it before choosing the checked menu
                    // item.
                    metadata.SortType = "displayname";
                    break;
                case "sortemail":
                    metadata.SortType = "email";
                    break;
                case "sortcompany":
                    metadata.SortType = "company";
                    break;
                case "allcategories":
                    metadata.Category = "";
                    break;
                case "nocategories":
                    // A marker value that GetContactsForUser takes to mean "only contacts with no
                    // categories", instead of a category name.
                    metadata.Category = "@@NOCATEGORY@@";
                    break;
                case "import":
                    SetupImport();
                    break;
                case "export":
                    Export();
                    break;
                case "exportall":
                    ExportAll();
                    break;
                case "exportcsv":
                    ExportCSV();
                    break;
                case "sendvcards":
                    NewMessageWithVCard();
                    break;
                case "exportcsvall":
                    ExportCSVAll();
                    break;
                case "emailselected":
                    NewMessage();
                    break;
                case "clear":
                    // The hidden field is emptied as well, because the other handlers copy it back
                    // into metadata.Category on the next postback.
                    hfCatFilter.Value = null;
                    metadata.Category = "";
                    break;
                case "overlaycontacts":
                    // The new overlay value is saved to user settings so that Page_Load, which
                    // reloads it from those settings on every request, keeps it.
                    metadata.OverlayContacts = !metadata.OverlayContacts;
                    SaveOverlaySettings(metadata.OverlayContacts);
                    if (!metadata.OverlayContacts)
                        RemoveOverlays();
                    break;
            }
            GenerateGrid(grdContacts, false, SessionKey);
            lblCount.Text = grdContacts.TotalRows.ToString();
        }

        /// <summary>
        /// Reads the whole settings object, changes one flag and writes the whole object back.
        /// </summary>
        private void SaveOverlaySettings(bool overlay)
        {
            //Have to update the config object then do a save since they are stored on different levels.
            UserMailSettingsData umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            umsd.CalendarSettings.OverlaySettings.Contacts = overlay;
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }

        /// <summary>
        /// Leaves only LastClickedItem enabled by toggling every other enabled source through
        /// UpdateSource, which also saves each change. With no LastClickedItem recorded, the first
        /// dictionary key is kept. Example: {me: true, bob: true} with LastClickedItem bob switches
        /// me off.
        /// </summary>
        private void RemoveOverlays()
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            // The keys are copied first because UpdateSource assigns Accounts values through the
            // indexer. Doing that while enumerating the dictionary itself would invalidate the
            // enumerator.
            var accts = new List<string>(metadata.Accounts.Keys);
            if (metadata.LastClickedItem == null)
                metadata.LastClickedItem = accts[0];

            foreach (string key in accts)
            {
                if (metadata.Accounts[key] && key != metadata.LastClickedItem)
                    UpdateSource(key, metadata);
            }
        }

        /// <summary>
        /// The selected-row exports call this guard. It shows an alert and returns false when
        /// nothing is checked.
        /// </summary>
        private bool CheckForSelectedRows()
        {
            if (grdContacts.CheckedRows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "NoItemsSelected", "ShowAlertWindow('" + XSSHelper.SanitizeForScript(GlobalStrings.NoItemSelected) + "');", true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The export-all paths call this guard. It alerts and returns false when the current view
        /// has no rows at all.
        /// </summary>
        private bool CheckForNumRows()
        {
            if (grdContacts.TotalRows == 0)
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "NoItemsInView", "ShowAlertWindow('" + XSSHelper.SanitizeForScript(GlobalStrings.NoItemsInThisView) + "');", true);
                return false;
            }

            return true;
        }

        private void Export()
        {
            if (!CheckForSelectedRows())
                return;

            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            // The export URL carries the session key and no row list, so the selection is left in
            // the session metadata under ExportCheckedRows.
            metadata.ExportCheckedRows = grdContacts.CheckedRows;
            ScriptManager.RegisterStartupScript(this, GetType(), "export",
                    "setTimeout(function(){DoExport('" + WebPath.VirtualAppPath + "Main/frmContactExport.aspx?export=VCard&sessionkey=" + SessionKey + "');},1);", true);
        }

        /// <summary>
        /// Does not set ExportCheckedRows. The allVCards mode in the URL is the only thing that
        /// tells it apart from Export.
        /// </summary>
        private void ExportAll()
        {
            if (!CheckForNumRows())
                return;

            ScriptManager.RegisterStartupScript(this, GetType(), "export",
                    "setTimeout(function(){DoExport('" + WebPath.VirtualAppPath + "Main/frmContactExport.aspx?export=allVCards&sessionkey=" + SessionKey + "');},1);", true);
        }

        private void ExportCSV()
        {
            if (!CheckForSelectedRows())
                return;

            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            metadata.ExportCheckedRows = grdContacts.CheckedRows;
            ScriptManager.RegisterStartupScript(this, GetType(), "export",
                    "setTimeout(function(){DoExport('" + WebPath.VirtualAppPath + "Main/frmContactExport.aspx?export=csv&sessionkey=" + SessionKey + "');},1);", true);
        }

        private void ExportCSVAll()
        {
            if (!CheckForNumRows())
                return;

            ScriptManager.RegisterStartupScript(this, GetType(), "export",
                    "setTimeout(function(){DoExport('" + WebPath.VirtualAppPath + "Main/frmContactExport.aspx?export=csvall&sessionkey=" + SessionKey + "');},1);", true);
        }
        #endregion

        #region Types
        /// <summary>
        /// Marked Serializable, which out-of-process session state requires. Accounts maps a source
        /// key to whether it is shown: a username, or "" for the GAL. An empty Category means no
        /// filter. OverlayContacts starts true, but Page_Load replaces it with the saved setting on
        /// every load.
        /// </summary>
        [Serializable]
        public class ContactsMetaData
        {
            public string SkinPath;
            public string SortType;
            public bool SortAscending;
            public string SearchString;
            public string Category;
            public List<string> ExportCheckedRows;
            public bool UseGAL;
            public string LastClickedItem;
            public Dictionary<string, bool> Accounts = new Dictionary<string, bool>();
            public bool OverlayContacts = true;
        }
        #endregion

        /// <summary>
        /// Filled on first use by SharedResources and reused for the rest of the request.
        /// </summary>
        private ShareConnectorData[] _resources;
        protected override void OnPreRender(EventArgs e)
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            menuContactsSource.Text = GlobalStrings.Contacts;

            SetupOutlookButton();

            menuAsc.Checked = metadata.SortAscending;
            menuDesc.Checked = !menuAsc.Checked;
            menuOverlay.Checked = metadata.OverlayContacts;

            //Sort
            switch (metadata.SortType.ToLowerInvariant())
            {
                case "displayname":
                    menuName.Checked = true;
                    break;
                case "email":
                    menuEmail.Checked = true;
                    break;
                case "company":
                    menuCompany.Checked = true;
                    break;
            }

            //Account
            foreach (EvbeDex.Web.WebControls.MenuItem menuItem in menuContactsSource.Items)
            {
                // Only toggle items whose value is a known source key are synced. Items such as
                // the separator are skipped.
                if (menuItem.Mode == EvbeDex.Web.WebControls.MenuItem.Modes.Toggle && metadata.Accounts.ContainsKey(menuItem.Value))
                {
                    menuItem.Checked = metadata.Accounts[menuItem.Value];
                }
            }

            base.OnPreRender(e);
        }

        private ZallaLio.RemoteInterface.Sharing.ShareConnectorData[] SharedResources
        {
            get
            {
                // The ?? assignment runs the connector lookup and the AddressBook filter once per
                // control instance.
                return _resources ?? (_resources = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(share => share.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook).ToArray());
            }
        }

        /// <summary>
        /// The order matters. Overlay is read from saved settings, then LoadSources seeds the
        /// source choices, then the highlight state is set. Only after that is the grid built, so
        /// the rebuild sees the final metadata.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);

            //Getting Overlay
            UserMailSettingsData umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            metadata.OverlayContacts = umsd.CalendarSettings.OverlaySettings.Contacts;

            //Initial setup for cach and access
            LoadSources();

            string uidToHighlight;
            // The save flag is consumed when it is found, so it only affects one load. If it is
            // absent, the row passed back by IsPanelLoaded is pre-checked and auto-select is
            // turned off.
            if (IsPanelLoaded("Contacts", out uidToHighlight))
            {
                if (HttpContext.Current.Session["ContactsViewSaveClicked"] != null)
                {
                    if (String.IsNullOrEmpty(uidToHighlight))
                        grdContacts.UseAutoSelect = true;
                    HttpContext.Current.Session.Remove("ContactsViewSaveClicked");
                }
                else
                {
                    grdContacts._actualCheckedRows.Add(uidToHighlight);
                    grdContacts.UseAutoSelect = false;
                }
            }

            // On a postback, the "ContactsViewDeleteClicked" flag skips the reset and rebuild here;
            // GenerateGrid later removes the flag and clears the checked rows. A first load has no
            // filters to keep and builds the grid.
            if (HttpContext.Current.Session["ContactsViewDeleteClicked"] == null || !IsPostBack)
            {
                metadata.Category = "";
                metadata.SkinPath = SkinPath;
                if (metadata.SortType.IsNullOrEmpty())
                    metadata.SortType = "DisplayName";
                // Every load that rebuilds here resets the sort to ascending. The search text is
                // kept from the session and put back in the box.
                metadata.SortAscending = true;
                searchBarContacts.TextBox.Text = metadata.SearchString;
                GenerateGrid(grdContacts, false, SessionKey);
                lblCount.Text = grdContacts.TotalRows.ToString();
            }

            btnNew.NavigateUrl = NewContactUrl;
            CreateActionsMenu();
            contextContacts.CreateContext(grdContacts, menuDelete, menuEmailSelected);
            HideMenuItems();
        }

        /// <summary>
        /// The URL given to btnNew. It opens the contact form at 800x725.
        /// </summary>
        public string NewContactUrl
        {
            get { return "javascript:parent.OpenNewMessage('" + WebPath.VirtualAppPath + "Main/frmContact.aspx', 800, 725);"; }
        }

        /// <summary>
        /// GAL mode is treated as read only: delete, import and new are hidden, and the Delete key
        /// does nothing. ShareInfo shows the read-access notice only in that mode.
        /// </summary>
        private void HideMenuItems()
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            menuDelete.Visible = !metadata.UseGAL;
            menuImport.Visible = !metadata.UseGAL;
            btnNew.Visible = !metadata.UseGAL;

            ShareInfo.Visible = metadata.UseGAL;
            if (metadata.UseGAL)
                ShareInfo.InnerHtml = string.Format(GlobalStrings.SharedResource, "", GlobalString("@Sharing_" + ShareAccess.Read));

            grdContacts.DeleteKeyCallback = metadata.UseGAL ? "" : "DoDelete";
        }

        private void CreateActionsMenu()
        {
            menuSelectAll.ClientSideCommand = "SelectAll();";
            menuContactsFilterCategory.ClientSideCommand = "SpawnCategoryModal();";
            menuVisibleFields.ClientSideCommand = "ShowColumnSelector();";
            // The menu's delete uses the same script as btnDelete, so both go through
            // btnDelete_Click.
            menuDelete.ClientSideCommand = btnDelete.GetDeleteScript();
        }

        /// <summary>
        /// Adds the source toggle items on every request. An Accounts entry is seeded from saved
        /// ShowInContacts only when its key is missing, so choices already in the session win.
        /// autoSelectDone stays true only when no seeded source is shown, and in that case the GAL
        /// is selected.
        /// </summary>
        private void LoadSources()
        {
            ContactsMetaData metadata = GetContactsMetaData(SessionKey);
            bool autoSelectDone = true;

            UserMailSettingsData umsd = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            var list = umsd.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar);
            // list is a deferred query. After PopulateDefaultContacts adds the default entry, the
            // FirstOrDefault below sees it.
            if (list.Count() == 0)
                PopulateDefaultContacts(umsd);

            //Populate Menu...
            //First with local
            MenuItem mi = new MenuItem()
                {
                    ID = "menuSourceSelf",
                    Mode = EvbeDex.Web.WebControls.MenuItem.Modes.Toggle,
                    Text = GlobalStrings.MyContacts,
                    Value = Global.CurrentUser.UserName
                };

            menuContactsSource.Items.Add(mi);
            if (!metadata.Accounts.ContainsKey(mi.Value))
            {
                var settings = list.FirstOrDefault(p => p.IsDefault);
                metadata.Accounts.Add(mi.Value, settings.ShowInContacts);
                if (settings.ShowInContacts)
                    autoSelectDone = false;
            }

            //Share/Resource
            DomainSettingsData dsd = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            // Shared books are listed only with enterprise functionality and with shared contacts
            // enabled for the domain. Each item's value is the owner's username, which matches the
            // Account tag GetContactsForUser puts on that owner's contacts.
            if (CustomMailPage.HasEnterpriseFunctionality && dsd.SharedContacts)
            {
                foreach (ShareConnectorData share in SharedResources)
                {
                    var miS = new MenuItem()
                    {
                        ID = "menuSource" + share.OwnerUsername,
                        Mode = EvbeDex.Web.WebControls.MenuItem.Modes.Toggle,
                        Text = string.Format("{0} ({1})", share.FriendlyName, GlobalString("@Sharing_" + share.Access.ToString())),
                        Value = share.OwnerUsername
                    };

                    menuContactsSource.Items.Add(miS);
                    if (!metadata.Accounts.ContainsKey(miS.Value))
                    {
                        metadata.Accounts.Add(miS.Value, share.ShowInContacts);
                        if (share.ShowInContacts)
                            autoSelectDone = false;
                    }
                }
            }

            // The GAL item has the value "", the key UpdateSource and GetContactsForGAL treat as
            // the GAL. It is added only when the domain shares its address list.
            if (dsd.SharedGlobalAddressList)
            {
                //Add SharedGlobalAddressList Menu Item...
                menuContactsSource.Items.Add(new EvbeDex.Web.WebControls.MenuItem()
                    {
                        ID = "menuSourceSeparator",
                        Mode = EvbeDex.Web.WebControls.MenuItem.Modes.Separator
                    });

                var gal = new MenuItem()
                {
                    ID = "menuSourceGlobalAddressList",
                    Mode = EvbeDex.Web.WebControls.MenuItem.Modes.Toggle,
                    Text = GlobalStrings.GlobalAddressList,
                    Value = ""
                };

                menuContactsSource.Items.Add(gal);
                if (!metadata.Accounts.ContainsKey(gal.Value))
                {
                    // UseGAL is set only while seeding. Example: own contacts hidden and no shared
                    // book shown leaves autoSelectDone true, so a new session opens on the GAL.
                    metadata.Accounts.Add(gal.Value, autoSelectDone);
                    metadata.UseGAL = autoSelectDone;
                }
            }
        }

        /// <summary>
        /// Creates the default ShareType.Calendar view entry that LoadSources and UpdateSource read
        /// the own-contacts flag from. It is shown in contacts and saved right away.
        /// </summary>
        private void PopulateDefaultContacts(UserMailSettingsData umsd)
        {
            //Add Contacts to list
            CalendarTaskViewSettings cs = new CalendarTaskViewSettings()
            {
                Type = ShareType.Calendar,
                UID = String.Empty,
                FriendlyName = GlobalStrings.MyContacts,
                ShowInCalendar = true,
                ShowInContacts = true,
                IsDefault = true
            };
            umsd.CalendarSettings.ViewSettings.Add(cs);
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }

        /// <summary>
        /// A static builder, so it can run from a handler on this control or from elsewhere given
        /// only the grid and a session key. A pending delete flag is consumed here and the checked
        /// rows are cleared. All columns are then rebuilt, and a window of rows is bound.
        /// </summary>
        public static SuperHyperGrid GenerateGrid(SuperHyperGrid grdContacts, bool isCallback, string sessionKey)
        {
            ContactsMetaData metadata = GetContactsMetaData(sessionKey);

            if (HttpContext.Current.Session["ContactsViewDeleteClicked"] != null)
            {
                HttpContext.Current.Session.Remove("ContactsViewDeleteClicked");
                grdContacts.ClearInternalCheckedRows();
            }

            grdContacts.ShowHeader = false;
            grdContacts.Columns.Clear();
            grdContacts.EmptyPreviewUrl = WebPath.VirtualAppPath + "Main/frmEmptyPreviewOuter.aspx?type=contacts";

            //CheckBox
            grdContacts.AddColumn(new HGCheckBoxColumn("MenuID"));

            // Each row renders several contact fields in one emphasized, HTML-encoded cell. The
            // empty and prefix strings come from the same factory as the layout.
            grdContacts.AddColumn(new HGMultiLineData(new ContactsColumnFactory().GenerateMultiLineString(), new HGMultiLineData.HGMultiHeaderItem("Contact"))
            {
                CssClass = "emphasize",
                HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Left,
                InsertWBRs = false,
                MinWidth = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Pixel),
                MaxWidth = new System.Web.UI.WebControls.Unit(400, System.Web.UI.WebControls.UnitType.Pixel),
                HtmlEncode = true,
                HideOverflow = true,
                NoDataStrings = new ContactsColumnFactory().GenerateEmptyStringValues(),
                PrefixStrings = new ContactsColumnFactory().GeneratePrefixStringValues()
            });

            //Url Preview
            HGUrlColumn urlColumn;
            // GAL rows link by Guid and Username with ab=global. Other rows link by Guid and the
            // Account tag set in GetContactsForUser, which names the owning book.
            grdContacts.AddColumn(urlColumn = metadata.UseGAL ?
                new HGUrlColumn("Guid,Username", WebPath.VirtualAppPath + "Main/frmContactView.aspx?guid={0}&galuser={1}&ab=global&mapped=true") { UrlEncode = true } :
                new HGUrlColumn("Guid,Account", WebPath.VirtualAppPath + "Main/frmContactView.aspx?guid={0}&user={1}&mapped=true") { UrlEncode = true });
            grdContacts.PreviewUrlColumn = urlColumn;
            grdContacts.PreviewPaneCallback = "NavPreviewPane";

            //Url Double Click
            grdContacts.AddColumn(urlColumn = metadata.UseGAL ?
                new HGUrlColumn("Guid,Username", WebPath.VirtualAppPath + "Main/frmContact.aspx?guid={0}&galuser={1}&ab=global&mapped=true") { UrlEncode = true } :
                new HGUrlColumn("Guid,Account", WebPath.VirtualAppPath + "Main/frmContact.aspx?guid={0}&user={1}&mapped=true") { UrlEncode = true });
            grdContacts.DoubleClickUrlColumn = urlColumn;
            grdContacts.DoubleClickCallback = "DoubleClick";

            // Loads 50 rows above and 75 below the visible row. Example: VisibleRow 20 gives
            // 0..95, and VisibleRow 200 gives 150..275.
            int startRow = grdContacts.VisibleRow - 50;
            int endRow = grdContacts.VisibleRow + 75;
            if (startRow < 0)
                startRow = 0;

            int virtualCount;
            long diff;
            grdContacts.DataSource = GetGridDataSource(sessionKey, out virtualCount, out diff, startRow, endRow);
            grdContacts.dirtyKey = diff.ToString();
            grdContacts.SessionKey = sessionKey;
            // The grid gets the service's full type name plus ".GetData", and the "ContactsView"
            // key, for fetching more rows.
            grdContacts.WebService = typeof(Services.svcSuperHyperGrid).ToString() + ".GetData";
            grdContacts.WebServiceKey = "ContactsView";
            grdContacts.StartRow = startRow;
            // TotalRows is the full filtered count, not the window size. lblCount and the delete
            // handler read it.
            grdContacts.TotalRows = virtualCount;
            grdContacts.DataBind();

            return grdContacts;
        }

        /// <summary>
        /// Builds the complete filtered list on every call, records its count, clamps the window,
        /// sorts and then slices. Example: 100 contacts with window 150..275 clamps end to 100.
        /// Start 150 is then past the end, so it becomes 0 and rows 0..99 are returned.
        /// </summary>
        public static List<ContactData> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int startRow, int endRow)
        {
            virtualCount = 0;
            lastUpdate = 0;
            ContactsMetaData metadata = GetContactsMetaData(sessionKey);

            List<ContactData> contacts = metadata.UseGAL ?
                GetContactsForGAL(metadata) :
                GetContactsForUser(metadata);

            virtualCount = contacts.Count;
            if (endRow > contacts.Count)
                endRow = virtualCount;
            if (startRow < 0 || startRow > endRow)
                startRow = 0;

            //Need to sort, and expose SortType and SortAscending
            if (metadata.SortType.EqualsInvariant("displayname"))
            {
                if (metadata.SortAscending)
                    contacts = contacts.OrderBy(n => n.DisplayAs).ToList();
                else
                    contacts = contacts.OrderByDescending(n => n.DisplayAs).ToList();
            }
            else if (metadata.SortType.EqualsInvariant("email"))
            {
                if (metadata.SortAscending)
                    contacts = contacts.OrderBy(n => n.email).ToList();
                else
                    contacts = contacts.OrderByDescending(n => n.email).ToList();
            }
            else
            {
                if (metadata.SortAscending)
                    contacts = contacts.OrderBy(n => n.Company).ToList();
                else
                    contacts = contacts.OrderByDescending(n => n.Company).ToList();
            }

            //Paginate to make this lightning fast..
            return contacts.Skip(startRow).Take(endRow - startRow).ToList();
        }

        /// <summary>
        /// Checks the fields in a fixed order with ContainsInvariant and returns true at the first
        /// hit. For phone and e-mail lists, any matching entry is enough.
        /// </summary>
        private static bool MatchQueryWithContact(ContactData cd, string searchQuery)
        {
            if (cd.DisplayAs.ContainsInvariant(searchQuery))
                return true;
            if (cd.HomePhones.Any(p => p.ContainsInvariant(searchQuery)))
                return true;
            if (cd.BusinessPhones.Any(p => p.ContainsInvariant(searchQuery)))
                return true;
            if (cd.CompanyOffice.ContainsInvariant(searchQuery))
                return true;
            if (cd.JobTitle.ContainsInvariant(searchQuery))
                return true;
            if (cd.Company.ContainsInvariant(searchQuery))
                return true;
            if (cd.FirstName.ContainsInvariant(searchQuery))
                return true;
            if (cd.LastName.ContainsInvariant(searchQuery))
                return true;
            if (cd.MobilePhones.Any(p => p.ContainsInvariant(searchQuery)))
                return true;
            if (cd.EmailAddressList.Any(p => p.ContainsInvariant(searchQuery)))
                return true;

            return false;
        }

        /// <summary>
        /// Lists every domain contact that passes the search. No category filter applies here. Each
        /// contact is tagged with the empty account key and the GAL's display name.
        /// </summary>
        private static List<ContactData> GetContactsForGAL(ContactsMetaData metadata)
        {
            List<ContactData> toReturn = new List<ContactData>();

            ContactData[] cds;
            ContactGroupData[] cgds;
            RemoteWrapper.GetDomainAddressBook(Global.CurrentUser, Global.CurrentUser.Domain,
                out cds, out cgds);

            foreach (ContactData cd in cds)
            {
                string galAddress = cd.Username + "@" + Global.CurrentUser.Domain;
                if (!cd.EmailAddressList.Contains(galAddress))
                    cd.EmailAddressList.Add(galAddress);

                if (!metadata.SearchString.HasValueTrimmed() || MatchQueryWithContact(cd, metadata.SearchString))
                {
                    cd.Account = "";
                    cd.AccountFriendlyName = GlobalStrings.GlobalAddressList;
                    toReturn.Add(cd);
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Gathers the user's own book when its key is enabled. It then adds every address book
        /// share with at least Read access whose owner key is enabled. Both use the same search and
        /// category filters. An empty Accounts dictionary yields an empty list.
        /// </summary>
        private static List<ContactData> GetContactsForUser(ContactsMetaData metadata)
        {
            List<ContactData> toReturn = new List<ContactData>();

            ContactData[] cds;
            ContactGroupData[] cgds;
            ContactGroupData gd;

            if (metadata.Accounts.ContainsKey(Global.CurrentUser.UserName) && metadata.Accounts[Global.CurrentUser.UserName])
            {
                RemoteWrapper.GetAddressBook(Global.CurrentUser, Global.CurrentUser.EmailAddress, out cds, out cgds, out gd);

                foreach (ContactData cd in cds)
                {
                    if (!metadata.SearchString.HasValueTrimmed() || MatchQueryWithContact(cd, metadata.SearchString))
                    {
                        //Additional Filtering on sub-object.
                        if (metadata.Category.HasValue())
                        {
                            // With the marker only uncategorized contacts pass. Any other category
                            // needs an exact entry in the contact's categories.
                            if (metadata.Category == "@@NOCATEGORY@@")
                            {
                                if (cd.categories.Length != 0)
                                    continue;
                            }
                            else
                            {
                                if (!cd.categories.Contains(metadata.Category))
                                    continue;
                            }
                        }

                        // Account and AccountFriendlyName are set on the returned objects. Delete
                        // matching and the URL columns use Account to find the owning book.
                        cd.Account = Global.CurrentUser.UserName;
                        cd.AccountFriendlyName = GlobalStrings.MyContacts;
                        toReturn.Add(cd);
                    }
                }
            }

            foreach (ShareConnectorData share in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.AddressBook))
            {
                // A share with access below Read is skipped even if its key is enabled.
                if (share.Access >= ShareAccess.Read && metadata.Accounts.ContainsKey(share.OwnerUsername) && metadata.Accounts[share.OwnerUsername])
                {
                    RemoteWrapper.GetAddressBook(Global.CurrentUser, share.OwnerUsername + "@" + Global.CurrentUser.Domain,
                        out cds, out cgds, out gd);
                    foreach (ContactData cd in cds)
                    {
                        if (!metadata.SearchString.HasValueTrimmed() || MatchQueryWithContact(cd, metadata.SearchString))
                        {
                            //Additional Filtering on sub-object.
                            if (metadata.Category.HasValue())
                            {
                                if (metadata.Category == "@@NOCATEGORY@@")
                                {
                                    if (cd.categories.Length != 0)
                                        continue;
                                }
                                else
                                {
                                    if (!cd.categories.Contains(metadata.Category))
                                        continue;
                                }
                            }

                            cd.Account = share.OwnerUsername;
                            cd.AccountFriendlyName = string.Format("{0} ({1})", share.FriendlyName, ShareAccessToString(share.Access));
                            toReturn.Add(cd);
                        }
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Maps the three share access levels to display text. Any other value throws
        /// ArgumentException.
        /// </summary>
        private static string ShareAccessToString(ShareAccess access)
        {
            switch (access)
            {
                case ShareAccess.None:
                    return GlobalStrings.Sharing_None;
                case ShareAccess.Read:
                    return GlobalStrings.Sharing_Read;
                case ShareAccess.Full:
                    return GlobalStrings.Sharing_Full;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Creates the metadata on first use and stores it in session under "ContactsSection2" plus
        /// the key. Callers get the same instance for the rest of the request, so handlers change
        /// it in place without writing it back.
        /// </summary>
        public static ContactsMetaData GetContactsMetaData(string sessionKey)
        {
            ContactsMetaData metadata = HttpContext.Current.Session["ContactsSection2" + sessionKey] as ContactsMetaData;
            if (metadata == null)
            {
                metadata = new ContactsMetaData();
                HttpContext.Current.Session["ContactsSection2" + sessionKey] = metadata;
            }
            return metadata;
        }
    }
}
