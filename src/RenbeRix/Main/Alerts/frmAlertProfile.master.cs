/*
 * Edits one alert profile or creates a new one in a popup form. On the first request, an "edit"
 * query value makes the page fetch that profile and fill the name, email, SMS and popup controls.
 * The Save click reads the controls back into a profile and then updates or adds it. Every remote
 * call picks its scope by the same rule: system admins work on system profiles, domain admins
 * whose query string has domain=true work on their domain's profiles, and everyone else works on
 * their own user profiles. A successful save registers a script that closes the popup.
 */
using System;
using System.Web.UI;
using EvbeDex.Web;
using EvbeDex.Events;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using EvbeDex.Common.Utilities;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.Main.Alerts
{
    /// <summary>
    ///		Code Behind for frmAlertProfile
    /// </summary>
    public class frmAlertProfile : CustomPage
    {
        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected UpdatePanel UpdatePanel1;
        protected SettingsContainer SettingsContainer1;
        protected TextSetting txtProfileName;
        protected TextCheckBoxSetting txtEmail;
        protected TextCheckBoxSetting txtSMS;
        protected CheckBoxSetting chkPopup;

        /// <summary>
        /// Gets if the current page is editing a domain-level profile
        /// </summary>
        private bool IsDomainLevel
        {
            get
            {
                // A missing "domain" value, or any value other than "true", gives false. This flag
                // alone never selects the domain scope, because every caller also requires
                // IsDomainAdmin.
                if (Request.QueryString["domain"] != null && Request.QueryString["domain"].EqualsInvariant("true")) return true;
                return false;
            }
        }

        #region Initialization
        /// <summary>
        /// OnInit override, used to hook up event handlers
        /// </summary>
        /// <param name="e">Event Args</param>
        protected override void OnInit(EventArgs e)
        {
            // The handler is attached in OnInit, before the base call, so it is in place when
            // postback events are raised later in the page lifecycle.
            btnSave.Click += btnSave_Click;
            base.OnInit(e);
        }

        /// <summary>
        /// Page_Load override, used to populate controls
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event Args</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.NotificationProfile;
            // This runs on every request, postbacks included, because the text depends only on the
            // current user and the query string.
            chkPopup.CheckBox.Text = GetReminderText();
            // Controls are filled only on the first request. On a postback they hold the posted
            // values, and btnSave_Click must read those unchanged. Without an "edit" value the
            // controls keep their markup defaults, so the form adds a new profile.
            if (!IsPostBack)
            {
                AlertProfile profile = new AlertProfile();
                if (Request.QueryString["edit"] != null)
                {
                    profile = GetAlertProfile(Request.QueryString["edit"]);
                    // A default profile shows its stored name passed through GlobalString, and the
                    // field is locked read-only. Save writes a fixed name for these profiles, so
                    // the displayed text is never stored.
                    if (profile.IsDefaultProfile)
                    {
                        txtProfileName.Text = GlobalString(profile.Name);
                        txtProfileName.ReadOnly = true;
                    }
                    else
                        txtProfileName.Text = profile.Name;
                    txtEmail.Text = profile.EmailAddress;
                    txtSMS.Text = profile.SMSAddress;
                    chkPopup.Checked = profile.DoPopup;
                    txtEmail.Checked = profile.DoEmail;
                    txtSMS.Checked = profile.DoSMS;
                }
            }
        }
        #endregion

        #region Button Event Handlers
        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
            {
                // When validation fails, the page registers the client call resizeWin() and
                // returns before any profile is built or saved.
                ScriptManager.RegisterStartupScript(this, GetType(), "resize", "resizeWin();", true);
                return;
            }
            AlertProfile profile = new AlertProfile();
            string edit = Request.QueryString["edit"];
            // An empty "edit" value counts the same as a missing one, so "?edit=" leads to the add
            // path.
            if (edit != null && edit != "")
            {
                // The existing profile is loaded first so that properties this form does not show,
                // such as its Uid, stay on the object that is passed to the update.
                profile = GetAlertProfile(edit);
            }
            // A non-default profile takes its name from the text box only when the box is visible.
            // A default profile always gets "@DefaultNotifProfile", whatever read-only text is
            // displayed.
            if (!profile.IsDefaultProfile && txtProfileName.Visible) profile.Name = txtProfileName.Text;
            else if (profile.IsDefaultProfile) profile.Name = "@DefaultNotifProfile";
            profile.EmailAddress = txtEmail.Text;
            profile.SMSAddress = txtSMS.Text;
            profile.DoPopup = chkPopup.Checked;
            profile.DoEmail = txtEmail.Checked;
            profile.DoSMS = txtSMS.Checked;
            // The flag is cleared on every save, after the name branch above has read it. Moving
            // this line above that branch would stop the default name from ever being applied.
            profile.IsDefaultProfile = false;
            // This is the same edit test as above, so loaded profiles are updated and blank ones
            // are added.
            if (edit != null && edit != "")
                UpdateAlertProfile(profile);
            else
                AddAlertProfile(profile);
            // This line is reached only after the remote call returns. If that call throws, no
            // close script is registered and the popup stays open.
            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
        }
        #endregion

        #region Misc Helpers
        /// <summary>
        /// Gets the reminder text
        /// </summary>
        /// <returns>Reminder text</returns>
        public string GetReminderText()
        {
            // The domain reminder needs both domain-admin rights and domain=true, which is the
            // same test used for the domain scope below.
            if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && IsDomainLevel)
            {
                return Strings.Main.Alerts.frmAlertProfile.RemindDomain;
            }
            return Strings.Main.Alerts.frmAlertProfile.RemindOther;
        }
        #endregion

        #region Interface Methods
        #region Add Methods
        /// <summary>
        /// Entry point to add a new alert profile to the application
        /// <para>IMPORTANT--Client (web interface) Method code, should only be used in the Web Interface code</para>
        /// </summary>
        /// <param name="profile">Profile to add</param>
        public void AddAlertProfile(AlertProfile profile)
        {
            // The system-admin check runs first, so a system admin always writes at system scope,
            // even with domain=true. Audit entries are written only for system and domain scopes,
            // and only after the remote call returns.
            if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                RemoteWrapper.AddSystemAlertProfile(Global.CurrentUser, profile);
                AdministrativeLog.Instance.Log(string.Format("System alert profile added by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Audit);
            }
            else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && IsDomainLevel)
            {
                RemoteWrapper.AddDomainAlertProfile(Global.CurrentUser, Global.CurrentUser.Domain, profile);
                AdministrativeLog.Instance.Log(string.Format("Domain alert profile added on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Audit);
            }
            else
            {
                RemoteWrapper.AddUserAlertProfile(Global.CurrentUser, Global.CurrentUser.EmailAddress, profile);
            }
        }

        /// <summary>
        /// Entry point to update an alert profile
        /// <para>IMPORTANT--Client (web interface) Method code, should only be used in the Web Interface code</para>
        /// </summary>
        /// <param name="profile">Profile to update</param>
        public void UpdateAlertProfile(AlertProfile profile)
        {
            // Scope is chosen in the same order as AddAlertProfile. A user-scope update writes no
            // audit entry.
            if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                RemoteWrapper.UpdateSystemAlertProfile(Global.CurrentUser, profile);
                AdministrativeLog.Instance.Log(string.Format("System alert profile edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Audit);
            }
            else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && IsDomainLevel)
            {
                RemoteWrapper.UpdateDomainAlertProfile(Global.CurrentUser, Global.CurrentUser.Domain, profile);
                AdministrativeLog.Instance.Log(string.Format("Domain alert profile edited on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Audit);
            }
            else
            {
                RemoteWrapper.UpdateUserAlertProfile(Global.CurrentUser, Global.CurrentUser.EmailAddress, profile);
            }
        }

        /// <summary>
        /// Entry point to Get an alert profile
        /// <para>IMPORTANT--Client (web interface) Method code, should only be used in the Web Interface code</para>
        /// </summary>
        /// <param name="id">ID of the profile to get</param>
        /// <returns>Alert Profile</returns>
        public AlertProfile GetAlertProfile(string id)
        {
            // The id goes straight to the remote call, and the scope comes from the same three-way
            // rule as the save methods.
            if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                return RemoteWrapper.GetSystemAlertProfile(Global.CurrentUser, id);
            }
            else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && IsDomainLevel)
            {
                return RemoteWrapper.GetDomainAlertProfile(Global.CurrentUser, Global.CurrentUser.Domain, id);
            }
            else
            {
                return RemoteWrapper.GetUserAlertProfile(Global.CurrentUser, Global.CurrentUser.EmailAddress, id);
            }
        }
        #endregion
        #endregion
    }
}
