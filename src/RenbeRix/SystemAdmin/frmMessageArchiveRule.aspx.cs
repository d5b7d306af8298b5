/*
 * Edits one message-archive rule: either the rule for a single domain or, when the "domain" query
 * parameter is "all", the server-wide archive settings. On the first request FillLists builds the
 * domain and direction lists and SetValues then selects the stored values, so SetValues must run
 * after FillLists. On save, btnSave_Click validates the settings, asks the server to verify the
 * path, then calls SaveGlobalArchiveSettings or SaveDomainArchiveSettings depending on
 * WorkingDomainName. Both save paths, FillLists and GetMessageArchiveRule share the
 * DomainArchiveRules array, which is fetched once per page instance. A domain edit changes that
 * array in place before sending it back whole.
 */
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.MessageArchive;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using ArchiveRuleStrings = RenbeRix.HelperClasses.Strings.SystemAdmin.frmMessageArchiveRule;

namespace RenbeRix.SystemAdmin
{
    public class frmMessageArchiveRule : CustomPage
    {
        #region Controls

        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected UpdatePanel UpdatePanel1;
        protected SettingsContainer SettingsContainer1;
        protected DropDownSetting ddDomain;
        protected FilePathSetting txtArchivePath;
        protected DropDownSetting lstDirection;

        #endregion

        #region Vars

        /// <summary>
        /// Set in OnInit before any handler runs; a missing parameter becomes an empty string, so
        /// it is never null afterwards.
        /// </summary>
        private string DomainFromQueryString { get; set; }

        /// <summary>
        /// The query-string domain wins over the dropdown selection, and the result is trimmed and
        /// lower-cased, so " Example.COM " becomes "example.com"; the value "all" routes saving to
        /// the global settings.
        /// </summary>
        private string WorkingDomainName
        {
            get
            {
                return (DomainFromQueryString.HasValue()
                    ? DomainFromQueryString
                    : ddDomain.SelectedValue).Trim().ToLowerInvariant();
            }
        }

        private MessageArchiveRule[] _domainArchiveRules;
        /// <summary>
        /// Fetched from the server on first access and reused for the rest of the request, so rule
        /// changes made elsewhere after that point are not seen here.
        /// </summary>
        private MessageArchiveRule[] DomainArchiveRules
        {
            get
            {
                if (_domainArchiveRules == null)
                {
                    _domainArchiveRules = RemoteWrapper.GetDomainArchiveRules(Global.CurrentUser);
                }

                return _domainArchiveRules;
            }
        }

        #endregion

        #region EventCode

        /// <summary>
        /// The query string is read here, before Load, so FillLists, SetValues and the save handler
        /// can all rely on it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            DomainFromQueryString = Request.QueryString["domain"] ?? "";
            btnSave.Click += btnSave_Click;
            Load += Page_Load;

            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.MessageArchiving;
            // Lists and values are built only on the first request; on a postback the controls are
            // not rebuilt, and the save handler reads the values the user posted.
            if (!IsPostBack)
            {
                FillLists();
                SetValues();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only trims the name, and returns the first rule whose trimmed domain matches under
        /// EqualsInvariant, or null when there is none.
        /// </summary>
        private MessageArchiveRule GetMessageArchiveRule(string domainName)
        {
            string domainNameLow = domainName.Trim();
            MessageArchiveRule[] arr = DomainArchiveRules.Where(a => a.domain.Trim().EqualsInvariant(domainNameLow)).ToArray();
            return arr.Length == 0 ? null : arr[0];
        }

        /// <summary>
        /// With a query domain, the dropdown holds only that domain. Without one, it lists every
        /// server domain that has no rule yet, sorted by name, so a new rule cannot be created for
        /// a domain that already has one.
        /// </summary>
        private void FillLists()
        {
            string specificDomain = DomainFromQueryString;

            IEnumerable<string> allowedDomains;
            if (specificDomain.HasValue())
            {
                allowedDomains = new[] {specificDomain};
            }
            else
            {
                // In this branch specificDomain has no value, so the Where keeps every rule and
                // the array holds the domain of every existing rule.
                string[] allArchiveRules = DomainArchiveRules.Where(p => !specificDomain.HasValue() || p.domain != specificDomain).Select(p => p.domain).ToArray();

                allowedDomains = RemoteWrapper.ListDomains(Global.CurrentUser).Where(d => !allArchiveRules.Contains(d.Name)).OrderBy(d => d.Name).Select(d => d.Name);
            }

            ddDomain.Items.Clear();
            foreach (var dom in allowedDomains)
            {
                ddDomain.Items.Add(dom);
            }

            lstDirection.Items.Clear();
            // The "None" choice is offered only for the all-domains settings; a domain rule can
            // only be saved with at least one direction.
            if (DomainFromQueryString != null && DomainFromQueryString == "all")
            {
                lstDirection.Items.Add(new ListItem(GlobalStrings.None, "None"));
            }
            lstDirection.Items.Add(ArchiveRuleStrings.IncomingAndOutgoing, "IncomingAndOutgoing");
            lstDirection.Items.Add(ArchiveRuleStrings.IncomingMessages, "Incoming");
            lstDirection.Items.Add(ArchiveRuleStrings.OutgoingMessages, "Outgoing");
        }

        private void SetValues()
        {
            ddDomain.ReadOnly = DomainFromQueryString.HasValue();

            // The dropdown is editable and empty when every domain already has a rule, so the form
            // and Save button are hidden and an error is shown instead.
            if (!ddDomain.ReadOnly && ddDomain.Items.Count == 0)
            {
                // No domains available to assign
                SettingsContainer1.Visible = false;
                btnSave.Visible = false;
                ResultFailure = ArchiveRuleStrings.ERROR_AllDomainsAssigned;
            }

            if (ddDomain.ReadOnly)
            {
                if (DomainFromQueryString == "all")
                {
                    // Adds an item labelled with the all-domains text and the value "all", and
                    // selects it.
                    ddDomain.Items.Add(GlobalStrings.AllDomains, "all");
                    ddDomain.SelectedValue = "all";
                }
                else
                {
                    ddDomain.SelectedValue = DomainFromQueryString;
                }
            }

            // The direction is chosen by checking both flags first, then incoming alone, then
            // outgoing alone. For example, incoming=true and outgoing=false selects "Incoming".
            // Each match returns at once.
            if (DomainFromQueryString.HasValue())
            {
                if (WorkingDomainName == "all")
                {
                    GlobalMailSettingsData global = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                    txtArchivePath.Text = global.PathSettings.archivePath;
                    if (global.ArchiveSettings.archiveAllIncomingMessages && global.ArchiveSettings.archiveAllOutgoingMessages)
                    {
                        lstDirection.SelectedValue = "IncomingAndOutgoing";
                        return;
                    }
                    if (global.ArchiveSettings.archiveAllIncomingMessages)
                    {
                        lstDirection.SelectedValue = "Incoming";
                        return;
                    }
                    if (global.ArchiveSettings.archiveAllOutgoingMessages)
                    {
                        lstDirection.SelectedValue = "Outgoing";
                        return;
                    }
                    // Reached only when neither global flag is set.
                    lstDirection.SelectedValue = "None";
                }
                else
                {
                    MessageArchiveRule rule = GetMessageArchiveRule(WorkingDomainName);
                    // With no stored rule, the path and direction keep their initial values. A
                    // rule with neither flag set also leaves the direction selection untouched.
                    if (rule != null)
                    {
                        txtArchivePath.Text = rule.archivePath;
                        if (rule.incoming && rule.outgoing)
                        {
                            lstDirection.SelectedValue = "IncomingAndOutgoing";
                            return;
                        }
                        if (rule.incoming)
                        {
                            lstDirection.SelectedValue = "Incoming";
                            return;
                        }
                        if (rule.outgoing)
                        {
                            lstDirection.SelectedValue = "Outgoing";
                        }
                    }
                }
            }
        }

        #endregion

        #region Save

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Each check sets its own error message before returning false. The popup is closed
            // only after a successful save.
            if (!ValidateSettingsAndResize())
            {
                return;
            }

            if (!VerifyPath())
            {
                return;
            }

            if (WorkingDomainName == "all" ? SaveGlobalArchiveSettings() : SaveDomainArchiveSettings(WorkingDomainName))
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
            }
        }

        private bool SaveGlobalArchiveSettings()
        {
            // The global archive path must differ from every domain rule's path. DirectoriesEqual
            // ignores trailing backslashes in this comparison.
            var result = DomainArchiveRules.FirstOrDefault(p => DirectoriesEqual(p.archivePath, txtArchivePath.Text));

            if (result != null)
            {
                ResultFailure = string.Format(ArchiveRuleStrings.ERROR_PathsMustBeUnique, result.domain);
                return false;
            }

            GlobalMailSettingsData globalMailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            // This throwaway rule is used only to turn the selected direction string into the two
            // flags copied onto the global settings.
            MessageArchiveRule temp = new MessageArchiveRule();
            SetArchiveRuleDirection(temp, lstDirection.SelectedValue);
            globalMailSettings.ArchiveSettings.archiveAllIncomingMessages = temp.incoming;
            globalMailSettings.ArchiveSettings.archiveAllOutgoingMessages = temp.outgoing;
            globalMailSettings.PathSettings.archivePath = txtArchivePath.Text;
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, globalMailSettings);

            AdministrativeLog.Instance.Log(
                $"Message archiving rules edited by '{Global.CurrentAdmin}'", EvbeDex.Common.Logging.LogLevels.Information);

            return true;
        }

        /// <summary>
        /// Null is treated as empty, and trailing backslashes are removed before comparing, so
        /// "D:\Archive\" and "D:\Archive" compare equal.
        /// </summary>
        private static bool DirectoriesEqual(string dir1, string dir2)
        {
            dir1 = (dir1 ?? "").TrimEnd('\\');
            dir2 = (dir2 ?? "").TrimEnd('\\');
            return dir1.EqualsInvariant(dir2);
        }

        private bool SaveDomainArchiveSettings(string domainName)
        {
            // An empty name here means neither the query string nor the dropdown supplied a
            // domain.
            if (domainName.Length == 0)
            {
                ResultFailure = ArchiveRuleStrings.ERROR_DomainDoesNotExist;
                return false;
            }

            try
            {
                // Only the exception matters; any failure to fetch the domain is reported as the
                // domain not existing.
                RemoteWrapper.GetDomain(Global.CurrentUser, domainName);
            }
            catch (Exception)
            {
                ResultFailure = ArchiveRuleStrings.ERROR_DomainDoesNotExist;
                return false;
            }

            GlobalMailSettingsData globalMailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            MessageArchiveRule[] archiveRules = DomainArchiveRules;
            // The path is expanded to a full path and written back to the textbox, so the
            // uniqueness checks and the stored rule both use the expanded form. A relative entry
            // is resolved against the server process's current directory.
            txtArchivePath.Text = Path.GetFullPath(txtArchivePath.Text);

            if (DirectoriesEqual(txtArchivePath.Text, globalMailSettings.PathSettings.archivePath))
            {
                ResultFailure = string.Format(ArchiveRuleStrings.ERROR_PathsMustBeUnique, GlobalStrings.AllDomains);
                return false;
            }
            // The domain's own rule is excluded from this check, so saving a domain again with its
            // existing path is not rejected.
            var result = archiveRules.FirstOrDefault(p => DirectoriesEqual(p.archivePath, txtArchivePath.Text) && !p.domain.EqualsInvariant(domainName));
            if (result != null)
            {
                ResultFailure = string.Format(ArchiveRuleStrings.ERROR_PathsMustBeUnique, result.domain);
                return false;
            }

            MessageArchiveRule archiveRule = GetMessageArchiveRule(domainName);
            // An existing rule object belongs to the cached DomainArchiveRules array, so editing
            // it and sending that same array saves the change.
            if (archiveRule != null)
            {
                SetArchiveRuleDirection(archiveRule, lstDirection.SelectedValue);
                archiveRule.archivePath = txtArchivePath.Text;

                RemoteWrapper.SetDomainArchiveRules(Global.CurrentUser, DomainArchiveRules);

                AdministrativeLog.Instance.Log($"Domain Archive rule edited on domain '{domainName}' by '{Global.CurrentUser.EmailAddress}'", EvbeDex.Common.Logging.LogLevels.Information);
            }
            else
            {
                // A new rule is appended to a copy of the cached array; the cache itself is not
                // updated.
                List<MessageArchiveRule> temp = new List<MessageArchiveRule>(DomainArchiveRules);

                archiveRule = new MessageArchiveRule {domain = domainName, archivePath = txtArchivePath.Text};
                SetArchiveRuleDirection(archiveRule, lstDirection.SelectedValue);

                temp.Add(archiveRule);
                RemoteWrapper.SetDomainArchiveRules(Global.CurrentUser, temp.ToArray());

                AdministrativeLog.Instance.Log($"Domain Archive rule added on domain '{domainName}' by '{Global.CurrentUser.EmailAddress}'", EvbeDex.Common.Logging.LogLevels.Verbose);
            }

            return true;
        }

        /// <summary>
        /// The value "incomingandoutgoing" sets both flags and "incoming" or "outgoing" sets one.
        /// Any other value, such as "None", clears both flags.
        /// </summary>
        private void SetArchiveRuleDirection(MessageArchiveRule archiveRule, string directionStr)
        {
            archiveRule.incoming = directionStr.EqualsInvariant("incomingandoutgoing") ||
                                   directionStr.EqualsInvariant("incoming");
            archiveRule.outgoing = directionStr.EqualsInvariant("incomingandoutgoing") ||
                                   directionStr.EqualsInvariant("outgoing");
        }

        private bool VerifyPath()
        {
            // Only the trimmed text is sent for verification. The save methods read
            // txtArchivePath.Text again, without trimming it.
            string path = txtArchivePath.Text.Trim();
            if (RemoteWrapper.VerifyPath(Global.CurrentUser, path))
            {
                return true;
            }

            ResultFailure = ArchiveRuleStrings.Error_InvalidPath;
            return false;
        }

        #endregion
    }
}
