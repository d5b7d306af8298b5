/*
 * Serves a contacts list page: it reads the current user's address book, filters, sorts and pages
 * it into a grid, and handles delete, compose-to-selected, import and vCard export actions. Search
 * text, search type, category, sort order and page number are kept in session state, so they
 * survive postbacks and return visits. On first load, LoadSearch decides whether folder navigation
 * through the query string resets them. Page_Load first checks sharing access and hides the
 * controls the caller may not use, and it stops there if that check throws. Most handlers end by
 * calling GenerateGrid, which rebuilds the columns and data from the session values on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.Web.WebControlHelpers;
using RenbeRix.HelperClasses;
using EvbeDex.Common.XSS;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses.Contacts;
using RenbeRix.HelperClasses.Users;
using RenbeRix.HelperClasses.Sharing;
using EvbeDex.Standards.Contacts;
using EvbeDex.HyperControls;
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.HelperClasses.GridColumn;
using RenbeRix.HelperClasses.Paging;
using EvbeDex.Web;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
    /// <summary>
    /// ResultFailure, ShowSearchRow, ShowGridFooter and ShowShareInfo are set here but are not
    /// declared in this class, so they come from the base page.
    /// </summary>
    public class frmContacts : CustomPage
    {
        /// <summary>
        /// Both fields are filled by CheckSharing on each load. m_access decides which editing
        /// controls are hidden, and m_shared decides whether the share notice is shown.
        /// </summary>
        private ShareAccess m_access;
        private bool m_shared;
        protected EvbeDex.Web.Controls.ButtonBarIcon AddContactLabel;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnGridSetup;
        protected EvbeDex.Web.Controls.ButtonBarIcon OutlookButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnNewMessage;
        protected EvbeDex.HyperControls.HyperMenu menuActions;
        protected EvbeDex.HyperControls.HyperMenuItem menuImportExport;
        protected EvbeDex.HyperControls.HyperMenuItem menuImport;
        protected EvbeDex.HyperControls.HyperMenuItem menuExportAll;
        protected EvbeDex.HyperControls.HyperMenuItem menuExport;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnShowHideSearchBar;
        protected EvbeDex.Web.Controls.GlobalizedLabel lblSearch;
        protected System.Web.UI.WebControls.TextBox txtSearchString;
        protected System.Web.UI.WebControls.DropDownList ddSearchType;
        protected System.Web.UI.WebControls.DropDownList lstCategories;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnGo;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClear;
        protected System.Web.UI.WebControls.Literal ShareLiteral;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected EvbeDex.HyperControls.HyperPager HyperPager1;
        protected System.Web.UI.UpdatePanel UpdatePanel3;
        protected System.Web.UI.WebControls.Label CounterLabel;

        /// <summary>
        /// Page_Load runs only because it is attached as a Load handler here, alongside the button,
        /// sort and menu events.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(Page_Load);
            btnGo.Click += new EventHandler(btnGo_Click);
            btnClear.Click += new EventHandler(btnClear_Click);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            btnNewMessage.Click += new EventHandler(btnNewMessage_Click);
            HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);
            menuActions.Clicked += new EvbeDex.HyperControls.MenuClickedEventHandler(menuActions_Clicked);
            base.OnInit(e);
        }

        protected void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // The new sort is stored in session before rebuilding, because GenerateGrid reads
            // SortString both for the grid header and to choose the comparer.
            SortString = args.SortString;
            GenerateGrid();
        }

        /// <summary>
        /// The mail settings are looked up through UserCache on every access, and nothing is held
        /// in a field.
        /// </summary>
        private ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData UserSettings { get { return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress); } }

        private void btnNewMessage_Click(object sender, EventArgs e) // Fires when the new message button is clicked, opens the compose screen in a popup
        {
            AddressBook book = WebHelper.Current.GetUserAddressBook();
            string targets = "";
            ContactData c;
            foreach (string guid in HyperGrid1.CheckedRows)
            {
                c = book.GetContact(guid);
                if (c.email.Length > 1)
                    targets += c.email + ";";
            }

            // The recipient list goes into the application cache under a fresh 32-hex-digit key
            // instead of into the URL, and the compose page receives only the key as toguid. The
            // entry has a 15-minute sliding expiry and no absolute expiry.
            Guid initGuid = Guid.NewGuid();
            string key = initGuid.ToString("n");
            HttpContext.Current.Cache.Insert("--ContactListData" + key, targets, null, DateTime.MaxValue, TimeSpan.FromMinutes(15));
            string mapped = "";
            string category = "";

            // Boolean.Parse throws unless the value is "true" or "false" in any case, and the
            // parsed value is written back as "True" or "False".
            if (Request.QueryString["mapped"] != null)
                mapped = "&mapped=" + Boolean.Parse(Request.QueryString["mapped"]);

            if (Request.QueryString["category"] != null)
                category = "&category=" + Request.QueryString["category"];

            string ppath = string.Format("frmCompose.aspx?toguid={0}" + mapped + AppendFriendlyName + category, key);

            // The script waits 700 ms and then calls the parent window's OpenNewMessage with an
            // 800 by 600 window. The path is script-sanitized because it carries query-string
            // values.
            ScriptManager.RegisterStartupScript(Page, GetType(), "PopupNewMsg", "setTimeout(function(){parent.OpenNewMessage('" + WebPath.VirtualAppPath + "Main/" + XSSHelper.SanitizeForScript(ppath) + "', 800, 600);}, 700); ", true);
            // The grid is rebuilt for this postback, since this page sets up the grid's columns
            // and data in GenerateGrid.
            GenerateGrid();
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // Returning false from the client script stops the button from posting back, so the
            // column selector opens on the client only.
            btnGridSetup.ClientSideScriptOnClick = "ShowColumnSelector(); return false;";

            if (Request.QueryString["friendlyName"] != null)
            {
                // The friendly name from the query string becomes the page title after HTML
                // sanitizing. Without it, the generic contacts string is used.
                Title = XSSHelper.SanitizeForHtml(Request.QueryString["friendlyName"]);
            }
            else
                Title = GlobalStrings.Contacts;

            // Pressing Enter in any of the three search inputs runs the same postback as btnGo,
            // through the client EnterHandler function.
            txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            ddSearchType.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            lstCategories.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");

            ShowGridFooter = true;

            // If the sharing check throws, its message is already in ResultFailure and the rest of
            // the load is skipped, so no links, menus or grid are built.
            if (!(CheckSharing()))
                return;

            SetupOutlookButton();

            SetLinks();

            // The context menu uses the same menuActions_Clicked handler as the action menu, so
            // both share the import and export logic.
            HyperContextMenu1.CreateHyperMenu(HyperGrid1, new EvbeDex.HyperControls.MenuClickedEventHandler(menuActions_Clicked), btnEdit, btnDelete, btnNewMessage, menuActions);

            // On first load, the session search state is reconciled with the query string before
            // the dropdowns are filled. FillCategoriesListBox runs before GenerateGrid so the
            // category selection is in place when GenerateGrid reads it.
            if (!IsPostBack)
            {
                LoadSearch();
                PopulateSearchTypeDropdown();
                FillCategoriesListBox();

                txtSearchString.Text = SearchString;

                GenerateGrid();
            }

            // These literal client IDs match postbacks raised from script by the update panel and
            // the Go button. Renaming the controls or the placeholders that contain them would
            // stop these matches.
            if (Request.Form["__EVENTTARGET"] == "ctl00_MPH_UpdatePanel1")
                GenerateGrid();


            // A postback aimed at the Go button's client ID runs the search handler directly, with
            // null arguments that btnGo_Click does not use.
            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
            {
                btnGo_Click(null, null);
            }


        }

        /// <summary>
        /// With clearAll true, the search text, category and type are wiped from session before the
        /// usual query-string rules are applied. btnClear_Click calls it this way.
        /// </summary>
        private void LoadSearch(bool clearAll)
        {
            if (clearAll)
            {
                SearchString = "";
                SearchCat = "";
                SearchType = 0;
            }

            LoadSearch();
        }

        /// <summary>
        /// Runs on first load and after a clear, and decides whether the stored search still
        /// applies to the folder being opened.
        /// </summary>
        private void LoadSearch()
        {
            // For example, with stored category "work" and query category "Home", the lowercased
            // values differ. The search is cleared, SearchCat becomes "Home", and the method
            // returns before the nocategory and standard-folder rules run.
            if (Request.QueryString["category"] != null && Request.QueryString["category"].ToLowerInvariant() != SearchCat.ToLowerInvariant()) // if there was a category passed through the querystring, deactivate the search session variables
            {
                SearchString = "";
                SearchType = 0;
                IsAllSearch = false;
                SearchCat = Request.QueryString["category"];
                return;
            }
            else if ((Request.QueryString["category"] != null && SearchString.Length > 0) || (Request.QueryString["category"] != null && SearchType > 0))
            {
                ShowSearchRow = true;
            }
            // A single space marks contacts with no category, the same value used by the No
            // Category dropdown item.
            if (Request.QueryString["nocategory"] != null && SearchCat != " ") // if the contacts without a category were requested, deactivate the search session variables
            {
                SearchString = "";
                SearchType = 0;
                IsAllSearch = false;
                SearchCat = " ";
            }
            else if ((Request.QueryString["nocategory"] != null && SearchString.Length > 0) || (Request.QueryString["nocategory"] != null && SearchType > 0))
            {
                ShowSearchRow = true;
            }

            // For a standard folder, IsAllSearch is false on the first visit after a category
            // folder, so the stored search is wiped and the flag is set. On later visits the flag
            // is still true, and any stored filter is kept and the search row shown.
            if (Request.QueryString["category"] == null && Request.QueryString["nocategory"] == null) // if folder was a standard folder, load accordingly
            {
                if (!IsAllSearch)
                {
                    SearchString = "";
                    SearchType = 0;
                    SearchCat = "";
                    IsAllSearch = true;
                }
                else if ((SearchString != "" || SearchType != 0 || SearchCat != ""))
                {
                    ShowSearchRow = true;
                }

                // Both dropdown highlight indexes go back to the first item for a standard folder.
                ClearSearchCat = 0;
                ClearSearchType = 0;
            }
        }

        /// <summary>
        /// The pager's current page is captured into session first, because GenerateGrid pages from
        /// SavedPageNum rather than from the pager.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            SavedPageNum = HyperPager1.CurrentPageIndex;
            GenerateGrid();
        }

        /// <summary>
        /// Public shortcut to the virtual application root path.
        /// </summary>
        public string VR { get { return EvbeDex.Web.WebPath.VirtualAppPath; } }

        /// <summary>
        /// Rebuilds the grid from scratch on each call. It clears and re-adds the columns, sets the
        /// sort images and double-click link, then loads data one of two ways depending on whether
        /// a search string is stored.
        /// </summary>
        public void GenerateGrid()
        {
            string popup = "popup=true&";
            btnEdit.NavigateTarget = "doubleclick";

            // The {0} placeholder is left for the guid-bound URL column added below. The category
            // or nocategory parameters and the friendly name are carried into the contact screen's
            // link.
            string returnLink = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmContact.aspx?" + popup + "guid={0}" + AppendQS + AppendFriendlyName;
            returnLink = WebHelper.Current.AddSharingQuery(returnLink);

            HyperGrid1.SortString = SortString;
            HyperGrid1.Columns.Clear();

            HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
            HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";

            // The checkbox column is bound to guid, and the delete, message and menu handlers
            // treat CheckedRows entries as contact guids.
            HyperGrid1.AddColumn(new HGCheckBoxColumn("guid"));
            foreach (HGDataColumn c in GridColumnFactory.Contacts.GenerateColumns())
                HyperGrid1.AddColumn(c);

            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("guid", returnLink));
            HyperGrid1.DoubleClickCallback = "DoubleClick";

            HyperPager1.HyperGridControl = HyperGrid1.ClientID;
            // The pager starts at the session page. The search, clear and regenerate handlers
            // update that page before rebuilding.
            HyperPager1.CurrentPageIndex = SavedPageNum;

            string selectedCategory = "";
            Boolean isCategorySelected = GetCategorySettings(out selectedCategory);

            {
                IComparer<ContactData> c = null;
                // Grid sort strings map to comparers. Any value not listed, including the default
                // "DisplayAs", sorts by display name ascending. For example, "company desc" uses
                // the company comparer with descending set to true.
                switch (SortString)
                {
                    default:
                        c = new ContactData.ContactDataDisplayComparer(false);
                        break;
                    case "DisplayAs desc":
                        c = new ContactData.ContactDataDisplayComparer(true);
                        break;
                    case "email desc":
                        c = new ContactData.ContactDataEmailComparer(true);
                        break;
                    case "email":
                        c = new ContactData.ContactDataEmailComparer(false);
                        break;
                    case "company desc":
                        c = new ContactData.ContactDataCompanyComparer(true);
                        break;
                    case "company":
                        c = new ContactData.ContactDataCompanyComparer(false);
                        break;
                }

                int pageSize = Constants.User_MaxItemsOnPage;
                List<ContactData> contactList;

                // With a search, paging happens here. All contacts are loaded, filtered by
                // SearchContacts, sorted and counted, and only then sliced to the current page, so
                // the counter shows matches rather than the whole book.
                if (SearchString.Length > 0) // if searching, load all contacts and page the results here
                {
                    AddressBook book = WebHelper.Current.GetUserAddressBook();
                    contactList = new List<ContactData>(book.GetContacts());
                    contactList = SearchContacts(contactList, selectedCategory);

                    contactList.Sort(c);

                    CounterLabel.Text = string.Format(RenbeRix.HelperClasses.Strings.Main.frmContacts.ContactCount, contactList.Count);

                    HyperPager1.SetupPageLimits(pageSize, contactList.Count);
                    contactList = HyperPager1.GetPageInList<ContactData>(contactList);
                }
                else // return just one page of results and page server side
                {
                    // Without a search, only one page is fetched. With a page size of 25 and
                    // SavedPageNum 2, the range sent is 50 to 75 together with the selected
                    // category. The backend's TotalCount drives the pager and counter, and sorting
                    // applies only within the fetched page.
                    AddressBook book = WebHelper.Current.GetUserAddressBook(pageSize * SavedPageNum, pageSize * (SavedPageNum + 1), selectedCategory);  // sends page range and category to backend query
                    HyperPager1.SetupPageLimits(pageSize, book.TotalCount);

                    CounterLabel.Text = string.Format(RenbeRix.HelperClasses.Strings.Main.frmContacts.ContactCount, book.TotalCount);

                    contactList = new List<ContactData>(book.GetContacts());
                    contactList.Sort(c);
                }

                HyperGrid1.DataSource = contactList;
                HyperGrid1.DataBind();
            }
        }

        private void btnDelete_Click(object sender, EventArgs e) // Fires when the delete button is clicked, deletes the selected contacts from the address book and saves it
        {
            AddressBook book = WebHelper.Current.GetUserAddressBook();
            // All checked guids are deleted and the book is saved once. With no rows checked, the
            // book is still saved unchanged.
            foreach (string guid in HyperGrid1.CheckedRows)
                book.DeleteContact(guid);
            book.Save();
            GenerateGrid();
        }

        public void SetLinks() // sets the link that opens the new contact screen in a popup window
        {
            string newContactQS = "frmContact.aspx?nc=true";

            string mapped = Request.QueryString["mapped"];
            string user = Request.QueryString["user"];

            // The mapped and user values, with the friendly name, are forwarded only when both are
            // present.
            if (mapped != null && user != null)
                newContactQS += string.Format("&mapped={0}&user={1}{2}", mapped, user, AppendFriendlyName);

            // popup=true is appended after sanitizing, and the window opens at 600 by 500.
            string newContactLink = "OpenNewMessage('" + XSSHelper.SanitizeForScript(newContactQS) + "&popup=true', 600, 500);";

            AddContactLabel.ClientSideScriptOnClick = newContactLink;
            
        }

        /// <summary>
        /// Returns false only when VerifyAccess throws, after putting its message in ResultFailure.
        /// Otherwise it adjusts the controls from the access level and shared flag and returns
        /// true.
        /// </summary>
        private bool CheckSharing()
        {
            try { WebHelper.Current.VerifyAccess(SharingItem.AddressBook, string.Empty, out m_shared, out m_access); }
            catch (Exception exc) { ResultFailure = exc.Message; return false; }

            // Read access hides delete, edit and import, but export and new message stay visible.
            if (m_access == ShareAccess.Read)
            {
                btnDelete.Visible = false;
                btnEdit.Visible = false;
                menuImport.Visible = false;
            }
            if (m_shared)
            {
                ShowShareInfo = true;
                // The access name becomes a resource key, so ShareAccess.Read looks up
                // "@SharingRead".
                ShareLiteral.Text = string.Format(GlobalStrings.SharedResource, WebHelper.Current.ResourceOwnerUsername, GlobalString("@Sharing" + m_access.ToString()));
            }
            else ShowShareInfo = false;

            // This relies on the enum's numeric order: on a shared book, any level below Full
            // hides the add-contact button.
            if (m_shared && ((int)m_access < (int)ShareAccess.Full))
            {
                AddContactLabel.Visible = false;
            }

            return true;
        }

        /// <summary>
        /// Filters by category first, then by search text against the fields chosen by the
        /// SearchType bit flags: 1 is email, 2 is display name and 4 is full name.
        /// </summary>
        private List<ContactData> SearchContacts(List<ContactData> contacts, string category)
        {
            string searchString = SearchString.ToLowerInvariant(); ;

            List<ContactData> foundContacts = new List<ContactData>();
            foreach (ContactData contact in contacts)
            {
                // An empty category means All and a single space means No Category, and both start
                // as a match. For No Category, any contact that has categories is skipped.
                bool match = category.Length == 0 || category == " ";
                if (category == " " && contact.categories.Length > 0) // special type for locating contacts with no category
                    continue;

                // Otherwise, a contact matches if any of its categories equals the selected value,
                // ignoring case.
                foreach (string c in contact.categories) // cycle through each category for this contact and see if it is one of the categories for this contact in the dropdown box
                {
                    if (match || string.Compare(c, category, true) == 0)
                    {
                        match = true;
                        break;
                    }
                }
                if ((match)) // search the address book contacts for contacts that match the given search criteria.  These will be added to the object list and sent to the grid
                {
                    // For example, SearchType 7 with search "ann" keeps a contact whose full name
                    // contains "Ann" even if its email does not. SearchType 0 matches nothing.
                    if (((SearchType & 1) > 0 && contact.email.ToLowerInvariant().Contains(searchString))
                        || ((SearchType & 2) > 0 && contact.DisplayAs.ToLowerInvariant().Contains(searchString))
                        || ((SearchType & 4) > 0 && contact.fullName.ToLowerInvariant().Contains(searchString)))
                    {
                        foundContacts.Add(contact);
                    }
                }
            }
            return foundContacts;
        }

        private bool GetCategorySettings(out string selectedCategory)
        {
            bool isSelected = false;
            selectedCategory = "";

            // Index 0 is All Categories, so any higher index counts as selected, including No
            // Category at index 1, whose value is a single space. An index of -1 leaves the
            // category empty.
            if (lstCategories.SelectedIndex > 0) // if it is an actual category (not all or none) get the category string and set the isselected variable to true
            {
                isSelected = true;
                selectedCategory = lstCategories.SelectedValue;
            }
            return isSelected;
        }

        private void FillCategoriesListBox()  // fills the dropdown list with the user's contact categories
        {
            string[] categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, WebHelper.Current.GetResourceOwner().EmailAddress);

            lstCategories.Items.Clear();
            lstCategories.Items.Add(new ListItem(GlobalStrings.AllCategories, ""));
            lstCategories.Items.Add(new ListItem(GlobalStrings.NoCategory, " "));

            // Items are sorted by display text. Each value is the trimmed, lowercased name, which
            // is the form passed to the backend and compared in SearchContacts.
            Array.Sort(categories);
            for (int i = 0; i < categories.Length; i++)
            {
                string val = categories[i].Trim().ToLowerInvariant();
                lstCategories.Items.Add(new ListItem(categories[i], val));
            }

            string category = Request.QueryString["category"];
            string none = Request.QueryString["nocategory"];
            // Setting SelectedValue to a value not in the list throws, for example when the query
            // names a category the user no longer has. The catch leaves the selection and the
            // highlight indexes unchanged.
            try
            {

                if (category != null) // highlights the drop down option for the selected category
                {
                    lstCategories.SelectedValue = category == " " ? " " : category.Trim().ToLowerInvariant();
                    ClearSearchCat = lstCategories.SelectedIndex;
                    ClearSearchType = 0;
                }
                else if (none != null)
                {
                    lstCategories.SelectedValue = " ";
                    ClearSearchCat = lstCategories.SelectedIndex;
                    ClearSearchType = 0;
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Hides the button unless domain shared contacts and enterprise licensing are both
        /// enabled. The client script is still set even when the button is hidden.
        /// </summary>
        private void SetupOutlookButton()
        {
            bool sharedContacts = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedContacts;
            if (!sharedContacts || !LicensingHelper.Details.HasEnterpriseFunctionality)
                OutlookButton.Visible = false;


            // This local name hides the page's Page property inside this method and only carries
            // the folder type passed to OpenPopup.
            string Page = "contacts";
            string folderName = "";
            string folder = Request.QueryString["user"];

            ShareConnectorData connector = WebHelper.Current.GetUsersShareConnector(Global.CurrentUser, SharingItem.AddressBook, "AddressBook_");

            // On a shared book with no share connector, the button is hidden and the method
            // returns before any script is set.
            if (connector == null && WebHelper.Current.IsSharedResource)
            {
                OutlookButton.Visible = false;
                return;
            }

            // With no user in the query string, the folder is the user's own contacts. Otherwise
            // the connector's friendly name is used, or an empty string when there is no
            // connector.
            string friendlyName = (folder == null || folder == "") ? GlobalStrings.MyContacts : connector == null ? "" : connector.FriendlyName;

            OutlookButton.ClientSideScriptOnClick = string.Format("javascript: OpenPopup('{0}','{1}','{2}','{3}')", XSSHelper.SanitizeForScript(Page), XSSHelper.SanitizeForScript(folderName), XSSHelper.SanitizeForScript(WebHelper.Current.ResourceOwnerUsername), XSSHelper.SanitizeForScript(friendlyName));
        }

        private void PopulateSearchTypeDropdown()
        {
            ddSearchType.Items.Clear();
            ddSearchType.Items.Add(new ListItem(GlobalStrings.AllFields, "Any"));
            ddSearchType.Items.Add(new ListItem(GlobalStrings.Email, "Email"));
            ddSearchType.Items.Add(new ListItem(GlobalStrings.DisplayName, "DisplayNames"));
            ddSearchType.Items.Add(new ListItem(GlobalStrings.FullName, "FullName"));

            // The item order above fixes the mapping: SearchType 7 selects index 0, 1 selects 1, 2
            // selects 2 and 4 selects 3. Any other value, such as 0, leaves the default selection.
            switch (SearchType)
            {
                case 7:
                    ddSearchType.SelectedIndex = 0;
                    break;
                case 1:
                    ddSearchType.SelectedIndex = 1; //email only
                    break;
                case 2:
                    ddSearchType.SelectedIndex = 2; //display only
                    break;
                case 4:
                    ddSearchType.SelectedIndex = 3; //last first only
                    break;
            }
        }

        /// <summary>
        /// Appends a URL-encoded category when a category index above 0 is selected, so "work" adds
        /// "&amp;category=work".
        /// </summary>
        private string GetReturnPathWithCategory()
        {
            string selectedCategory;
            Boolean isCategorySelected = GetCategorySettings(out selectedCategory);
            string path = PagePathAndQuery;
            if (isCategorySelected)
                path += "&category=" + HttpUtility.UrlEncode(selectedCategory);

            return path;
        }

        private void menuActions_Clicked(object sender, MenuClickedEventArgs args)
        {
            AddressBook book = WebHelper.Current.GetUserAddressBook();

            string[] guids = HyperGrid1.CheckedRows.ToArray();

            // Import and ExportAll work without a selection. Every other menu value needs at least
            // one checked row, or it reports an error and rebuilds the grid.
            if (args.ClickedItem.Value != "ExportAll" && args.ClickedItem.Value != "Import" && guids.Length == 0)
            {
                ResultFailure = RenbeRix.HelperClasses.Strings.Main.frmContacts.NoContactsSelected;
                GenerateGrid();
                return;
            }
            if (args.ClickedItem.Value == "Import")
            {
                // The address book is handed to the upload page through session before the
                // redirect. Redirect with true ends the response here.
                SessionData.AddressBook = book;
                string path = WebHelper.Current.AddSharingQuery("frmUploadContacts.aspx?dest=user");
                Response.Redirect(path, true);
            }
            else if (args.ClickedItem.Value == "ExportAll")
            {
                ContactData[] allContacts = book.GetContacts();
                BrowserDownload browserdl = new BrowserDownload(Context);
                // A single contact is sent as one vCard, while zero or several contacts are
                // zipped. Failures while zipping are logged and nothing is sent.
                if (allContacts.Length == 1)
                {
                    browserdl.BrowserSaveAsVcf(allContacts[0]);
                }
                else
                {
                    try
                    {
                        ArrayList arrayOfTempVCards = new ArrayList();
                        foreach (ContactData c in allContacts)
                            arrayOfTempVCards.Add(c.ToVCard());

                        Zipper zipper = new Zipper();
                        zipper.Zip((VCard[])arrayOfTempVCards.ToArray(typeof(VCard)));
                        string filename = "vCards.zip";
                        // A new guid in the stored file name keeps separate exports apart in the
                        // processing folder, while the browser sees the fixed name vCards.zip.
                        string vCardFile = ZallaLioPaths.MailProcessingPath + Guid.NewGuid() + filename;
                        zipper.Save(vCardFile);
                        browserdl.BrowserSaveFile(vCardFile, filename);
                    }
                    catch (Exception ex)
                    {
                        Utility.LogError(ex, "Could not send zipped vCards to the browser.");
                    }
                }
            }
            else if (args.ClickedItem.Value == "Export")
            {
                BrowserDownload browserdl = new BrowserDownload(Context);
                // One selected contact is streamed as a single vCard and the handler returns.
                // Otherwise each selected guid is looked up and zipped as in ExportAll.
                if (guids.Length == 1)
                {
                    browserdl.BrowserSaveAsVcf(book.GetContact(guids[0]));
                    return;
                }
                try
                {
                    ArrayList arrayOfTempVCards = new ArrayList();
                    foreach (string guid in guids)
                        arrayOfTempVCards.Add(book.GetContact(guid).ToVCard());
                    Zipper zipper = new Zipper();
                    zipper.Zip((VCard[])arrayOfTempVCards.ToArray(typeof(VCard)));
                    string filename = "vCards.zip";
                    string vCardFile = ZallaLioPaths.MailProcessingPath + Guid.NewGuid().ToString() + filename;
                    zipper.Save(vCardFile);
                    browserdl.BrowserSaveFile(vCardFile, filename);
                }
                catch (Exception ex)
                {
                    Utility.LogError(ex, "Could not send zipped vCards to the browser.");
                }
            }
        }

        private void btnGo_Click(object sender, EventArgs e)
        {
            // Copies the form into session and resets to the first page before rebuilding. The
            // search type maps to bits: Any is 7, Email is 1, DisplayNames is 2, and anything else
            // is 4.
            SearchString = txtSearchString.Text.Trim();

            if (ddSearchType.SelectedValue == "Any")
                SearchType = 1 + 2 + 4;
            else if (ddSearchType.SelectedValue == "Email")
                SearchType = 1;
            else if (ddSearchType.SelectedValue == "DisplayNames")
                SearchType = 2;
            else
                SearchType = 4;

            SearchCat = lstCategories.SelectedValue;

            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = SavedPageNum;
            GenerateGrid();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // The stored search is cleared and the query-string rules are reapplied, so a category
            // folder gets its category back in SearchCat.
            LoadSearch(true);
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = SavedPageNum;
            GenerateGrid();
        }

        private string AppendQS
        {
            get
            {
                // Passes the folder parameters on as they arrived, so "?category=work" gives
                // "&category=work".
                string cat = Request.QueryString["category"] == null ? "" : "&category=" + Request.QueryString["category"];
                string nocat = Request.QueryString["nocategory"] == null ? "" : "&nocategory=" + Request.QueryString["nocategory"];
                return cat + nocat;
            }
        }

        public string AppendFriendlyName
        {
            get { 
            string friendlyName = Request.QueryString["friendlyName"];

                // Returns "&friendlyName=" followed by the HTML-encoded value, or an empty string
                // when the parameter is absent.
                if (friendlyName != null)
                    return "&friendlyName=" + HttpUtility.HtmlEncode(friendlyName);
            
            return "";
            }
        }

        private bool IsAllSearch // Saves search filter as a session variable, Is used in the folder navigation method "LoadSearch()" so search is not reapplied when returning to this page
        {
            get { return (Session["LastContactAllSearch"] == null) ? false : (bool)Session["LastContactAllSearch"]; }
            set { Session["LastContactAllSearch"] = value; }
        }

        private string SearchString // Saves search string as a session variable, Is used in the method "LoadSearch()" so search is not removed when returning to this page
        {
            get { return (Session["LastContactSearchString"] == null) ? string.Empty : Session["LastContactSearchString"].ToString(); }
            set { Session["LastContactSearchString"] = value; }
        }

        private string SortString
        {
            // Defaults to "DisplayAs", which falls through to the ascending display-name comparer
            // in GenerateGrid.
            get { return Session["LastContactSortString"] == null ? "DisplayAs" : Session["LastContactSortString"].ToString(); }
            set { Session["LastContactSortString"] = value; }
        }

        private int SearchType // Saves search type as a session variable, Is used in the method "LoadSearch()" so search is not removed when returning to this page 
        {
            get { return (Session["LastContactSearchType"] == null) ? 0 : (int)Session["LastContactSearchType"]; }
            set { Session["LastContactSearchType"] = value; }
        }

        public int ClearSearchType // dropdown highlight
        {
            get { return (Session["LastClearContactType"] == null) ? 0 : (int)Session["LastClearContactType"]; }
            set { Session["LastClearContactType"] = value; }
        }

        private string SearchCat // Saves search category as a session variable, Is used in the method "LoadSearch()" so search is not removed when returning to this page 
        {
            get { return (Session["LastContactCatType"] == null) ? string.Empty : Session["LastContactCatType"].ToString(); }
            set { Session["LastContactCatType"] = value; }
        }

        public int ClearSearchCat // dropdown highlight
        {
            get { return (Session["LastClearContactCat"] == null) ? 0 : (int)Session["LastClearContactCat"]; }
            set { Session["LastClearContactCat"] = value; }
        }

        private int SavedPageNum
        {
            // Zero-based page index, shared like every value here by all requests in the same
            // session.
            get { return (Session["LastContactSavedPageNum"] == null) ? 0 : (int)Session["LastContactSavedPageNum"]; }
            set { Session["LastContactSavedPageNum"] = value; }
        }
    }
}
