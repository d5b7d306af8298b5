using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config;
using ZallaLio.Config.Gateway;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Represents functionality for the add gateway ip form
    /// </summary>
    public partial class frmAddGatewayIP : CustomPage
    {
        /// <summary>
        /// Page initialization, bind events that are not handled in .designer.cs
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            btnSave.Click +=new EventHandler(btnSave_Click);
            base.OnInit(e);
        }

        /// <summary>
        /// Handler for the Page Load event
        /// </summary>
        /// <param name="sender">The object that fired this event</param>
        /// <param name="e">The arguments for this event</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Gateway;
            if (!IsPostBack && !string.IsNullOrEmpty(Request.QueryString["edit"]))
                LoadGateway(Request.QueryString["edit"]);
        }

        #region Events
        /// <summary>
        /// Handler for the Save button
        /// </summary>
        /// <param name="sender">The object that fired this event</param>
        /// <param name="e">The arguments for this event</param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            bool ip = AddIPAddress.HasIP();
            bool ipRange = AddIPRange.HasIP();
            if (!ip && !ipRange)
            {
                ResultFailure = GlobalStrings.ErrorEnterValidIpOrIpRange;
                // The error text changes the popup's height, so the client is asked to resize if
                // its resizeWin function exists.
                ScriptManager.RegisterStartupScript(Page, GetType(), "registerResize", "if (resizeWin) resizeWin();", true);
                return;
            }

            // A single address wins when both fields are filled; a range is stored as "start-end",
            // which is the form LoadGateway splits apart again on the dash.
            string ipToUse = ip ? AddIPAddress.Text.Trim() : AddIPRange.Text.Trim() + "-" + AddIPRange.Text2.Trim();

            if (!string.IsNullOrEmpty(Request.QueryString["edit"]))
                UpdateGatewayIP(Request.QueryString["edit"], ipToUse);
            else
                SaveNewGatewayIP(ipToUse); 
            ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
        }
        #endregion

        #region Load/Save
        /// <summary>
        /// Save the new Gateway IP
        /// </summary>
        /// <param name="ip">The IP to use</param>
        private void SaveNewGatewayIP(string ip)
        {
            // The full settings object is read, changed and written back whole, so a change saved
            // by another admin between the get and the set is overwritten.
            GlobalMailSettingsData serverSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
            serverSettings.ServerSettings.gatewayIPs.Add(new GatewayIP()
                    {
                        Description = txtDescription.Text,
                        UID = Guid.NewGuid().ToString("n"),
                        IP = ip
                    });

            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, serverSettings);
            HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("New Gateway IP '{0}' added by '{1}'", ip, Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Warning);
        }

        /// <summary>
        /// Update a gateway ip
        /// </summary>
        /// <param name="uid">The UID of the item to update</param>
        /// <param name="ip">The IP to use</param>
        private void UpdateGatewayIP(string uid, string ip)
        {
            GlobalMailSettingsData serverSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
            // Returns null when no entry has this UID, and the update is then skipped without any
            // message to the user.
            GatewayIP g = serverSettings.ServerSettings.gatewayIPs.FirstOrDefault(p => p.UID.EqualsInvariant(uid));
            if (g != null)
            {
                g.Description = txtDescription.Text;
                // The UID is replaced on every edit, so the "edit" value in the query string no
                // longer matches this entry after saving.
                g.UID = Guid.NewGuid().ToString("n");
                g.IP = ip;
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, serverSettings);
                HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("Gateway IP edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            }
        }

        /// <summary>
        /// Load the gateway
        /// </summary>
        /// <param name="uid">The gateway uid to load</param>
        private void LoadGateway(string uid)
        {
            // UIDs are expected to be unique; if several entries matched, the fields would end up
            // holding the last match.
            IEnumerable<GatewayIP> g = from p in RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin).ServerSettings.gatewayIPs where p.UID.EqualsInvariant(uid) select p;
            foreach (GatewayIP gIP in g)
            {
                txtDescription.Text = gIP.Description;
                if (!gIP.IP.Contains("-"))
                    AddIPAddress.Text = gIP.IP;
                else
                {
                    string[] split = gIP.IP.Split('-');
                    // A value with more than one dash is not loaded as a range and leaves the
                    // range fields empty.
                    if (split.Length != 2)
                        return;

                    AddIPRange.Text = split[0];
                    AddIPRange.Text2 = split[1];
                }
            }
        }
        #endregion
    }
}
