/*
 * Edits the trusted-sender lists of the current user, or of the current user's domain when the
 * query string has domain=true. The id query value picks an existing entry, searched first among
 * trusted addresses and then among trusted domains, and on first load its value fills the text
 * box. On save, the box is split into lines and case-insensitive duplicates are dropped. Each line
 * goes to SaveUserSender or SaveDomainSender, which fetch the settings afresh, add or overwrite an
 * entry and store them back, and then a startup script closes the popup.
 */
using System;
using System.Linq;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;

namespace RenbeRix.Main
{
    public class frmTrustedSender : CustomPage
    {
        protected ButtonBarIcon CancelButton;
        protected ButtonBarIcon SaveButton;
        protected SettingsContainer SettingsContainer;
        protected MultiLineTextSetting ValueSetting;

        /// <summary>
        /// Only the exact query value "true" selects domain settings; any other value, or none,
        /// means user mode.
        /// </summary>
        private bool IsDomainMode { get; set; }
        /// <summary>
        /// Id of the entry being edited. When no list entry carries it, saving adds new entries
        /// instead of editing one.
        /// </summary>
        private string PassedID { get; set; }

        protected override void OnInit(EventArgs e)
        {
            IsDomainMode = Request.QueryString["domain"] == "true";
            PassedID = Request.QueryString["id"];

            SaveButton.Click += SaveButtonOnClick;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.TrustedSender;

            // The box is filled only on the first request, so on postback it keeps the posted text
            // for SaveButtonOnClick to read. With no matching entry the box stays empty.
            if (!IsPostBack)
            {
                if (IsDomainMode)
                {
                    // Domain mode reads the settings of the signed-in user's own domain.
                    DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                    var trustedAddresses = domainSettings.WhitelistAddresses;
                    var trustedDomains = domainSettings.WhitelistDomains;

                    // Check if this is a trusted address
                    EmailWhiteListEntry trustedEntry = trustedAddresses.FirstOrDefault(wle => wle.ID == PassedID) 
                                                /* Check if this is a trusted domain */ ?? trustedDomains.FirstOrDefault(wle => wle.ID == PassedID);
                    if (trustedEntry != null)
                    {
                        ValueSetting.Text = trustedEntry.Value;
                    }
                }
                else // User mode
                {
                    UserMailSettingsData userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    var trustedAddresses = userMailSettings.WhitelistAddresses;
                    var trustedDomains = userMailSettings.WhitelistDomains;

                    // Check if this is a trusted address
                    EmailWhiteListEntry trustedEntry = trustedAddresses.FirstOrDefault(wle => wle.ID == PassedID) 
                                                /* Check if this is a trusted domain */ ?? trustedDomains.FirstOrDefault(wle => wle.ID == PassedID);
                    if (trustedEntry != null)
                    {
                        ValueSetting.Text = trustedEntry.Value;
                    }
                }
            }
        }

        private void SaveButtonOnClick(object sender, EventArgs eventArgs)
        {
            // Stops before any settings are fetched or written when validation fails.
            if (!ValidateSettingsAndResize())
                return;

            string[] inputs = ValueSetting.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries); // a browser posts CRLF whatever the server's newline
            inputs = inputs.DistinctBy(o => o.ToLowerInvariant()).ToArray();

            // Each line is saved by a separate call that reads and writes the whole settings
            // object, so each later fetch already sees the lines stored before it.
            foreach (string input in inputs)
            {
                if (IsDomainMode)
                {
                    SaveDomainSender(input, inputs);
                }
                else // User mode
                {
                    SaveUserSender(input, inputs);
                }
            }

            // Queues the ClosePopup client call for when the response loads, so the dialog closes
            // only after every line has been processed.
            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
        }

        /// <summary>
        /// Saves one line into the user's mail settings. With no entry for PassedID the line is
        /// added; with an entry and several lines it is added as a new item and the entry is left
        /// as it was; with an entry and a single line it replaces that entry's value.
        /// </summary>
        private void SaveUserSender(string input, string[] inputs)
        {
            UserMailSettingsData userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            var trustedAddresses = userMailSettings.WhitelistAddresses;
            var trustedDomains = userMailSettings.WhitelistDomains;

            // Check if this is a trusted address
            EmailWhiteListEntry trustedEntry = trustedAddresses.FirstOrDefault(wle => wle.ID == PassedID) 
                                            /* Check if this is a trusted domain */ ?? trustedDomains.FirstOrDefault(wle => wle.ID == PassedID);
            // Nothing was found so let's add it
            if (trustedEntry == null)
            {
                // Any '@' marks a full address, and everything else is treated as a domain.
                if (IsFullAddress(input))
                {
                    // Returning here also skips SetUsersMailSettings, so a value that is already
                    // listed causes no write.
                    if (trustedAddresses.Any(p => p.Value.EqualsInvariant(input)))
                        return;

                    // Trim never removes '@', so inside this branch the conditional always takes
                    // the Address side; likewise the domain branch always takes the Domain side.
                    trustedAddresses.Add(IsFullAddress(input.Trim()) ? new EmailWhiteListEntry(AddressOrDomain.Address, input.Trim()) : new EmailWhiteListEntry(AddressOrDomain.Domain, input.Trim()));
                }
                else
                {
                    if (trustedDomains.Any(p => p.Value.EqualsInvariant(input)))
                        return;

                    trustedDomains.Add(IsFullAddress(input.Trim()) ? new EmailWhiteListEntry(AddressOrDomain.Address, input.Trim()) : new EmailWhiteListEntry(AddressOrDomain.Domain, input.Trim()));
                }
            }
            // Several entries were given, so add them as new items
            else if (inputs.Length > 1)
            {
                // The edited entry stays untouched here, and the line is added next to it after
                // the same duplicate check.
                if (IsFullAddress(input))
                {
                    if (trustedAddresses.Any(p => p.Value.EqualsInvariant(input)))
                        return;

                    trustedAddresses.Add(IsFullAddress(input.Trim()) ? new EmailWhiteListEntry(AddressOrDomain.Address, input.Trim()) : new EmailWhiteListEntry(AddressOrDomain.Domain, input.Trim()));
                }
                else
                {
                    if (trustedDomains.Any(p => p.Value.EqualsInvariant(input)))
                        return;

                    trustedDomains.Add(IsFullAddress(input.Trim()) ? new EmailWhiteListEntry(AddressOrDomain.Address, input.Trim()) : new EmailWhiteListEntry(AddressOrDomain.Domain, input.Trim()));
                }
            }
            else
            {
                // A single line editing an existing entry overwrites its value in place, in
                // whichever list the entry was found.
                trustedEntry.Value = input;
            }

            // Store back the settings
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userMailSettings);
        }

        /// <summary>
        /// Same flow as SaveUserSender, but against the domain settings, with an audit log entry
        /// after each write.
        /// </summary>
        private void SaveDomainSender(string input, string[] inputs)
        {
            DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            var trustedAddresses = domainSettings.WhitelistAddresses;
            var trustedDomains = domainSettings.WhitelistDomains;

            // Check if this is a trusted address
            EmailWhiteListEntry trustedEntry = trustedAddresses.FirstOrDefault(wle => wle.ID == PassedID) 
                                            /* Check if this is a trusted domain */ ?? trustedDomains.FirstOrDefault(wle => wle.ID == PassedID);
            // Nothing was found so let's add it
            if (trustedEntry == null)
            {
                if (IsFullAddress(input))
                {
                    // A duplicate returns before both the store and the audit log.
                    if (trustedAddresses.Any(p => p.Value.EqualsInvariant(input)))
                        return;

                    trustedAddresses.Add(IsFullAddress(input.Trim()) ? new EmailWhiteListEntry(AddressOrDomain.Address, input.Trim()) : new EmailWhiteListEntry(AddressOrDomain.Domain, input.Trim()));
                }
                else
                {
                    if (trustedDomains.Any(p => p.Value.EqualsInvariant(input)))
                        return;

                    trustedDomains.Add(IsFullAddress(input.Trim()) ? new EmailWhiteListEntry(AddressOrDomain.Address, input.Trim()) : new EmailWhiteListEntry(AddressOrDomain.Domain, input.Trim()));
                }
            }
            // Several entries were given, so add them as new items
            else if (inputs.Length > 1)
            {
                if (IsFullAddress(input))
                {
                    if (trustedAddresses.Any(p => p.Value.EqualsInvariant(input)))
                        return;

                    trustedAddresses.Add(IsFullAddress(input.Trim()) ? new EmailWhiteListEntry(AddressOrDomain.Address, input.Trim()) : new EmailWhiteListEntry(AddressOrDomain.Domain, input.Trim()));
                }
                else
                {
                    if (trustedDomains.Any(p => p.Value.EqualsInvariant(input)))
                        return;

                    trustedDomains.Add(IsFullAddress(input.Trim()) ? new EmailWhiteListEntry(AddressOrDomain.Address, input.Trim()) : new EmailWhiteListEntry(AddressOrDomain.Domain, input.Trim()));
                }
            }
            else
            {
                trustedEntry.Value = input;
            }

            // Store back the settings
            RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, domainSettings);
            // Written once per saved line, since this method runs for each input.
            AdministrativeLog.Instance.Log($"Trusted senders edited on domain '{Global.CurrentUser.Domain}' by '{Global.CurrentUser.EmailAddress}'", LogLevels.Audit);
        }

        private bool IsFullAddress(string value)
        {
            return value.IndexOf('@') > -1;
        }
    }
}
