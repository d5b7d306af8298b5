/*
 * Lets the user assign each column of an uploaded CSV contact file to a contact field, then
 * imports the contacts. During OnInit one dropdown row is built per CSV column, taken from the
 * first uploaded contact that has CSV fields, so the controls exist before posted values are
 * loaded into them. Page_Load checks address-book access and records a failure in _accessFailed.
 * On the Next click, each contact's fields are read back from the posted form by a name built from
 * the field Guid. Each value is applied through DoMapping, the contacts are imported into
 * SessionData.AddressBook, and the user is sent to the conflict page with the conflicts held in
 * session.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.HelperClasses.Contacts;
using RenbeRix.HelperClasses.Misc;

using EvbeDex;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web.WebControls;

using RenbeRix.HelperClasses;

namespace RenbeRix.Main
{
    public partial class frmContactMapping : CustomPage
    {
        /// <summary>
        /// Filled, along with _shared, as out values of VerifyAccess in Page_Load.
        /// </summary>
        private ShareAccess _shareAccess;
        private bool _shared = false;
        /// <summary>
        /// Set when the access check throws; because Load runs before postback event handlers,
        /// btnContinue_Click sees it in time and stops.
        /// </summary>
        private bool _accessFailed = false;

        protected override void OnInit(EventArgs e)
        {
            btnNext.Click += btnContinue_Click;
            Load += Page_Load;
            // BuildPage runs during init, after the base call, so the dynamic dropdowns are in the
            // control tree when ASP.NET restores their posted selections.
            base.OnInit(e);

            // Dynamically build the controls for the user to select
            BuildPage();
        }

        /// <summary>
        /// Only the first contact carrying CSV fields supplies the rows; the click handler looks up
        /// every contact's fields by Guid among these controls, so these rows serve all uploaded
        /// contacts.
        /// </summary>
        private void BuildPage()
        {            
            // Get the uploaded CSV
            if (SessionData.UploadedContacts.Length == 0)
            {
                // With nothing uploaded, no rows are built and the page shows an empty mapping
                // area.
                return;
            }

            ContactData data = SessionData.UploadedContacts.FirstOrDefault(t => t.CsvFields != null);
            // None of the uploaded contacts came from CSV, so there is nothing to map.
            if(data == null || data.CsvFields == null)
            {
                return;
            }

            // Dynamically build a settings container, row and dropdown for each header column
            SettingsContainer container = new SettingsContainer();
            container.MarginTop = true;
            foreach (CsvField field in data.CsvFields)
            {
                // The rows follow the column order of the template contact's CsvFields.
                container.Rows.Add(BuildItemRow(field));
            }

            tdMapFieldsContainer.Controls.Add(container);
        }

        /// <summary>
        /// The setting control's ID is the field Guid and its label is the uploaded column header,
        /// so each row names the source column it maps.
        /// </summary>
        private TableRow BuildItemRow(CsvField field)
        {
            DropDownSetting completeMapSetting = new DropDownSetting();
            completeMapSetting.ID = field.Guid;
            completeMapSetting.LabelText = field.UploadedField;

            // Build the dropdown
            System.Web.UI.WebControls.DropDownList ddl = completeMapSetting.DropDownList;
            BuildDropdown(ddl, field);

            try
            {
                // Setting SelectedValue to a value not in the list throws in ASP.NET; the empty
                // catch then leaves the first item, add to note, selected as the default.
                ddl.SelectedValue = field.MappedField;
            }
            catch { }

            // Return the row
            return completeMapSetting;
        }

        /// <summary>
        /// The "_SettingDropDown" suffix on the ID must match the name btnContinue_Click composes,
        /// and every item value is lower case because the posted value is lowercased before
        /// DoMapping compares it.
        /// </summary>
        private void BuildDropdown(System.Web.UI.WebControls.DropDownList ddl, CsvField field)
        {
            ddl.ID = field.Guid + "_SettingDropDown";
            // "0" and "-1" are the two non-field choices, append to notes and ignore, both handled
            // explicitly in DoMapping.
            ddl.Items.Add(new ListItem(GlobalStrings.AddToNote, "0"));
            ddl.Items.Add(new ListItem(GlobalStrings.Ignore, "-1"));
            ddl.Items.Add(new ListItem(GlobalStrings.DisplayName, "displayas"));
            ddl.Items.Add(new ListItem(GlobalStrings.Email, "email"));
            // The email, email2 and email3 entries are handled by one shared case in DoMapping, so
            // the number only helps the user tell columns apart.
            ddl.Items.Add(new ListItem(GlobalStrings.EmailAddress + " 2", "email2"));
            ddl.Items.Add(new ListItem(GlobalStrings.EmailAddress + " 3", "email3"));
            ddl.Items.Add(new ListItem(GlobalStrings.ContactTitle, "title"));
            ddl.Items.Add(new ListItem(GlobalStrings.FirstName, "firstname"));
            ddl.Items.Add(new ListItem(GlobalStrings.MiddleName, "middlename"));
            ddl.Items.Add(new ListItem(GlobalStrings.LastName, "lastname"));
            ddl.Items.Add(new ListItem(GlobalStrings.Suffix, "suffix"));
            ddl.Items.Add(new ListItem(GlobalStrings.Birthday, "birthdate"));
            ddl.Items.Add(new ListItem(GlobalStrings.InstantMessenger, "im"));
            ddl.Items.Add(new ListItem(GlobalStrings.HomePage, "webpage"));
            ddl.Items.Add(new ListItem(GlobalStrings.HomePhone, "homephone"));
            ddl.Items.Add(new ListItem(GlobalStrings.MobilePhone, "mobilephone"));
            ddl.Items.Add(new ListItem(GlobalStrings.WorkPhone, "busphone"));
            ddl.Items.Add(new ListItem(GlobalStrings.WorkFax, "companyfax"));
            ddl.Items.Add(new ListItem(GlobalStrings.HomeFax, "personalfax"));
            ddl.Items.Add(new ListItem(GlobalStrings.Pager, "pager"));
            ddl.Items.Add(new ListItem(GlobalStrings.JobTitle, "jobtitle"));
            ddl.Items.Add(new ListItem(GlobalStrings.CompanyName, "company"));
            ddl.Items.Add(new ListItem(GlobalStrings.BusinessAddress, "busstreet"));
            ddl.Items.Add(new ListItem(GlobalStrings.BusinessCity, "buscity"));
            ddl.Items.Add(new ListItem(GlobalStrings.BusinessState, "busstate"));
            ddl.Items.Add(new ListItem(GlobalStrings.BusinessZip, "buszip"));
            ddl.Items.Add(new ListItem(GlobalStrings.BusinessCountry, "buscountry"));
            ddl.Items.Add(new ListItem(GlobalStrings.Website, "busurl"));
            ddl.Items.Add(new ListItem(GlobalStrings.Department, "companydepartment"));
            ddl.Items.Add(new ListItem(GlobalStrings.Office, "companyoffice"));
            ddl.Items.Add(new ListItem(GlobalStrings.HomeAddress, "homestreet"));
            ddl.Items.Add(new ListItem(GlobalStrings.HomeCity, "homecity"));
            ddl.Items.Add(new ListItem(GlobalStrings.HomeState, "homestate"));
            ddl.Items.Add(new ListItem(GlobalStrings.HomeZip, "homezip"));
            ddl.Items.Add(new ListItem(GlobalStrings.HomeCountry, "homecountry"));
            ddl.Items.Add(new ListItem(GlobalStrings.IPPhone, "businessipphone"));
            ddl.Items.Add(new ListItem(GlobalStrings.Categories, "categories"));
        }
        
        private void Page_Load(object sender, EventArgs e)
        {
            // The master page is cast to Inner without a check, so this page expects that master.
            Title = GlobalStrings.ImportVcards;
            (Master as Inner).ForceHideHeaderPanel = true;

            // On failure the exception message is shown through ResultFailure and the import is
            // blocked for this request.
            try
            {
                //Check for shared contact access
                WebHelper.Current.VerifyAccess(SharingItem.AddressBook, "", out _shared, out _shareAccess);
            }
            catch (Exception ex)
            {
                ResultFailure = ex.Message;
                _accessFailed = true;
                return;
            }
        }

        /// <summary>
        /// Continues the import operation by mapping the uploaded 
        /// contacts to the selected new csv format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            // When the access check failed, nothing is mapped or imported and the uploaded
            // contacts stay in session.
            if (_accessFailed)
            {
                return;
            }
            // Loop through each uploaded contact
            foreach(ContactData contact in SessionData.UploadedContacts)
            {
                // Double check that it contains csv fields
                if(contact.CsvFields != null)
                {
                    // Loop through each csv field
                    foreach(CsvField field in contact.CsvFields)
                    {
                        // Get the value from the form
                        string controlName = string.Format("ctl00$MPH${0}_SettingDropDown", field.Guid);
                        // The key is the dropdown's posted name: for Guid "abc" it is
                        // "ctl00$MPH$abc_SettingDropDown". The lowercased value selects a case in
                        // DoMapping.
                        string value = Request.Form[controlName].ToLowerInvariant();

                        // Map to the appropriate data
                        DoMapping(contact, field, value);
                    }
                }
            }
            
            // Import contacts
            ContactData[] contacts = SessionData.UploadedContacts;
            ImportContactConflict[] conflicts;
            // Mapped contacts are imported together; any clashes come back in conflicts rather
            // than being resolved here.
            ImportContactFilter.ImportContacts(SessionData.AddressBook, contacts, out conflicts);

            // Send conflicts to the next page
            SessionData.Conflicts = conflicts;
            // The upload is dropped from session once imported, so a later visit to this page does
            // not reuse it.
            SessionData.UploadedContacts = null;
            // Passing true ends the current response at the redirect; the sharing query is added
            // so the conflict page keeps the same address-book context.
            Response.Redirect(WebHelper.Current.AddSharingQuery("frmContactConflict.aspx"), true);
        }

        /// <summary>
        /// Applies one column's value to one contact according to the chosen option. A value
        /// matching no case changes nothing, the same as "-1".
        /// </summary>
        private void DoMapping(ContactData contact, CsvField field, string value)
        {
            switch (value)
            {
                case "0": // Add to notes
                    if (field.Value.HasValue())
                    {
                        // Columns with a value are appended as "header: value" lines; for header
                        // "Nickname" and value "Bob" the notes gain "Nickname: Bob\r\n", and
                        // fields for which HasValue is false add nothing.
                        contact.AdditionalInfo += field.UploadedField + ": " + field.Value + "\r\n";
                    }
                    break;
                case "displayas":
                    contact.DisplayAs = field.Value;
                    break;
                case "email":
                case "email2":
                case "email3":
                    // The current list count is passed as the index, so the slot follows the order
                    // the columns are processed, not whether email, email2 or email3 was picked.
                    contact.SetEmailAddress(field.Value, contact.EmailAddressList.Count);
                    break;
                case "title":
                    contact.Title = field.Value;
                    break;
                case "firstname":
                    contact.FirstName = field.Value;
                    break;
                case "middlename":
                    contact.MiddleName = field.Value;
                    break;
                case "lastname":
                    contact.LastName = field.Value;
                    break;
                case "suffix":
                    contact.Suffix = field.Value;
                    break;
                case "birthdate":
                    contact.BirthDate = field.Value;
                    break;
                case "im":
                    contact.IM = field.Value;
                    break;
                case "webpage":
                    contact.WebPage = field.Value;
                    break;
                case "homephone":
                    // The contact keeps one number of each kind, so when two columns map to the
                    // same phone type the later column wins.
                    contact.SetPhoneNumber(PhoneNumberType.Home, field.Value);
                    break;
                case "mobilephone":
                    contact.SetPhoneNumber(PhoneNumberType.Mobile, field.Value);
                    break;
                case "busphone":
                    contact.SetPhoneNumber(PhoneNumberType.Business, field.Value);
                    break;
                // "companyfax" maps to the business fax number and "personalfax" to the home fax
                // number.
                case "companyfax":
                    contact.SetPhoneNumber(PhoneNumberType.BusinessFax, field.Value);
                    break;
                case "personalfax":
                    contact.SetPhoneNumber(PhoneNumberType.HomeFax, field.Value);
                    break;
                case "pager":
                    contact.SetPhoneNumber(PhoneNumberType.Pager, field.Value);
                    break;
                case "jobtitle":
                    contact.JobTitle = field.Value;
                    break;
                case "company":
                    contact.Company = field.Value;
                    break;
                case "busstreet":
                    contact.BusStreet = field.Value;
                    break;
                case "buscity":
                    contact.BusCity = field.Value;
                    break;
                case "busstate":
                    contact.BusState = field.Value;
                    break;
                case "buszip":
                    contact.BusZip = field.Value;
                    break;
                case "buscountry":
                    contact.BusCountry = field.Value;
                    break;
                case "busurl":
                    contact.CompanyUrl = field.Value;
                    break;
                case "companydepartment":
                    contact.CompanyDepartment = field.Value;
                    break;
                case "companyoffice":
                    contact.CompanyOffice = field.Value;
                    break;
                case "homestreet":
                    contact.HomeStreet = field.Value;
                    break;
                case "homecity":
                    contact.HomeCity = field.Value;
                    break;
                case "homestate":
                    contact.HomeState = field.Value;
                    break;
                case "homezip":
                    contact.HomeZip = field.Value;
                    break;
                case "homecountry":
                    contact.HomeCountry = field.Value;
                    break;
                case "businessipphone":
                    contact.BusinessIpPhone = field.Value;
                    break;
                case "categories":
                    // The value is split on commas by SplitAndTrim, and the resulting entries are
                    // appended after categories set by earlier columns instead of replacing them.
                    contact.categories = contact.categories.Concat(field.Value.SplitAndTrim(new char[] { ',' })).ToArray();
                    break;
                // Ignored columns leave the contact unchanged.
                case "-1": // Ignore
                    break;
            }
        }
    }
}
