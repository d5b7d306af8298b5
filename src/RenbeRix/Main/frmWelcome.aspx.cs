/*
 * Runs a short welcome wizard that collects time zone, country, zip code and a backup email
 * address, saves them to the user's mail settings and then redirects to the user's start page.
 * Each request rebuilds wizardPageIndexList from saved progress and settings: step 5 is the
 * location page and step 6 is the backup-address page. The position within that list lives in view
 * state through CurrentPageIndex and is clamped to the list's bounds. Back and Next move the
 * position, and SetWizard redraws the buttons and panels. When no step applies, the user is sent
 * straight to the start page.
 */
using System;
using System.Collections.Generic;
using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.TimeZone;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using RenbeRix;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Calendar;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Security;
using static RenbeRix.HelperClasses.Strings.Main;
using RenbeRix.HelperClasses.Users;
using WelcomeStrings = RenbeRix.HelperClasses.Strings.Main.frmWelcome;

namespace RenbeRix.Main
{
    public class frmWelcome : CustomPage
    {
        #region Fields

        /// <summary>
        /// -1 means the index has not yet been read from view state during this request.
        /// </summary>
        private int _currentPageIndex = -1;
        /// <summary>
        /// Loaded once per request through UserSettings. Save changes this same object and then
        /// writes it back.
        /// </summary>
        private UserMailSettingsData userSettings;
        /// <summary>
        /// Holds the step numbers to show, in order. It is not kept in view state, so it must be
        /// rebuilt before CurrentPageIndex is read, because the clamp uses its count.
        /// </summary>
        private readonly List<int> wizardPageIndexList = new List<int>();

        #endregion

        #region Controls

        protected System.Web.UI.UpdatePanel UpdatePanel_Buttons;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnNext;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnBack;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected System.Web.UI.WebControls.Label lblLeftText;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.SettingsContainer tblPage5;
        protected EvbeDex.HyperControls.SettingsHeader G9;
        protected EvbeDex.HyperControls.DropDownSetting ddTimeZone;
        protected EvbeDex.HyperControls.ExtensibleSetting CountrySetting;
        protected RenbeRix.UserControls.CountryDropDown ddCountry;
        protected EvbeDex.HyperControls.TextSetting txtZipCode;
        protected EvbeDex.HyperControls.SettingsContainer tblPage7;
        protected EvbeDex.HyperControls.SettingsHeader PasswordRetrieval;
        protected EvbeDex.HyperControls.TextSetting txtEmailAddress;

        #endregion

        #region Properties

        private UserMailSettingsData UserSettings
        {
            get
            {
                if (userSettings == null)
                {
                    userSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                }

                return userSettings;
            }
        }

        private int CurrentPageIndex
        {
            get
            {
                if (_currentPageIndex == -1)
                {
                    _currentPageIndex = 0;

                    var viewstateValue = ViewState["CurrentPageIndex"];

                    if (viewstateValue != null)
                    {
                        _currentPageIndex = (int)viewstateValue;
                    }
                }

                // Clamp example: with steps [5] and a stored index of 1, the getter returns Count
                // - 1 = 0.
                if (_currentPageIndex < 0)
                {
                    _currentPageIndex = 0;
                }
                else if (_currentPageIndex >= wizardPageIndexList.Count)
                {
                    _currentPageIndex = wizardPageIndexList.Count - 1;
                }

                return _currentPageIndex;
            }
            set
            {
                _currentPageIndex = value;
                // The value is stored unclamped; the getter clamps it each time it is read.
                ViewState["CurrentPageIndex"] = value;
            }
        }

        private bool IsFirstPage => CurrentPageIndex == 0;

        private bool IsLastPage => CurrentPageIndex >= wizardPageIndexList.Count - 1;

        #endregion

        #region Events

        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            btnSave.Click += btnSave_Click;
            btnNext.Click += btnNext_Click;
            btnBack.Click += btnBack_Click;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            ddTimeZone.DropDownList.Style["width"] = "235px";
            Title = GlobalStrings.UserWelcomeTitle;

            // This must run on postbacks too: SetPage and the index clamp both depend on the list.
            LoadWizardPagesToDisplay();

            if (IsPostBack == false)
            {
                // No applicable step means there is nothing to ask, so the wizard is skipped.
                if (wizardPageIndexList.Count == 0)
                {
                    GoToUsersStartPage();
                }
                else
                {
                    SetWizard();
                    FillLists();
                    SetFields();
                }
            }
        }

        private void LoadWizardPagesToDisplay()
        {
            // For example, progress 6 skips the location step.
            if (UserSettings.WelcomeWizardProgress <= 5)
            {
                wizardPageIndexList.Add(5);
            }

            GlobalMailSettingsData systemSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // userSettings is read directly here; the UserSettings call on the line above has
            // already loaded it. The backup-address step needs a user who has not seen the welcome
            // and password retrieval enabled in the global settings.
            if (UserSettings.WelcomeWizardProgress <= 6 && !userSettings.SeenWelcome && systemSettings.PasswordSettings.EnablePasswordRetrieval)
            {
                wizardPageIndexList.Add(6);
            }

        }

        private void FillLists()
        {
            foreach (var tzOffset in TimeZoneImporter.ImportDefaults())
            {
                // Item values are the zone indexes as strings; SetFields selects by that value and
                // Save parses it back.
                ddTimeZone.Items.Add(new System.Web.UI.WebControls.ListItem(tzOffset.DisplayName, tzOffset.Index.ToString()));
            }
        }

        private void SetFields()
        {
            // A stored index of -1 means no zone was chosen, so the importer's current time zone
            // is preselected.
            int index = UserSettings.TimeZoneIndex != -1 ? UserSettings.TimeZoneIndex : TimeZoneImporter.GetCurrentTimeZone().Index;
            SetListValue(ddTimeZone.DropDownList, index.ToString(), null);
            SetListValue(ddCountry, UserSettings.UserContactInfo.HomeCountry.ToLowerInvariant(), null);
            // The calendar zip code wins; the contact's home zip is used only when the calendar
            // zip is null.
            txtZipCode.Text = UserSettings.CalendarSettings.ZipCode ?? UserSettings.UserContactInfo.HomeZip;
            txtEmailAddress.Text = UserSettings.BackupEmailAddress;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Save is only reachable from the last step, where the Save button is shown.
            Save();
            GoToUsersStartPage();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // Moving between steps saves nothing; values are read from the controls only in Save.
            CurrentPageIndex++;
            SetWizard();
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            CurrentPageIndex--;
            SetWizard();
        }

        private void SetWizard()
        {
            SetWizardButtons();
            SetPage();
        }

        private void SetWizardButtons()
        {
            // Back is hidden on the first step. Next and Save swap on the last step, so exactly
            // one of them is shown.
            btnBack.Visible = !IsFirstPage;
            btnNext.Visible = !IsLastPage;
            btnSave.Visible = IsLastPage;
        }

        private void SetPage()
        {
            // Both panels are hidden first, so only the current step's panel shows. Step 6 uses
            // tblPage7.
            tblPage5.Visible = false;
            tblPage7.Visible = false;

            switch (wizardPageIndexList[CurrentPageIndex])
            {
                case 5:
                    tblPage5.Visible = true;
                    SetLeftText(WelcomeStrings.LocationExplanation);
                    break;

                case 6:
                    tblPage7.Visible = true;
                    SetLeftText(WelcomeStrings.AdditionalEmailAddress);
                    break;

                // Any other step number ends the wizard by redirecting.
                default:
                    GoToUsersStartPage();
                    break;
            }
        }

        private void SetLeftText(string pageSpecificText)
        {
            var welcomeText = string.Empty;
            // Only the first step shows a greeting: the welcome text for a user who has not seen
            // it, otherwise the upgrade text.
            if (IsFirstPage)
            {
                welcomeText = !UserSettings.SeenWelcome ? WelcomeStrings.WelcomeMessage : WelcomeStrings.UpgradeMessage;
            }

            lblLeftText.Text = "<p>" + welcomeText + "</p><p>" + pageSpecificText + "</p>";
        }

        private void Save()
        {
            // Parses the zone index stored as the item value in FillLists.
            UserSettings.TimeZoneIndex = Int32.Parse(ddTimeZone.SelectedValue);

            // Alerts / weather page defaults
            UserSettings.CalendarSettings.ZipCode = txtZipCode.Text.Trim();
            UserSettings.UserContactInfo.HomeZip = txtZipCode.Text.Trim();
            // Index 0 counts as no selection and saves an empty country. Otherwise the item's
            // display text is stored.
            UserSettings.UserContactInfo.HomeCountry = ddCountry.SelectedIndex > 0 ? ddCountry.SelectedItem.Text : string.Empty;
            UserSettings.BackupEmailAddress = txtEmailAddress.Text.Trim();

            // Weather is switched on when a zip code is entered; it is never switched off here.
            if (txtZipCode.Text.Trim().HasValue())
            {
                userSettings.CalendarSettings.ShowWeather = true;
            }

            UserSettings.SeenWelcome = true;
            // Traced through LoadWizardPagesToDisplay: 6 <= 5 fails, so step 5 is skipped, and
            // SeenWelcome is now true, so step 6 is skipped. The list comes back empty and a later
            // visit redirects at once.
            UserSettings.WelcomeWizardProgress = 6;

            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, UserSettings);
        }

        private void GoToUsersStartPage()
        {
            // An unframed request goes to Default.aspx. A "today" startup page goes to the today
            // page. Any other value goes to the inbox message list for the current user, where {0}
            // is the user name and {1} is "frmMessages.aspx".
            if (Request.QueryString["unframed"] == "true")
            {
                Response.Redirect(WebPath.VirtualAppPath + "Default.aspx");
            }
            else if (UserSettings.StartupPage == "today")
            {
                Response.Redirect(WebPath.VirtualAppPath + string.Format("Main/frmToday.aspx"));
            }
            else
            {
                Response.Redirect(WebPath.VirtualAppPath + string.Format("Main/{1}?user={0}&folder=inbox&mapped=false&leftnav=true", Global.CurrentUser.UserName, "frmMessages.aspx"));
            }
        }

        #endregion
    }
}
