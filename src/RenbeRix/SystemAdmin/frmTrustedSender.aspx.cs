using System;
using System.Linq;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using ZallaLio.Config;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Adds or edits one system-wide trusted sender (an address or a domain); the trusted-senders
    /// list opens it with the entry's ID, or without one to add.
    /// </summary>
    public class frmTrustedSender : CustomPage
    {
        protected ButtonBarIcon CancelButton;
        protected ButtonBarIcon SaveButton;
        protected SettingsContainer SettingsContainer;
        protected TextSetting ValueSetting;

        private string PassedID { get { return Request.QueryString["id"]; } }

        protected override void OnInit(EventArgs e)
        {
            SaveButton.Click += SaveButtonOnClick;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.TrustedSender;
            if (!IsPostBack)
            {
                var whitelist = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin).EmailWhitelist;
                EmailWhiteListEntry entry = whitelist.AddressEntries.Concat(whitelist.DomainEntries).FirstOrDefault(wle => wle.ID == PassedID);
                if (entry != null)
                    ValueSetting.Text = entry.Value;
            }
        }

        private void SaveButtonOnClick(object sender, EventArgs eventArgs)
        {
            if (!ValidateSettingsAndResize())
                return;

            var data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
            // An edit replaces the entry of the passed ID; SetList sorts the value into addresses or domains.
            data.EmailWhitelist.RemoveID(PassedID);
            data.EmailWhitelist.SetList(data.EmailWhitelist.Addresses.Concat(new[] { ValueSetting.Text }).ToArray());
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, data);
            AdministrativeLog.Instance.Log(string.Format("Trusted sender saved by '{0}'", Global.CurrentAdmin), LogLevels.Verbose);

            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
        }
    }
}
