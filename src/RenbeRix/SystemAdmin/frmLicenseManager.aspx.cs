/*
 * Shows one grid row per licensed feature, the main product plus five add-ons, built from the
 * product license and the licensing details, and lets an administrator reactivate or request an
 * add-on trial. The load handler builds the grid on each request and reads the license once
 * through a lazily cached property. Add-on rows whose add-on is marked hidden are dropped. The
 * checkbox column is bound to each row's Uid, so the trial handler receives that Uid and maps it
 * back to an add-on. Reactivation stores the refreshed keys before running the version, name and
 * service refresh steps, then reports the outcome through the page's success or failure message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using SmartAssembly.Attributes;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using EvbeDex.LicensingEx;
using EvbeDex.LicensingEx.Storage.ActivationDetails;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;

namespace RenbeRix.SystemAdmin
{
    public class frmLicenseManager : CustomPage
    {
        /// <summary>
        /// Backing field for ZallaLioLicense, null until that property is first read.
        /// </summary>
        private License _license;

        protected MenuBar menuLicenseManager;
        protected EvbeDex.Web.WebControls.MenuItem btnActivate;
        protected EvbeDex.Web.WebControls.MenuItem btnReactivate;
        protected EvbeDex.Web.WebControls.MenuItem btnDetails;
        protected EvbeDex.Web.WebControls.MenuItem btnBuyNow;
        protected EvbeDex.Web.WebControls.MenuItem btnTrial;
        protected MenuContext contextMenuLicensing;
        protected System.Web.UI.UpdatePanel UP1;
        protected HyperGrid HyperGrid1;

        protected string buyNowUrl => Global.Content_BuyNowUrl;

        /// <summary>
        /// Loads the product license on first access and reuses it for the rest of this page
        /// instance, so the row builders and the trial handler share one license object instead of
        /// each calling LicensingHelper.ProductLicense.
        /// </summary>
        private License ZallaLioLicense
        {
            get
            {
                if (_license == null)
                {
                    _license = LicensingHelper.ProductLicense();
                }

                return _license;
            }
        }

        /// <summary>
        /// Wires the reactivate and trial buttons and the load handler before base initialization,
        /// so the handlers are attached before the page raises Load or postback events.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            btnReactivate.Click += btnReactivate_Click;
            btnTrial.Click += btnTrial_Click;
            Load += frmLicenseManager_Load;
            base.OnInit(e);
        }

        /// <summary>
        /// Resets the doLicenseRedirect cookie value from "true" to "false" and leaves any other
        /// value unchanged. Any exception from reading or writing the cookie is ignored, so the
        /// page still renders.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string doLicenseRedirectCookie = CookieParser.GetCookieHashValue(Request, "doLicenseRedirect");
                if (!string.IsNullOrEmpty(doLicenseRedirectCookie) && doLicenseRedirectCookie.EqualsInvariant("true"))
                {
                    CookieParser.SetCookieHashValue(Context, "doLicenseRedirect", "false");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// CheckedRows holds the Uid values of the checked rows, and Single throws unless exactly
        /// one row is checked. That exception, like any other here, is swallowed and no message is
        /// set. The Uid is lowercased before matching, so "CommtouchAV" matches "commtouchav",
        /// while the main product row "ZallaLio" falls to the default case and reports that no
        /// trial is available.
        /// </summary>
        private void btnTrial_Click(object sender, EventArgs e)
        {
            try
            {
                string uid = HyperGrid1.CheckedRows.Single();
                switch (uid.ToLowerInvariant())
                {
                    case "activesync":
                        PopupTrial(ZallaLioLicense.ActiveSyncAddon, uid);
                        break;
                    case "exchangewebservices":
                        PopupTrial(ZallaLioLicense.ExchangeWebServicesAddon, uid);
                        break;
                    case "commtouch":
                        PopupTrial(ZallaLioLicense.CommtouchAntiSpamAddon, uid);
                        break;
                    case "commtouchav":
                        PopupTrial(ZallaLioLicense.CommtouchAntiVirusAddon, uid);
                        break;
                    case "messagesniffer":
                        PopupTrial(ZallaLioLicense.MessageSnifferAddon, uid);
                        break;
                    default:
                        ResultFailure = GlobalStrings.NoTrialAvailable;
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the trial request popup only when the add-on exists, offers a trial and is not
        /// already active; otherwise it sets the no-trial message. The popup URL carries the row's
        /// Uid as the product parameter. Note that the grid's Trial column comes from
        /// LicensingHelper.Details, while this check uses the add-on object.
        /// </summary>
        private void PopupTrial(AddOnDetails addon, string uid)
        {
            if (addon != null && (addon.IsTrialAvailable && !addon.IsActive))
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "radwindow", "SpawnHyperWindow(\"" + WebPath.VirtualAppPath + "UserControls/Popups/frmRequestTrial.aspx?product=" + uid + "\", 500, 200, Refresh)", true);
            }
            else
            {
                ResultFailure = GlobalStrings.NoTrialAvailable;
            }
        }

        /// <summary>
        /// Runs on every request, postbacks included. ASP.NET raises button click events after
        /// Load, so the grid shows the license state as it was before a reactivate or trial click
        /// in the same request. The last check warns when failover is enabled but the license lacks
        /// enterprise functionality.
        /// </summary>
        private void frmLicenseManager_Load(object sender, EventArgs e)
        {
            contextMenuLicensing.CreateContext(HyperGrid1, null, menuLicenseManager);
            Title = GlobalStrings.Licensing;
            GenerateGrid();
            if (RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).FailoverEnabled && !LicensingHelper.Details.HasEnterpriseFunctionality)
            {
                ResultFailure = GlobalStrings.FailoverOnPro;
            }
        }

        /// <summary>
        /// Row model for the license grid. Its property names are the field names the grid columns
        /// bind to.
        /// </summary>
        [DoNotObfuscateType]
        private class LicenseItem
        {
            public string Uid { get; set; }

            public string Feature { get; set; }

            public string Description { get; set; }

            public string Status { get; set; }

            public string Expiration { get; set; }

            public string Limits { get; set; }

            public bool Trial { get; set; }
        }

        /// <summary>
        /// Each Create method runs eagerly while the list initializer is built, but the null filter
        /// is deferred and applies only when DataBind enumerates the items. A null entry means that
        /// add-on is hidden.
        /// </summary>
        private void GenerateGrid()
        {
            var items = new List<LicenseItem>
            {
                CreateZallaLioRow(),
                CreateActiveSyncRow(),
                CreateEWSRow(),
                CreateCommtouchAntiSpamRow(),
                CreateCommtouchAntiVirusRow(),
                CreateMessageSnifferAntiSpamRow()
            }.Where(r => r != null);

            // Column order matters. The Url column must stay first because it is cast from
            // Columns[0] for double-click navigation, and the checkbox column binds Uid so
            // CheckedRows yields Uids for the trial handler. The column headed Feature is bound to
            // Description.
            HyperGrid1.Columns = new List<HGDataColumn>
            {
                new HGUrlColumn("Uid", "frmLicenseDetails.aspx?product={0}")
                {
                },
                new HGCheckBoxColumn("Uid")
                {
                },
                new HGDataColumn("Description", GlobalStrings.Feature)
                {
                },
                new HGDataColumn("Status", GlobalStrings.Status)
                {
                },
                new HGDataColumn("Expiration", GlobalStrings.Expiration)
                {
                },
                new HGDataColumn("Limits", GlobalStrings.Limits)
                {
                },
                new HGBooleanColumn("Trial", Strings.SystemAdmin.frmLicenseManager.TrialAvailable)
                {
                }
            };
            
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DataSource = items;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Only an OK result changes anything. The new license key and the encrypted activation key
        /// with its signature are stored first, and only then are version info, the application
        /// friendly name and the services refreshed, in that order. Any other result code only sets
        /// the failure message.
        /// </summary>
        private void btnReactivate_Click(object sender, EventArgs e)
        {
            var activationResult = LicensingHelper.RefreshActivation();
            if (activationResult.ResultCode == HelperClasses.ActivationResult.ResultCodes.OK)
            {
                LicensingHelper.CurrentLicenseKey = activationResult.LicenseData.LicenseKey;
                LicensingHelper.SetCurrentActivationKey(activationResult.LicenseData.EncryptedActivationKey, activationResult.LicenseData.EncryptedActivationKeyMethod, activationResult.LicenseData.ActivationSignature, activationResult.LicenseData.ActivationSignatureMethod);
                LicensingHelper.RefreshVersionInfo();
                CustomMailPage.RefreshApplicationFriendlyName();
                LicensingHelper.StartServices();
                ResultSuccess = Strings.SystemAdmin.frmLicenseManager.LicenseRefreshed;
            }
            else
            {
                ResultFailure = Strings.SystemAdmin.frmLicenseManager.UnableToRefresh;
            }
        }

        /// <summary>
        /// Status starts as Activated, is replaced by the lease text for a leased license and by
        /// the trial text for a trial license. The trial check runs last, so it wins when both
        /// hold. A license that is not activated shows Disabled regardless.
        /// </summary>
        private LicenseItem CreateZallaLioRow()
        {
            var vd = RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);
            var status = GlobalStrings.Activated;
            if (ZallaLioLicense.IsLeasedLicense)
                status = GlobalStrings.ActivatedLease;
            if (ZallaLioLicense.IsTrialLicense)
                status = GlobalStrings.ActivatedTrial;

            // Expiration dates with a year above 3000 display as Never. Limits nests the formatted
            // mailbox cap inside the Limits format, after the current total user count. A MaxUsers
            // of -1 is shown as the Unlimited text, while a cap of 50 is shown as "50".
            return new LicenseItem
            {
                Uid = "ZallaLio",
                Description = CustomMailPage.ApplicationFriendlyName + (LicensingHelper.Details.IsBeta ? " " + GlobalStrings.Beta : ""),
                Feature = GlobalStrings.ProductName_Short,
                Status = ZallaLioLicense.IsActivated ? status : GlobalStrings.Disabled,
                Expiration = ZallaLioLicense.ExpirationDate.Year > 3000 ? GlobalStrings.Never : ZallaLioLicense.ExpirationDate.ToShortDateString(),
                Trial = false,
                Limits = string.Format(Strings.SystemAdmin.frmLicenseManager.Limits, vd.totalUsers, string.Format(Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.MaxUsers == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.MaxUsers.ToString()))
            };
        }

        /// <summary>
        /// A row is dropped only when the add-on exists and is hidden, so a missing add-on still
        /// yields a row. Status, expiration and limits come from LicensingHelper.Details. The
        /// add-on object only decides visibility and whether an enabled status reads as trial
        /// (LicenseType "TRIAL") or subscription.
        /// </summary>
        private LicenseItem CreateActiveSyncRow()
        {
            if (ZallaLioLicense.ActiveSyncAddon != null && ZallaLioLicense.ActiveSyncAddon.IsHidden)
                return null;

            var status = GlobalStrings.ActivatedSubscription;
            if (ZallaLioLicense.ActiveSyncAddon != null && ZallaLioLicense.ActiveSyncAddon.LicenseType.EqualsInvariant("TRIAL"))
                status = GlobalStrings.ActivatedTrial;

            // Fetched even when ActiveSync is disabled. Its count is the used figure in Limits,
            // set against ActiveSyncMailboxes, where -1 shows as Unlimited. Trial is true only for
            // a disabled add-on whose trial is available.
            var lst = RemoteWrapper.ActiveSyncGetMailboxes(Global.CurrentUser);
            return new LicenseItem
            {
                Uid = "ActiveSync",
                Description = Strings.SystemAdmin.frmLicenseManager.ActiveSyncDescription,
                Feature = GlobalStrings.ActiveSync,
                Expiration = LicensingHelper.Details.IsActiveSyncEnabled ? LicensingHelper.Details.ActiveSyncExpiration.ToShortDateString() : GlobalStrings.NA,
                Status = LicensingHelper.Details.IsActiveSyncEnabled ? status : GlobalStrings.Disabled,
                Limits = LicensingHelper.Details.IsActiveSyncEnabled ? string.Format(Strings.SystemAdmin.frmLicenseManager.Limits, lst.Count, string.Format(Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.ActiveSyncMailboxes == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.ActiveSyncMailboxes.ToString())) : GlobalStrings.NA,
                Trial = !LicensingHelper.Details.IsActiveSyncEnabled && LicensingHelper.Details.ActiveSyncTrialAvailable
            };
        }

        /// <summary>
        /// Follows the same visibility and status rules as the ActiveSync row, but Limits is always
        /// NA. The Uid is already lowercase, matching the trial handler's case directly.
        /// </summary>
        private LicenseItem CreateEWSRow()
        {
            if (ZallaLioLicense.ExchangeWebServicesAddon != null && ZallaLioLicense.ExchangeWebServicesAddon.IsHidden)
                return null;

            var status = GlobalStrings.ActivatedSubscription;
            if (ZallaLioLicense.ExchangeWebServicesAddon != null && ZallaLioLicense.ExchangeWebServicesAddon.LicenseType.EqualsInvariant("TRIAL"))
                status = GlobalStrings.ActivatedTrial;

            return new LicenseItem
            {
                Uid = "exchangewebservices",
                Description = Strings.SystemAdmin.frmLicenseManager.EWSDescription,
                Feature = GlobalStrings.EWS,
                Expiration = LicensingHelper.Details.IsExchangeWebServicesEnabled ? LicensingHelper.Details.ExchangeWebServicesExpiration.ToShortDateString() : GlobalStrings.NA,
                Status = LicensingHelper.Details.IsExchangeWebServicesEnabled ? status : GlobalStrings.Disabled,
                Limits = GlobalStrings.NA,
                Trial = !LicensingHelper.Details.IsExchangeWebServicesEnabled && LicensingHelper.Details.ExchangeWebServicesTrialAvailable
            };
        }

        /// <summary>
        /// Limits use the product-wide totalUsers and MaxUsers rather than a per-add-on count, so
        /// when enabled this row's Limits match the main product row.
        /// </summary>
        private LicenseItem CreateCommtouchAntiSpamRow()
        {
            if (ZallaLioLicense.CommtouchAntiSpamAddon != null && ZallaLioLicense.CommtouchAntiSpamAddon.IsHidden)
                return null;

            var status = GlobalStrings.ActivatedSubscription;
            if (ZallaLioLicense.CommtouchAntiSpamAddon != null && ZallaLioLicense.CommtouchAntiSpamAddon.LicenseType.EqualsInvariant("TRIAL"))
                status = GlobalStrings.ActivatedTrial;

            var vd = RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);

            return new LicenseItem
            {
                Uid = "CommTouch",
                Description = GlobalStrings.CommtouchAntispam,
                Feature = GlobalStrings.CommtouchAntispam,
                Expiration = LicensingHelper.Details.IsCommtouchAntiSpamEnabled ? LicensingHelper.Details.CommtouchAntiSpamExpiration.ToShortDateString() : GlobalStrings.NA,
                Status = LicensingHelper.Details.IsCommtouchAntiSpamEnabled ? status : GlobalStrings.Disabled,
                Limits = LicensingHelper.Details.IsCommtouchAntiSpamEnabled ? string.Format(Strings.SystemAdmin.frmLicenseManager.Limits, vd.totalUsers, string.Format(Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.MaxUsers == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.MaxUsers.ToString())) : GlobalStrings.NA,
                Trial = !LicensingHelper.Details.IsCommtouchAntiSpamEnabled && LicensingHelper.Details.CommtouchAntiSpamTrialAvailable
            };
        }

        /// <summary>
        /// Follows the same rules as the anti-spam row. The trial handler matches the Uid
        /// "CommtouchAV" after lowercasing it.
        /// </summary>
        private LicenseItem CreateCommtouchAntiVirusRow()
        {
            if (ZallaLioLicense.CommtouchAntiVirusAddon != null && ZallaLioLicense.CommtouchAntiVirusAddon.IsHidden)
                return null;

            var vd = RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);

            var status = GlobalStrings.ActivatedSubscription;
            if (ZallaLioLicense.CommtouchAntiVirusAddon != null && ZallaLioLicense.CommtouchAntiVirusAddon.LicenseType.EqualsInvariant("TRIAL"))
                status = GlobalStrings.ActivatedTrial;

            return new LicenseItem
            {
                Uid = "CommtouchAV",
                Description = GlobalStrings.CommtouchAntiVirus,
                Feature = GlobalStrings.CommtouchAntiVirus,
                Expiration = LicensingHelper.Details.IsCommtouchAntiVirusEnabled ? LicensingHelper.Details.CommtouchAntiVirusExpiration.ToShortDateString() : GlobalStrings.NA,
                Status = LicensingHelper.Details.IsCommtouchAntiVirusEnabled ? status : GlobalStrings.Disabled,
                Limits = LicensingHelper.Details.IsCommtouchAntiVirusEnabled ? string.Format(Strings.SystemAdmin.frmLicenseManager.Limits, vd.totalUsers, string.Format(Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.MaxUsers == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.MaxUsers.ToString())) : GlobalStrings.NA,
                Trial = !LicensingHelper.Details.IsCommtouchAntiVirusEnabled && LicensingHelper.Details.CommtouchAntiVirusTrialAvailable
            };
        }

        /// <summary>
        /// Follows the same visibility, status and limits rules as the other filter rows. When
        /// disabled, Expiration and Limits show NA and Status shows Disabled. Trial is true only
        /// when MessageSnifferAntiSpamTrialAvailable is set.
        /// </summary>
        private LicenseItem CreateMessageSnifferAntiSpamRow()
        {
            if (ZallaLioLicense.MessageSnifferAddon != null && ZallaLioLicense.MessageSnifferAddon.IsHidden)
                return null;

            var status = GlobalStrings.ActivatedSubscription;
            if (ZallaLioLicense.MessageSnifferAddon != null && ZallaLioLicense.MessageSnifferAddon.LicenseType.EqualsInvariant("TRIAL"))
                status = GlobalStrings.ActivatedTrial;

            var vd = RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);

            return new LicenseItem
            {
                Uid = "MessageSniffer",
                Description = GlobalStrings.MessageSnifferAntispam,
                Feature = GlobalStrings.MessageSnifferAntispam,
                Expiration = LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled ? LicensingHelper.Details.MessageSnifferAntiSpamExpiration.ToShortDateString() : GlobalStrings.NA,
                Status = LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled ? status : GlobalStrings.Disabled,
                Limits = LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled ? string.Format(Strings.SystemAdmin.frmLicenseManager.Limits, vd.totalUsers, string.Format(Strings.SystemAdmin.frmLicenseManager.Mailboxes, LicensingHelper.Details.MaxUsers == -1 ? GlobalStrings.Unlimited : LicensingHelper.Details.MaxUsers.ToString())) : GlobalStrings.NA,
                Trial = !LicensingHelper.Details.IsMessageSnifferAntiSpamEnabled && LicensingHelper.Details.MessageSnifferAntiSpamTrialAvailable
            };
        }
    }
}
