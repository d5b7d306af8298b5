using System;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// The Commtouch dashboard
    /// Show status of features, top spam, etc
    /// </summary>
    public partial class frmDashboardCommtouch : CustomPage
    {
        /// <summary>
        /// Overrides OnInit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Base init runs first so licensing and paths are ready before the notice is built.
            base.OnInit(e);

            TabStrip1.Options.TabChanged = "TabChanged";
            Title = GlobalStrings.Dashboards;

            // The notice shows only when neither anti-spam nor anti-virus is licensed.
            if (!LicensingHelper.Details.IsCommtouchAntiSpamEnabled && !LicensingHelper.Details.IsCommtouchAntiVirusEnabled)
            {
                ShowShareInfo = true;
                // The format string receives the license manager page URL under the site's virtual
                // path.
                CommtouchInfoLiteral.Text = string.Format(GlobalStrings.CommtouchShareInfo, VPath + "SystemAdmin/frmLicenseManager.aspx");
            }
        }
    }
}
