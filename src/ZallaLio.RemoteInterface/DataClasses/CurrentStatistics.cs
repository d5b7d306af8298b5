/*
 * A serializable snapshot of server counters: CPU and memory figures, thread counts per protocol,
 * spool sizes, online users, blocked IPs per protocol, DNS cache figures and per-key disk
 * activity. Every numeric field is public and starts at zero, so a value nobody sets reads as zero
 * rather than missing. Only six of the fields also have a property wrapper; the rest are reached
 * only through the fields.
 */
using System;
using System.Collections.Generic;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Summary description for CurrentStatistics.
	/// </summary>
	[Serializable()]
	public class CurrentStatistics
	{
		//				 ______________________________________________________________
		//	 _______________________________________________ METHODS AND FIELDS: -- PUBLIC FIELDS
		// ‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾

        public int cpu = 0;
		public int memory=0;
        public int nonPagedMemory = 0;
		public int handles = 0;
		public int smtpThreads = 0;
		public int popThreads = 0;
		public int imapThreads = 0;
		public int ldapThreads = 0;
		public int deliveryThreads = 0;
		public int popRetrievalThreads = 0;
		public int spoolCount = 0;
		public int spoolRetryCount = 0;
		public int onlineUsers = 0;
		public int blockedSMTPIP = 0;
		public int blockedPOPIP = 0;
		public int blockedIMAPIP = 0;
        /// <summary>
        /// totalSystemMemory and the three DNS cache counters are long, while the other counters
        /// are int.
        /// </summary>
        public long totalSystemMemory = 0;
        public long dnsCacheMisses = 0;
        public long dnsCacheHits = 0;
        public long dnsCacheTotalItems = 0;
        /// <summary>
        /// Starts as an empty dictionary rather than null, so readers can enumerate it without a
        /// null check; it has no property wrapper.
        /// </summary>
        public Dictionary<string, int> DiskActivity = new Dictionary<string, int>();

        public int Cpu { get { return cpu; } set { cpu = value; } }
        public int Memory { get { return memory; } set { memory = value; } }
        public long TotalSystemMemory { get { return totalSystemMemory; } set { totalSystemMemory = value; } }
        public long DnsCacheHits { get { return dnsCacheHits; } set { dnsCacheHits = value; } }
        public long DnsCacheMisses { get { return dnsCacheMisses; } set { dnsCacheMisses = value; } }
        public long DnsCacheTotalItems { get { return dnsCacheTotalItems; } set { dnsCacheTotalItems = value; } }
	}
}
