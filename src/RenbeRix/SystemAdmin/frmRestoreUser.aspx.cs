/*
 * Runs a mailbox restore for an entered user, choosing one of three operations from a dropdown.
 * Attaching a user needs only the address. The two folder operations also take a physical path and
 * a checkbox flag, and both are sent to the same remote call. The remote call returns an error
 * text, and an empty result is reported as success.
 */
namespace RenbeRix.SystemAdmin
{
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Logs;
    using EvbeDex.Common.Logging;
    using EvbeDex.Common.Utilities;
    using EvbeDex.Web.WebControls;
    using EvbeDex.HyperControls;

    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class frmRestoreUser : CustomPage
    {   
        protected MenuBar menuRestore;
        protected EvbeDex.Web.WebControls.MenuItem btnRestore;
        protected UpdatePanel UpdatePanel1;
        protected SettingsContainer SettingsContainer1;
        protected DropDownSetting ddType;
        protected TextSetting txtUser;
        protected TextCheckBoxSetting txtMailbox;

        protected override void OnInit(EventArgs e)
        {
            ddType.SelectedIndexChanged += ddType_SelectedIndexChanged;
            // With AutoPostBack on, changing the type posts back at once, so the mailbox field can
            // be shown or hidden.
            ddType.AutoPostBack = true;
            btnRestore.Click += btnRestore_Click;

            base.OnInit(e);
        }

        private void ddType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Attaching a user takes no folder path, so the path field is hidden for that
            // operation.
            txtMailbox.Visible = ddType.SelectedValue != "attachUser";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Restore;

            if (!IsPostBack)
            {
                Dictionary<string, string> ddTypeList = new Dictionary<string, string>();
                ddTypeList.Add("attachUser", GlobalStrings.AttachUser);
                ddTypeList.Add("attachFolder", GlobalStrings.AttachFolder);
                ddTypeList.Add("rebuildFolder", GlobalStrings.RebuildFolder);
                ddType.Items.Clear();
                foreach (var item in ddTypeList)
                {
                    ddType.Items.Add(item.Value, item.Key);
                }

                // The default is a folder rebuild, which keeps the mailbox field visible on first
                // display.
                ddType.SelectedValue = "rebuildFolder";
            }
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings()) return;

            string error = string.Empty;
            switch (ddType.SelectedValue)
            {
                case "attachUser":
                    error = AttachUser();
                    break;
                // Attach and rebuild share one remote call. The selected value itself is not
                // passed on.
                case "attachFolder":
                case "rebuildFolder":
                    error = RebuildFolder();
                    break;
            }

            if (string.IsNullOrEmpty(error))
                ResultSuccess = GlobalStrings.OperationCompletedMessage;
            else
                ResultFailure = error;
        }

        private string RebuildFolder()
        {
            string email = txtUser.Text.Trim();

            string physicalPath = ((TextSetting)txtMailbox).Text.Trim().Replace("/", "\\");
            // The log entry is written before the remote call, so it is recorded whether or not
            // the restore succeeds.
            AdministrativeLog.Instance.Log(string.Format("Folder restored for user '{0}' by '{1}'", email, Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            return RemoteWrapper.RestoreFolder(Global.CurrentAdmin, email, physicalPath, txtMailbox.Checked);
        }

        private string AttachUser()
        {
            string email = txtUser.Text.Trim();
            AdministrativeLog.Instance.Log(string.Format("User '{0}' restored by '{1}'", email, Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            // Returns the remote error text, which the caller treats as success when it is null or
            // empty.
            return RemoteWrapper.AttachUser(Global.CurrentAdmin,  email);
        }
    }
}
