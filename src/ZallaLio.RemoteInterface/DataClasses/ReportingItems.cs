/*
 * Lists what reporting can measure: CPU and memory, thread counts per service, spool and delivery
 * totals, spam and virus counts, online users, blocked IPs and connections per protocol, and
 * grey-list results. The members are numbered implicitly from zero in the order they are declared.
 * Inserting a member would therefore shift the number of every member after it.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	#region ReportingItems Enum
	[Serializable]
	public enum ReportingItems
	{
        CPU,
        Memory,
        SMTPThreads,
        POPThreads,
        IMAPThreads,
        DeliveryThreads,
        PopRetrievalThreads,
        SpoolCount,
        SpamCount,
        LocalMessagesDelivered,
        RemoteMessagesDelivered,
        TotalMessagesDelivered,
        VirusCount,
        OnlineUsers,
        BlockedSMTPIP,
        BlockedPOPIP,
        BlockedIMAPIP,
        BlockedSMTPConnections,
        BlockedPOPConnections,
        BlockedIMAPConnections,
        SpamLow,
        SpamMed,
        SpamHigh,
        IncomingSMTPSpamBlocks,
        OutgoingSMTPSpamBlocks,
        LDAPThreads,
        GreyListBlocked,
        GreyListAllowed
	}
	#endregion
	
}
