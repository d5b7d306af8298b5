using System;
using System.Collections.Generic;
using EvbeDex.Common;
using ZallaLio.Config.Security;

namespace ZallaLio.Config
{
    /// <summary>
    /// EmSettings
    /// </summary>
    [Serializable]
    public sealed class SystemAdminSettings
    {
        /// <summary>
        /// The access list only takes effect when this restriction flag is set.
        /// </summary>
        public bool sysAdminIPRestriction = false;
        public List<IpAccess> sysAdminAccessIPs = new List<IpAccess>();

        public string postMasterMailbox = string.Empty;

        public string sysAdminUserName = "admin";
        public string sysAdminPassword = "admin";

        /// <summary>
        /// The encrypted password is kept next to the plain fields for the admin account.
        /// </summary>
        public string sysAdminPasswordEncrypted = string.Empty;   // Holds the encrypted admin password.

        public int pageSize = 15;
        /// <summary>Whether the system administrator may look at a user's password on the user page.</summary>
        public bool allowViewingOfPasswords = false;
        /// <summary>
        /// Starts true for a newly created settings object.
        /// </summary>
        public bool firstStartUp = true;			// After successful login, are we at first startup
        public int rowsPerPage = 20;	// Number of rows to return per page in reports

        // Silverlight animation options
        public bool enableSilverlightAnimation = true;

        public ZallaLio.Config.Reporting.ReportChartType reportChartType = ZallaLio.Config.Reporting.ReportChartType.Silverlight; 

        public string defaultSkin = "Horizon";
        public bool allowSkinSettingForDomains = true;
        public int welcomeWizardProgress = 0;

        public string serverUrl = string.Empty;
        public bool allowDomainsToOverrideUrl = false;
        public bool redirectOnLogout = false;

        public int mailboxCacheTimeout = 10;
        public int messageCacheTimeout = 5;

        public bool globalFilter_EnableSubjectFilter = false;
        public string globalFilter_SubjectSearchText = string.Empty;

    	// Carried for the newer web pages; the mail store does not read it yet.
    	public bool deliverPostmasterToDomainOnly = false;
    	public bool welcomeWizardDisabled = false;
    }

    /// <summary>
    /// Settings object for what Windows services should be run at startup
    /// </summary>
    [Serializable]
    public sealed class ServiceSettings
    {
        /// <summary>
        /// Every service is switched on unless set otherwise.
        /// </summary>
        public bool syncMLServiceEnabled = true;
        public bool runSmtp = true;
        public bool runImap = true;
        public bool runPop = true;
        public bool runPopRetrieval = true;
        public bool runImapRetrieval = true;
        public bool runSpool = true;
        public bool LDAP_RunService = true;
    }
}
