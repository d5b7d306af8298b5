/*
 * Shows the licensing details of one product, chosen by the "product" query string, on a
 * system-admin page. Page_Load and the trial button both go through LoadDetails, which picks one
 * loader per product name; each loader fills the same setting labels and shows, hides or relabels
 * the menu buttons. The product license object is fetched on first use and cached for the rest of
 * the page instance. The trial handler checks the add-on's eligibility, then either registers a
 * startup script that opens the trial-request popup or sets a failure message and stops. Unknown
 * product names send the browser back to the license manager page.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using static RenbeRix.HelperClasses.Strings;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;
namespace RenbeRix.SystemAdmin
{
    public class frmLicenseDetails : CustomPage
    {
        /// <summary>
        /// Controls declared in the page markup; the loaders write their text and visibility, so
        /// these must exist before Page_Load runs.
        /// </summary>
        protected EvbeDex.Web.WebControls.MenuBar menuLicenseDetails;
        protected EvbeDex.Web.WebControls.MenuItem btnBuyNow;
        protected EvbeDex.Web.WebControls.MenuItem btnTrial;
        protected EvbeDex.Web.WebControls.MenuItem btnMoreInfo;
        protected EvbeDex.Web.WebControls.MenuItem btnCancel;
        protected EvbeDex.HyperControls.SettingsContainer scDetails;
        /// <summary>
        /// Each add-on loader hides this field, so only the main license shows a key.
        /// </summary>
        protected EvbeDex.HyperControls.TextSetting lblLicenseKey;
        protected EvbeDex.HyperControls.TextSetting lblFeature;
        protected EvbeDex.HyperControls.TextSetting lblStatus;
        protected EvbeDex.HyperControls.TextSetting lblExpiration;
        protected EvbeDex.HyperControls.TextSetting lblLimits;
        protected EvbeDex.HyperControls.TextSetting lblTrial;

        /// <summary>
        /// Gets the buy now URL from the global settings
        /// </summary>
        protected string buyNowUrl
        {
            get { return Global.Content_BuyNowUrl; }
        }

        /// <summary>
        /// Backing field for ZallaLioLicense; it stays null until the first read, and a page
        /// instance lives for one request, so the license is fetched at most once per request while
        /// it is not null.
        /// </summary>
        EvbeDex.LicensingEx.License _license;

        /// <summary>
        /// Gets the ZallaLio license information
        /// </summary>
        EvbeDex.LicensingEx.License ZallaLioLicense
        {
            get
            {
                if (_license == null)
                {
                    // Every loader and the trial handler read the license through this property,
                    // so they all see the same object within a request.
                    _license = RenbeRix.HelperClasses.LicensingHelper.ProductLicense();
                }
                return _license;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // The handler is attached during Init, before base.OnInit and before ASP.NET raises
            // postback events, so the click can reach btnTrial_Click.
            btnTrial.Click += new EventHandler(btnTrial_Click);
            base.OnInit(e);
        }

        void btnTrial_Click(object sender, EventArgs e)
        {
            // A missing query value becomes the empty string, which matches no case and takes the
            // default branch.
            string productName = Request.QueryString["product"] ?? "";
            // Lower-casing makes the match case-insensitive; for example "ActiveSync" and
            // "ACTIVESYNC" both reach the "activesync" case.
            switch (productName.ToLowerInvariant())
            {
                case "activesync":
                    // A trial is offered only when the add-on exists, has a trial available and is
                    // not active yet; any other combination takes the failure branch.
                    if (ZallaLioLicense.ActiveSyncAddon != null && ZallaLioLicense.ActiveSyncAddon.IsTrialAvailable && !ZallaLioLicense.ActiveSyncAddon.IsActive)
                    {
                        // The popup URL carries productName with the casing it had in the query
                        // string. ScriptManager keys the script by this page type and "radwindow",
                        // so a second registration with the same key in one request is ignored.
                        ScriptManager.RegisterStartupScript(this, GetType(), "radwindow", "SpawnHyperWindow(\"" + EvbeDex.Web.WebPath.VirtualAppPath + "UserControls/Popups/frmRequestTrial.aspx?product=" + productName + "\", 500, 200, Refresh)", true);
                    }
                    else
                    {
                        ((CustomPage)Page).ResultFailure = GlobalStrings.NoTrialAvailable;
                        // Returning here skips LoadDetails at the end, so the labels keep what
                        // Page_Load already filled in.
                        return;
                    }
                    break;
                case "commtouch":
                    // Same eligibility test as above, using the anti-spam add-on.
                    if (ZallaLioLicense.CommtouchAntiSpamAddon != null && ZallaLioLicense.CommtouchAntiSpamAddon.IsTrialAvailable && !ZallaLioLicense.CommtouchAntiSpamAddon.IsActive)
                    {
                        ScriptManager.RegisterStartupScript(this, GetType(), "radwindow", "SpawnHyperWindow(\"" + EvbeDex.Web.WebPath.VirtualAppPath + "UserControls/Popups/frmRequestTrial.aspx?product=" + productName + "\", 500, 200, Refresh)", true);
                    }
                    else
                    {
                        ((CustomPage)Page).ResultFailure = GlobalStrings.NoTrialAvailable;
                        return;
                    }
                    break;
                case "commtouchav":
                    if (ZallaLioLicense.CommtouchAntiVirusAddon != null && ZallaLioLicense.CommtouchAntiVirusAddon.IsTrialAvailable && !ZallaLioLicense.CommtouchAntiVirusAddon.IsActive)
                    {
                    }
                    else
                    {
                        ((CustomPage)Page).ResultFailure = GlobalStrings.NoTrialAvailable;
                        return;
                    }
                    break;
                case "messagesniffer":
                    // Same eligibility test, using the message sniffer add-on.
                    if (ZallaLioLicense.MessageSnifferAddon != null && ZallaLioLicense.MessageSnifferAddon.IsTrialAvailable && !ZallaLioLicense.MessageSnifferAddon.IsActive)
                    {
                        ScriptManager.RegisterStartupScript(this, GetType(), "radwindow", "SpawnHyperWindow(\"" + EvbeDex.Web.WebPath.VirtualAppPath + "UserControls/Popups/frmRequestTrial.aspx?product=" + productName + "\", 500, 200, Refresh)", true);
                    }
                    else
                    {
                        ((CustomPage)Page).ResultFailure = GlobalStrings.NoTrialAvailable;
                        return;
                    }
                    break;
                // Any name not listed, including the main license and "exchangewebservices", gets
                // the no-trial message here.
                default:
                    ((CustomPage)Page).ResultFailure = GlobalStrings.NoTrialAvailable;
                    return;
            }
            // Page_Load has already run LoadDetails earlier in this postback; calling it again
            // refreshes the labels after the trial branch ran.
            LoadDetails();
        }


        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The title is set on every request, postbacks included.
            Title = GlobalStrings.Licensing;
            // Runs on every load, not just the first GET, so the labels always reflect the license
            // as read in this request.
            LoadDetails();
        }

        /// <summary>
        /// Loads the license details
        /// </summary>
        void LoadDetails()
        {
            // Reads the product name the same way as the trial handler, so both dispatch on the
            // same string.
            string productName = Request.QueryString["product"] ?? "";
            switch (productName.ToLowerInvariant())
            {
                case "zallalio":
                    LoadZallaLio();
                    break;
                case "activesync":
                    LoadActiveSync();
                    break;
                case "exchangewebservices":
                    LoadEWS();
                    break;
                case "commtouch":
                    LoadCommtouch();
                    break;
                case "commtouchav":
                    LoadCommtouchAV();
                    break;
                case "messagesniffer":
                    LoadMessageSniffer();
                    break;
                default:
                    // Response.Redirect with one argument ends the current response, so nothing in
                    // this page runs after it.
                    Response.Redirect("frmLicenseManager.aspx");
                    break;
            }
        }

        /// <summary>
        /// Loads the ZallaLio license
        /// </summary>
        void LoadZallaLio()
        {
            // The main license never offers a trial button on this page.
            btnTrial.Visible = false;
            // The quick stats supply totalUsers, the used-mailbox count shown in the limits line.
            SystemAdminQuickStats quickStats = RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);
            string activeText = GlobalStrings.Activated;
            // The trial check comes after the lease check, so a license that is both leased and a
            // trial shows the trial text.
            if (ZallaLioLicense.IsLeasedLicense)
                activeText = GlobalStrings.ActivatedLease;
            if (ZallaLioLicense.IsTrialLicense)
                activeText = GlobalStrings.ActivatedTrial;
            // A key with no value is shown as the not-available text.
            lblLicenseKey.Text = ZallaLioLicense.LicenseKey.HasValue() ? ZallaLioLicense.LicenseKey : GlobalStrings.NA;
            // Any expiration year past 3000 is shown as "Never"; for example 31 Dec 9999 gives
            // Never, while 30 Jun 2030 is shown as a short date in the current culture.
            lblExpiration.Text = ZallaLioLicense.ExpirationDate.Year > 3000 ? GlobalStrings.Never : ZallaLioLicense.ExpirationDate.ToShortDateString();
            lblFeature.Text = CustomMailPage.ApplicationFriendlyName;
            if (LicensingHelper.Details.IsBeta)
                lblFeature.Text += " " + GlobalStrings.Beta;
            // activeText is used only when the license is activated; otherwise the status is
            // Disabled.
            lblStatus.Text = ZallaLioLicense.IsActivated ? activeText : GlobalStrings.Disabled;
            // The mailbox ceiling is formatted first and passed into the Limits text with the used
            // count; MaxUsers of -1 becomes Unlimited, so 40 users with MaxUsers 250 gives
            // Limits(40, Mailboxes("250")).
            lblLimits.Text = String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Limits, quickStats.totalUsers, String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.MaxUsers == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.MaxUsers.ToString()));
            lblTrial.Text = GlobalStrings.No;
            // Switches the buy button to the resource keyed "@UpgradeNow" and hides More Info,
            // which only the add-ons fill in.
            btnBuyNow.ResourceID = "@UpgradeNow";
            btnMoreInfo.Visible = false;
        }

        /// <summary>
        /// Loads the ActiveSync license
        /// </summary>
        void LoadActiveSync()
        {
            // The buy link is replaced only when the add-on has its own URL; otherwise the button
            // keeps the link it already has.
            if (ZallaLioLicense.ActiveSyncAddon != null && ZallaLioLicense.ActiveSyncAddon.BuyNowUrl.HasValue())
                btnBuyNow.NavigateUrl = ZallaLioLicense.ActiveSyncAddon.BuyNowUrl;
            // More Info is hidden whenever there is no add-on or it has no information URL.
            if (ZallaLioLicense.ActiveSyncAddon != null && ZallaLioLicense.ActiveSyncAddon.InformationUrl.HasValue())
                btnMoreInfo.NavigateUrl = ZallaLioLicense.ActiveSyncAddon.InformationUrl;
            else
                btnMoreInfo.Visible = false;
            // The used-mailbox list is fetched even when the add-on is disabled; only its Count is
            // shown.
            List<string> activeSyncUsedMailboxes = RemoteWrapper.ActiveSyncGetMailboxes(Global.CurrentUser);
            lblLicenseKey.Visible = false;
            lblFeature.Text = RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.ActiveSyncDescription;
            // The expiration date is shown only while the subscription is enabled; a disabled
            // add-on shows the not-available text.
            lblExpiration.Text = LicensingHelper.Details.IsActiveSyncEnabled ? LicensingHelper.Details.ActiveSyncExpiration.ToShortDateString() : GlobalStrings.NA;
            lblStatus.Text = LicensingHelper.Details.IsActiveSyncEnabled ? GlobalStrings.ActivatedSubscription : GlobalStrings.Disabled;
            // Used count against the ActiveSync mailbox allowance; -1 means Unlimited. For
            // example, 12 used of 50 gives Limits(12, Mailboxes("50")), and a disabled add-on
            // shows the not-available text.
            lblLimits.Text = LicensingHelper.Details.IsActiveSyncEnabled ? String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Limits, activeSyncUsedMailboxes.Count, String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.ActiveSyncMailboxes == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.ActiveSyncMailboxes.ToString())) : GlobalStrings.NA;
            // The label and the button at the next line use the same condition, so "Yes" appears
            // only when the Trial button is visible.
            lblTrial.Text = !LicensingHelper.Details.IsActiveSyncEnabled && LicensingHelper.Details.ActiveSyncTrialAvailable ? GlobalStrings.Yes : GlobalStrings.No;
            btnTrial.Visible = !LicensingHelper.Details.IsActiveSyncEnabled && LicensingHelper.Details.ActiveSyncTrialAvailable;
            // Once enabled, the buy button is relabelled as an upgrade.
            if (LicensingHelper.Details.IsActiveSyncEnabled)
                btnBuyNow.ResourceID = "@UpgradeNow";
        }

        /// <summary>
        /// Loads the Exchange Web Services license
        /// </summary>
        void LoadEWS()
        {
            // The buy and info links come from the ActiveSync add-on entry, under the same rules
            // as in LoadActiveSync.
            if (ZallaLioLicense.ActiveSyncAddon != null && ZallaLioLicense.ActiveSyncAddon.BuyNowUrl.HasValue())
                btnBuyNow.NavigateUrl = ZallaLioLicense.ActiveSyncAddon.BuyNowUrl;
            if (ZallaLioLicense.ActiveSyncAddon != null && ZallaLioLicense.ActiveSyncAddon.InformationUrl.HasValue())
                btnMoreInfo.NavigateUrl = ZallaLioLicense.ActiveSyncAddon.InformationUrl;
            else
                btnMoreInfo.Visible = false;
            lblLicenseKey.Visible = false;
            lblFeature.Text = RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.EWSDescription;
            lblExpiration.Text = LicensingHelper.Details.IsExchangeWebServicesEnabled ? LicensingHelper.Details.ExchangeWebServicesExpiration.ToShortDateString() : GlobalStrings.NA;
            lblStatus.Text = LicensingHelper.Details.IsExchangeWebServicesEnabled ? GlobalStrings.ActivatedSubscription : GlobalStrings.Disabled;
            // Exchange Web Services shows no usage limit in any state.
            lblLimits.Text = GlobalStrings.NA;
            lblTrial.Text = !LicensingHelper.Details.IsExchangeWebServicesEnabled && LicensingHelper.Details.ExchangeWebServicesTrialAvailable ? GlobalStrings.Yes : GlobalStrings.No;
            // The trial button follows the same condition as the trial label above it.
            btnTrial.Visible = !LicensingHelper.Details.IsExchangeWebServicesEnabled && LicensingHelper.Details.ExchangeWebServicesTrialAvailable;
            if (LicensingHelper.Details.IsActiveSyncEnabled)
                btnBuyNow.ResourceID = "@UpgradeNow";
        }

        /// <summary>
        /// Loads the CommTouch license
        /// </summary>
        void LoadCommtouch()
        {
            // Quick stats are needed for the used-user count in the limits line below.
            SystemAdminQuickStats quickStats = RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);
            if (ZallaLioLicense.CommtouchAntiSpamAddon != null && ZallaLioLicense.CommtouchAntiSpamAddon.BuyNowUrl.HasValue())
                btnBuyNow.NavigateUrl = ZallaLioLicense.CommtouchAntiSpamAddon.BuyNowUrl;
            if (ZallaLioLicense.CommtouchAntiSpamAddon != null && ZallaLioLicense.CommtouchAntiSpamAddon.InformationUrl.HasValue())
                btnMoreInfo.NavigateUrl = ZallaLioLicense.CommtouchAntiSpamAddon.InformationUrl;
            else
                btnMoreInfo.Visible = false;
            lblLicenseKey.Visible = false;
            lblFeature.Text = GlobalStrings.CommtouchAntispam;
            lblExpiration.Text = LicensingHelper.Details.IsCommtouchAntiSpamEnabled ? LicensingHelper.Details.CommtouchAntiSpamExpiration.ToShortDateString() : GlobalStrings.NA;
            lblStatus.Text = LicensingHelper.Details.IsCommtouchAntiSpamEnabled ? GlobalStrings.ActivatedSubscription : GlobalStrings.Disabled;
            // The ceiling here is the main license's MaxUsers, not a separate add-on count; -1
            // shows as Unlimited.
            lblLimits.Text = LicensingHelper.Details.IsCommtouchAntiSpamEnabled ? String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Limits, quickStats.totalUsers, String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.MaxUsers == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.MaxUsers.ToString())) : GlobalStrings.NA;
            lblTrial.Text = !LicensingHelper.Details.IsCommtouchAntiSpamEnabled && LicensingHelper.Details.CommtouchAntiSpamTrialAvailable ? GlobalStrings.Yes : GlobalStrings.No;
            // Offered only while the anti-spam add-on is off and a trial is still available.
            btnTrial.Visible = !LicensingHelper.Details.IsCommtouchAntiSpamEnabled && LicensingHelper.Details.CommtouchAntiSpamTrialAvailable;
            if (LicensingHelper.Details.IsCommtouchAntiSpamEnabled)
                btnBuyNow.ResourceID = "@UpgradeNow";
        }

        /// <summary>
        /// Loads the CommTouch AV license information
        /// </summary>
        void LoadCommtouchAV()
        {
            // Follows the same pattern as LoadCommtouch, reading the anti-virus add-on and its
            // Details fields.
            SystemAdminQuickStats quickStats = RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);
            if (ZallaLioLicense.CommtouchAntiVirusAddon != null && ZallaLioLicense.CommtouchAntiVirusAddon.BuyNowUrl.HasValue())
                btnBuyNow.NavigateUrl = ZallaLioLicense.CommtouchAntiVirusAddon.BuyNowUrl;
            if (ZallaLioLicense.CommtouchAntiVirusAddon != null && ZallaLioLicense.CommtouchAntiVirusAddon.InformationUrl.HasValue())
                btnMoreInfo.NavigateUrl = ZallaLioLicense.CommtouchAntiVirusAddon.InformationUrl;
            else
                btnMoreInfo.Visible = false;
            lblLicenseKey.Visible = false;
            lblFeature.Text = GlobalStrings.CommtouchAntiVirus;
            lblExpiration.Text = LicensingHelper.Details.IsCommtouchAntiVirusEnabled ? LicensingHelper.Details.CommtouchAntiVirusExpiration.ToShortDateString() : GlobalStrings.NA;
            lblStatus.Text = LicensingHelper.Details.IsCommtouchAntiVirusEnabled ? GlobalStrings.ActivatedSubscription : GlobalStrings.Disabled;
            // Like the anti-spam loader, the limit counts all users against the main license's
            // MaxUsers.
            lblLimits.Text = LicensingHelper.Details.IsCommtouchAntiVirusEnabled ? String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Limits, quickStats.totalUsers, String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.MaxUsers == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.MaxUsers.ToString())) : GlobalStrings.NA;
            lblTrial.Text = !LicensingHelper.Details.IsCommtouchAntiVirusEnabled && LicensingHelper.Details.CommtouchAntiVirusTrialAvailable ? GlobalStrings.Yes : GlobalStrings.No;
            // The Trial button shows only while anti-virus is off and a trial is available,
            // matching the trial label above.
            btnTrial.Visible = !LicensingHelper.Details.IsCommtouchAntiVirusEnabled && LicensingHelper.Details.CommtouchAntiVirusTrialAvailable;
            if (LicensingHelper.Details.IsCommtouchAntiVirusEnabled)
                btnBuyNow.ResourceID = "@UpgradeNow";
        }

        /// <summary>
        /// Loads the Message Sniffer license information
        /// </summary>
        void LoadMessageSniffer()
        {
            // Follows the same pattern as the other add-on loaders, reading the message sniffer
            // add-on.
            SystemAdminQuickStats quickStats = RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);
            if (ZallaLioLicense.MessageSnifferAddon != null && ZallaLioLicense.MessageSnifferAddon.BuyNowUrl.HasValue())
                btnBuyNow.NavigateUrl = ZallaLioLicense.MessageSnifferAddon.BuyNowUrl;
            if (ZallaLioLicense.MessageSnifferAddon != null && ZallaLioLicense.MessageSnifferAddon.InformationUrl.HasValue())
                btnMoreInfo.NavigateUrl = ZallaLioLicense.MessageSnifferAddon.InformationUrl;
            else
                btnMoreInfo.Visible = false;
            lblLicenseKey.Visible = false;
            lblFeature.Text = GlobalStrings.MessageSnifferAntispam;
            lblExpiration.Text = LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled ? LicensingHelper.Details.MessageSnifferAntiSpamExpiration.ToShortDateString() : GlobalStrings.NA;
            lblStatus.Text = LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled ? GlobalStrings.ActivatedSubscription : GlobalStrings.Disabled;
            // Used users against the main license's MaxUsers while enabled; the not-available text
            // otherwise.
            lblLimits.Text = LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled ? String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Limits, quickStats.totalUsers, String.Format(RenbeRix.HelperClasses.Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.MaxUsers == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.MaxUsers.ToString())) : GlobalStrings.NA;
            lblTrial.Text = !LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled && LicensingHelper.Details.MessageSnifferAntiSpamTrialAvailable ? GlobalStrings.Yes : GlobalStrings.No;
            // The button visibility matches the trial label, so the click handler's own
            // eligibility check gets the final say.
            btnTrial.Visible = !LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled && LicensingHelper.Details.MessageSnifferAntiSpamTrialAvailable;
            // The upgrade label replaces the buy label only once the add-on is enabled.
            if (LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled)
                btnBuyNow.ResourceID = "@UpgradeNow";
        }
    }
}
