/*
 * Adds or edits one URIBL entry in a popup page. The entry is stored as an Ip4rLookup with isURIBL
 * set to true and carries a maximum weight in addition to the weight. The "edit" query parameter
 * names the entry being edited; the first load fills the form from that stored entry, or sets only
 * a default required IP when there is none. On Save the form is parsed into a new Ip4rLookup, and
 * a name that clashes with a different existing entry is refused. When editing, the old entry's
 * enable flags are copied over before it is removed and the new entry is added. Success closes the
 * popup and writes an administrative log line for the add or the edit.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using ZallaLio.Common.RemoteInterface.DataClasses;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Spam;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    public partial class frmSpamURIBL : CustomPage
    {
        #region Members

        private SpamSettingsData globalSpamSettings;
        #endregion // Members

        #region Controls
        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected SettingsContainer SettingsContainer1;
        protected TextSetting txtName;
        protected TextSetting txtNewDescription;
        protected NumberSetting txtWeight;
        protected TextSetting txtMaxWeight;
        protected TextSetting txtDomainLookup;
        protected TextCheckBoxSetting txtRequiredIP;
        protected CheckBoxSetting chkBitmap;
        protected SettingsContainer StatsSettingsContainer;
        protected SettingsHeader SettingsHeader1;
        protected TextSetting txtLast5Minutes;
        protected TextSetting txtLast15Minutes;
        protected TextSetting txtLastHour;
        #endregion // Controls

        #region Constructors

        #endregion // Constructors

        #region Private Properties

        /// <summary>
        /// Loads the global spam settings for the current user on first access and returns the same
        /// object for the rest of this request.
        /// </summary>
        private SpamSettingsData GlobalSpamSettings
        {
            get
            {
                if (this.globalSpamSettings == null)
                    this.globalSpamSettings = RenbeRix.HelperClasses.RemoteWrapper.GetGlobalSpamSettings(RenbeRix.Global.CurrentUser);
                return this.globalSpamSettings;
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
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // The load handler keeps the name frmSpamRBL_Load, but it is this class's own method.
            this.Load += new EventHandler(this.frmSpamRBL_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// Handles loading of the class
        /// </summary>
        /// <param name="sender">Control that sent the event</param>
        /// <param name="e">Event Arguments</param>
        private void frmSpamRBL_Load(object sender, EventArgs e)
        {
            // This is the name of the entry being edited, or null when the parameter is absent, in
            // which case the form is treated as a new entry.
            string edit = Request.QueryString["edit"];
            if (!this.IsPostBack)
            {
                this.StatsSettingsContainer.Visible = false;
                // A stored entry that cannot be found still ends in LoadDefaults, through the null
                // check in LoadRBL.
                if (edit.HasValue())
                    LoadRBL(edit);
                else
                    LoadDefaults();
            }
            this.Title = RenbeRix.HelperClasses.Strings.SystemAdmin.frmSpamURIBL.URIBL;
        }

        /// <summary>
        /// Process data when saving
        /// </summary>
        /// <param name="sender">Control that sent the event</param>
        /// <param name="e">Event Arguments</param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            // The constructor takes the name, lookup domain, description and required IP text,
            // plus the required-IP checkbox state. The weights and flags are set afterwards.
            Ip4rLookup lookup = new Ip4rLookup(this.txtName.Text, this.txtDomainLookup.Text, this.txtNewDescription.Text, this.txtRequiredIP.Text, this.txtRequiredIP.Checked);
            lookup.weight = Int32.Parse(txtWeight.Text);
            // The maximum weight is read from a TextSetting, while txtWeight is a NumberSetting.
            // Both go through Int32.Parse, which accepts only a whole number within Int32 range,
            // such as "10".
            lookup.maxWeight = Int32.Parse(this.txtMaxWeight.Text);
            // true marks this entry as a URIBL, where frmSpamRBL uses false for the same type.
            lookup.isURIBL = true;
            lookup.useBitmap = chkBitmap.Checked;

            string edit = Request.QueryString["edit"];
            // The clash check looks up the name typed in the form, not the edit name.
            Ip4rLookup existingSpamCheck = RenbeRix.HelperClasses.RemoteWrapper.GetSpamIp4rLookup(Global.CurrentUser, this.txtName.Text);

            // It exists and we are not editing it
            if (existingSpamCheck != null)
                if (!edit.HasValue() || !edit.EqualsInvariant(this.txtName.Text))
                {
                    // The failure message is set and the method returns before any entry is
                    // removed or added.
                    this.ResultFailure = RenbeRix.HelperClasses.GlobalStrings.FailedToSaveSpamCheck;
                    return;
                }


            #region Lookup Settings

			// The enabled, smtpEnabled and smtpEnabledOut flags have no field on this form, so
			// they are copied from the stored entry first. Otherwise an edit would leave them at
			// the values of a newly constructed Ip4rLookup.
			if (edit.HasValue())
            {
                Ip4rLookup copy = RenbeRix.HelperClasses.RemoteWrapper.GetSpamIp4rLookup(Global.CurrentUser, edit);
                lookup.enabled = copy.enabled;
                lookup.smtpEnabled = copy.smtpEnabled;
                lookup.smtpEnabledOut = copy.smtpEnabledOut;
                // The old entry is removed under its original name before the add. A rename from X
                // to Z therefore puts back only Z.
                RenbeRix.HelperClasses.RemoteWrapper.RemoveSpamIp4rLookup(Global.CurrentUser, edit);
            }

            RenbeRix.HelperClasses.RemoteWrapper.AddSpamIp4rLookup(Global.CurrentUser, lookup);

            #endregion // Lookup Settings

            // Reached only after the add, so ClosePopup runs in the browser only when the save
            // went through.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "closewindow", "ClosePopup();", true);
            // The log message depends on the edit parameter: a value means an edit, and no value
            // means an add.
            if (edit.HasValue())
                AdministrativeLog.Instance.Log(string.Format("Antispam URIBL edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            else
                AdministrativeLog.Instance.Log(string.Format("Antispam URIBL added by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
        }

        /// <summary>
        /// Fills the form from the stored lookup of that name (the form's fields, as btnSave_Click
        /// reads them back)
        /// </summary>
        private void LoadRBL(string name)
        {
            // When no entry is stored under that name, the form falls back to the defaults and
            // behaves as if adding a new entry.
            Ip4rLookup lookup = RenbeRix.HelperClasses.RemoteWrapper.GetSpamIp4rLookup(Global.CurrentUser, name);
            if (lookup == null)
            {
                LoadDefaults();
                return;
            }
            // Every field filled here is read back by btnSave_Click, including the maximum weight
            // that only this page has, so the two methods change together.
            this.txtName.Text = lookup.name;
            this.txtDomainLookup.Text = lookup.lookupDomain;
            this.txtNewDescription.Text = lookup.description;
            this.txtRequiredIP.Text = lookup.requiredIP;
            this.txtRequiredIP.Checked = lookup.requireLookupMatch;
            this.txtWeight.Text = lookup.weight.ToString();
            // The maximum weight is shown as integer text and parsed back with Int32.Parse on
            // save.
            this.txtMaxWeight.Text = lookup.maxWeight.ToString();
            this.chkBitmap.Checked = lookup.useBitmap;
        }

        /// <summary>
        /// Loads the spamcheck with default values
        /// </summary>
        private void LoadDefaults()
        {
            // Only the required IP gets a default; the weights, name, domain, description and
            // checkboxes are left untouched.
            this.txtRequiredIP.Text = "127.0.0.2";
        }
        #endregion // Event Handlers
    }
}
