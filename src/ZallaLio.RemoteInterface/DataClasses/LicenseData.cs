using System;
using EvbeDex.LicensingEx;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Data concerning the system license and activation status
    /// </summary>
    [Serializable]
    public class LicenseData
    {
        /// <summary>
        /// Constant represents Free functionality class
        /// </summary>
        public const int Functionality_Free = 0;
        /// <summary>
        /// Constant represents Pro functionality class
        /// </summary>
        public const int Functionality_Pro = 1;
        /// <summary>
        /// Constant represents Enterprise functionality class
        /// </summary>
        public const int Functionality_Ent = 2;

        /// <summary>
        /// The license key assigned to the license request (XXXX-XXXX-XXXX-XXXX-XXXX)
        /// </summary>
        public string licenseKey = "";
        /// <summary>
        /// The activation string which provides the ability to use the licensing server to re-activate if necessary
        /// </summary>
        public string activationString = "";
        /// <summary>
        /// The machine name on which License was activated
        /// </summary>
        public string machineName = "";
        /// <summary>
        /// The name of the master product. Used to spawn the correct license if multiple EvbeDex products are installed.
        /// </summary>
        public string masterProductName = "ZallaLio";
        /// <summary>
        /// The version of the master product. Used to spawn the correct license if multiple EvbeDex products are installed.
        /// </summary>
        public string masterProductVersion = "2";
        /// <summary>
        /// Whether the license has been activated, verifying that the product functionality is enabled.
        /// </summary>
        public bool isActivated = false;
        /// <summary>
        /// The number of licensed domains that are setup in the ZallaLio server
        /// </summary>
        public int domainLicenses = 1;
        /// <summary>
        /// The number of mailboxes associated with their domains within ZallaLio
        /// </summary>
        public int userLicenses = 10;
        /// <summary>
        /// the class of functionality that is licensed
        /// </summary>
        /// <remarks>See LicenseData.Functionality_Free, LicenseData.Functionality_Pro,
        /// LicenseData.Functionality_Ent
        /// </remarks>
        public int functionalityType = Functionality_Free;

        /// <summary>
        /// Edition, limits and add-on state as Servers.GetLicenseInfo reads them from the settings
        /// and the activation; an add-on never activated reads as disabled with DateTime.MinValue.
        /// </summary>
        public EditionType editionType;
        public string oldLicenseKey = "";
        public bool canBeLite;
        public bool isBeta;
        public DateTime betaExpiration;
        public int MaxDomains;
        public int MaxUsers;

        public bool ActiveSyncTrialAvailable;
        public bool activeSyncEnabled;
        public DateTime activeSyncExpiration;
        public int activeSyncMailboxes;

        public bool CommtouchAntiSpamTrialAvailable;
        public bool CommtouchAntiSpamEnabled;
        public DateTime CommtouchAntiSpamExpiration;

        public bool CommtouchAntiVirusTrialAvailable;
        public bool CommtouchAntiVirusEnabled;
        public DateTime CommtouchAntiVirusExpiration;

        public bool MessageSnifferAntiSpamTrialAvailable;
        public bool MessageSnifferAntiSpamEnabled;
        public DateTime MessageSnifferAntiSpamExpiration;

        public bool exchangeWebServicesTrialAvailable;
        public bool exchangeWebServicesEnabled;
        public DateTime exchangeWebServicesExpiration;
    }
}
