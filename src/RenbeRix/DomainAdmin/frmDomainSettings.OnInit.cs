/*
 * Holds the page state that the partial-class files share: domain and global mail settings fetched
 * on first use and cached for the rest of the request, and the company info read in
 * DisplaySettings. It also wires the load, save, preview and redirect-override handlers before the
 * base Init runs.
 */
using System;
using System.Web.UI;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web.UI.Utilities;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using ZallaLio.Config;

namespace RenbeRix.DomainAdmin
{
    public partial class frmDomainSettings : CustomPage
    {
        private DomainSettingsData _domainSettings;
        private GlobalMailSettingsData _globalSettings;
        private CompanyInfo ci;

        private GlobalMailSettingsData GlobalSettings
        {
            // The first access calls the remote service; later reads and writes within the request
            // use the same object.
            get { return _globalSettings ?? (_globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser)); }
        }
        private DomainSettingsData DomainSettings
        {
            get { return _domainSettings ?? (_domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain)); }
        }

        protected override void OnInit(EventArgs e)
        {
            Load += frmDomainSettings_Load;
            btnSave.Click += btnSave_Click;
            btnPreview.Click += btnPreviewCode_Click;
            chkOverride.CheckBox.CheckedChanged += chkOverride_CheckedChanged;
            // AutoPostBack makes toggling the checkbox post back at once, so the URL fields can be
            // switched server-side.
            chkOverride.CheckBox.AutoPostBack = true;
            base.OnInit(e);
        }
    }    
}
