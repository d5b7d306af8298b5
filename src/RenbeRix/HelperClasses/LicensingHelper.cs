/*
 * Wraps the remote server's license and activation calls in static helpers shared by the
 * activation module and the activate product page. Details keeps a cached snapshot of the license
 * data, which is filled on first read and replaced only when RefreshVersionInfo runs again.
 * ProductLicense builds a License from four values read from RemoteServers, and both
 * IsLicenseActivated and RefreshActivation start from that object. RefreshActivation builds a
 * reactivation request and passes it to LicensingManager.Activate. RequestTrial and StartServices
 * catch exceptions instead of throwing them.
 */
using System;
using System.Security.Cryptography;
using EvbeDex;
using ZallaLio.Config;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.Utilities;
using EvbeDex.LicensingEx;
using EvbeDex.LicensingEx.Storage.ActivationDetails;
using EvbeDex.Web.Controls;
using System.Reflection;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// Licensing helper that is shared between the activation module and the activate product page
    /// </summary>
    public static class LicensingHelper
    {
        /// <summary>
        /// Static, so one snapshot serves every request and page. It stays null until Details is
        /// first read or RefreshVersionInfo is called.
        /// </summary>
        private static LicensingDetails _details;

        /// <summary>
        /// Determines if the passed in key is a free key
        /// </summary>
        /// <param name="key">The key</param>
        /// <returns>True if the key is a free key</returns>
        public static bool IsFreeKey(string key)
        {
            return key == "";
        }

        /// <summary>
        /// Gets the current product license
        /// </summary>
        /// <returns>the license</returns>
        public static License ProductLicense()
        {
            // The four values come from separate remote calls. The License constructor receives
            // each string together with its method.
            string activation = RemoteServers.GetActivationString();
            string signature = RemoteServers.GetActivationSignature();
            string activationMethod = RemoteServers.GetActivationStringMethod();
            string signatureMethod = RemoteServers.GetActivationSignatureMethod();
            return new License(activation, activationMethod, signature, signatureMethod);
        }

        /// <summary>
        /// Gets the details of the current product license
        /// </summary>
        public static LicensingDetails Details
        {
            get
            {
                // Lazy load. If GetLicenseInfo throws here, _details stays null, so the next read
                // tries again.
                if (_details == null)
                    RefreshVersionInfo();

                return _details;
            }
        }

        public static void RefreshVersionInfo()
        {
            LicenseData ld = RemoteServers.GetLicenseInfo();
            // Education counts as Enterprise for HasEnterpriseFunctionality.
            // CustomMailPage.RefreshApplicationFriendlyName, however, only names Professional and
            // Enterprise, so an Education edition keeps the free product name there.
            _details = new LicensingDetails()
            {
                HasEnterpriseFunctionality = ld.editionType == EditionType.Enterprise || ld.editionType == EditionType.Education,
                IsCommtouchAntiSpamEnabled = ld.CommtouchAntiSpamEnabled,
                IsMessageSnifferAntiSpamEnabled = ld.MessageSnifferAntiSpamEnabled,
                IsActiveSyncEnabled = ld.activeSyncEnabled,
                IsBeta = ld.isBeta,
                BetaExpiration = ld.betaExpiration,
                ActiveSyncMailboxes = ld.activeSyncMailboxes,
                ActiveSyncExpiration = ld.activeSyncExpiration,
                CommtouchAntiSpamExpiration = ld.CommtouchAntiSpamExpiration,
                MessageSnifferAntiSpamExpiration = ld.MessageSnifferAntiSpamExpiration,
                ActiveSyncTrialAvailable = ld.ActiveSyncTrialAvailable,
                CommtouchAntiSpamTrialAvailable = ld.CommtouchAntiSpamTrialAvailable,
                MessageSnifferAntiSpamTrialAvailable = ld.MessageSnifferAntiSpamTrialAvailable,
                Edition = ld.editionType,
                MaxDomains = ld.MaxDomains,
                MaxUsers = ld.MaxUsers,
                IsCommtouchAntiVirusEnabled = ld.CommtouchAntiVirusEnabled,
                CommtouchAntiVirusExpiration = ld.CommtouchAntiVirusExpiration,
                CommtouchAntiVirusTrialAvailable = ld.CommtouchAntiVirusTrialAvailable,
                ExchangeWebServicesExpiration = ld.exchangeWebServicesExpiration,
                ExchangeWebServicesTrialAvailable = ld.exchangeWebServicesTrialAvailable,
                IsExchangeWebServicesEnabled = ld.exchangeWebServicesEnabled
            };

            // Keeps ProductNameAndVersion's beta flag in step with the license data that was just
            // read.
            ProductNameAndVersion.IsBeta = ld.isBeta;
        }

        /// <summary>
        /// Gets or sets the current license key for ZallaLio
        /// </summary>
        public static string CurrentLicenseKey
        {
            get
            {
                // Read from the server on every access, unlike Details, which is cached.
                return RemoteServers.GetLicenseKey();
            }
            set
            {
                // This does not touch _details, so Details keeps returning the old edition and
                // add-on values until RefreshVersionInfo runs.
                RemoteServers.SetLicenseKey(value);
            }
        }

        /// <summary>
        /// Gets the current activation key
        /// </summary>
        public static string CurrentActivationKey
        {
            get
            {
                // The same string that ProductLicense passes as the activation.
                return RemoteServers.GetActivationString();
            }
        }

        /// <summary>
        /// Sets the current activation key
        /// </summary>
        /// <param name="activation">activation key</param>
        /// <param name="activationMethod">activation method</param>
        /// <param name="signature">signature key</param>
        /// <param name="signatureMethod">signature method</param>
        public static void SetCurrentActivationKey(string activation, string activationMethod, string signature, string signatureMethod)
        {
            // Stored on the server. The next ProductLicense or IsLicenseActivated call reads the
            // new values.
            RemoteServers.SetActivationKey(activation, activationMethod, signature, signatureMethod);
        }

        /// <summary>
        /// Returns the service's Result flag. errorText is empty on success, holds the service
        /// message when the trial is refused, and holds the exception message when the call fails,
        /// in which case the method returns false.
        /// </summary>
        public static bool RequestTrial(string licenseKey, string addonName, out string errorText)
        {
            errorText = "";
            try
            {
                StartTrialInputs sti = new StartTrialInputs()
                {
                    AddonName = addonName,
                    LicenseKey = licenseKey,
                    ProductVersion = Assembly.GetExecutingAssembly().GetName(false).Version,
                };

                StartTrialOutputs result = ActivationApiClient.StartTrial(sti);
                if (!result.Result)
                    errorText = result.Message;
                return result.Result;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this license is activated.
        /// </summary>
        public static bool IsLicenseActivated
        {
            get
            {
                // The checks run in order, and the first failure returns false. An activation made
                // for a different key than the current one does not count. An empty
                // MasterProductName passes the product check.
                License license = LicensingHelper.ProductLicense();

                if (!license.LicenseKey.EqualsInvariant(LicensingHelper.CurrentLicenseKey))
                    return false;

                // Check for activation/trial first
                if (!license.IsActivated)
                    return false;

                if (license.IsTrialLicense && license.IsExpired)
                    return false;

                if (license.Details.Product.MasterProductName.HasValue() && !license.Details.Product.MasterProductName.EqualsInvariant("ZALLALIO"))
                    return false;

                if (license.Details.Product.MaxVersion < Assembly.GetExecutingAssembly().GetName(false).Version)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// The servers start in this order inside one try. If one throws, for example IMAP, the
        /// later ones (POP and SMTP) are not started, and the error is only logged.
        /// </summary>
        public static void StartServices()
        {
            try
            {
                RemoteServers.LDAP_StartServer();
                RemoteServers.StartIMAPServer();
                RemoteServers.StartPOPServer();
                RemoteServers.StartSMTPServer();
            }
            catch (Exception ex)
            {
                Utility.LogError(ex, "Failed to start service from Activate Product page");
            }
        }

        /// <summary>
        /// An owned license without a reactivation token returns CannotAutomaticallyRefresh without
        /// contacting the activation service.
        /// </summary>
        public static ActivationResult RefreshActivation()
        {
            var license = LicensingHelper.ProductLicense();
            if (license.IsOwnedLicense && license.Details.ReactivationToken.IsNullOrEmpty())
                return new ActivationResult(ActivationResult.ResultCodes.CannotAutomaticallyRefresh);

            LicensingManager lm = new LicensingManager();
            // MachineName takes the combined failover machine names from the global mail settings
            // read for the current user.
            ActivationInputs ai = new ActivationInputs()
            {
                LicenseKey = license.LicenseKey,
                MasterProductName = "ZALLALIO",
                ProductVersion = Assembly.GetExecutingAssembly().GetName(false).Version,
                IsReactivation = true,
                MachineName = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).FailoverCombinedMachineNames,
            };

            // Owned licenses authenticate with their reactivation token, which lets
            // LicensingManager.Activate skip its email and password checks. Other licenses send
            // email and password instead.
            if (license.IsOwnedLicense)
                ai.AuthToken = license.Details.ReactivationToken;
            else
            {
                ai.AuthEmail = "xxxxxx@xxxxxx.com";
                ai.AuthPassword = "xxxxxx";
            }

            // The result is returned as it is. This method does not store the new activation
            // through SetCurrentActivationKey.
            ActivationResult ar = lm.Activate(ai);
            return ar;
        }
    }
}
