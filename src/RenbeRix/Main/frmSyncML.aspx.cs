/*
 * Edits one SyncML device of the current user, chosen by the "device" query value: its friendly
 * name, its type, and whether sync conflicts favor the server or the client. Device loads the
 * record once per request, and the save handler writes the edited copy back under its DeviceID.
 * With from=DS the page runs as a popup, using the popup master page and button and closing by
 * script. Otherwise it returns to the device list.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using g = RenbeRix.HelperClasses.GlobalStrings;

namespace RenbeRix.Main
{
    public class frmSyncML : CustomPage
    {
        private SyncMLDevice _device = null;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnFullSync;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSavePopup;
        protected EvbeDex.HyperControls.TextSetting txtName;
        protected EvbeDex.HyperControls.TextSetting txtType;
        protected EvbeDex.HyperControls.TextSetting lblDeviceID;
        protected EvbeDex.HyperControls.TextSetting lblLastSync;
        protected EvbeDex.HyperControls.ExtensibleSetting Ex1;
        protected EvbeDex.Web.Controls.GlobalizedRadioButton optServer;
        protected EvbeDex.Web.Controls.GlobalizedRadioButton optClient;

        /// <summary>
        /// Null when the query has no device value. Otherwise the device is fetched on first access
        /// and cached, though a null fetch result is retried on each access.
        /// </summary>
        public SyncMLDevice Device
        {
            get
            {
                if (Request.QueryString["device"] == null)
                    return null;

                if (_device == null)
                    _device = RemoteWrapper.GetSyncMLDevice(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, Request.QueryString["device"]);
                return _device;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            btnCancel.Click += new EventHandler(btnCancel_Click);
            btnSave.Click += new EventHandler(btnSave_Click);
            btnSavePopup.Click += new EventHandler(btnSave_Click);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Redirect();
        }

        /// <summary>
        /// Assumes Device is non-null. The two radio buttons map to one flag: optServer checked
        /// means the server wins conflicts.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            Device.ConflictFavorsServer = optServer.Checked;
            Device.FriendlyName = txtName.Text;
            Device.Type = txtType.Text;
            RemoteWrapper.SetSyncMLDevice(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, Device.DeviceID, Device);
            Redirect();
        }

        private void Redirect()
        {
            if (Request.QueryString["from"] == "DS")
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "Close", "ClosePopup();", true);
                return;
            }

            Response.Redirect("frmSyncMLList.aspx");
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            if (Request.QueryString["from"] == "DS")
            {
                this.MasterPageFile = EvbeDex.Web.WebPath.VirtualAppPath + "/MasterPages/" + Theme + "/InnerPopup.master";
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = g.Synchronization;

            if (Request.QueryString["from"] == "DS")
            {
                btnSave.Visible = false;
                btnSavePopup.Visible = true;
            }

            // Checked on postbacks as well as on the first load; a missing device leaves through
            // Redirect.
            if (Device == null)
            {
                Redirect();
                return;
            }

            if (!IsPostBack)
            {
                lblDeviceID.Text = Device.DeviceID;
                // Any failure while converting the last sync time shows "-" instead.
                try
                {
                    lblLastSync.Text = RenbeRix.HelperClasses.UserInformation.ConvertUtcToLocal(Device.LastSyncTimeUTC).ToString();
                }
                catch
                {
                    lblLastSync.Text = "-";
                }
                // An empty friendly name falls back to the device's own name.
                txtName.Text = Device.FriendlyName == "" ? Device.Name : Device.FriendlyName;
                txtType.Text = Device.Type;
                // Exactly one radio button is checked, matching the stored conflict rule.
                if (Device.ConflictFavorsServer)
                    optServer.Checked = true;
                else
                    optClient.Checked = true;
            }
        }
    }
}
