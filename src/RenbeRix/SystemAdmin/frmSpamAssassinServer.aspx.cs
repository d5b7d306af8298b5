/*
 * Lets an administrator add or edit a single SpamAssassin server entry in the global spam settings
 * from a popup. On the first request, an "IP" query value picks the matching server from the
 * remote spam settings and fills the name, IP and port fields. Saving validates the fields, builds
 * a new server record, removes the entry under the query IP when one was given, adds the new
 * record, logs the action and closes the popup with a startup script. The lazy properties fetch
 * remote settings once per page instance and cache them in fields.
 */
using ZallaLio.Config;
using ZallaLio.Config.Spam;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using System;
using System.Linq;
using System.Web.UI;

namespace RenbeRix.SystemAdmin
{
    public partial class frmSpamAssassinServer : CustomPage
    {
        private GlobalMailSettingsData _globalSettings;
        private SpamSettingsData _globalSpamSettings;
        private SpamAssassinServer[] _spamAssassinListData;

        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected SettingsContainer SettingsContainer1;
        protected TextSetting txtSAServerName;
        protected IPSetting txtSAServerIP;
        protected NumberSetting txtSAServerPort;

        /// <summary>
        /// Loaded from the remote side for the current user on first access, then reused for the
        /// rest of this page instance.
        /// </summary>
        private GlobalMailSettingsData GlobalMailSettings
        {
            get
            {
                if (_globalSettings == null)
                {
                    _globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                }                
                return _globalSettings;
            }
        }

        private SpamSettingsData GlobalSpamSettings
        {
            get
            {
                if (_globalSpamSettings == null)
                {
                    _globalSpamSettings = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
                }
                return _globalSpamSettings;
            }
        }

        /// <summary>
        /// Copied into an array on first read, so later reads in the same request see that snapshot
        /// even if the remote list changes.
        /// </summary>
        public SpamAssassinServer[] SpamAssassinListData
        {
            get
            {
                if (_spamAssassinListData == null)
                {                    
                    _spamAssassinListData = GlobalSpamSettings.SpamCheckSettings.spamAssassinServerList.ToArray();                    
                }
                return _spamAssassinListData;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SpamAssassinServer;

            // Prefill only on the initial GET so values the user typed are not overwritten on
            // postback.
            if (!IsPostBack)
            {
                AddServerIfRequested();
            }
        }

        private void AddServerIfRequested()
        {
            var ip = Request.QueryString["IP"];
            if (string.IsNullOrEmpty(ip))
            {
                return;
            }

            // Match is an exact string comparison on the IP; with no match the fields stay empty.
            var existingServer = SpamAssassinListData.FirstOrDefault(p => p.SpamAssassinIP == ip);
            if (existingServer != null)
            {
                txtSAServerName.Text = existingServer.SpamAssassinServerName;
                txtSAServerIP.Text = existingServer.SpamAssassinIP;
                txtSAServerPort.Text = existingServer.SpamAssassinPort.ToString();
            }
        }

        protected void SaveServerButton_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
            {
                return;
            }

            int port;
            // When the text does not parse, TryParse leaves port at 0.
            int.TryParse(txtSAServerPort.Text, out port);

            // The record is always built with the same fixed flag values and DateTime.MinValue,
            // whatever the edited entry held before.
            var newServer = new SpamAssassinServer(txtSAServerName.Text, txtSAServerIP.Text, port, true, true, DateTime.MinValue);

            // if we are editing, this will have data on the IP the user wants to edit- delete that now
            var ipToEdit = Request.QueryString["IP"];
            // An edit is a remove followed by an add, so if the IP was changed the old entry goes
            // under the old IP and the new one is added under the new IP.
            if (!string.IsNullOrEmpty(ipToEdit))
            {
                RemoteWrapper.RemoveSpamAssassinServer(Global.CurrentUser, ipToEdit);                
            }

            // add new/ modified record
            RemoteWrapper.AddSpamAssassinServer(Global.CurrentUser, newServer);

            // log the add/ modify action
            if (!string.IsNullOrEmpty(ipToEdit))
            {
                // Edits are logged at Information level while additions use Verbose.
                AdministrativeLog.Instance.Log(string.Format("SpamAssassin server edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            }
            else
            {
                AdministrativeLog.Instance.Log(string.Format("SpamAssassin Server added by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Verbose);
            }

            // close popup window
            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
        }
    }
}
