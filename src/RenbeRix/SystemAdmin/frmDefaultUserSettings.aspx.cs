using System;
using System.Web.UI;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Represents functionality for the system admin default user settings
    /// </summary>
    public partial class frmDefaultUserSettings : HelperClasses.CustomPage
    {
        /// <summary>
        /// Page initialization, bind events that are not handled in the .designer.cs
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += SaveIcon_Click;
            base.OnInit(e);

            // Set after base.OnInit so the user settings control has the page's tab strip before
            // Page_Load uses it.
            wucUserSettings.TabStrip = TabStrip;
        }

        /// <summary>
        /// Handler for the Page Load event
        /// </summary>
        /// <param name="sender">The object that fired this event</param>
        /// <param name="e">The arguments for this event</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = Strings.MENU.UserDefaults;
            // The throttle tab appears only when enterprise functionality is present.
            tabThrottle.Visible = HelperClasses.CustomMailPage.HasEnterpriseFunctionality;
            wucUserSettings.AllowHiddenSettings = false;
            wucUserSettings.DisplaySystemDefaultsForm();
        }

        /// <summary>
        /// Handler for the save button
        /// </summary>
        /// <param name="sender">The object that fired this event</param>
        /// <param name="e">The arguments for this event</param>
        protected void SaveIcon_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            GlobalMailSettingsData settings;
            try
            {
                // InvalidInputException carries a message meant for the user, and it is shown as
                // the failure text.
                wucUserSettings.GetSystemDefaultSettings(out settings);
            }
            catch (UserControls.UserSettings.InvalidInputException ex)
            {
                ResultFailure = ex.Message;
                return;
            }

            try
            {
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, settings);
                AdministrativeLog.Instance.Log(string.Format("System user defaults edited by {0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
                ResultSuccess = GlobalStrings.SettingsSaved;
            }
            catch (Exception ex)
            {
                // Any other failure is only logged, so the page shows no success or failure
                // message.
                HelperClasses.Misc.Utility.LogError(ex, "Could not save system user default settings.");
            }
        }
    }
}
