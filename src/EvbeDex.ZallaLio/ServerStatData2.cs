using System;

namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// The server's current figures, refreshed by the stat collection thread: CPU in percent,
    /// memory in MB, thread and connection counts as last read.
    /// </summary>
    public class ServerStatData2
    {
        public int cpu = 0;
        public int memory = 0;
        public int nonPagedMemory = 0;
        public int handles = 0;
        public int processThreadCount = 0;

        public int smtpThreads = 0;
        public int popThreads = 0;
        public int imapThreads = 0;
        public int ldapThreads = 0;
        public int deliveryThreads = 0;
        public int popRetrievalThreads = 0;
        public int spoolCount = 0;
        public int onlineUsers = 0;

        public int blockedSMTPIP = 0;
        public int blockedPOPIP = 0;
        public int blockedIMAPIP = 0;
        public uint blockedSMTPConnections = 0;
        public uint blockedPOPConnections = 0;
        public uint blockedIMAPConnections = 0;

        public long outgoingSMTPSpamBlocks = 0;
        public long incomingSMTPSpamBlocks = 0;

        private static long totalSystemMemory = -1;

        /// <summary>
        /// The machine's physical memory in MB, read once; 0 where it cannot be read.
        /// </summary>
        public static long TotalSystemMemory
        {
            get
            {
                if (totalSystemMemory == -1)
                {
                    try
                    {
                        totalSystemMemory = (long)(new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory / 1048576);
                    }
                    catch
                    {
                        totalSystemMemory = 0;
                    }
                }
                return totalSystemMemory;
            }
        }
    }
}
