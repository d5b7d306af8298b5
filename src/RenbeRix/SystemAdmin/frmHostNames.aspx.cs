/*
 * Lists the server's IP-to-hostname mappings in a sortable grid and lets an administrator delete
 * checked rows. Each load reads hostNameMap from the global mail settings, turns every key/value
 * pair into a GridItem and sorts the rows with a dynamic LINQ expression taken from the grid's
 * SortString. Deleting removes the checked keys from a newly fetched copy of the settings, writes
 * that copy back, logs the action and reloads the grid. Editing opens frmHostNameAdd.aspx through
 * the URL column, with the IP passed as a query value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web.UI;
using SmartAssembly.Attributes;
using ZallaLio.Config.GlobalSettings;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using EvbeDex.Web.HttpHandlers;
using RenbeRix;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    public class frmHostNames : CustomPage
    {
        [DoNotObfuscateType]
        private class GridItem
        {
            public string Guid { get; set; }
            public string IP { get; set; }
            public string Hostname { get; set; }
        }

        protected MenuBar menuHostNames;
        protected MenuItem btnAdd;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuContext contextMenuHostNames;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        protected override void OnInit(EventArgs e)
        {
            btnDelete.Click += new EventHandler(btnDelete_Click);
            // The new sort is stored on the grid before reloading because LoadIPHostnames reads
            // SortString to order the rows.
            HyperGrid1.SortChanged += (sender, args) =>
                {
                    HyperGrid1.SortString = args.SortString;
                    LoadIPHostnames();
                };
            lnkRefresh.Click += lnkRefresh_Click;
            base.OnInit(e);
        }

        void lnkRefresh_Click(object sender, EventArgs e)
        {
            LoadIPHostnames();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Hostnames;

            // Wires the grid's context menu to the edit and delete items on every request,
            // postbacks included.
            contextMenuHostNames.CreateContext(HyperGrid1, null, btnEdit, btnDelete);

            if (!IsPostBack)
            {
                // The default order on first load is by IP.
                HyperGrid1.SortString = "IP";
                LoadIPHostnames();
            }
        }

        private void LoadIPHostnames()
        {
            // SortString is a dynamic LINQ ordering string such as "IP" or "Hostname"; the list is
            // built first, so the sort runs in memory over the copied rows.
            var items = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).ServerSettings.hostNameMap
                .Select(
                    map => new GridItem
                    {
                        Guid = map.Key,
                        IP = map.Key,
                        Hostname = map.Value
                    }).ToList().AsQueryable().OrderBy(HyperGrid1.SortString).ToList();

            HyperGrid1.Columns = new List<HGDataColumn>
                                 {
                                     new HGCheckBoxColumn("Guid"),
                                     new HGUrlColumn("Guid", WebPath.VirtualAppPath + "SystemAdmin/frmHostNameAdd.aspx?IP={0}"),
                                     new HGDataColumn("IP", GlobalStrings.IPAddress) {AutoSort = "IP"},
                                     new HGDataColumn("Hostname", GlobalStrings.Hostname)
                                         {AutoSort = "Hostname"}
                                 };
            // Double-clicking a row follows the URL column, which is the edit page for that IP.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[1];
            HyperGrid1.DoubleClickCallback = "DoubleClick";

            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            HyperGrid1.DataSource = items;
            HyperGrid1.DataBind();

            // Shows the number of mappings in the secondary title.
            SetSecondaryTitleToItemCount(items.Count);
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            var globalMailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            // Checked rows yield the Guid column values, which are the map keys, so each one can
            // be passed straight to Remove.
            foreach (string ip in HyperGrid1.CheckedRows)
            {
                globalMailSettings.ServerSettings.hostNameMap.Remove(ip);
            }

            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, globalMailSettings);

            AdministrativeLog.Instance.Log(string.Format("Hostname deleted by '{0}'", Global.CurrentAdmin), LogLevels.Information);
            // Reloads so the grid and the count show the saved map.
            LoadIPHostnames();
        }
    }
}
