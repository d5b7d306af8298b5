/*
 * Adds or edits one RBL entry, stored as an Ip4rLookup with isURIBL set to false, in a popup page.
 * The "edit" query parameter carries the name of the entry being edited. When it is present, the
 * first load fills the form from the stored entry; otherwise only a default required IP is set. On
 * Save the form becomes a new Ip4rLookup, and a clash with a different existing name is refused.
 * When editing, the old entry's enable flags are carried over, the old entry is removed and the
 * new one is added. Success closes the popup and logs whether an entry was added or edited.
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
using ZallaLio.Config.Spam;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    public partial class frmSpamRBL : CustomPage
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
        protected TextSetting txtDomainLookup;
        protected TextCheckBoxSetting txtRequiredIP;
        protected CheckBoxSetting chkBitmap;
        protected SettingsContainer StatsSettingsContainer;
        protected TextSetting txtLast5Minutes;
        protected TextSetting txtLast15Minutes;
        protected TextSetting txtLastHour;
        #endregion // Controls

        #region Constructors

        #endregion // Constructors

        #region Private Properties

        /// <summary>
        /// Loads the global spam settings for the current user on first access and keeps them for
        /// the rest of this request.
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
            // The handlers are attached before base.OnInit, so they exist by the Load stage and
            // the postback event stage.
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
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
            // This holds the name of the entry being edited, or null when the parameter is absent.
            // An absent parameter makes the page treat the form as a new entry.
            string edit = Request.QueryString["edit"];
            if (!this.IsPostBack)
            {
                this.StatsSettingsContainer.Visible = false;
                // An edit name that matches no stored entry still ends in LoadDefaults, through
                // the null check in LoadRBL.
                if (edit.HasValue())
                    LoadRBL(edit);
                else
                    LoadDefaults();
            }
            this.Title = RenbeRix.HelperClasses.Strings.SystemAdmin.frmSpamRBL.RBL;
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
            // plus whether the required-IP box is checked. Weight and the flags are set
            // afterwards.
            Ip4rLookup lookup = new Ip4rLookup(this.txtName.Text, this.txtDomainLookup.Text, this.txtNewDescription.Text, this.txtRequiredIP.Text, this.txtRequiredIP.Checked);
            lookup.weight = Int32.Parse(txtWeight.Text);
            // false marks this entry as an RBL; frmSpamURIBL builds the same type with true.
            lookup.isURIBL = false;
            lookup.useBitmap = chkBitmap.Checked;

            string edit = Request.QueryString["edit"];
            // The clash check looks up the name typed in the form, not the edit name.
            Ip4rLookup existingSpamCheck = RenbeRix.HelperClasses.RemoteWrapper.GetSpamIp4rLookup(Global.CurrentUser, this.txtName.Text);

            // It exists and we are not editing it
            if (existingSpamCheck != null)
                if (!edit.HasValue() || !edit.EqualsInvariant(this.txtName.Text))
                {
                    // The failure message is set and the method returns before anything is removed
                    // or added.
                    this.ResultFailure = RenbeRix.HelperClasses.GlobalStrings.FailedToSaveSpamCheck;
                    return;
                }


            #region Lookup Settings

			// The enabled, smtpEnabled and smtpEnabledOut flags have no field on this form, so
			// they are copied from the stored entry before it is removed. Without this copy, an
			// edit would leave them at whatever a newly constructed Ip4rLookup holds.
			if (edit.HasValue())
            {
                Ip4rLookup copy = RenbeRix.HelperClasses.RemoteWrapper.GetSpamIp4rLookup(Global.CurrentUser, edit);
                lookup.enabled = copy.enabled;
                lookup.smtpEnabled = copy.smtpEnabled;
                lookup.smtpEnabledOut = copy.smtpEnabledOut;
                // The old entry is removed under its original name before the new one is added.
                // After a rename from A to C, the add therefore puts back only C.
                RenbeRix.HelperClasses.RemoteWrapper.RemoveSpamIp4rLookup(Global.CurrentUser, edit);
            }

            RenbeRix.HelperClasses.RemoteWrapper.AddSpamIp4rLookup(Global.CurrentUser, lookup);

            #endregion // Lookup Settings

            // This line and the log call below are reached only after the add, so the popup closes
            // only on success.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "closewindow", "ClosePopup();", true);
            // The log message depends on the edit parameter: a value means an edit, and no value
            // means an add.
            if (edit.HasValue())
                AdministrativeLog.Instance.Log(string.Format("Antispam RBL edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            else
                AdministrativeLog.Instance.Log(string.Format("Antispam RBL added by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
        }

        /// <summary>
        /// Fills the form from the stored lookup of that name (the form's fields, as btnSave_Click
        /// reads them back)
        /// </summary>
        private void LoadRBL(string name)
        {
            // When no entry is stored under that name, the form falls back to the defaults and
            // opens as if for a new entry.
            Ip4rLookup lookup = RenbeRix.HelperClasses.RemoteWrapper.GetSpamIp4rLookup(Global.CurrentUser, name);
            if (lookup == null)
            {
                LoadDefaults();
                return;
            }
            // Each field set here is read back by btnSave_Click, so a field added to one method
            // needs its counterpart in the other.
            this.txtName.Text = lookup.name;
            this.txtDomainLookup.Text = lookup.lookupDomain;
            this.txtNewDescription.Text = lookup.description;
            this.txtRequiredIP.Text = lookup.requiredIP;
            this.txtRequiredIP.Checked = lookup.requireLookupMatch;
            // The weight is shown as integer text, which btnSave_Click turns back into a number
            // with Int32.Parse.
            this.txtWeight.Text = lookup.weight.ToString();
            this.chkBitmap.Checked = lookup.useBitmap;
        }

        /// <summary>
        /// Loads the spamcheck with default values
        /// </summary>
        private void LoadDefaults()
        {
            // Only the required IP gets a default here; the other fields and the required-match
            // box are left untouched.
            this.txtRequiredIP.Text = "127.0.0.2";
        }
        #endregion // Event Handlers
    }
}
