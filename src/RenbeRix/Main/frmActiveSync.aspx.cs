/*
 * Shows one ActiveSync device of the current user, chosen by the "device" query value, and lets
 * the user change its friendly name. When "from" is "DS", OnPreInit swaps in the popup master
 * page, and Page_Load shows the popup save button in place of the normal one. Page_Load fills the
 * fields on the first request. Both save buttons share one handler, which writes the name back
 * through RemoteWrapper, logs it and then leaves through Redirect.
 */
using System;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.Main
{
    /// <summary>
    /// ActiveSync/SyncML/Device view frame
    /// </summary>
    public class frmActiveSync : CustomPage
    {
        /// <summary>
        /// Request-scoped cache for Device; a null result is not cached, so each later read tries
        /// the fetch again.
        /// </summary>
        private ZallaLio.Common.RemoteInterface.DataClasses.ActiveSync.EasDeviceInformation _Device = null;

        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSavePopup;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.TextSetting txtName;
        protected EvbeDex.HyperControls.TextSetting txtLastSyncDate;
        protected EvbeDex.HyperControls.TextSetting txtDeviceID;
        protected EvbeDex.HyperControls.TextSetting txtUserAgent;
        
        ///<summary>Gets the current device being edited</summary>
        public ZallaLio.Common.RemoteInterface.DataClasses.ActiveSync.EasDeviceInformation Device
        {
            get
            {
                if (_Device != null)
                    return _Device;

                // With no device id there is no remote call and Device stays null, so the fields
                // stay empty and saving only redirects.
                if (!string.IsNullOrEmpty(DeviceID))
                        _Device = HelperClasses.RemoteWrapper.ActiveSyncGetDevice(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, DeviceID);

                return _Device;
            }
        }


        ///<summary>Gets the DeviceID from the query string</summary>
        public string DeviceID
        {
            get
            {
                string val = Request.QueryString["device"] ?? string.Empty;
                
                // An empty value becomes null, so "?device=" behaves the same as a missing
                // parameter.
                if (string.IsNullOrEmpty(val)) return null;

                return val;
            }
        }
        
        
        protected override void OnInit(EventArgs e)
        {
            btnCancel.Click += new EventHandler(btnCancel_Click);
            btnSave.Click += new EventHandler(btnSave_Click);
            // The popup button reuses the save handler; Page_Load decides which of the two buttons
            // is visible.
            btnSavePopup.Click += new EventHandler(btnSave_Click);
            Load += new EventHandler(Page_Load);

            base.OnInit(e);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Redirect();
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            if (Request.QueryString["from"] == "DS")
            {
                // The master page can only be set this early in the page lifecycle.
                MasterPageFile = EvbeDex.Web.WebPath.VirtualAppPath + "/MasterPages/" + Theme + @"/InnerPopup.master";
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Synchronization;

            if (Request.QueryString["from"] == "DS")
            {
                btnSave.Visible = false;
                btnSavePopup.Visible = true;
            }
            
            // Filling only on the first load keeps the name the user typed from being overwritten
            // before btnSave_Click reads it.
            if (!IsPostBack)
            {
                if (Device != null)
                {
                    // Falls back to Name when FriendlyName is empty; for example, FriendlyName ""
                    // and Name "X" shows "X".
                    txtName.Text = string.IsNullOrEmpty(Device.FriendlyName) ? Device.Name : Device.FriendlyName;
                    txtLastSyncDate.Text = UserInformation.ConvertUtcToLocal(Device.LastSyncTimeUtc).ToString();
                    txtDeviceID.Text = Device.DeviceId;
                    txtUserAgent.Text = Device.UserAgent;
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // On a postback this fetches the device again, and only FriendlyName is changed before
            // it is sent back.
            var device = Device;

            if (device != null)
            {
                device.FriendlyName = txtName.Text;
                RemoteWrapper.ActiveSyncSetDevice(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, DeviceID, device);

                AdministrativeLog.Instance.Log(string.Format("ActiveSync enabled for '{0}' by '{1}'", txtName.Text, Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Security);
            }

            Redirect();
        }

        private void Redirect()
        {
            // In popup mode a startup script calls ClosePopup() on the client instead of
            // redirecting on the server.
            if (Request.QueryString["from"] == "DS")
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "Close", "ClosePopup();", true);
            }
            else
            {
                Response.Redirect("frmSyncMLList.aspx?tab=activesync");
            }
        }
    }
}
