using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// A snapshot for the system admin dashboard. CPU and ProcessMemory stay -1 when no reading was
    /// taken.
    /// </summary>
    [Serializable()]
    public class SystemAdminQuickStats
    {
        #region Members

        public int totalSites;
        public int maxSites;
        public int totalUsers;
        public int maxUsers;
        public int smtpThreads;
        public int popThreads;
        public int popRetThreads;
        public int LDAP_Threads;
        public int imapThreads;
        public int relayThreads;
        public int spoolSize;
        public TimeSpan upTime;
        public DriveData[] driveData = new DriveData[0];
        
        /// <summary>
        /// CPU usage by process in percent
        /// </summary>
        public int CPU = -1;

        /// <summary>
        /// Memory usage by process in MB
        /// </summary>
        public int ProcessMemory = -1;

        #endregion
    }
}
