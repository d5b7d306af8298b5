/*
 * Edits the server's global logging settings: the log folder, the compression and cleaning
 * intervals, a log level for each service, and the watched addresses when the mailbox watch
 * feature is enabled. On the first request FillLists must run before LoadSettings, because
 * LoadSettings selects values that only exist once the drop-downs are filled. Saving reads the
 * current GlobalMailSettingsData from RemoteWrapper, overwrites only the logging fields from the
 * controls and writes the whole object back, so unrelated settings keep their stored values. Some
 * service lists are hidden without enterprise functionality, but they are still filled, loaded and
 * saved.
 */
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using System;
using System.Globalization;
using System.Linq;
using System.Web.UI.WebControls;
using ZallaLio.Config.GlobalSettings;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;

namespace RenbeRix.SystemAdmin
{
    public class frmLogging : CustomPage
    {
        #region Private Properties

        /// <summary>
        /// Gates the mailbox watch feature. When false, Tab3 and its page view stay hidden, and
        /// neither load nor save touches the watch addresses or the watch debug flag.
        /// </summary>
        private bool mailboxWatchTabEnabled;

        #endregion Private Properties

        protected EvbeDex.Web.WebControls.MenuBar menuLogSettings;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected HyperTabStrip TabStrip;
        protected HyperTabItem Tab1;
        protected HyperTabItem Tab2;
        protected HyperTabItem Tab3;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperMultiPage MP1;
        protected HyperPageView OptionsTab;
        protected SettingsContainer SettingsContainer1;
        protected FilePathSetting txtLogPath;
        protected NumberCheckBoxSetting txtLogCompressionInterval;
        protected NumberCheckBoxSetting txtLogCleaningInterval;
        protected HyperPageView DetailsTab;
        protected SettingsContainer SettingsContainer2;
        protected DropDownSetting lstLogLevelActiveSync;
        protected DropDownSetting lstLogLevelWebMail;
        protected DropDownSetting lstLogLevelAutoCleanFolders;
        protected DropDownSetting lstLogLevelDelivery;
        protected DropDownSetting lstLogLevelEvents;
        protected DropDownSetting lstLogLevelEWS;
        protected DropDownSetting lstLogLevelIMAP;
        protected DropDownSetting lstLogLevelRetrievalIMAP;
        protected DropDownSetting lstIndexingLogLevel;
        protected DropDownSetting lstLogLevelLDAP;
        protected DropDownSetting lstLogLevelMailboxImport;
        protected DropDownSetting lstLogLevelMailingLists;
        protected DropDownSetting lstLogLevelMaintenance;
        protected DropDownSetting lstLogMessageID;
        protected DropDownSetting lstLogLevelPOP;
        protected DropDownSetting lstLogLevelPopRetrieval;
        protected DropDownSetting lstLogLevelSMTP;
        protected DropDownSetting lstLogLevelSyncML;
        protected DropDownSetting lstLogLevelWebDAV;
        protected DropDownSetting lstLogLevelCalendars;
        protected DropDownSetting lstLogLevelSharePoint;
        protected HyperPageView MailboxWatchTab;
        protected SettingsContainer SettingsContainer3;
        protected MultiLineTextSetting txtMailboxWatchAddresses;
        protected CheckBoxSetting chkEnableMailboxWatchLogging;

        #region Event Handlers

        #region Page Events

        /// <summary>
        /// Handles on init
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            Load += frmLogging_Load;

            base.OnInit(e);
        }

        /// <summary>
        /// Handles loading the page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmLogging_Load(object sender, EventArgs e)
        {
            Title = RenbeRix.HelperClasses.Strings.MENU.Logging;

            // Hiding these lists affects display only: FillLists, LoadSettings and btnSave_Click
            // still fill, load and save them like the visible lists.
            if (!CustomMailPage.HasEnterpriseFunctionality)
            {
                lstLogLevelLDAP.Visible = false;
                lstLogLevelSyncML.Visible = false;
                lstLogLevelActiveSync.Visible = false;
                lstLogLevelWebDAV.Visible = false;
                lstLogLevelWebMail.Visible = false;
                lstLogLevelEWS.Visible = false;
            }

            // Controls are filled and loaded only on the first request. Load runs before the save
            // click, so reloading on a postback would overwrite the user's edits before
            // btnSave_Click reads them.
            if (!IsPostBack)
            {
                // Tab3 and its page view are shown or hidden together by the mailbox watch flag.
                Tab3.Visible = mailboxWatchTabEnabled;
                MailboxWatchTab.Visible = mailboxWatchTabEnabled;

                FillLists();
                LoadSettings();
            }
        }

        #endregion Page Events

        #region Control Events

        /// <summary>
        /// Handles on click on save
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // If validation fails, nothing is fetched or written; the return comes before any
            // Convert.ToInt32 call, and that call throws FormatException on non-numeric text.
            if (!ValidateSettings ())
            {
                return;
            }

            // The current settings are fetched first so that the later write keeps every field
            // this page does not edit.
            var settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            // The previous path is kept so that, after saving, the handler can decide whether to
            // add the note about a log path change.
            var oldLogPath = settings.PathSettings.logPath;
            settings.PathSettings.logPath = txtLogPath.Text.Trim();

            // Each interval control carries both a number and a checkbox, and the number is stored
            // even when its checkbox is unchecked.
            settings.LogSettings.logCleaningInterval = Convert.ToInt32(txtLogCleaningInterval.Text);
            settings.LogSettings.logCleaningEnabled = txtLogCleaningInterval.Checked;
            settings.LogSettings.logCompressionInterval = Convert.ToInt32(txtLogCompressionInterval.Text);
            settings.LogSettings.logCompressionEnabled = txtLogCompressionInterval.Checked;

            // Every drop-down value is one of the strings added by FillLists or
            // FillStandardLogLevels, so each parse gives 1000, 100 or -1000. A selection exists
            // because SetLogLevel sets one on first load.
            settings.LogSettings.deliveryLogLevel = Convert.ToInt32(lstLogLevelDelivery.SelectedItem.Value);
            settings.LogSettings.eventsLogLevel = Convert.ToInt32(lstLogLevelEvents.SelectedItem.Value);
            settings.LogSettings.indexingLogLevel = Convert.ToInt32(lstIndexingLogLevel.SelectedItem.Value);
            settings.LogSettings.syncMLLogLevel = Convert.ToInt32(lstLogLevelSyncML.SelectedItem.Value);
            settings.LogSettings.activeSyncLogLevel = Convert.ToInt32(lstLogLevelActiveSync.SelectedItem.Value);
            settings.LogSettings.webDAVLogLevel = Convert.ToInt32(lstLogLevelWebDAV.SelectedItem.Value);
            settings.LogSettings.webMailLogLevel = Convert.ToInt32(lstLogLevelWebMail.SelectedItem.Value);
            settings.LogSettings.smtpLogLevel = Convert.ToInt32(lstLogLevelSMTP.SelectedItem.Value);
            settings.LogSettings.popLogLevel = Convert.ToInt32(lstLogLevelPOP.SelectedItem.Value);
            settings.LogSettings.imapLogLevel = Convert.ToInt32(lstLogLevelIMAP.SelectedItem.Value);
            settings.LogSettings.popRetrievalLogLevel = Convert.ToInt32(lstLogLevelPopRetrieval.SelectedItem.Value);
            settings.LogSettings.imapRetrievalLogLevel = Convert.ToInt32(lstLogLevelRetrievalIMAP.SelectedItem.Value);
            settings.LogSettings.messageIDLogLevel = Convert.ToInt32(lstLogMessageID.SelectedItem.Value);
            settings.LogSettings.LDAP_LogLevel = Convert.ToInt32(lstLogLevelLDAP.SelectedItem.Value);
            settings.LogSettings.mailboxImportLogLevel = Convert.ToInt32(lstLogLevelMailboxImport.SelectedItem.Value);
            settings.LogSettings.ewsLogLevel = Convert.ToInt32(lstLogLevelEWS.SelectedItem.Value);
            settings.LogSettings.maintenanceLogLevel = Convert.ToInt32(lstLogLevelMaintenance.SelectedItem.Value);
            settings.LogSettings.autoCleanFoldersLogLevel = Convert.ToInt32(lstLogLevelAutoCleanFolders.SelectedItem.Value);
            settings.LogSettings.calendarsLogLevel = Convert.ToInt32(lstLogLevelCalendars.SelectedItem.Value);
            settings.LogSettings.mailingListDebugLogLevel = Convert.ToInt32(lstLogLevelMailingLists.SelectedItem.Value);

            // The SharePoint level is compared with its stored value so that the running
            // SharePoint log is switched only on a real change. For example, stored 100 with -1000
            // selected calls ChangeLogLevel(-1000), while selecting 100 again calls nothing.
            var oldLevel = settings.LogSettings.sharePointLogLevel;
            settings.LogSettings.sharePointLogLevel = Convert.ToInt32(lstLogLevelSharePoint.SelectedItem.Value);
            if (oldLevel != settings.LogSettings.sharePointLogLevel)
                SharePointLog.Instance.ChangeLogLevel(settings.LogSettings.sharePointLogLevel);

            // The watch debug flag is only replaced when the tab is enabled; otherwise the flag
            // goes back exactly as fetched.
            if (mailboxWatchTabEnabled)
            {
                settings.LogSettings.EnableMailboxWatchDebugLog = chkEnableMailboxWatchLogging.Checked;
            }

            // The settings object is written before the audit entry and before the watch
            // addresses, which are sent in a separate call.
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settings);
            AdministrativeLog.Instance.Log(string.Format("Log settings edited by '{0}'", Global.CurrentAdmin));

            if (mailboxWatchTabEnabled)
            {
                var lines = txtMailboxWatchAddresses.Text.Replace(",", "\n").Replace("\r\n", "\n").Split(new[] {'\n'});
                var list = lines.Where(line => line.Trim().Length > 0 && line.Contains("@")).Select(value => value.Trim()).ToList();
                // The enable flag is sent again alongside the addresses, in addition to the copy
                // stored in LogSettings.
                RemoteWrapper.SetMailboxWatchAddresses(Global.CurrentAdmin, chkEnableMailboxWatchLogging.Checked, list.ToArray());
            }

            ResultSuccess = GlobalStrings.SettingsSaved;
            // The trimmed new and old paths are compared, so added whitespace alone does not
            // trigger the note; only a real change appends the log path note.
            if (!txtLogPath.Text.Trim().EqualsInvariant(oldLogPath.Trim()))
                ResultSuccess += "<br>" + RenbeRix.HelperClasses.Strings.SystemAdmin.frmLogging.LogPathSavedNote;
        }

        #endregion Control Events

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Fills the lists
        /// </summary>
        private void FillLists()
        {
            // Must run before LoadSettings. Each of these service lists gets the same three
            // entries, with values 1000, 100 and -1000.
            FillStandardLogLevels(lstLogLevelDelivery);
            FillStandardLogLevels(lstLogLevelSMTP);
            FillStandardLogLevels(lstLogLevelPOP);
            FillStandardLogLevels(lstLogLevelIMAP);
            FillStandardLogLevels(lstLogLevelPopRetrieval);
            FillStandardLogLevels(lstLogLevelRetrievalIMAP);
            FillStandardLogLevels(lstLogLevelLDAP);
            FillStandardLogLevels(lstLogLevelEvents);
            FillStandardLogLevels(lstLogLevelSyncML);
            FillStandardLogLevels(lstLogLevelWebDAV);
            FillStandardLogLevels(lstLogLevelWebMail);
            FillStandardLogLevels(lstLogLevelEWS);
            FillStandardLogLevels(lstLogLevelActiveSync);
            FillStandardLogLevels(lstLogLevelMailboxImport);
            FillStandardLogLevels(lstIndexingLogLevel);
            FillStandardLogLevels(lstLogLevelMaintenance);
            FillStandardLogLevels(lstLogLevelAutoCleanFolders);
            FillStandardLogLevels(lstLogLevelCalendars);
            FillStandardLogLevels(lstLogLevelMailingLists);
            FillStandardLogLevels(lstLogLevelSharePoint);

            // The message ID list gets only two entries, 1000 and -1000, and unlike the other
            // lists it has no 100 option.
            lstLogMessageID.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.None, "1000"));
            lstLogMessageID.Items.Add(new System.Web.UI.WebControls.ListItem(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLogging.LogLevel_Detailed, "-1000"));
        }

        /// <summary>
        /// Fills standard log levels with our default values
        /// </summary>
        /// <param name="setting">An item that inherits from DropDownSetting</param>
        private void FillStandardLogLevels(DropDownSetting setting)
        {
            // Item values are the stored integers written as strings. SetLogLevel and
            // btnSave_Click depend on these exact strings to map between the controls and the
            // settings.
            setting.Items.Add(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLogging.LogLevel_Exceptions, "1000");
            setting.Items.Add(GlobalStrings.Normal, "100");
            setting.Items.Add(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLogging.LogLevel_Detailed, "-1000");
        }

        /// <summary>
        /// Loads the settings
        /// </summary>
        private void LoadSettings()
        {
            // Reads the same settings object that btnSave_Click later overwrites field by field.
            GlobalMailSettingsData globalMailSettingsData = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            txtLogPath.Text = globalMailSettingsData.PathSettings.logPath;
            txtLogCompressionInterval.Text = globalMailSettingsData.LogSettings.logCompressionInterval.ToString();
            txtLogCompressionInterval.Checked = globalMailSettingsData.LogSettings.logCompressionEnabled;
            txtLogCleaningInterval.Text = globalMailSettingsData.LogSettings.logCleaningInterval.ToString();
            txtLogCleaningInterval.Checked = globalMailSettingsData.LogSettings.logCleaningEnabled;

            // Each list is selected from its stored level, and the third argument is the fallback
            // used when the stored value matches none of the list's entries.
            SetLogLevel(lstLogLevelDelivery, globalMailSettingsData.LogSettings.deliveryLogLevel, (int)EvbeDex.Common.Logging.LogLevels.Verbose);
            SetLogLevel(lstLogLevelEvents, globalMailSettingsData.LogSettings.eventsLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstIndexingLogLevel, globalMailSettingsData.LogSettings.indexingLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelSMTP, globalMailSettingsData.LogSettings.smtpLogLevel, (int)EvbeDex.Common.Logging.LogLevels.Verbose);
            SetLogLevel(lstLogLevelPOP, globalMailSettingsData.LogSettings.popLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelIMAP, globalMailSettingsData.LogSettings.imapLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelPopRetrieval, globalMailSettingsData.LogSettings.popRetrievalLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelRetrievalIMAP, globalMailSettingsData.LogSettings.imapRetrievalLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelLDAP, globalMailSettingsData.LogSettings.LDAP_LogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            // lstLogMessageID holds only the 1000 and -1000 entries, so any other stored value
            // falls back to the default passed here.
            SetLogLevel(lstLogMessageID, globalMailSettingsData.LogSettings.messageIDLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelSyncML, globalMailSettingsData.LogSettings.syncMLLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelActiveSync, globalMailSettingsData.LogSettings.activeSyncLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelWebDAV, globalMailSettingsData.LogSettings.webDAVLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelWebMail, globalMailSettingsData.LogSettings.webMailLogLevel, (int)EvbeDex.Common.Logging.LogLevels.Verbose);
            SetLogLevel(lstLogLevelEWS, globalMailSettingsData.LogSettings.ewsLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelMailboxImport, globalMailSettingsData.LogSettings.mailboxImportLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelMaintenance, globalMailSettingsData.LogSettings.maintenanceLogLevel, (int)EvbeDex.Common.Logging.LogLevels.Verbose);
            SetLogLevel(lstLogLevelAutoCleanFolders, globalMailSettingsData.LogSettings.autoCleanFoldersLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelCalendars, globalMailSettingsData.LogSettings.calendarsLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelMailingLists, globalMailSettingsData.LogSettings.mailingListDebugLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);
            SetLogLevel(lstLogLevelSharePoint, globalMailSettingsData.LogSettings.sharePointLogLevel, (int)ZallaLio.Config.Logging.LogLevels.Normal);

            // The watch addresses are fetched and shown only when the tab is enabled.
            if (mailboxWatchTabEnabled)
            {
                string[] addresses = RemoteWrapper.GetMailboxWatchAddresses(Global.CurrentAdmin);
                // Joining with CRLF puts one address per line. The save handler's splitting
                // accepts this form back, so a load-then-save cycle keeps the same list.
                txtMailboxWatchAddresses.Text = string.Join("\r\n", addresses);
                chkEnableMailboxWatchLogging.Checked = globalMailSettingsData.LogSettings.EnableMailboxWatchDebugLog;
            }
        }

        /// <summary>
        /// Sets the log level to the drop down list in question
        /// </summary>
        /// <param name="lst">DropDownSetting - Target</param>
        /// <param name="newValue">Int - New Setting</param>
        /// <param name="defaultValue">Int - Default Value if no match exists</param>
        private void SetLogLevel(DropDownSetting lst, int newValue, int defaultValue)
        {
            // Each item's string value is compared with the level formatted in the invariant
            // culture, so -1000 is written with a plain minus sign and matches the item value
            // -1000 whatever the server culture.
            foreach (System.Web.UI.WebControls.ListItem listItem in lst.Items)
            {
                if (newValue.ToString(CultureInfo.InvariantCulture) == listItem.Value)
                {
                    lst.SelectedValue = listItem.Value;
                    return;
                }
            }

            // Reached only when no item matched; for example, a stored 50 against the items 1000,
            // 100 and -1000 selects the default value instead.
            lst.SelectedValue = defaultValue.ToString(CultureInfo.InvariantCulture);
        }

        #endregion Private Methods
    }
}
