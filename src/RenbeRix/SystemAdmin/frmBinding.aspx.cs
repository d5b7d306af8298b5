/*
 * Edits the IP binding for the address passed in the "ip" query string. It loads the server's
 * binding configuration once per request through BindManager, shows a checkbox per binding port
 * and marks the ports already assigned to this address. Save writes the description and checked
 * ports back into the shared manager and sends the whole manager to RemoteWrapper. Delete removes
 * the entry only when the address is not one of the server's available addresses.
 */
namespace RenbeRix.SystemAdmin
{
    using ZallaLio.Config.Bindings;
    using EvbeDex.Common.Utilities;
    using EvbeDex.Common.XSS;
    using EvbeDex.Web.Controls;
    using EvbeDex.HyperControls;
    using RenbeRix.HelperClasses;

    using System;
    using System.Linq;
    using System.Net;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    
    public class frmBinding : CustomPage
    {
        #region Properties

        /// <summary>
        /// Empty string when the query has no "ip" value, so lookups below simply find no binding.
        /// </summary>
        private string CurrentIP
        {
            get { return Request.QueryString["ip"] ?? ""; }
        }

        #endregion

        private IPBindingManager _bindManager;

        #region Properties
        /// <summary>
        /// Fetched from RemoteWrapper on first use and cached for the rest of the request. Load,
        /// Save and Delete all change and persist this same instance.
        /// </summary>
        private IPBindingManager BindManager
        {
            get
            {
                if ( _bindManager == null )
                {
                    _bindManager = RemoteWrapper.GetBindingInfo(Global.CurrentAdmin);
                }
                return _bindManager;
            }
        }

        /// <summary>
        /// Compares CurrentIP as an exact string against each available address after GetIpString
        /// has stripped any scope suffix.
        /// </summary>
        private bool DoesIPAddressExist
        {
            get
            {
                return BindManager.AvailableAddresses.Select(GetIpString).ToArray().Contains(CurrentIP);
            }
        }
        #endregion

        protected ButtonBarIcon btnDelete;
        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected LinkButton lnkRefresh;
        protected WarningMessage IPDoesNotExistWarningMessage;
        protected SettingsContainer scIP;
        protected TextSetting lblIP;
        protected TextSetting txtDescription;
        protected SettingsContainer scCheckAllPorts;
        protected CheckBoxSetting chkAll;

        protected SettingsContainer scPorts;
        protected CheckBoxListSetting chklstPorts;

        public string CheckAllClientId
        {
            get
            {
                return chkAll.CheckBox.ClientID;
            }
        }

        #region Event Handling
        protected override void OnInit(EventArgs e)
        {
            btnDelete.Click += btnDelete_Click;
            lnkRefresh.Click += lnkRefresh_Click;
            btnSave.Click += btnSave_Click;
            Load += frmBinding_Load;

            base.OnInit(e);
        }

        private void frmBinding_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.IPAddress;
            ShowGridFooter = false;
            // Building and checking the list only on the first request keeps the user's checkbox
            // changes across postbacks.
            if ( IsPostBack == false )
            {
                // Must run before LoadIPBinding, which can only select items that already exist in
                // the list.
                CreatePortsList();

                LoadIPBinding();
                if ( !DoesIPAddressExist )
                {
                    IPDoesNotExistWarningMessage.Visible = true;
                }
                // Delete is offered only for addresses the server no longer has, matching the
                // guard in Delete.
                btnDelete.Visible = !DoesIPAddressExist;

            }
        }

        private void LoadIPBinding()
        {
            lblIP.Text = CurrentIP;

            // An address with no saved binding leaves the description empty and all ports
            // unchecked.
            IPBindingInfo info = BindManager.BindingInfo.FirstOrDefault(b => b.IPAddress == CurrentIP);
            if ( info == null )
            {
                return;
            }
            
            txtDescription.Text = info.Description;

            foreach ( ListItem i in chklstPorts.CheckBoxList.Items )
            {
                // Items holds port UIDs, the same values used for the list items in
                // CreatePortsList.
                if ( info.Items.Contains(i.Value) )
                {
                    i.Selected = true;
                }
            }
        }

        private void CreatePortsList()
        {
            // Items appear ordered by port number, and each UID is added only once. The label is
            // the sanitized name plus the port, for example "SMTP (25)", and the value is the UID.
            foreach ( IPBindingPort p in BindManager.BindingPorts.OrderBy(b=>b.Port) )
            {
                bool found = false;
                foreach ( ListItem li in chklstPorts.CheckBoxList.Items )
                {
                    if (li.Value == p.UID)
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    chklstPorts.CheckBoxList.Items.Add(new ListItem(XSSHelper.SanitizeForHtml(p.Name) + " (" + p.Port + ")", p.UID));
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // ValidateSettings runs first, so a failed check stops Save from being called.
            if (!ValidateSettings())
                return;

            string error;
            if (!Save(out error))
            {
                ResultFailure = error;
            }
            else
            {
                // The popup closes only after a successful save. On failure it stays open with the
                // error shown.
                ScriptManager.RegisterStartupScript(this, GetType(), "closeWindow", "ClosePopup();", true);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            string error = "";
            if ( !Delete(out error) )
            {
                ResultFailure = error;
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "closeWindow", "ClosePopup();", true);
            }
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {

        }
        #endregion

        #region Methods
        private bool Save(out string errorText)
        {
            // Port numbers already claimed by checked items. Two checked entries that share a
            // number are rejected. For example, two items both on port 25 fail at the second one.
            var portsUsed = new System.Collections.Generic.List<int>();

            IPBindingInfo info = BindManager.BindingInfo.FirstOrDefault(b => b.IPAddress == CurrentIP);
            // A new address gets a fresh entry in the shared list. That entry is persisted only if
            // the port check passes.
            if ( info == null )
            {
                info = new IPBindingInfo {IPAddress = CurrentIP};
                BindManager.BindingInfo.Add(info);
            }

            info.Description = txtDescription.Text;
            // The selection is rebuilt from scratch, so unchecked ports are dropped.
            info.Items.Clear();
            foreach ( ListItem li in chklstPorts.CheckBoxList.Items )
            {
                if (li.Selected)
                {
                    info.Items.Add(li.Value);
                    IPBindingPort port = BindManager.GetPort(li.Value);
                    if (port != null)
                    {
                        if (portsUsed.Contains(port.Port))
                        {
                            errorText = HelperClasses.Strings.SystemAdmin.frmBinding.SamePortUsedTwice;
                            return false;
                        }

                        portsUsed.Add(port.Port);
                    }
                }
            }

            // This is reached only when no port number repeats. An early return leaves the
            // in-memory changes unsaved.
            SaveBindingInfo(BindManager);
            HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("IP Binding edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            errorText = "";
            return true;
        }

        private bool Delete(out string errorText)
        {
            if ( DoesIPAddressExist )
            {
                errorText = HelperClasses.Strings.SystemAdmin.frmBinding.ErrorDeletingServerIp;
                return false;
            }

            // Filters out every entry for this address and replaces the list with the result.
            BindManager.BindingInfo = BindManager.BindingInfo.Where(b => !b.IPAddress.EqualsInvariant(CurrentIP)).ToList();

            SaveBindingInfo(BindManager);
            HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("IP Binding deleted by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Warning);
            errorText = "";
            return true;
        }

        private void SaveBindingInfo(IPBindingManager bindingManager)
        {
            RemoteWrapper.SetBindingInfo(Global.CurrentAdmin, bindingManager);
        }

        private string GetIpString(IPAddress ipAddress)
        {
            // Drops the "%scope" suffix that IPv6 addresses can carry, so "fe80::1%3" becomes
            // "fe80::1" and can match the query string.
            return ipAddress.ToString().Split('%')[0];
        }
        #endregion
    }
}
