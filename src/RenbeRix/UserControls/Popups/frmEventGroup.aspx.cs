using System;
using System.Collections.Generic;
using System.Web.UI;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.UserControls.Popups
{
    /// <summary>
    /// The event group popup that the Events panel opens (UserControls/Popups/frmEventGroup.aspx, ?level= user,
    /// domain or system): adds a group to that level's event groups, renames the one ?editfolder= names, or
    /// deletes the one ?deletefolder= names.
    /// </summary>
    public class frmEventGroup : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected TextSetting txtName;

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            Load += Page_Load;
            base.OnInit(e);
        }

        private string Level { get { return Request.QueryString["level"] ?? "user"; } }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.EventGroup;
            txtName.ReadOnly = Request.QueryString["deletefolder"] != null;
            if (!IsPostBack)
                txtName.Text = Request.QueryString["editfolder"] ?? Request.QueryString["deletefolder"] ?? string.Empty;
        }

        private List<string> GetGroups()
        {
            if (Level == "system")
                return RemoteWrapper.GetSystemEventGroups(Global.CurrentUser);
            if (Level == "domain")
                return RemoteWrapper.GetDomainsEventGroups(Global.CurrentUser, Global.CurrentUser.Domain);
            return RemoteWrapper.GetUsersEventGroups(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        }

        private void SetGroups(List<string> groups)
        {
            if (Level == "system")
                RemoteWrapper.SetSystemEventGroups(Global.CurrentUser, groups);
            else if (Level == "domain")
                RemoteWrapper.SetDomainsEventGroups(Global.CurrentUser, Global.CurrentUser.Domain, groups);
            else
                RemoteWrapper.SetUsersEventGroups(Global.CurrentUser, Global.CurrentUser.EmailAddress, groups);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;
            List<string> groups = GetGroups();
            string old = Request.QueryString["editfolder"] ?? Request.QueryString["deletefolder"];
            if (old != null)
                groups.Remove(old);
            if (Request.QueryString["deletefolder"] == null && !groups.Contains(txtName.Text.Trim()))
                groups.Add(txtName.Text.Trim());
            SetGroups(groups);
            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "if (window.opener) window.opener.location.reload(); ClosePopup();", true);
        }
    }
}
