/*
 * Lists the configured smart host servers in a grid and deletes the rows the user has checked. The
 * Load handler builds the context menu on every request and fills the grid on the first request
 * only. Delete reads the current server list, removes the entries whose Guid matches a checked
 * row, writes the remaining list back, logs the change and rebuilds the grid. Each row links to
 * frmSmartHost.aspx for editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using static RenbeRix.HelperClasses.Strings;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;
using ZallaLio.Config.Smarthost;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;

namespace RenbeRix.SystemAdmin
{
    public class frmSmartHosts : CustomPage
    {
        protected MenuBar menuSmartHosts;
        protected MenuItem btnAdd;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuContext contextMenuSmartHosts;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;

        protected override void OnInit(EventArgs e)
        {
            Load += frmSmartHost_Load;
            btnDelete.Click += btnDelete_Click;
            base.OnInit(e);
        }

        void btnDelete_Click(object sender, EventArgs e)
        {
            // A fresh copy of the list is fetched, so the removals below work on the stored state
            // and not on what the grid showed.
            List<SmartHost> currentServers = RemoteWrapper.GetSmarterhostServers(Global.CurrentUser);

            // find and remove the smart host entries with matching guids
            foreach (string guid in HyperGrid1.CheckedRows)
            {
                // The loop breaks right after Remove, so enumeration never continues over the
                // changed list. Only the first entry matching each checked Guid is removed, and a
                // Guid with no match is ignored.
                foreach (SmartHost currentServer in currentServers)
                {
                    if (currentServer.Guid.EqualsInvariant(guid))
                    {
                        currentServers.Remove(currentServer);
                        break;
                    }
                }
            }

            // The whole remaining list is written back and replaces the stored set of servers.
            RemoteWrapper.SetSmarthostServers(Global.CurrentUser, currentServers);
            RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            AdministrativeLog.Instance.Log(String.Format("Incoming gateway deleted by '{0}'", Global.CurrentAdmin));
            // Rebinding here makes the deleted rows disappear in the same response.
            LoadList();
        }

        private void frmSmartHost_Load(Object sender, System.EventArgs e)
        {
            Title = MENU.SmarthostServers;

            // The context menu is created on postbacks too, so it stays available after a delete.
            contextMenuSmartHosts.CreateContext(HyperGrid1, null, btnEdit, btnDelete);

            if (!IsPostBack)
            {
                LoadList();
            }
        }

        private void LoadList()
        {
            try
            {
                List<SmartHost> smartHosts = RemoteWrapper.GetSmarterhostServers(Global.CurrentUser);
                smartHosts = smartHosts.OrderBy(o => o.Address.HasValue() ? o.Address : o.IPRange.IpAddressLow.ToString()).ToList();

                HyperGrid1.Columns = new List<HGDataColumn> 
                {
                    new HGUrlColumn("Guid", "frmSmartHost.aspx?edit={0}"),
                    new HGCheckBoxColumn("Guid"),
                    new HGDataColumn("Address", GlobalStrings.IPAddresses),
                    new HGDataColumn("TypeFriendly", GlobalStrings.Type),
                    new HGDataColumn("DomainsFriendly", GlobalStrings.Domains),
                    new HGDataColumn("ZallaLioModeFriendly", GlobalStrings.ZallaLioGateway),
                };
                // The cast relies on the URL column being first in the list above. A double-click
                // opens frmSmartHost.aspx?edit={Guid}.
                HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
                // Pressing the Delete key in the grid runs the same delete script as the delete
                // menu item.
                HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

                HyperGrid1.DataSource = smartHosts;
                HyperGrid1.DataBind();
                // The secondary title shows the number of servers listed.
                SetSecondaryTitleToItemCount(smartHosts.Count);
            }
            catch { }
        }
    }
}
