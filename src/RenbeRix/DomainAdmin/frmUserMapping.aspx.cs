/*
 * Handles the second step of the user import. It shows each column of the uploaded CSV as a
 * dropdown, so the administrator can assign it to a user or contact field, and then creates or
 * updates the users. BuildPage runs from OnInit on every request and builds one DropDownSetting
 * row per CsvField of the first uploaded user that has fields. On Continue, btnContinue_Click
 * walks UserSessionData.UploadedUsers and applies the posted choices through ParseCsvFields. It
 * then either adds each user or updates the matching existing one, along with its mail settings.
 * The number of successful imports goes into UserSessionData.UserCount, and a client script closes
 * the popup.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.DomainAdmin
{
    /// <summary>
    /// Assists with mapping user data.
    /// </summary>
    public class frmUserMapping : CustomPage
    {
        #region Web Controls
        protected MenuBar menuContact;
        protected EvbeDex.Web.WebControls.MenuItem btnNext;
        protected HtmlGenericControl tdMapFieldsContainer;
        #endregion

        #region Event Handlers

        protected override void OnInit(EventArgs e)
        {
            btnNext.Click += btnContinue_Click;
            Load += Page_Load;
            base.OnInit(e);
            // BuildPage runs during Init after the base call, so the dynamic rows are recreated on
            // every request, including the Continue postback.
            BuildPage();
        }

        #endregion

        #region Page Building

        /// <summary>
        ///     Builds the upload form.
        /// </summary>
        private void BuildPage()
        {
            // Render the list of controls
            if (UserSessionData.UploadedUsers.Length == 0) return;
            // Only the first user with non-null CsvFields defines the rows, and its field Guids
            // become the control IDs. ParseCsvFields looks up the posted choice by each field's
            // Guid, so a column's choice applies to every user whose field carries the same Guid.
            var user = UserSessionData.UploadedUsers.FirstOrDefault(t => t.CsvFields != null);
            // When the upload is empty or no user has CSV fields, no rows are built and the
            // container stays blank.
            if (user == null || user.CsvFields == null) return;

            var sc = new SettingsContainer {MarginTop = true};
            foreach (var f in user.CsvFields)
            {
                sc.Rows.Add(BuildItemRow(f));
            }
            tdMapFieldsContainer.Controls.Add(sc);
        }

        /// <summary>
        ///     Create a new row for the table.
        /// </summary>
        private TableRow BuildItemRow(CsvField field)
        {
            // field.Guid becomes the row's ID and the uploaded column name becomes its label. The
            // returned DropDownSetting is a TableRow, which is why it can go into sc.Rows.
            var ddlSetting = new DropDownSetting { ID = field.Guid, LabelText = field.UploadedField };
            BuildDropdown(ddlSetting.DropDownList, field);
            try
            {
                // If MappedField is not one of the item values, the setter throws. The empty catch
                // then leaves the list on its first item, Ignore ("-1").
                ddlSetting.DropDownList.SelectedValue = field.MappedField;
            }
            catch
            {
            }
            return ddlSetting;
        }

        /// <summary>
        ///     Build a drop down list using the provided CSV field.
        /// </summary>
        /// <param name="ddl">drop down list</param>
        /// <param name="field">The field</param>
        private void BuildDropdown(DropDownList ddl, CsvField field)
        {
            // ParseCsvFields matches the selected value against these value strings, so a choice
            // only takes effect when it has a case there as well.
            ddl.ID = "ddl_" + field.Guid;
            ddl.Items.Add(GlobalStrings.Ignore, "-1");
            ddl.Items.Add(GlobalStrings.Username, "username");
            ddl.Items.Add(GlobalStrings.Password, "password");
            ddl.Items.Add(GlobalStrings.DisplayName, "displayas");
            ddl.Items.Add(GlobalStrings.Title, "title");
            ddl.Items.Add(GlobalStrings.FirstName, "firstname");
            ddl.Items.Add(GlobalStrings.MiddleName, "middlename");
            ddl.Items.Add(GlobalStrings.LastName, "lastname");
            ddl.Items.Add(GlobalStrings.Suffix, "suffix");
            ddl.Items.Add(GlobalStrings.OtherEmail, "otheremail");
            ddl.Items.Add(GlobalStrings.InstantMessenger, "im");
            ddl.Items.Add(GlobalStrings.HomePage, "homepage");
            ddl.Items.Add(GlobalStrings.Birthday, "birthday");
            ddl.Items.Add(GlobalStrings.HomePhone, "homephone");
            ddl.Items.Add(GlobalStrings.WorkPhone, "workphone");
            ddl.Items.Add(GlobalStrings.MobilePhone, "mobilephone");
            ddl.Items.Add(GlobalStrings.Pager, "pager");
            ddl.Items.Add(GlobalStrings.HomeFax, "homefax");
            ddl.Items.Add(GlobalStrings.WorkFax, "workfax");
            ddl.Items.Add(GlobalStrings.HomeAddress, "homeaddress");
            ddl.Items.Add(GlobalStrings.HomeCity, "homecity");
            ddl.Items.Add(GlobalStrings.HomeState, "homestate");
            ddl.Items.Add(GlobalStrings.HomeZip, "homezip");
            ddl.Items.Add(GlobalStrings.HomeCountry, "homecountry");
            ddl.Items.Add(GlobalStrings.Company, "company");
            ddl.Items.Add(GlobalStrings.JobTitle, "jobtitle");
            ddl.Items.Add(GlobalStrings.Department, "department");
            ddl.Items.Add(GlobalStrings.Office, "office");
            ddl.Items.Add(GlobalStrings.WorkAddress, "workaddress");
            ddl.Items.Add(GlobalStrings.BusinessCity, "workcity");
            ddl.Items.Add(GlobalStrings.BusinessState, "workstate");
            ddl.Items.Add(GlobalStrings.BusinessZip, "workzip");
            ddl.Items.Add(GlobalStrings.BusinessCountry, "workcountry");
        }

        #endregion

        #region Page Events

        /// <summary>
        ///     Page load event.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.ImportItems;
            (Master as Inner).ForceHideHeaderPanel = true;
        }

        #endregion

        #region Processing

        /// <summary>
        ///     Handles the Continue click
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            // Setup default settings for users
            UserSettings lUserSettings = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, Global.CurrentUser.Domain);

            // Existing domain users are loaded once and keyed by lowercased email address, so the
            // lookup below ignores case. ToDictionary throws if two existing addresses differ only
            // in case, and that fails the whole click before any user is processed.
            var dictionaryExistingUsers = RemoteWrapper
                .ListUsers(Global.CurrentUser, Global.CurrentUser.Domain)
                .ToDictionary(o => o.EmailAddress.ToLowerInvariant(), o => o);

            var domainName = Global.CurrentUser.Domain;
            int importedCount = 0;
            // Each uploaded user is handled on its own. Any exception, including the validation
            // ones from ParseCsvFields, skips that user without stopping the loop and leaves it
            // out of importedCount.
            foreach (var user in UserSessionData.UploadedUsers)
            {
                try
                {
                    // The settings object is rebuilt from the defaults for each user, so contact
                    // fields parsed for one user do not carry over to the next.
                    UserMailSettingsData defaultSettings = new UserMailSettingsData();
                    // defaultSettings is filled from lUserSettings with an empty forward list.
                    UserSettingsHelper.CopyDefaultUserSettings(defaultSettings, new MailboxForwardList(new string[] { }), lUserSettings);
                    // Parsing runs on the uploaded user first, so a user without a valid UserName
                    // is rejected here even if it matches an existing account.
                    ParseCsvFields(user, domainName, defaultSettings);
                    // Matching uses EmailAddress, not the UserName that ParseCsvFields has just
                    // set.
                    if (dictionaryExistingUsers.ContainsKey(user.EmailAddress.ToLowerInvariant()))
                    {
                        var existingMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, user.EmailAddress);
                        var existingUser = dictionaryExistingUsers[user.EmailAddress.ToLowerInvariant()];
                        // The uploaded fields are copied onto the existing record so the same
                        // column choices apply to it. They are written into its current mail
                        // settings, and defaultSettings goes unused for this user.
                        existingUser.CsvFields = user.CsvFields;
                        ParseCsvFields(existingUser, domainName, existingMailSettings);

                        // The user record is updated before its mail settings, so if the second
                        // call throws, the first change stays and the user is not counted.
                        RemoteWrapper.UpdateUser(Global.CurrentUser, existingUser.EmailAddress, existingUser);
                        RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, existingUser.EmailAddress, existingMailSettings);
                    }
                    else
                    {
                        // A new user gets the mapped values plus the default settings prepared
                        // above.
                        RemoteWrapper.AddUser(Global.CurrentUser, domainName, user);
                        RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, user.EmailAddress, defaultSettings);
                    }
                    importedCount++;
                }
                catch
                {
                }
            }

            // The count is kept in session, and the startup script calls the client functions
            // ReturnData and ClosePopup when the response renders.
            UserSessionData.UserCount = importedCount;
            ScriptManager.RegisterStartupScript(this, GetType(), "Close", "ReturnData(); ClosePopup();", true);
        }

        /// <summary>
        ///     Parses CSV fields into User and Mail Settings data objects.
        /// </summary>
        /// <param name="user">User</param>
        /// <param name="domainName">Domain Name</param>
        /// <param name="settings">Mail settings</param>
        private void ParseCsvFields(UserData user, string domainName, UserMailSettingsData settings)
        {
            // Domain is set before the null check, so a user without CSV fields still gets the
            // current domain.
            user.Domain = domainName;
            // A user without CSV fields returns here and skips the UserName checks below.
            if (user.CsvFields == null) return;
            foreach (CsvField f in user.CsvFields)
            {
                // The choice is read straight from Request.Form under a name built from the
                // field's Guid, with the "ctl00$MPH$" prefix and "_SettingDropDown" suffix. It is
                // lowercased before matching, and any value with no case leaves the user
                // unchanged.
                switch (Request.Form["ctl00$MPH$" + f.Guid + "_SettingDropDown"].ToLowerInvariant())
                {
                    case "username":
                        // Only username and password are trimmed; contact values are stored as
                        // uploaded.
                        user.UserName = f.Value.Trim();
                        break;
                    case "password":
                        user.Password = f.Value.Trim();
                        break;
                    case "displayas":
                        // All other choices write into the mail settings' contact info rather than
                        // into the UserData record.
                        settings.UserContactInfo.DisplayAs = f.Value;
                        break;
                    case "title":
                        settings.UserContactInfo.Title = f.Value;
                        break;
                    case "firstname":
                        settings.UserContactInfo.FirstName = f.Value;
                        break;
                    case "middlename":
                        settings.UserContactInfo.MiddleName = f.Value;
                        break;
                    case "lastname":
                        settings.UserContactInfo.LastName = f.Value;
                        break;
                    case "suffix":
                        settings.UserContactInfo.Suffix = f.Value;
                        break;
                    case "im":
                        settings.UserContactInfo.IM = f.Value;
                        break;
                    case "homepage":
                        settings.UserContactInfo.WebPage = f.Value;
                        break;
                    case "birthday":
                        settings.UserContactInfo.BirthDate = f.Value;
                        break;
                    case "homephone":
                        // Phone and fax columns go through SetPhoneNumber with a PhoneNumberType
                        // instead of a property.
                        settings.UserContactInfo.SetPhoneNumber(PhoneNumberType.Home, f.Value);
                        break;
                    case "workphone":
                        settings.UserContactInfo.SetPhoneNumber(PhoneNumberType.Business, f.Value);
                        break;
                    case "mobilephone":
                        settings.UserContactInfo.SetPhoneNumber(PhoneNumberType.Mobile, f.Value);
                        break;
                    case "pager":
                        settings.UserContactInfo.SetPhoneNumber(PhoneNumberType.Pager, f.Value);
                        break;
                    case "homefax":
                        settings.UserContactInfo.SetPhoneNumber(PhoneNumberType.HomeFax, f.Value);
                        break;
                    case "workfax":
                        settings.UserContactInfo.SetPhoneNumber(PhoneNumberType.BusinessFax, f.Value);
                        break;
                    case "homeaddress":
                        settings.UserContactInfo.HomeStreet = f.Value;
                        break;
                    case "homecity":
                        settings.UserContactInfo.HomeCity = f.Value;
                        break;
                    case "homestate":
                        settings.UserContactInfo.HomeState = f.Value;
                        break;
                    case "homezip":
                        settings.UserContactInfo.HomeZip = f.Value;
                        break;
                    case "homecountry":
                        settings.UserContactInfo.HomeCountry = f.Value;
                        break;
                    case "company":
                        settings.UserContactInfo.Company = f.Value;
                        break;
                    case "jobtitle":
                        settings.UserContactInfo.JobTitle = f.Value;
                        break;
                    case "department":
                        settings.UserContactInfo.CompanyDepartment = f.Value;
                        break;
                    case "office":
                        settings.UserContactInfo.CompanyOffice = f.Value;
                        break;
                    case "workaddress":
                        settings.UserContactInfo.BusStreet = f.Value;
                        break;
                    case "workcity":
                        settings.UserContactInfo.BusCity = f.Value;
                        break;
                    case "workstate":
                        settings.UserContactInfo.BusState = f.Value;
                        break;
                    case "workzip":
                        settings.UserContactInfo.BusZip = f.Value;
                        break;
                    case "workcountry":
                        settings.UserContactInfo.BusCountry = f.Value;
                        break;
                    // Ignored columns change nothing. If several columns map to the same field,
                    // the last one in CsvFields wins.
                    case "-1":
                        break;
                }
            }
            // These checks run after all columns are applied, so UserName can come from whichever
            // column was mapped to username.
            if (user.UserName.IsNullOrEmpty()) throw new Exception("UserName is a required field");
            // Any of / : * ? | < > " \ in the name rejects the user.
            if (user.UserName.IndexOfAny("/:*?|<>\"\\".ToCharArray()) != -1) throw new Exception("UserName contains invalid characters");
            // A name containing '@' keeps only the trimmed part before the first '@', so "x@y"
            // becomes "x".
            if (user.UserName.IndexOf('@') != -1) user.UserName = user.UserName.Split('@')[0].Trim();
        }

        #endregion
    }
}
