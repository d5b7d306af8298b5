/*
 * Shows a popup with the current user's last CalDAV sync, or CardDAV sync unless type=cal, giving
 * the sync type, client IP and time converted to local time. PreInit swaps in the theme's popup
 * master page. Both buttons only register a script that closes the popup.
 */
namespace RenbeRix.Main {
    using System;
    using ZallaLio.RemoteInterface.DataClasses;
    using EvbeDex.HyperControls;
    using EvbeDex.Web.Controls;
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Users;

    public class frmDAVSync : CustomPage {
        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected SettingsContainer SettingsContainer1;
        protected TextSetting lblType;
        protected TextSetting lblIPAddress;
        protected TextSetting lblLastSync;

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            this.btnCancel.Click += this.btnCancel_Click;
            this.btnSave.Click += this.btnSave_Click;
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            this.Redirect();
        }

        private void btnSave_Click(object sender, EventArgs e) {
            this.Redirect();
        }

        private void Redirect() {
            System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "Close", "ClosePopup();", true);
        }

        protected override void OnPreInit(EventArgs e) {
            base.OnPreInit(e);
            // The master page must be assigned in PreInit; ASP.NET does not allow MasterPageFile
            // to change later in the cycle.
            this.MasterPageFile = EvbeDex.Web.WebPath.VirtualAppPath + "/MasterPages/" + this.Theme + "/InnerPopup.master";
        }

        protected void Page_Load(object sender, EventArgs e) {
            this.Title = GlobalStrings.Synchronization;

            // The labels are filled only on the first request.
            if (!this.IsPostBack) {
                bool cal = (Request.QueryString["type"] == "cal");
                UserMailSettingsData ums = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                string lastSync = (cal) ? ums.LastCalDAVAccess : ums.LastCardDAVAccess;
                // The stored value has the form "ip|binary", split on '|'; the second part is a
                // DateTime.ToBinary value, which FromBinary turns back into a DateTime.
                DateTime dt = DateTime.FromBinary(long.Parse(lastSync.Split('|')[1]));
                string ip = lastSync.Split('|')[0];
                lblType.Text = ((cal) ? GlobalStrings.CalDAV : GlobalStrings.CardDAV);

                try {
                    lblLastSync.Text = UserInformation.ConvertUtcToLocal(dt).ToString();
                } catch {
                    // If the UTC-to-local conversion throws, a dash is shown instead of the time.
                    lblLastSync.Text = "-";
                }
                
                lblIPAddress.Text = ip;
            }
        }
    }
}
