/*
 * Lists the server's temporary IP blocking rules (intrusion detection) in a grid, and lets an
 * administrator delete checked rows or open an add/edit page or a wizard popup. The grid is built
 * from RemoteWrapper.GetTemporaryIPBlockingList, which maps each rule into a GridData row with
 * localized type and service names. Editing goes to frmIntrusionDetectionAdd.aspx by the rule's
 * UniqueId. Deletion rewrites the whole rule list through SetTemporaryIPBlockingList and then
 * reloads the grid. The grid loads on the first request and afterwards only from the refresh and
 * delete handlers, so any new handler that changes rules must call LoadAbuseDetectionList itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using ZallaLio.Config.Security;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;
using SmartAssembly.Attributes;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;
using ZallaLio.RemoteInterface.DataClasses;
using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using TemporaryIPBlocking = ZallaLio.RemoteInterface.DataClasses.TemporaryIPBlockingData;

namespace RenbeRix.SystemAdmin
{
    public class frmIntrusionDetection : CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuAbuseDetection;
        protected MenuItem btnAdd;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuItem btnWizard;
        protected EvbeDex.Web.WebControls.MenuContext contextAbuseDetection;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected LinkButton lnkRefresh;
        protected HyperGrid HyperGrid1;

        /// <summary>
        /// Handles on init
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // The handlers are wired in OnInit so they exist before Load and the postback click
            // events are raised.
            Load += frmIntrusionDetection_Load;
            btnDelete.Click += btnDelete_Click;
            lnkRefresh.Click += lnkRefresh_Click;

            base.OnInit(e);
        }

        /// <summary>
        /// Handles refresh link click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            LoadAbuseDetectionList();
        }

        /// <summary>
        /// Handles the delete button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Each checked id gets its own fetch-modify-store round: the list is read fresh, the
            // matching rule is removed and the full list is written back, so each write builds on
            // the deletions before it. An id with no match still writes the list back unchanged.
            foreach (string id in HyperGrid1.CheckedRows)
            {
                List<TemporaryIPBlocking> temporaryIpBlockings = new List<TemporaryIPBlocking>(RemoteWrapper.GetTemporaryIPBlockingList(Global.CurrentUser));
                // Matches on UniqueId, the same value placed in the grid's ID column, and only the
                // first match is removed.
                TemporaryIPBlocking toDelete = temporaryIpBlockings.FirstOrDefault(p => p.UniqueId == id);
                if (toDelete != null)
                {
                    temporaryIpBlockings.Remove(toDelete);
                    AdministrativeLog.Instance.Log(string.Format("Intrusion detection rule deleted by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
                }

                RemoteWrapper.SetTemporaryIPBlockingList(Global.CurrentUser, temporaryIpBlockings.ToArray());
            }

            // Rebinding after all writes shows the remaining rules and updates the item count in
            // the secondary title.
            LoadAbuseDetectionList();
        }

        /// <summary>
        /// Handles on load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmIntrusionDetection_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.AbuseDetection;

            // This wiring between the grid and the edit and delete items runs on every request,
            // postbacks included, not only the first.
            contextAbuseDetection.CreateContext(HyperGrid1, btnEdit, btnDelete);

            // On postbacks the grid is not reloaded here, because the refresh and delete handlers
            // reload it themselves.
            if (!IsPostBack)
                LoadAbuseDetectionList();

            btnWizard.ClientSideCommand = OpenWizard();
        }

        /// <summary>
        /// Gets the script that opens the wizard in a pop up
        /// </summary>
        private string OpenWizard()
        {
            // Builds a javascript: URL that calls the client-side OpenNewWindow function with the
            // welcome page in wizard and popup mode, at 800 by 600.
            return "javascript:window.OpenNewWindow('" + WebPath.VirtualAppPath + "SystemAdmin/frmWelcome.aspx?abuseWizard=true&popup=true', 800, 600);";
        }

        /// <summary>
        /// Gets the friendly name by the service type
        /// </summary>
        /// <param name="serviceType">Service type</param>
        private string GetServiceFriendlyName(ServiceType serviceType)
        {
            // Only the five listed service types get a localized name; any other value yields an
            // empty string, which shows as a blank Service cell.
            switch (serviceType)
            {
                case ServiceType.Imap:
                    return GlobalStrings.IMAP;
                case ServiceType.LDAP:
                    return GlobalStrings.LDAP;
                case ServiceType.Pop:
                    return GlobalStrings.POP;
                case ServiceType.Smtp:
                    return GlobalStrings.SMTP;
                case ServiceType.XMPP:
                    return GlobalStrings.XMPP;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Gets the friendly name by the detection type
        /// </summary>
        /// <param name="detectionType">Detection type</param>
        private string GetDetectionTypeName(IntrusionDetectionType detectionType)
        {
            // Maps each known detection type to its localized label, taking two labels from the
            // add page's string resources; unknown types fall through to an empty string.
            switch (detectionType)
            {
                case IntrusionDetectionType.DenialOfService:
                    return GlobalStrings.DenialOfService;
                case IntrusionDetectionType.EmailHarvesting:
                    return HelperClasses.Strings.SystemAdmin.frmIntrusionDetectionAdd.EmailHarvesting;
                case IntrusionDetectionType.InternalSpammer:
                    return HelperClasses.Strings.SystemAdmin.frmIntrusionDetectionAdd.InternalSpammer;
                case IntrusionDetectionType.PasswordBruteForce:
                    return GlobalStrings.PasswordBruteForceByIp;
                case IntrusionDetectionType.BouncesIndicateSpammer:
                    return GlobalStrings.BouncesIndicateSpammer;
            }

            return "";
        }

        /// <summary>
        /// Loads the abuse detection rules
        /// </summary>
        private void LoadAbuseDetectionList()
        {
            // Each rule becomes one row, and Service is filled only for DenialOfService and
            // PasswordBruteForce rules, staying empty for the other types.
            var list = RemoteWrapper.GetTemporaryIPBlockingList(Global.CurrentUser).Select(item => new GridData
            {
                EditUrl = "frmIntrusionDetectionAdd.aspx?id=" + item.UniqueId,
                Type = GetDetectionTypeName(item.DetectionType),
                TimeFrame = item.TempBlockWatchPeriod,
                ConnectionCount = item.TempBlockConnectionThreshold,
                BlockTime = item.TempBlockPeriod,
                ID = item.UniqueId,
                Description = item.Description,
                Service = item.DetectionType == IntrusionDetectionType.DenialOfService || item.DetectionType == IntrusionDetectionType.PasswordBruteForce ? GetServiceFriendlyName(item.Service) : string.Empty
            }).ToList();

            // Column field names must match GridData property names exactly. The URL column
            // formats EditUrl into the path, so id abc gives VirtualAppPath +
            // SystemAdmin/frmIntrusionDetectionAdd.aspx?id=abc.
            HyperGrid1.Columns = new List<HGDataColumn>(new HGDataColumn[]
            {
                new HGUrlColumn("EditUrl", WebPath.VirtualAppPath + "SystemAdmin/{0}"),
                new HGCheckBoxColumn("ID"),
                new HGDataColumn("Type", HelperClasses.Strings.SystemAdmin.frmIntrusionDetectionAdd.AbuseDetectionType),
                new HGDataColumn("Service", GlobalStrings.Service)
                {
                    HorizontalAlign = HorizontalAlign.Center
                },
                new HGDataColumn("TimeFrame", HelperClasses.Strings.SystemAdmin.frmIntrusionDetectionAdd.TimeFrame)
                {
                    HorizontalAlign = HorizontalAlign.Center
                },
                new HGDataColumn("ConnectionCount", GlobalStrings.Count)
                {
                    HorizontalAlign = HorizontalAlign.Center
                },
                new HGDataColumn("BlockTime", HelperClasses.Strings.SystemAdmin.frmIntrusionDetectionAdd.BlockTime)
                {
                    HorizontalAlign = HorizontalAlign.Center
                },
                new HGDataColumn("Description", GlobalStrings.Description),
            });

            // The cast of Columns[0] depends on the URL column staying first in the list above.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            // The grid's Delete key is wired to the script name supplied by the delete menu item,
            // so both paths delete the same way.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

            HyperGrid1.DataSource = list;
            HyperGrid1.DataBind();
            SetSecondaryTitleToItemCount(list.Count);
        }

        /// <summary>
        /// Row shape bound to the grid. Each property is read by the column whose field name
        /// matches it, so renaming a property needs the same change in LoadAbuseDetectionList.
        /// </summary>
        [DoNotObfuscateType]
        private class GridData
        {
            #region Public Properties

            public string EditUrl { get; set; }

            public string Type { get; set; }

            public string Service { get; set; }

            /// <summary>
            /// TimeFrame, ConnectionCount and BlockTime are copied unchanged from the rule's watch
            /// period, connection threshold and block period.
            /// </summary>
            public int TimeFrame { get; set; }

            public int ConnectionCount { get; set; }

            public int BlockTime { get; set; }

            public string ID { get; set; }

            public string Description { get; set; }

            #endregion Public Properties
        }
    }
}
