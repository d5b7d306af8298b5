/*
 * Adds or edits one entry in a system admin login's list of allowed IP addresses. On every request
 * Page_Load loads the login, either the primary admin or the one named by the "a" query value. On
 * first display SetupForm fills the fields from the entry at the "accesskey" index. Saving writes
 * the entered single IP or range back into the list by replacing the entry at that index, or by
 * appending when there is no key. It then stores the whole login remotely and closes the popup.
 */
using ZallaLio.Config;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using System;
using System.Web;
using System.Web.UI;

namespace RenbeRix.SystemAdmin
{
    public class frmAddAccessIP : CustomPage
    {
        private string _adminId = null;
        private SystemAdminLogin _adminLogin = null;
        private bool _isPrimaryAdmin = false;

        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected UpdatePanel UpdatePanel1;
        protected SettingsContainer SettingsContainer1;
        protected IPSetting txtIPAddress;
        protected TextSetting lblOr;
        protected IPSettingRange txtIPRange;
        protected TextSetting lblEmptyLine;
        protected TextSetting txtDescription;

        public frmAddAccessIP()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            // The handler is attached before base.OnInit so the postback click event reaches it.
            this.btnSave.Click += new EventHandler(btnSave_Click);
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.LoginAccess;
            _adminId = Request["a"];
            // Boolean.Parse accepts only "true" or "false" in any case, and throws on any other
            // value or a missing one.
            _isPrimaryAdmin = Boolean.Parse(Request.QueryString["p"]);
            _adminLogin = _isPrimaryAdmin ?
                RemoteWrapper.GetPrimarySystemAdminLogin(Global.CurrentUser) :
                RemoteWrapper.GetSystemAdminLoginByID(Global.CurrentUser, _adminId);

            // The login is reloaded on postbacks too, so the save handler edits fresh data. The
            // fields are filled only on the first load, so values the user typed are not
            // overwritten.
            if (!IsPostBack)
                SetupForm();
        }

        private void SetupForm()
        {
            // Without an access key (or with one that is not an index) the form stays empty and a
            // save adds a new entry.
            int key = Request.QueryInt("accesskey", -1);
            if (key < 0)
                return;

            IpAccess access = GetIPAccess(_adminLogin, key);
            if (access == null)
                return;

            // For any other type the IP fields stay empty and only the description is shown.
            switch (access.Type)
            {
                case IPType.Single:
                    txtIPAddress.Text = access.IPStr;
                    break;
                case IPType.Range:
                    txtIPRange.Text = access.StartIP;
                    txtIPRange.Text2 = access.EndIP;
                    break;
                default:
                    break;
            }
            txtDescription.Text = access.Description;
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // ResultFailure is set here only when neither IP field has a value. Other validation
            // failures just return.
            if (!ValidateSettings())
                return;

            bool hasIPAddress = txtIPAddress.HasIP();
            bool hasIPRange = txtIPRange.HasIP();

            if (!hasIPAddress && !hasIPRange)
            {
                ResultFailure = GlobalStrings.ErrorEnterValidIpOrIpRange;
                return;
            }

            bool editIP = false;
            ZallaLio.Config.IpAccess ipaccess = new IpAccess();
            int key;
            // A key that parses means edit mode. The entry is taken from the list and changed in
            // place.
            if (Int32.TryParse(Request.QueryString["accesskey"], out key))
            {
                editIP = true;
                ipaccess = GetIPAccess(_adminLogin, key);
                // A key past the end of the list returns without saving and shows no message.
                if (ipaccess == null)
                    return;
            }

            // If both fields hold values, the single address wins and the range is ignored.
            if (hasIPAddress)
            {
                ipaccess.Type = IPType.Single;
                ipaccess.StartIP = txtIPAddress.Text;
                ipaccess.EndIP = String.Empty;
            }
            else
            {
                ipaccess.Type = IPType.Range;
                ipaccess.StartIP = txtIPRange.Text;
                ipaccess.EndIP = txtIPRange.Text2;
            }

            ipaccess.Description = txtDescription.Text;

            if (editIP)
                _adminLogin.IpAccessRestrictions[key] = ipaccess;
            else
                _adminLogin.IpAccessRestrictions.Add(ipaccess);

            RemoteWrapper.SaveSystemAdmin(Global.CurrentUser, _adminLogin);
            // The popup is closed only after the remote save call returns.
            ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
        }

        private ZallaLio.Config.IpAccess GetIPAccess(SystemAdminLogin login, int index)
        {
            // With 3 entries, index 3 or higher gives null and index 2 gives the last entry.
            if (login.IpAccessRestrictions.Count <= index)
                return null;
            else
                return login.IpAccessRestrictions[index];
        }
    }
}
