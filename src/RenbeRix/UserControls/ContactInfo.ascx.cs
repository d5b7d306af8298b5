namespace RenbeRix.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using EvbeDex.HyperControls;
    using EvbeDex.Common.XSS;
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Misc;
    using ZallaLio.RemoteInterface.DataClasses;

    /// <summary>
    /// The contact form that frmContact (a contact of an address book or the GAL) and frmMyInfo (the user's own
    /// card) declare as wucContactInfo: one page view per tab of the page's strip (name and e-mail, home, work,
    /// other, categories); ContactData fills the form and reads it back.
    /// </summary>
    public class ContactInfo : UserControl
    {
        protected HyperMultiPage MP1;
        protected TextSetting txtDisplayAs;
        protected TextSetting txtFirstName;
        protected TextSetting txtMiddleName;
        protected TextSetting txtLastName;
        protected TextSetting txtEmail;
        protected TextSetting txtEmail2;
        protected TextSetting txtMobilePhone;
        protected TextSetting txtHomePhone;
        protected TextSetting txtHomeStreet;
        protected TextSetting txtHomeCity;
        protected TextSetting txtHomeState;
        protected TextSetting txtHomeZip;
        protected TextSetting txtHomeCountry;
        protected TextSetting txtCompany;
        protected TextSetting txtJobTitle;
        protected TextSetting txtBusPhone;
        protected TextSetting txtBusStreet;
        protected TextSetting txtBusCity;
        protected TextSetting txtBusState;
        protected TextSetting txtBusZip;
        protected TextSetting txtBusCountry;
        protected TextSetting txtWebPage;
        protected TextSetting txtBirthDate;
        protected TextSetting txtAdditionalInfo;
        protected HyperPageView CategoriesTab;
        protected CheckBoxList chkCategories;

        public bool isFromGal;
        public bool ValidateEmailAddress;
        public bool ShowGroups;
        public bool ShowVCardLink = true;
        public bool pictureChanged;
        /// <summary>
        /// The address and display name a new contact starts with (frmContact's ?email= and ?displ=, the
        /// message's add-contact link).
        /// </summary>
        public string Email { get { return txtEmail.Text; } set { txtEmail.Text = value ?? string.Empty; } }
        public string DisplayAs { get { return txtDisplayAs.Text; } set { txtDisplayAs.Text = value ?? string.Empty; } }
        public string RedirUrl;

        /// <summary>
        /// The page's tab strip; its tabs switch this control's page views.
        /// </summary>
        public HyperTabStrip TabStrip { get; set; }

        /// <summary>
        /// The address shown as the contact's e-mail when ShowEmailAddressAsSecondary is set (GAL entries, the
        /// user's own card): it stays the contact's first address.
        /// </summary>
        public string PrimaryEmailAddress
        {
            get { return (string)ViewState["PrimaryEmailAddress"]; }
            set { ViewState["PrimaryEmailAddress"] = value; }
        }

        public bool ShowEmailAddressAsSecondary
        {
            get { return ViewState["Secondary"] != null && (bool)ViewState["Secondary"]; }
            set { ViewState["Secondary"] = value; }
        }

        /// <summary>
        /// The Guid of the contact being edited; null for a new one.
        /// </summary>
        public string ContactID
        {
            get { return (string)ViewState["ContactID"]; }
            set { ViewState["ContactID"] = value; }
        }

        public bool ReadOnly
        {
            get { return ViewState["ReadOnly"] != null && (bool)ViewState["ReadOnly"]; }
            set { ViewState["ReadOnly"] = value; }
        }

        /// <summary>
        /// The user whose address book the contact is saved to.
        /// </summary>
        public string SelectedIndex
        {
            get { return WebHelper.Current.ResourceOwnerUsername; }
        }

        /// <summary>
        /// The groups the contact is added to on save; the form offers none.
        /// </summary>
        public List<ContactGroupData> SelectedGroups
        {
            get { return new List<ContactGroupData>(); }
        }

        public void HideCategories()
        {
            CategoriesTab.Visible = false;
            if (TabStrip != null && TabStrip.Tabs.Count > 4)
                TabStrip.Tabs[4].Visible = false;
        }

        /// <summary>
        /// Lists the user's categories and those of the contact, the contact's checked.
        /// </summary>
        public void SetCategories(string[] contactCategories, string[] userCategories)
        {
            string[] posted = IsPostBack ? chkCategories.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToArray() : contactCategories;
            chkCategories.Items.Clear();
            foreach (string category in userCategories.Union(contactCategories, StringComparer.OrdinalIgnoreCase))
                chkCategories.Items.Add(new ListItem(XSSHelper.SanitizeForHtml(category), category) { Selected = posted.Contains(category, StringComparer.OrdinalIgnoreCase) });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (TabStrip != null)
                TabStrip.MultiPageID = ID + "$" + MP1.ID;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            foreach (TextSetting setting in Settings)
                setting.ReadOnly = ReadOnly;
        }

        private TextSetting[] Settings
        {
            get
            {
                return new TextSetting[] { txtDisplayAs, txtFirstName, txtMiddleName, txtLastName, txtEmail, txtEmail2, txtMobilePhone, txtHomePhone,
                    txtHomeStreet, txtHomeCity, txtHomeState, txtHomeZip, txtHomeCountry, txtCompany, txtJobTitle, txtBusPhone, txtBusStreet,
                    txtBusCity, txtBusState, txtBusZip, txtBusCountry, txtWebPage, txtBirthDate, txtAdditionalInfo };
            }
        }

        /// <summary>
        /// Sets the form from a contact, or reads a contact back from the form (a UserInputException tells what
        /// the form lacks).
        /// </summary>
        public ContactData ContactData
        {
            get
            {
                ContactData contact = new ContactData();
                if (!string.IsNullOrEmpty(ContactID))
                    contact.Guid = ContactID;
                contact.DisplayAs = txtDisplayAs.Text;
                contact.FirstName = txtFirstName.Text;
                contact.MiddleName = txtMiddleName.Text;
                contact.LastName = txtLastName.Text;
                List<string> emails = new List<string>();
                if (ShowEmailAddressAsSecondary && !string.IsNullOrEmpty(PrimaryEmailAddress))
                    emails.Add(PrimaryEmailAddress);
                foreach (string email in new string[] { txtEmail.Text.Trim(), txtEmail2.Text.Trim() })
                {
                    if (email.Length == 0 || emails.Contains(email, StringComparer.OrdinalIgnoreCase))
                        continue;
                    if (ValidateEmailAddress && !EvbeDex.Common.Text.EmailParser.IsValidEmail(email))
                        throw new UserInputException(GlobalStrings.ErrorInvalidInput + " " + email);
                    emails.Add(email);
                }
                for (int i = 0; i < emails.Count; i++)
                    contact.SetEmailAddress(emails[i], i);
                contact.SetPhoneNumber(PhoneNumberType.Mobile, txtMobilePhone.Text);
                contact.SetPhoneNumber(PhoneNumberType.Home, txtHomePhone.Text);
                contact.SetPhoneNumber(PhoneNumberType.Business, txtBusPhone.Text);
                contact.HomeStreet = txtHomeStreet.Text;
                contact.HomeCity = txtHomeCity.Text;
                contact.HomeState = txtHomeState.Text;
                contact.HomeZip = txtHomeZip.Text;
                contact.HomeCountry = txtHomeCountry.Text;
                contact.Company = txtCompany.Text;
                contact.JobTitle = txtJobTitle.Text;
                contact.BusStreet = txtBusStreet.Text;
                contact.BusCity = txtBusCity.Text;
                contact.BusState = txtBusState.Text;
                contact.BusZip = txtBusZip.Text;
                contact.BusCountry = txtBusCountry.Text;
                contact.WebPage = txtWebPage.Text;
                contact.BirthDate = txtBirthDate.Text;
                contact.AdditionalInfo = txtAdditionalInfo.Text;
                contact.categories = chkCategories.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToArray();
                contact.LastModifiedUtc = DateTime.UtcNow;
                return contact;
            }
            set
            {
                ContactID = value.Guid;
                txtDisplayAs.Text = value.DisplayAs;
                txtFirstName.Text = value.FirstName;
                txtMiddleName.Text = value.MiddleName;
                txtLastName.Text = value.LastName;
                List<string> emails = value.EmailAddressList.Where(m => !(ShowEmailAddressAsSecondary && m.Equals(PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase))).ToList();
                txtEmail.Text = emails.Count > 0 ? emails[0] : string.Empty;
                txtEmail2.Text = emails.Count > 1 ? emails[1] : string.Empty;
                txtMobilePhone.Text = value.GetPhoneNumber(PhoneNumberType.Mobile, 0);
                txtHomePhone.Text = value.GetPhoneNumber(PhoneNumberType.Home, 0);
                txtBusPhone.Text = value.GetPhoneNumber(PhoneNumberType.Business, 0);
                txtHomeStreet.Text = value.HomeStreet;
                txtHomeCity.Text = value.HomeCity;
                txtHomeState.Text = value.HomeState;
                txtHomeZip.Text = value.HomeZip;
                txtHomeCountry.Text = value.HomeCountry;
                txtCompany.Text = value.Company;
                txtJobTitle.Text = value.JobTitle;
                txtBusStreet.Text = value.BusStreet;
                txtBusCity.Text = value.BusCity;
                txtBusState.Text = value.BusState;
                txtBusZip.Text = value.BusZip;
                txtBusCountry.Text = value.BusCountry;
                txtWebPage.Text = value.WebPage;
                txtBirthDate.Text = value.BirthDate;
                txtAdditionalInfo.Text = value.AdditionalInfo;
            }
        }
    }
}
