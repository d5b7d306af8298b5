/*
 * Popup page that, on every load, sets its title and records that the configuration video has been
 * seen. It fetches the global mail settings as the current admin, sets hasSeenConfigVideo and
 * saves them; VideoURL returns a fixed address.
 */
using System;
using ZallaLio.Config.GlobalSettings;
using RenbeRix;
using RenbeRix.HelperClasses;

namespace SSWeb.UserControls.Popups
{
    public class frmConfigurationVideos : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnNo;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnYes;
        protected EvbeDex.Web.Controls.GlobalizedLabel lblVideoMessage;

        public string VideoURL
        {
            get { return "http://help.example/zallalio/v15/External/Video-ConfigureZallaLio.aspx"; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.ConfigurationTutorials;

            var globalGetSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
            globalGetSettings.ServerSettings.hasSeenConfigVideo = true;

            // The whole fetched settings object is written back, so other settings are saved as
            // they were read.
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, globalGetSettings);
        }
    }
}
