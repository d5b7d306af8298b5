/*
 * Adds or edits one entry in the SMTP authentication bypass list, keyed by its address, which is a
 * single IP or a start-end range. With an edit query value, the first load fills the form from the
 * matching entry. Saving removes any entry with the new address and the entry being edited, then
 * adds the new one; each change reads the whole list from the remote service and writes the full
 * list back. On success it writes an administrative log line and closes the popup by client
 * script.
 */
using ZallaLio.Config;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace RenbeRix.SystemAdmin
{
    /// <summary> Level 2 smpt auth bypass add page </summary>
    public partial class frmSmtpAuthBypassAdd : CustomPage
    {
        #region Properties
        /// <summary> ip ranges or ips warning </summary>
        public string ManyIPWarning { get { return HttpUtility.HtmlEncode(GlobalStrings.Warning_ManyIPAddresses); } }
        #endregion

        #region Member Functions

        #region Page Events
        /// <summary> Page load </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = Strings.MENU.SMTPAuthenticationBypass;

            if (IsPostBack)
                return;

            EditIfRequested();
        }
        #endregion

        #region methods
        /// <summary> Removes a rule from the smtp auth whitelist </summary>
        /// <param name="rule"></param>
        private void RemoveRule(string rule)
        {
            try
            {
                // Works on a copy of the remote list and writes the whole list back even when no
                // entry matched, so a call for an absent address stores the list unchanged; any
                // exception is swallowed.
                List<ZallaLio.Config.SMTPAuthBypassItem> items = new List<SMTPAuthBypassItem>(RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser));
                ZallaLio.Config.SMTPAuthBypassItem selectedItem = items.FirstOrDefault(p => p.address == rule);
                if (selectedItem != null && selectedItem.address != null)
                    items.Remove(selectedItem);

                RemoteWrapper.SetSMTPAuthWhiteList(Global.CurrentUser, items);
            }
            catch { }
        }

        /// <summary> Adds a rule to the smtp auth whitelist </summary>
        /// <param name="rule"></param>
        private void AddRule(ZallaLio.Config.SMTPAuthBypassItem rule)
        {
            try
            {
                List<ZallaLio.Config.SMTPAuthBypassItem> items = new List<SMTPAuthBypassItem>(RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser));
                // An item the list already contains, by the item type's own equality, is not added
                // again and nothing is written.
                if (items.Contains(rule))
                    return;

                items.Add(rule);
                RemoteWrapper.SetSMTPAuthWhiteList(Global.CurrentUser, items);
            }
            catch (Exception ex)
            {
                // Failures are shown through ResultFailure and flagged, so the save handler stops
                // before logging and closing.
                ResultFailure = ex.Message;
                addRuleFailed = true;
            }
        }

        /// <summary> Set when the last AddRule call could not store the rule </summary>
        private bool addRuleFailed;

        /// <summary> Displays the provided rule if user is editing </summary>
        private void EditIfRequested()
        {
            var editAddress = Request.QueryString["edit"];
            // A non-empty edit value is the address of the entry to load into the form.
            if (!string.IsNullOrEmpty(editAddress))
                ShowEditForm(editAddress);
        }

        /// <summary> user clicked save </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            // A single IP takes precedence when both the IP and range inputs hold values.
            var isUsingIp = AddIPAddress.HasIP();
            var isUsingRange = AddIPRange.HasIP();

            if (!isUsingIp && !isUsingRange)
            {
                ResultFailure = GlobalStrings.ErrorEnterValidIpOrIpRange;
                return;
            }

            // Ranges are stored as start and end joined by a hyphen, the form ShowEditForm splits
            // back apart.
            var address = isUsingIp ? AddIPAddress.Text.Trim() : AddIPRange.Text.Trim() + "-" + AddIPRange.Text2.Trim();
            SMTPAuthBypassItem rule = new SMTPAuthBypassItem() { address = address, description = txtDescription.Text };

            // Removing an entry with the same address first leaves one entry per address after the
            // add.
            SMTPAuthBypassItem ruleToRemove = RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser).FirstOrDefault(p => p.address == rule.address);
            if (ruleToRemove != null)
                RemoveRule(ruleToRemove.address);

            // When editing, the original entry is also removed, so changing the address replaces
            // it; if the address is unchanged, the call above already removed it and this one
            // writes the list back as is.
            if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
                RemoveRule(Request.QueryString["edit"]);

            AddRule(rule);
            // addRuleFailed is set only in AddRule's catch, and each request gets a new page
            // instance, so it starts false here.
            if (addRuleFailed)
                return;

            // The log message depends on whether this save came from an edit request.
            if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
                AdministrativeLog.Instance.Log(string.Format("SMTP auth bypass rule edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            else
                AdministrativeLog.Instance.Log(string.Format("SMTP auth bypass rule added by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Error);

            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
        }

        /// <summary> Displays a rule based off of the address </summary>
        /// <param name="editAddress"></param>
        private void ShowEditForm(string editAddress)
        {
            // Returns without touching the form when no entry has exactly this address.
            SMTPAuthBypassItem bypassRule = RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser).FirstOrDefault(p => p.address == editAddress);
            if (bypassRule == null)
                return;

            // An address containing a hyphen fills the range fields, so "A-B" gives A and B;
            // otherwise the whole address goes to the single IP field.
            string[] ruleArray = bypassRule.address.Split('-');
            if (ruleArray.Length > 1)
            {
                AddIPRange.Text = ruleArray[0];
                AddIPRange.Text2 = ruleArray[1];
            }
            else if (ruleArray.Length > 0)
            {
                AddIPAddress.Text = ruleArray[0];
            }

            txtDescription.Text = bypassRule.description;
        }
        #endregion

        #endregion
    }
}
