/*
 * Shows the failover cluster's nodes in a grid and lets an admin delete nodes other than the
 * active one. GenerateGrid fetches the global mail settings fresh on each call. It marks nodes
 * whose version is below the newest one, flags the node whose name equals the settings'
 * MachineName as active, and binds the nodes. The delete handler fetches its own copy of the
 * settings and removes each checked node from it. It saves that copy once, and only if something
 * was removed, then rebuilds the grid from the server again. Deleting the active node aborts the
 * whole batch.
 */
using System;
using System.Collections.Generic;
using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Failover servers codebehind
    /// </summary>
    public partial class frmFailoverSettings : CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            // Handlers are attached before base.OnInit runs.
            Load += Page_Load;
            btnDelete.Click += btnDelete_Click;

            base.OnInit(e);
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.FailoverServers;

            contextMenuFailoverSettings.CreateContext(HyperGrid1, null, btnDelete);

            // Later postbacks rebuild the grid through HyperGrid1_RegenerateGrid or at the end of
            // the delete handler.
            if (!IsPostBack)
                GenerateGrid();

        }

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        /// <summary>
        /// This function generates all the failover servers to show in the grid.
        /// </summary>
        private void GenerateGrid()
        {
            GlobalMailSettingsData mailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            var Nodes = mailSettings.FailoverClusterSettings.FailoverNodes;
            var activeServer = mailSettings.MachineName;

            // Returning here leaves the grid without data and shows only the warning.
            if (!mailSettings.FailoverEnabled)
            {
                FailoverNotEnabledWarning.Visible = true;
                return;
            }

            // Fewer than two nodes still binds the grid but shows a prompt to add a server.
            if (Nodes.Count < 2)
                FailoverAddServerWarning.Visible = true;

            //Get newest version
            var LatestVersion = 0;
            foreach (var node in Nodes)
            {
                // The version is turned into a number by dropping its dots; for example "5.6.1"
                // becomes 561. LatestVersion keeps the largest such number across all nodes.
                var actualVersion = node.Version.Replace(".", "").ToInt32();
                if (actualVersion > LatestVersion) LatestVersion = actualVersion;
            }

            //Change HTML
            foreach (FailoverNode node in Nodes)
            {
                // This overwrites the node objects' Version and Status with HTML markup. The grid
                // then shows these strings, so the coloring appears in its cells.
                if (node.Version.Replace(".", "").ToInt32() < LatestVersion) 
                    node.Version = string.Format("<font color='red'>{0}</font>", node.Version);
                
                node.Status = node.MachineName.EqualsInvariant(activeServer) ? string.Format("<font color='green'>{0}</font>", GlobalStrings.Active) : GlobalStrings.Inactive;
            }
            
            // The checkbox column is keyed on MachineName, so HyperGrid1.CheckedRows yields
            // machine names for the delete handler.
            HyperGrid1.Columns = new List<HGDataColumn>
            {
                new HGCheckBoxColumn("MachineName"),
                new HGDataColumn("MachineName", GlobalStrings.MachineName),
                new HGDataColumn("Status", GlobalStrings.Status),
                new HGDataColumn("Version", GlobalStrings.EventInput_Version),
                new HGDataColumn("IPAddress", GlobalStrings.IPAddress)
            };
            // Sorting by Status orders rows by that rendered string.
            HyperGrid1.SortString = "Status";

            HyperGrid1.DataSource = Nodes;
            HyperGrid1.DataBind();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                GlobalMailSettingsData mailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                var Nodes = mailSettings.FailoverClusterSettings.FailoverNodes;
                var activeServer = mailSettings.MachineName;
                var didDelete = false;

                foreach (string machine in HyperGrid1.CheckedRows)
                {
                    FailoverNode node = null;

                    foreach (var n in Nodes)
                    {
                        // Compares using the same EqualsInvariant test that GenerateGrid uses to
                        // mark the active node.
                        if (!n.MachineName.EqualsInvariant(machine)) continue;
                        if (!activeServer.EqualsInvariant(n.MachineName))
                        {
                            node = n;
                            break;
                        }
                        // Returns before SetGlobalMailSettings, so nodes removed earlier in this
                        // loop are not saved either.
                        ResultFailure = GlobalStrings.Failover_CannotDeleteActiveServer;
                        GenerateGrid();
                        return;
                    }

                    if (node != null)
                    {
                        // Removal happens after the inner loop has exited through break, so the
                        // list is not changed while it is being enumerated.
                        mailSettings.FailoverClusterSettings.FailoverNodes.Remove(node);
                        didDelete = true;
                    }
                }
                // The settings are written back only when at least one node was removed.
                if (didDelete)
                {
                    RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, mailSettings);
                }
                GenerateGrid();
            }
            catch
            {
            }
        }
    }
}
