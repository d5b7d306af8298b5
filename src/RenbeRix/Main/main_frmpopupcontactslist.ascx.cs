/*
 * Shows a popup where the user picks recipients from one contact source and sends them back to the
 * opening page as one address string. A drop-down lists the sources: the domain's global address
 * list, the user's own contacts (all, or one category) and address books shared with the user.
 * Each item's value starts with a one-character code, and category and share items add a space and
 * a Base64 key. Changing the selection decodes that key into session, and the ContactList property
 * reads the code to load the matching book. GetInfo turns the book into one row per email address,
 * both for filling the grid and for resolving the checked rows when OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SmartAssembly.Attributes;
using EvbeDex.Common.Utilities;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Contacts;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.HyperControls;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Web.Controls;
using EvbeDex.Common.XSS;

namespace RenbeRix.Main
{
    public class frmPopupContactsList : CustomPage
    {
        #region Controls

        protected UpdatePanel ListsUpdatePanel;
        protected DropDownList cmboContactLists;
        protected ButtonBarIcon CancelTextImageButton;
        protected ButtonBarIcon OKImageButton;
        protected UpdatePanel UP1;
        protected HyperContextMenu HyperContextMenu1;
        protected HyperGrid HyperGrid1;

        #endregion

        #region Properties

        /// <summary>
        /// The chosen category is kept in session so it survives postbacks. The getter seeds an
        /// empty string, so readers never get null.
        /// </summary>
        private string Category
        {
            get
            {
                if (Session["category"] == null)
                {
                    Session["category"] = "";
                }
                return Session["category"].ToString();
            }
            set
            {
                Session["category"] = value;
            }
        }

        /// <summary>
        /// The chosen share's friendly name is kept in session and read only when the selected code
        /// is 3.
        /// </summary>
        private string FriendlyShareName
        {
            get
            {
                if (Session["friendlyShareName"] == null)
                {
                    Session["friendlyShareName"] = "";
                }
                return Session["friendlyShareName"].ToString();
            }
            set
            {
                Session["friendlyShareName"] = value;
            }
        }

        /// <summary>
        /// Holds the Dynamic LINQ ordering used by PopulateGrid. It defaults to "fullName"
        /// (ascending) and is replaced by the grid's sort string on SortChanged.
        /// </summary>
        private string SearchString
        {
            get
            {
                if (Session["ContactsSearchString"] == null)
                {
                    Session["ContactsSearchString"] = "fullName";
                }
                return Session["ContactsSearchString"].ToString();
            }
            set
            {
                Session["ContactsSearchString"] = value;
            }
        }

        /// <summary>
        /// Caches the book for the rest of this request, since the page object is rebuilt for each
        /// request.
        /// </summary>
        private AddressBook _contactList;
        private AddressBook ContactList
        {
            get
            {
                if (_contactList != null)
                    return _contactList;

                // Only the first character picks the source, so "1 <key>" and "3 <key>" land in
                // cases 1 and 3. The name itself comes from the session-backed properties, not
                // from this value. An empty SelectedValue would throw here.
                char selectedListString = cmboContactLists.SelectedValue[0];
                if (selectedListString.ToString() == null)
                    selectedListString = '0';
                switch (selectedListString.ToString().Trim().ToLowerInvariant())
                {
                    // Code 0 and any unknown code load the user's own full address book.
                    case "0":
                    default:
                        _contactList = AddressBook.LoadUserAddressBook(Global.CurrentUser.EmailAddress);
                        break;
                    case "1":
                        _contactList = GetUserContactsMatchingCategory(Category);
                        break;
                    case "2":
                        _contactList = GetGlobalContactList();
                        break;
                    case "3":
                        _contactList = GetSharedContactList(FriendlyShareName);
                        break;
                }
                return _contactList;
            }
        }

        private ShareConnectorData[] _sharedContactLists;
        /// <summary>
        /// Lazily collects the current user's share connectors of address-book type and sorts them
        /// with the type's default ordering.
        /// </summary>
        private ShareConnectorData[] SharedContactLists
        {
            get
            {
                if (_sharedContactLists == null)
                {
                    List<ShareConnectorData> sharedContactLists = new List<ShareConnectorData>();
                    foreach (ShareConnectorData shareConnector in RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser))
                    {
                        if (shareConnector.ShareType == SharingItem.AddressBook)
                            sharedContactLists.Add(shareConnector);
                    }
                    sharedContactLists.Sort();
                    _sharedContactLists = sharedContactLists.ToArray();
                }
                return _sharedContactLists;
            }
        }

        private DomainSettingsData _domainSettingsData;
        private DomainSettingsData DomainSettingsData
        {
            get
            {
                if (_domainSettingsData == null)
                    _domainSettingsData = _domainSettingsData = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                return _domainSettingsData;
            }
        }

        #endregion

        #region Events

        protected override void OnInit(EventArgs e)
        {
            cmboContactLists.SelectedIndexChanged += new EventHandler(cmboContactLists_SelectedIndexChanged);
            OKImageButton.Click += new EventHandler(OKImageButton_Click);
            HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);
            Load += new EventHandler(Page_Load);
            OKImageButton.Focus();
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Recipients;
            // Runs on the first request only: it sets the default sort, builds the drop-down and
            // fills the grid. On postbacks the drop-down comes from view state and the event
            // handlers refill the grid.
            if (!IsPostBack)
            {
                HyperGrid1.SortString = "fullName asc";
                SetContactLists();
                PopulateGrid();
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Builds a new in-memory book holding only the user's contacts that have at least one
        /// category matching the given one. Contacts with an empty categories array are skipped.
        /// </summary>
        private AddressBook GetUserContactsMatchingCategory(string category)
        {
            AddressBook userContacts = AddressBook.LoadUserAddressBook(Global.CurrentUser.EmailAddress);
            AddressBook filteredList = new AddressBook(Global.CurrentUser.UserName);

            // The value is trimmed and lowercased, which matches how SetContactLists builds the
            // category keys.
            string searchString = category.Trim().ToLowerInvariant();

            foreach (ContactData contact in userContacts.GetContacts())
            {
                if (contact.categories.Length > 0 && ContactMatchesCategory(contact, searchString))
                {
                    filteredList.AddContact(contact);
                }
            }
            return filteredList;
        }

        private bool ContactMatchesCategory(ContactData contact, string category)
        {
            // A contact matches when any one of its categories, trimmed, compares equal to the
            // search value.
            return contact.categories.Any(categoryItem => categoryItem.Trim().EqualsInvariant(category));
        }

        /// <summary>
        /// Loads the first address-book share whose trimmed friendly name matches. If no share
        /// matches, or anything throws, it falls back to the user's own address book.
        /// </summary>
        private AddressBook GetSharedContactList(string friendlyName)
        {
            AddressBook list = null;
            try
            {
                string friendlyNameLower = friendlyName.Trim().ToLowerInvariant();
                foreach (ShareConnectorData sharedResource in RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser))
                {
                    if (sharedResource.ShareType == SharingItem.AddressBook && sharedResource.FriendlyName.Trim().EqualsInvariant(friendlyNameLower))
                    {
                        // The owner's address is built as OwnerUsername plus "@" plus the current
                        // user's domain.
                        list = AddressBook.LoadUserAddressBook(sharedResource.OwnerUsername + "@" + Global.CurrentUser.Domain);
                        break;
                    }
                }
            }
            catch { }
            return list ?? AddressBook.LoadUserAddressBook(Global.CurrentUser.EmailAddress);
        }

        /// <summary>
        /// Builds an in-memory book from the global address list and skips users hidden from LDAP.
        /// Each kept entry becomes a contact with only a display name and one email.
        /// </summary>
        private AddressBook GetGlobalContactList()
        {
            AddressBook list = new AddressBook(Global.CurrentUser.UserName);
            foreach(GALUser galUser in RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.Domain).RawUserList)
            {
                if (!galUser.HideFromLdap)
                {
                    ContactData contact = new ContactData();
                    contact.DisplayAs = galUser.DisplayAs;
                    contact.EmailAddressList.Add(galUser.email);
                    list.AddContact(contact);
                }
            }
            
            return list;
        }

        /// <summary>
        /// Each checked row key is an email. All GetInfo rows carrying that email are appended, so
        /// an address shared by two contacts appears twice. A row named Ann with email e gives
        /// "Ann" &lt;e&gt;; and a row with no name gives e; — every entry ends with "; ".
        /// </summary>
        private void OKImageButton_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            bool addressesAdded = false;
            // Rows are rebuilt from the list selected now, so a checked email resolves only if it
            // belongs to that list.
            List<GridInfo> userInfo = GetInfo();
            foreach (string email in HyperGrid1.CheckedRows)
            {
                foreach (GridInfo user in userInfo)
                {
                    if (user.email == email)
                    {
                        addressesAdded = true;
                        string name = user.fullName;
                        if (name.HasValue())
                        {
                            sb.Append("\"" + name + "\" <" + email + ">; ");
                        }
                        else
                        {
                            sb.Append(email + "; ");
                        }
                    }
                }
            }

            if (addressesAdded)
            {
                // The text is sanitized for the single-quoted script literal and passed to
                // ReturnData before the popup closes. Both branches use the key "UpdateControl",
                // so only one script is registered.
                string js = "ReturnData('" + XSSHelper.SanitizeForScript(sb.ToString()) + "'); ClosePopup();";
                ScriptManager.RegisterStartupScript(Page, this.GetType(), "UpdateControl", js, true);
            }
            else
            {
                // When nothing matched, the popup just closes without returning data.
                string js = "ClosePopup();";
                ScriptManager.RegisterStartupScript(Page, this.GetType(), "UpdateControl", js, true);
            }
        }

        /// <summary>
        /// Adds items in this order: the global list (code 2) when the domain shares it, then all
        /// own contacts (code 0, selected), then one item per category (code 1), then shares (code
        /// 3) only when enterprise functionality and shared folders are both enabled.
        /// </summary>
        private void SetContactLists()
        {
            bool calendarUpdatesEnabled = CustomMailPage.HasEnterpriseFunctionality;

            cmboContactLists.Items.Clear();

            if (DomainSettingsData.SharedGlobalAddressList)
            {
                cmboContactLists.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.GlobalAddressList, "2"));
            }

            cmboContactLists.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0} [{1}]", GlobalStrings.MyContacts, GlobalStrings.AllCategories), "0"));
            // A failed selection is ignored and the drop-down keeps its default.
            try { cmboContactLists.SelectedValue = "0"; }
            catch { }

            foreach (string category in RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress))
            {
                // Base64 keeps categories with spaces or punctuation intact after the "1 " prefix.
                // The lowercased form is what Category later holds.
                string base64Encoded = EncodeToBase64(category.Trim().ToLowerInvariant());
                cmboContactLists.Items.Add(new System.Web.UI.WebControls.ListItem(
                    GlobalStrings.MyContacts + " - " + category,
                    "1 " + base64Encoded));
            }

            // Any failure while adding shares is swallowed, so the items already added still show.
            try
            {
                if (calendarUpdatesEnabled && DomainSettingsData.SharedFolders)
                {
                    foreach (ShareConnectorData sharedResource in SharedContactLists)
                    {
                        string base64Encoded = EncodeToBase64(sharedResource.FriendlyName.Trim().ToLowerInvariant());
                        cmboContactLists.Items.Add(new System.Web.UI.WebControls.ListItem(sharedResource.FriendlyName, "3 " + base64Encoded));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Round-trips with DecodeFromBase64 through UTF-8, for example "vip" becomes the bytes 76
        /// 69 70 and then "dmlw".
        /// </summary>
        private string EncodeToBase64(string textToEncode)
        {
            byte[] textAsBytes = Encoding.UTF8.GetBytes(textToEncode);
            return Convert.ToBase64String(textAsBytes);
        }

        private string DecodeFromBase64(string textToDecode)
        {
            byte[] textAsBytes = Convert.FromBase64String(textToDecode);
            return Encoding.UTF8.GetString(textAsBytes);
        }

        /// <summary>
        /// Substring(2) drops the "1 " or "3 " prefix before decoding into session. Codes 0 and 2
        /// leave the stored category and share name unchanged. The grid is then refilled through
        /// ContactList.
        /// </summary>
        private void cmboContactLists_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedValue = cmboContactLists.SelectedValue;
            switch (selectedValue[0])
            {
                case '1':
                    string encodedCategory = selectedValue.Substring(2);
                    Category = DecodeFromBase64(encodedCategory);
                    break;
                case '3':
                    string encodedFriendlyName = selectedValue.Substring(2);
                    FriendlyShareName = DecodeFromBase64(encodedFriendlyName);
                    break;
            }

            PopulateGrid();
        }

        /// <summary>
        /// Rebuilds the grid from the currently selected list and the stored sort.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            PopulateGrid();
        }

        /// <summary>
        /// Columns are redefined on every fill. The checkbox column is keyed on email, which is why
        /// CheckedRows yields the addresses that OK looks up. Display columns HTML-encode values
        /// and show a dash when empty.
        /// </summary>
        private void PopulateGrid()
        {
            ShowGridFooter = true;

            HyperGrid1.Columns = new List<HGDataColumn>() {
                new HGCheckBoxColumn("email"),
                new HGDataColumn("fullName", GlobalStrings.DisplayName){AutoSort = "fullName", DashOnEmpty = true, HtmlEncode = true},
                new HGDataColumn("email", GlobalStrings.EmailAddress){AutoSort = "email", DashOnEmpty = true, HtmlEncode = true}
            };

            // The sort string, such as "fullName asc", is parsed against GridInfo, so it must name
            // one of that class's properties.
            var dynamicResults = GetInfo().AsQueryable().OrderBy(SearchString).ToList();
            HyperGrid1.DataSource = dynamicResults;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Produces one row per non-empty email address. A contact with no usable address adds no
        /// rows.
        /// </summary>
        private List<GridInfo> GetInfo()
        {
            var contacts = ContactList.GetContacts();
            var list = new List<GridInfo>();
            foreach (var contact in contacts)
            {
                // not adding by contact but by email address so that a single contact could have multiple email addresses and they would be broken into separate entries
                foreach (var email in contact.EmailAddressList)
                {
                    if(email.HasValue())
                    {
                        list.Add(new GridInfo
                        {
                        fullName = contact.DisplayAs,
                        email = email
                        });
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Stores the new sort in session so later refills, including category or share switches,
        /// keep the same order.
        /// </summary>
        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SearchString = args.SortString;
            PopulateGrid();
        }
        #endregion

        /// <summary>
        /// Row type for the grid. Its property names are used as strings by the columns, the sort
        /// expressions and the email lookup, so renaming one breaks binding and sorting.
        /// </summary>
        [Serializable]
        [DoNotObfuscateType]
        public class GridInfo
        {
            public string fullName { get; set; }
            public string email { get; set; }
        }
    }
}
