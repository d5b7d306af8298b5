/*
 * Lists the message-archiving configuration as a grid. The first row shows the server-wide
 * settings, followed by one row per domain rule sorted by domain. Each row links to
 * frmMessageArchiveRule with its domain, or "all", as the query parameter. Delete removes the
 * checked domains' rules and persists the change through the MessageArchiveRules setter. Refresh
 * rebuilds the grid from the cached rules.
 */
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.MessageArchive;
using EvbeDex.Common.Logging;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using SmartAssembly.Attributes;
using ArchivingStrings = RenbeRix.HelperClasses.Strings.SystemAdmin.frmMessageArchiving;

namespace RenbeRix.SystemAdmin
{
    public class frmMessageArchiving : CustomPage
    {
        #region Controls

        protected MenuBar menuMessageArchiving;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected MenuContext contextMenuMessageArchiving;
        protected UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected LinkButton lnkRefresh;

        #endregion

        #region Vars

        private MessageArchiveRule[] _messageArchiveRules;
        private MessageArchiveRule[] MessageArchiveRules
        {
            get
            {
                if (_messageArchiveRules == null)
                {
                    _messageArchiveRules = RemoteWrapper.GetDomainArchiveRules(Global.CurrentUser);
                }

                return _messageArchiveRules;
            }
            // Assigning this property also saves the array to the server, so every assignment is a
            // persistent change.
            set
            {
                _messageArchiveRules = value;
                RemoteWrapper.SetDomainArchiveRules(Global.CurrentUser, value);
            }
        }

        #endregion

        #region EventCode

        protected override void OnInit(EventArgs e)
        {
            btnDelete.Click += btnDelete_Click;
            lnkRefresh.Click += lnkRefresh_Click;
            Load += Page_Load;

            base.OnInit(e);
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.MessageArchiving;

            // The context menu is wired to the grid on every request, postbacks included.
            contextMenuMessageArchiving.CreateContext(HyperGrid1, null, btnEdit, btnDelete);

            if (!IsPostBack)
            {
                ShowGridFooter = true;

                GenerateGrid();
            }
        }

        #endregion

        #region Methods

        private void GenerateGrid()
        {
            GlobalMailSettingsData allMessagesSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // The all-domains row has an empty uid, while each rule row uses its domain as uid;
            // btnDelete_Click matches checked uids against rule domains.
            List<GridData> data = new List<GridData>
            {
                new GridData
                {
                    url = WebPath.VirtualAppPath + "SystemAdmin/frmMessageArchiveRule.aspx?domain=all",
                    Domain = GlobalStrings.AllDomains,
                    CopyDirection = GetDirectionText(
                        allMessagesSettings.ArchiveSettings.archiveAllIncomingMessages,
                        allMessagesSettings.ArchiveSettings.archiveAllOutgoingMessages),
                    uid = "",
                    ArchivePath = allMessagesSettings.PathSettings.archivePath
                }
            };
            // Reads the cached array, so a refresh after a delete shows the filtered rules without
            // fetching them again.
            MessageArchiveRule[] archiveRules = MessageArchiveRules.OrderBy(a => a.domain).ToArray();
            data.AddRange(archiveRules.Select(archiveRuleItem => new GridData
            {
                url = string.Format(WebPath.VirtualAppPath + "SystemAdmin/frmMessageArchiveRule.aspx?domain={0}", archiveRuleItem.domain),
                Domain = archiveRuleItem.domain,
                uid = archiveRuleItem.domain,
                CopyDirection = GetDirectionText(archiveRuleItem.incoming, archiveRuleItem.outgoing),
                ArchivePath = archiveRuleItem.archivePath
            }));

            HyperGrid1.Columns = new List<EvbeDex.HyperControls.HGDataColumn>
            {
                new EvbeDex.HyperControls.HGUrlColumn("url"),
                new EvbeDex.HyperControls.HGCheckBoxColumn("uid"),
                new EvbeDex.HyperControls.HGDataColumn("Domain", GlobalStrings.DomainName),
                new EvbeDex.HyperControls.HGDataColumn("ArchivePath", GlobalStrings.ArchivePath) {DashOnEmpty = true},
                new EvbeDex.HyperControls.HGDataColumn("CopyDirection", GlobalStrings.Rule)
            };
            // Double-clicking a row opens the URL from the first column, which is the rule's
            // editor page.
            HyperGrid1.DoubleClickUrlColumn = HyperGrid1.Columns[0] as EvbeDex.HyperControls.HGUrlColumn;
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            HyperGrid1.DataSource = data;
            HyperGrid1.DataBind();

            // The count includes the all-domains row, so two domain rules show as three items.
            SetSecondaryTitleToItemCount(data.Count);
        }

        /// <summary>
        /// Uses the same flag order as the editor: both flags, then incoming, then outgoing, and
        /// otherwise the "None" text.
        /// </summary>
        private string GetDirectionText(bool incoming, bool outgoing)
        {
            if (incoming && outgoing)
            {
                return ArchivingStrings.IncomingAndOutgoing;
            }
            if (incoming)
            {
                return ArchivingStrings.Incoming;
            }
            if (outgoing)
            {
                return ArchivingStrings.Outgoing;
            }

            return GlobalStrings.None;
        }

        #endregion

        #region Button Click

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Both the checked uids and the rule domains are trimmed and lower-cased, so a checked
            // " Example.com" removes the rule for "example.com".
            string[] domainsToRemove = HyperGrid1.CheckedRows.Select(cr => cr.Trim().ToLowerInvariant()).ToArray();
            // The filtered array is saved to the server by the property setter before the grid is
            // rebuilt.
            MessageArchiveRules = MessageArchiveRules.Where(a => !domainsToRemove.Contains(a.domain.Trim().ToLowerInvariant())).ToArray();

            GenerateGrid();

            AdministrativeLog.Instance.Log(
               $"Message archiving rules deleted by '{Global.CurrentAdmin}'", EvbeDex.Common.Logging.LogLevels.Verbose);
        }

        #endregion

        #region GridData

        /// <summary>
        /// The grid columns bind to these properties by the names passed as strings in
        /// GenerateGrid, so renaming a property also means changing the matching column name.
        /// </summary>
        [DoNotObfuscateType]
        private class GridData
        {
            public string Domain { get; set; }
            public string uid { get; set; }
            public string CopyDirection { get; set; }
            public string url { get; set; }
            public string ArchivePath { get; set; }
        }

        #endregion
    }
}
