/*
 * Adds a mail alias to the current user's domain, or edits the one named in the query string.
 * OnInit reads the mode and original alias name into IsEditMode and AliasIn, which the load and
 * save handlers share. Page_Load sets which checkboxes are shown from global and domain settings,
 * and on the first edit request fills the form from the stored alias. The save handler cleans up
 * the name, checks the target addresses, then calls SaveExistingAlias or SaveNewAlias, turning
 * known exceptions into error messages. On success it tells the parent window to refresh its grid
 * and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using ZallaLio.Config;
using ZallaLio.Config.Exceptions;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using Utility = RenbeRix.HelperClasses.Misc.Utility;
using RenbeRix.HelperClasses.Users;
using Strings = RenbeRix.HelperClasses.Strings.DomainAdmin.frmAlias;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.XSS;
using Alias = ZallaLio.RemoteInterface.DataClasses.AliasData;

namespace RenbeRix.DomainAdmin
{
    /// <summary>
    /// Add or edit a mail alias
    /// </summary>
    public class frmAlias : CustomPage
    {
        /// <summary>
        /// Cancel button
        /// </summary>
        protected ButtonBarIcon btnCancel;
        /// <summary>
        /// Save button
        /// </summary>
        protected ButtonBarIcon SaveTextImageButton;
        /// <summary>
        /// Name textbox
        /// </summary>     
        protected TextSetting txtName;
        /// <summary>
        /// Emails textbox
        /// </summary>
        protected MultiLineTextSetting txtEmails;
        /// <summary>
        /// Settings container
        /// </summary>
        protected SettingsContainer SettingsContainer1;
        /// <summary>
        /// Flag to include all user so the domain as forwarders
        /// </summary>
        protected CheckBoxSetting chkIncludeAllDomainUsers;
        /// <summary>
        /// Flag if this alias should bypass greylisting
        /// </summary>
        protected CheckBoxSetting chkBypassGreylist;
        /// <summary>
        /// Flag if this alias should function in XMPP
        /// </summary>
        protected CheckBoxSetting chkEnableForXmpp;
        /// <summary>
        /// Flag to show this alias in the gal
        /// </summary>
        protected CheckBoxSetting chkShowInGAL;
        /// <summary>
        /// Flag if this alias is internal only
        /// </summary>
        protected CheckBoxSetting chkInternalOnly;
        /// <summary>
        /// Determines if an existing alias is being edited
        /// </summary>
        private bool IsEditMode { get; set; }
        /// <summary>
        /// The alias name from input
        /// </summary>
        private string AliasIn { get; set; }

        /// <summary>
        /// Custom page init
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnInit(EventArgs e)
        {
            // A missing mode parameter becomes an empty string, so the page falls through to add
            // mode.
            IsEditMode = (Request.QueryString["mode"] ?? "").EqualsInvariant("edit");
            // AliasIn holds the name the alias had when editing began; SaveExistingAlias compares
            // it with the submitted name to spot a rename, and deletes the old alias under it.
            AliasIn = (Request.QueryString["alias"] ?? "").Trim();
            // Handlers are attached in OnInit because ASP.NET event wiring does not persist and
            // must be redone on every request, postbacks included.
            SaveTextImageButton.Click += SaveTextImageButton_Click;
            Load += Page_Load;

            base.OnInit(e);
        }

        /// <summary>
        /// Custom page load
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Alias;

            var gs = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            var domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

            chkEnableForXmpp.Visible = CustomMailPage.HasEnterpriseFunctionality;
            // The bypass option is offered only when greylisting is on globally and the domain
            // does not already bypass it.
            chkBypassGreylist.Visible = gs.GreyList.Enabled && !domainSettings.BypassGreyListing;
            chkShowInGAL.Visible = domainSettings.EnableAliasesInGAL;

            // The form is filled only on the first request in edit mode; on a postback this would
            // overwrite what the user typed.
            if (!IsPostBack && IsEditMode)
            {
                txtName.Text = AliasIn;

                var a = RemoteWrapper.GetAlias(Global.CurrentUser, Global.CurrentUser.Domain, AliasIn);

                if (a == null)
                {
                    // The alias name comes from the query string, so it is sanitized before being
                    // placed in the HTML message.
                    ResultFailure = String.Format(Strings.ErrorUnknownAlias, XSSHelper.SanitizeForHtml(AliasIn));
                    // Blanking and disabling the inputs and hiding Save means nothing can be
                    // submitted for an alias that does not exist.
                    txtName.Text = "";
                    txtName.Enabled = false;
                    txtEmails.Enabled = false;
                    SaveTextImageButton.Visible = false;
                    return;
                }
                // The checkbox is the inverse of HideFromGAL; the save methods pass
                // !chkShowInGAL.Checked back to keep the mapping.
                chkShowInGAL.Checked = !a.HideFromGAL;
                chkBypassGreylist.Checked = a.BypassGreylist;
                chkEnableForXmpp.Checked = a.EnableForXmpp;
                // Targets are shown one per line; the save handler splits the text on '\n' to
                // rebuild the list.
                txtEmails.Text = a.AliasTargetList.Join("\r\n");
                chkInternalOnly.Checked = a.InternalOnly;
                chkIncludeAllDomainUsers.Checked = a.IncludeAllDomainUsers;
            }
        }

        /// <summary>
        /// Save button click
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // Everything from the first '@' on is dropped, so "sales@x" becomes "sales"; a name
            // without '@' is left as it is. This runs before validation, so validation sees only
            // the local part.
            txtName.Text = txtName.Text.Split('@')[0];

            if (!ValidateSettings())
                return;

            // The name is not trimmed first, so leading or trailing spaces also fail this check.
            if (Regex.Match(txtName.Text, @"\s").Success)
            {
                ResultFailure = Strings.ErrorNameCannotHaveWhitespace;
                return;
            }

            try
            {
                // The full address lets the alias's own address be removed from its targets, so it
                // does not forward to itself.
                var fullAliasName = txtName.Text + "@" + Global.CurrentUser.Domain;
                var goodList = new List<string>();
                // Blank lines and the alias's own address are skipped quietly rather than reported
                // as errors.
                foreach (var email in txtEmails.Text.SplitAndTrim('\n').Where(email => email.Length > 0 && !email.EqualsInvariant(fullAliasName)))
                {
                    // The first invalid address stops the whole save; nothing is stored.
                    if (!Parser.VerifyEmail(email))
                    {
                        ResultFailure = Strings.ErrorInvalidEmails;
                        return;
                    }

                    goodList.Add(email);
                }

                // An empty target list is allowed only when all domain users are included.
                if (goodList.Count == 0 && !chkIncludeAllDomainUsers.Checked)
                {
                    ResultFailure = Strings.ErrorNoEmails;
                    return;
                }

                // Each save method writes its own detailed log entry; the entries here are a
                // second, more general record.
                if (IsEditMode)
                {
                    SaveExistingAlias(goodList);
                    AdministrativeLog.Instance.Log(string.Format("Alias edited on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Verbose);
                }
                else
                {
                    SaveNewAlias(goodList);
                    AdministrativeLog.Instance.Log(string.Format("Alias added on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Information);
                }
                // The autocomplete cache is cleared so the added or renamed alias shows up in
                // address suggestions.
                UserCache.InvalidateAutoComplete(Global.CurrentUser);
            }
            catch (ForwardNotAllowedException ex)
            {
                // Each rejected address is added to the message on its own line.
                ResultFailure = Strings.ErrorForwardNotAllowed;
                foreach (var address in ex.FailedAddresses)
                    ResultFailure += "<br>" + address;
                return;
            }
            catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
            {
                ResultFailure = Strings.ErrorAlreadyTaken;
                return;
            }
            catch (EvbeDex.ZallaLio.MailStore.NameReservedException)
            {
                ResultFailure = GlobalStrings.UsernameReserved;
                return;
            }
            catch (DomainLimitExceededException)
            {
                ResultFailure = Strings.ErrorDomainLimitReached;
                return;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged with details, while the user sees only a general
                // failure message.
                Utility.LogError(ex, "Failed to save an alias");
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }

            // This is reached only on success, because every catch block returns. The script calls
            // the parent's UpdateGrid if it exists, then closes the popup.
            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "if (parent.UpdateGrid) { parent.UpdateGrid(); } ClosePopup();", true);
        }

        /// <summary>
        /// Save changes to an existing alias
        /// </summary>
        /// <param name="goodList">Email list for the alias</param>
        private void SaveExistingAlias(List<string> goodList)
        {
            // The same trimmed name means an update in place; a different name is handled as a
            // rename.
            if (txtName.Text.Trim().EqualsInvariant(AliasIn))
            {
                RemoteWrapper.UpdateAlias(Global.CurrentUser, Global.CurrentUser.Domain, new Alias(txtName.Text, goodList.ToArray(), chkBypassGreylist.Checked, chkEnableForXmpp.Checked, !chkShowInGAL.Checked, chkInternalOnly.Checked, chkIncludeAllDomainUsers.Checked, false, DateTime.MinValue, ""));
                AdministrativeLog.Instance.Log(string.Format("Alias '{0}' edited on domain '{1}' by '{2}'", AliasIn, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Verbose);
            }
            else
            {
                // The new alias is added before the old one is deleted. If the add throws, for
                // example because the name is taken, the original alias is left in place.
                RemoteWrapper.AddAlias(Global.CurrentUser, Global.CurrentUser.Domain, new Alias(txtName.Text.Trim(), goodList.ToArray(), chkBypassGreylist.Checked, chkEnableForXmpp.Checked, !chkShowInGAL.Checked, chkInternalOnly.Checked, chkIncludeAllDomainUsers.Checked, false, DateTime.MinValue, ""));
                // The old name is lowercased before the delete call.
                RemoteWrapper.DeleteAlias(Global.CurrentUser, Global.CurrentUser.Domain, AliasIn.ToLowerInvariant());
                AdministrativeLog.Instance.Log(string.Format("Alias '{0}' renamed to '{1}' on domain '{2}' by '{3}'", AliasIn, txtName.Text.Trim(), Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Verbose);
            }
        }
        
        /// <summary>
        /// Save a new alias
        /// </summary>
        /// <param name="goodList">Email list for the alias</param>
        private void SaveNewAlias(List<string> goodList)
        {
            // The trimmed name is used, and the alias is created with the current form settings.
            RemoteWrapper.AddAlias(Global.CurrentUser, Global.CurrentUser.Domain, new Alias(txtName.Text.Trim(), goodList.ToArray(), chkBypassGreylist.Checked, chkEnableForXmpp.Checked, !chkShowInGAL.Checked, chkInternalOnly.Checked, chkIncludeAllDomainUsers.Checked, false, DateTime.MinValue, ""));
            AdministrativeLog.Instance.Log(string.Format("Alias '{0}' added on domain '{1}' by '{2}'", txtName.Text.Trim(), Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Information);
        }
    }
}
