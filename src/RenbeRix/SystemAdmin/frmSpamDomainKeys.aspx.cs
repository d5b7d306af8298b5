/*
 * Edits the DomainKeys part of the global antispam settings in a popup page. On the first,
 * non-postback load it fills the key-size list and then copies the stored weights, message-size
 * limits and key size into the form. On Save it runs ValidateSettings, writes the parsed form
 * values back into the settings object and sends the whole object to the server through
 * RemoteWrapper. It then logs the change and closes the popup. The settings are fetched lazily
 * through GlobalSpamSettings and kept after the first non-null result, so the load path and the
 * save path each read them from the server on their own request.
 */
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using ZallaLio.Config.GlobalSettings;
using ZallaLio.Common.RemoteInterface.DataClasses;
using ZallaLio.Config.Spam;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    public class frmSpamDomainKeys : CustomPage
    {
        #region Members
        /// <summary>
        /// Backing field for GlobalSpamSettings; it stays null until the property is first read.
        /// </summary>
        private SpamSettingsData _globalSpamSettings;
        private GlobalMailSettingsData globalSettings;
        #endregion // Members

        #region Controls
        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected SettingsContainer SettingsContainer1;
        protected NumberSetting txtPassWeight;
        protected NumberSetting txtFailWeight;
        protected NumberSetting txtNoneWeight;
        protected NumberSetting txtMessageSizeSign;
        protected NumberSetting txtMessageSizeVerify;
        protected DropDownSetting lstMaxKeySize;
        #endregion // Controls

        #region Constructors

        #endregion // Constructors

        #region Private Properties

        /// <summary>
        /// Fetches the global spam settings for the current user on first access and returns the
        /// same object afterwards, so every DkSettings read and write within one request works on
        /// one copy. A postback is a new page instance, so the save path fetches again rather than
        /// reusing the copy that was shown.
        /// </summary>
        private SpamSettingsData GlobalSpamSettings
        {
            get
            {
                if (this._globalSpamSettings == null)
                    this._globalSpamSettings = RenbeRix.HelperClasses.RemoteWrapper.GetGlobalSpamSettings(RenbeRix.Global.CurrentUser);
                return this._globalSpamSettings;
            }
        }
        #endregion // Private Properties

        #region Event Handlers

        /// <summary>
        /// Raises <see cref="Control.Init" /> event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        override protected void OnInit(EventArgs e)
        {
            // Both handlers are attached before base.OnInit runs, so they are in place for the
            // Load stage and the postback event stage that follow.
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// Handles loading of the page.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The EventArgs data for this event.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = RenbeRix.HelperClasses.GlobalStrings.DomainKeys;
            // The controls are filled only on the first request. Load runs before the click
            // handler, so filling them again on a postback would overwrite the admin's input
            // before btnSave_Click reads it.
            if (!this.IsPostBack)
                InitializeControls();
        }
        #endregion // Event Handlers

        #region Private Methods
        
        private void InitializeControls()
        {
            // FillLists must run before SetValues, because SetValues selects the stored key size
            // from the list's items.
            FillLists();
            SetValues();
        }

        private void FillLists()
        {
            // The first argument is the display text and the second is the value. The value is
            // what btnSave_Click parses into MaxKeySize, so choosing "1024 bits" saves 1024.
            lstMaxKeySize.Items.Add("512 bits", "512");
            lstMaxKeySize.Items.Add("768 bits", "768");
            lstMaxKeySize.Items.Add("1024 bits", "1024");
            lstMaxKeySize.Items.Add("1536 bits", "1536");
            lstMaxKeySize.Items.Add("2048 bits", "2048");
        }

        private void SetValues()
        {
            txtPassWeight.Text = this.GlobalSpamSettings.DkSettings.wtPass.ToString();
            txtFailWeight.Text = this.GlobalSpamSettings.DkSettings.wtFail.ToString();
            txtNoneWeight.Text = this.GlobalSpamSettings.DkSettings.wtNone.ToString();
            txtMessageSizeSign.Text = this.GlobalSpamSettings.DkSettings.MaxMessageSign.ToString();
            txtMessageSizeVerify.Text = this.GlobalSpamSettings.DkSettings.MaxMessageVerify.ToString();
            // The selection is made by value string, so a stored size of 2048 becomes "2048" and
            // selects the matching item.
            SetListValue(lstMaxKeySize.DropDownList, this.GlobalSpamSettings.DkSettings.MaxKeySize.ToString());
        }

        #endregion // Private Methods


        private void btnSave_Click(object sender, System.EventArgs e)
        {
            // When validation fails, nothing is written, sent or logged, and the popup stays open.
            if (!ValidateSettings())
                return;

            // Parsing happens only after ValidateSettings returned true. The values go into the
            // cached settings object, so the rest of that object is sent back unchanged alongside
            // them.
            this.GlobalSpamSettings.DkSettings.wtPass = Int32.Parse(txtPassWeight.Text);
            this.GlobalSpamSettings.DkSettings.wtFail = Int32.Parse(txtFailWeight.Text);
            this.GlobalSpamSettings.DkSettings.wtNone = Int32.Parse(txtNoneWeight.Text);
            this.GlobalSpamSettings.DkSettings.MaxMessageSign = Int32.Parse(txtMessageSizeSign.Text);
            this.GlobalSpamSettings.DkSettings.MaxMessageVerify = Int32.Parse(txtMessageSizeVerify.Text);
            this.GlobalSpamSettings.DkSettings.MaxKeySize = Int32.Parse(lstMaxKeySize.SelectedValue);
            // The whole settings object is sent to the server, not only DkSettings.
            RenbeRix.HelperClasses.RemoteWrapper.SetGlobalSpamSettings(RenbeRix.Global.CurrentUser, this.GlobalSpamSettings);
            AdministrativeLog.Instance.Log(string.Format("Antispam DomainKeys rules edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            // The script is registered only on this success path, so ClosePopup runs in the
            // browser only after the settings were sent and the change was logged.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "CloseWindow", "ClosePopup();", true);
        }
    }
}
