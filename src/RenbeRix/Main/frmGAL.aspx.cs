/*
 * Shows the domain's global address list as a paged, searchable grid and lets the user start a
 * message to the checked entries or export them. Page_Load gates access, wires the context menu
 * and, on first load, restores search state and calls GenerateGrid; every button handler calls
 * GenerateGrid again after changing that state. Search text, search mask and page number live in
 * Session, so they survive postbacks and later visits in the same session. Entries come from a GAL
 * cache fetched once per page instance, and GetContact turns a grid guid into full contact data
 * for messaging and export.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Contacts;
using RenbeRix.HelperClasses.Sharing;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using System.Collections;
using EvbeDex.Standards.Contacts;
using EvbeDex.Web;
using EvbeDex.Common.XSS;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.Main
{    
	public partial class frmGAL : CustomPage
    {
        #region Event Handlers
        /// <summary>
        /// Handlers are attached here, before Load, so control events raised later in the postback
        /// reach them; the base call comes last.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(Page_Load);
            btnGo.Click += new EventHandler(btnGo_Click);
            btnClear.Click += new EventHandler(btnClear_Click);
            btnNewMessage.Click += new EventHandler(btnNewMessage_Click);
            menuActions.Clicked += new MenuClickedEventHandler(menuActions_Clicked);
            base.OnInit(e);
        }

        private void btnNewMessage_Click(object sender, EventArgs e)
        {
            AddressBook a = WebHelper.Current.GetUserAddressBook();
            string destList = "";
            foreach (string ContactID in HyperGrid1.CheckedRows)
            {
                ContactData c = GetContact(ContactID);
                if (c.email.Length > 1)
                {
                    destList += c.email + ";";
                }
            }

            // The list reaches the compose page through the server cache rather than the URL. It
            // is stored under a random key with a 15-minute sliding expiry, and only the key
            // travels as toguid.
            string appid = System.Guid.NewGuid().ToString("n");
            Context.Cache.Insert("--ContactListData" + appid, destList, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 15, 0));
            string keyval = string.Format("frmCompose.aspx?toguid={0}&GAL=true", appid);
            // The popup opens in the parent frame after a 700 ms delay. The relative URL is
            // escaped for script before it is placed inside the string literal.
            ScriptManager.RegisterStartupScript(this.Page, GetType(), "PopupNewMsg",
                "setTimeout(function() { parent.OpenNewMessage('" + WebPath.VirtualAppPath + "Main/" + XSSHelper.SanitizeForScript(keyval) + "', 800, 600); }, 700); ", true);
            // The grid is rebuilt because this postback does not go through the first-load branch
            // of Page_Load.
            GenerateGrid();
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Users without enterprise features, or whose domain has the shared global address
            // list turned off, are sent to the message list. The return keeps the rest of setup
            // from running.
            if (!CustomMailPage.HasEnterpriseFunctionality || !UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedGlobalAddressList)
            {
                Response.Redirect("frmMessages.aspx");
                return;
            }

            Title = GlobalStrings.GlobalAddressList;
            ShowGridFooter = true;
            // If no success with sharing we don't setup the page
			if(!CheckSharing()) 
				return;

            // The context menu reuses the edit button, the new-message button and the actions
            // menu, and its clicks go to menuActions_Clicked just like the toolbar menu.
            HyperContextMenu1.CreateHyperMenu(HyperGrid1, new MenuClickedEventHandler(menuActions_Clicked), new object[]
            {
                btnEdit,
                btnNewMessage,
                menuActions
            });

            SetupOutlookButton();

            // Only do the following code if the page has never been loaded before
            if (!IsPostBack)
            {
                // Only on first load are the dropdown and search box refilled from Session. The
                // search row is shown when a saved search has both a mask and text.
                PopulateSearchTypeDropdown();
                txtSearchString.Text = SearchString;
                if (SearchType > 0 && SearchString.Length > 0)
                {
                    ShowSearchRow = true;
                }
                GenerateGrid();
            }
        }

        /// <summary>
        /// Paging postbacks store the pager's new index in Session before rebuilding, so
        /// GenerateGrid reads it back through SavedPageNum.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            SavedPageNum = HyperPager1.CurrentPageIndex;
            GenerateGrid();
        }
        #endregion
        
        /// <summary>
        /// Generate a list of contacts
        /// </summary>
        public void GenerateGrid()
        {
            string popupprefix = "popup=true&";
            btnEdit.NavigateTarget = "doubleclick";
            // The {0} is left in place for the URL column bound to each row's guid. The query
            // marks the link as a popup for the global address book and carries any friendly name,
            // and sharing parameters are appended afterwards.
            string navigateUrl = WebPath.VirtualAppPath + "Main/frmContact.aspx?" + popupprefix + "guid={0}" + "&ab=global" + AppendFriendlyName;
            navigateUrl = WebHelper.Current.AddSharingQuery(navigateUrl);
            // Add the columns to the HyperGrid1 control
            HyperGrid1.Columns.Clear();
            // Columns are cleared and re-added on every call, so repeated calls don't stack them.
            // The checkbox column is keyed on guid, which is the value GetContact later matches
            // for checked rows.
            HyperGrid1.AddColumn(new HGCheckBoxColumn("guid"));
            HyperGrid1.AddColumn(new HGDataColumn("DisplayAs", GlobalStrings.DisplayName));
            HyperGrid1.AddColumn(new HGDataColumn("email", GlobalStrings.Email));

            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("guid", navigateUrl));
            HyperGrid1.DoubleClickCallback = "DoubleClick";

            // Setup the pager
            HyperPager1.HyperGridControl = HyperGrid1.ClientID;
            // Restoring the saved index before SetupPageLimits brings the grid back on the same
            // page after a postback or a return visit.
            HyperPager1.CurrentPageIndex = SavedPageNum;
            int MaxItems = HelperClasses.Paging.Constants.User_MaxItemsOnPage;

            // The user list is copied into a new typed list, so the filtering and sorting below
            // don't reorder the cache's own list.
            List<GALUser> contacts = new List<GALUser>(GALCache.GetUserList(false).ToArray(typeof(GALUser)) as GALUser[]);

            if (SearchString.Length > 0)
                contacts = SearchContacts(contacts);

            // Filtering, sorting and counting all happen on the full list before GetPageInList
            // slices out one page. The counter therefore shows the number of matches, not the rows
            // on this page.
            contacts.Sort();
            HyperPager1.SetupPageLimits(MaxItems, contacts.Count);
            CounterLabel.Text = string.Format(GlobalString("Main.frmContacts_ContactCount"), contacts.Count);
            contacts = HyperPager1.GetPageInList<GALUser>(contacts);
            // Databind it to the list of Contacts
            HyperGrid1.DataSource = contacts;
            HyperGrid1.DataBind();
        }

        private GALCache _gc = null;
        /// <summary>
        /// Fetched lazily on first use and kept for the life of this page instance, so a request
        /// reaches the remote GAL only once however many lookups it makes.
        /// </summary>
        private GALCache GALCache
        {
            get
            {
                if (_gc == null)
                    _gc = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);
                return _gc;
            }
        }

        private ContactData GetContact(string cid)
        {
            foreach (GALUser u in GALCache.RawUserList)
            {
                if (u.guid.ToLowerInvariant() == cid.ToLowerInvariant())
                {
                    ContactData c = (RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, u.email)).UserContactInfo;
                    c.Username = u.email.Split('@')[0];
                    return c;
                }
            }
            return null;
        }
        #region Methods
        /// <summary>
        /// Executed when the delete  button is clicked
        /// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
        {
            AddressBook ab = WebHelper.Current.GetUserAddressBook();

            foreach (string ContactID in HyperGrid1.CheckedRows)
            {
                ab.DeleteContact(ContactID);
            }
            ab.Save();

            GenerateGrid();

        }

        /// <summary>
        /// Sets up the sharing info and the edit button for the current user
        /// </summary>
        private bool CheckSharing()
        {
            // Writes the shared-resource banner with the domain and either the edit label or the
            // read-only label. Non-admins keep the edit button but see it relabelled as View. As
            // written, this returns true every time, so Page_Load always continues.
            ShowShareInfo = true;
            ShareLiteral.Text = string.Format(GlobalStrings.SharedResource, Global.CurrentUser.domain, Global.CurrentUser.securityFlags.IsDomainAdmin ? GlobalStrings.Edit : GlobalStrings.SharingRead);
            btnEdit.Visible = true;
            if(!Global.CurrentUser.securityFlags.IsDomainAdmin)
                btnEdit.ResourceIDGlobal = "@View";
            return true;
        }

        /// <summary>
        /// SearchType is a bit mask: 1 matches email, 2 matches display name, 4 matches full name,
        /// and 7 tries all three. A contact is kept if any selected field contains the lowercased
        /// search text. For example, mask 3 with "ann" keeps anyone whose email or display name
        /// contains "ann".
        /// </summary>
        private List<GALUser> SearchContacts(List<GALUser> contacts)
        {
            string search = SearchString.ToLowerInvariant();
            List<GALUser> foundContacts = new List<GALUser>();
            foreach (GALUser c in contacts)
            {
                if ((((SearchType & 0x1) > 0) && c.email.ToLowerInvariant().Contains(search)) || (((SearchType & 0x2) > 0) && c.DisplayAs.ToLowerInvariant().Contains(search)) || (((SearchType & 0x4) > 0) && c.FullName.ToLowerInvariant().Contains(search)))
                    foundContacts.Add(c);
            }
            return foundContacts;
        }

        private void SetupOutlookButton()
        {
            // The button is hidden unless shared contacts are on for the domain and enterprise
            // features exist. Its click script is built either way, with each argument escaped for
            // script.
            bool SharedEnabled = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedContacts;
            if (!SharedEnabled || !RenbeRix.HelperClasses.CustomMailPage.HasEnterpriseFunctionality)
                OutlookButton.Visible = false;
            string url = "domaincontacts";
            string inputattr = "";
            string displayname = "";
            string labeltext = GlobalStrings.GlobalAddressList;
            OutlookButton.ClientSideScriptOnClick = string.Format("javascript: OpenPopup('{0}','{1}','{2}','{3}');", XSSHelper.SanitizeForScript(url), XSSHelper.SanitizeForScript(inputattr), XSSHelper.SanitizeForScript(displayname), XSSHelper.SanitizeForScript(labeltext));
        }

        // Populate the dropdown for search type.
        private void PopulateSearchTypeDropdown()
        {
            ddSearchType.Items.Clear();
            ddSearchType.Items.Add(new ListItem(GlobalStrings.Any, "Any"));
            ddSearchType.Items.Add(new ListItem(GlobalStrings.Email, "Email"));
            ddSearchType.Items.Add(new ListItem(GlobalStrings.DisplayName, "DisplayNames"));
            ddSearchType.Items.Add(new ListItem(GlobalStrings.FullName, "FullName"));
            // Maps the saved mask back to a dropdown index, the inverse of btnGo_Click. A mask of
            // 0 matches no case and leaves the first item, Any, selected.
            switch (SearchType)
            {
                case 7:
                    ddSearchType.SelectedIndex = 0;
                    break;
                case 1:
                    ddSearchType.SelectedIndex = 1;
                    break;
                case 2:
                    ddSearchType.SelectedIndex = 2;
                    break;
                case 4:
                    ddSearchType.SelectedIndex = 3;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// ExportAll exports every contact in the domain address book, while Export sends only the
        /// checked rows. One contact goes out as a single vCard; several are zipped.
        /// </summary>
        private void menuActions_Clicked(object sender, MenuClickedEventArgs args)
        {
            AddressBook ab = AddressBook.LoadDomainAB(Global.CurrentUser.domain);
            string[] checkedRows = HyperGrid1.CheckedRows.ToArray();

            if (args.ClickedItem.Value == "ExportAll")
            {
                ContactData[] contacts = ab.GetContacts();
                BrowserDownload d = new BrowserDownload(this.Context);
                if (contacts.Length == 1)
                {
                    // just send the one.
                    string oldEmail = contacts[0].email;
                    // The email is swapped for Username@domain only while the vCard is written,
                    // then put back so the contact object is left as it was.
                    contacts[0].email = contacts[0].Username + "@" + Global.CurrentUser.domain;
                    d.BrowserSaveAsVcf(contacts[0]);
                    contacts[0].email = oldEmail;
                }
                else
                {
                    try
                    {
                        // zip it up first. many users won't be able to open the combo file.
                        ArrayList vcards = new ArrayList();
                        foreach (ContactData c in contacts)
                        {
                            string oldEmail = c.email;
                            c.email = c.Username + "@" + Global.CurrentUser.domain;
                            vcards.Add(c.ToVCard());
                            c.email = oldEmail;
                        }
                        Zipper z = new Zipper();
                        z.Zip((VCard[])vcards.ToArray(typeof(VCard)));

                        string fileName = "vCards.zip";
                        // A new guid prefix keeps concurrent exports from overwriting each other's
                        // file in the processing folder, while the browser still sees the name
                        // vCards.zip.
                        string saveFile = ZallaLioPaths.MailProcessingPath + Guid.NewGuid().ToString() + fileName;
                        z.Save(saveFile);
                        d.BrowserSaveFile(saveFile, fileName);
                    }
                    catch (Exception zipex)
                    {
                        // Zip and download failures are logged and swallowed, so the user sees no
                        // error message.
                        Utility.LogError(zipex, "Could not send zipped vCards to the browser.");
                    }
                }
            }
            else if (args.ClickedItem.Value == "Export")
            {
                // With nothing checked, a failure message is set and no download starts.
                if (checkedRows.Length == 0)
                {
                    ResultFailure = Strings.Main.frmGAL.NoContactsSelected;
                    return;
                }
                BrowserDownload d = new BrowserDownload(this.Context);
                if (checkedRows.Length == 1)
                {
                    // just send the one.
                    ContactData contact = GetContact(checkedRows[0]);
                    string oldEmail = contact.email;
                    contact.email = contact.Username + "@" + Global.CurrentUser.domain;
                    d.BrowserSaveAsVcf(contact);
                    contact.email = oldEmail;
                }
                else
                {
                    try
                    {
                        // zip it up first. many users won't be able to open the combo file.
                        ArrayList vcards = new ArrayList();
                        foreach (string cont in checkedRows)
                        {
                            ContactData contact = GetContact(cont);
                            // Rows whose guid no longer matches a GAL user are left out of the
                            // zip.
                            if (contact != null)
                            {
                                string oldEmail = contact.email;
                                contact.email = contact.Username + "@" + Global.CurrentUser.domain;
                                vcards.Add(contact.ToVCard());
                                contact.email = oldEmail;
                            }
                        }
                        Zipper z = new Zipper();
                        z.Zip((VCard[])vcards.ToArray(typeof(VCard)));

                        string fileName = "vCards.zip";
                        string saveFile = ZallaLioPaths.MailProcessingPath + Guid.NewGuid().ToString() + fileName;
                        z.Save(saveFile);
                        d.BrowserSaveFile(saveFile, fileName);
                    }
                    catch (Exception zipex)
                    {
                        Utility.LogError(zipex, "Could not send zipped vCards to the browser.");
                    }
                }
            }
        }

        private void btnGo_Click(object sender, System.EventArgs e)
        {
            // Dropdown values map to the masks SearchContacts tests: Any is 7, Email is 1,
            // DisplayNames is 2, and anything else is 4. The page resets to 0 because there may
            // now be fewer matches than the old page offset.
            SearchString = txtSearchString.Text.Trim();
            if (ddSearchType.SelectedValue == "Any")
                SearchType = 7;
            else if (ddSearchType.SelectedValue == "Email")
                SearchType = 1;
            else if (ddSearchType.SelectedValue == "DisplayNames")
                SearchType = 2;
            else
                SearchType = 4;
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            GenerateGrid();
        }

        private void btnClear_Click(object sender, System.EventArgs e)
        {
            // Clearing the text alone stops filtering, since GenerateGrid only searches when
            // SearchString is non-empty. The mask and page number are reset as well.
            SearchString = string.Empty;
            SearchType = 0;
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            GenerateGrid();
        }

        /// <summary>
        /// Carries the friendlyName query value on to contact links, HTML-encoded. Returns an empty
        /// string when the value is absent.
        /// </summary>
        public string AppendFriendlyName
        {
            get
            {
                string friendlyName = Request.QueryString["friendlyName"];
                return friendlyName == null ? "" : "&friendlyName=" + Server.HtmlEncode(friendlyName);
            }
        }

        /// <summary>
        /// Session-backed, so the last search survives postbacks and later visits, and a missing
        /// entry reads as empty. SearchType and SavedPageNum below follow the same pattern, with 0
        /// as their default.
        /// </summary>
        private string SearchString
        {
            get
            {
                if (Session["LastGalSearchString"] == null) return string.Empty;
                return (string)Session["LastGalSearchString"];
            }
            set
            {
                Session["LastGalSearchString"] = value;
            }
        }

        private int SearchType
        {
            get
            {
                if (Session["LastGalSearchType"] == null) return 0;
                return (int)Session["LastGalSearchType"];
            }
            set
            {
                Session["LastGalSearchType"] = value;
            }
        }

        private int SavedPageNum
        {
            get
            {
                if (Session["LastGalSavedPageNum"] == null) return 0;
                return (int)Session["LastGalSavedPageNum"];
            }
            set
            {
                Session["LastGalSavedPageNum"] = value;
            }
        }
    }
}
