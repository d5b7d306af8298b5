using System;

namespace EvbeDex.LicensingEx
{
    /// <summary>
    /// The daily usage report sent to the activation server.
    /// </summary>
    [Serializable]
    public class MailLicenseStatisticsData
    {
        public string activationString = "";
        public int domains;
        public bool isLiteVersion;
        public string licenseKey = "";
        public string machineName = "";
        public string version = "";
        public string whyLite = "";
        public int users;
        public bool activeSyncEnabled;
        public int activeSyncUsers;
        public bool commTouchEnabled;
        public bool commTouchAvEnabled;
    }
}
