using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	#region UserStatType Enum
	/// <summary>
	/// Implicit numbering differs from StatisticData2Type, so the same name here has a different
	/// value there.
	/// </summary>
	public enum UserStatType
	{
		MessagesIn,
		MessagesOut,

		SmtpIn_Bandwidth,
		SmtpIn_NewConnections,
		SmtpIn_BlockedConnections,
		SmtpIn_BadCommands,
		SmtpIn_Terminations,
		
		SmtpOut_Bandwidth,
		SmtpOut_NewConnections,
		SmtpOut_FailedConnections,
		SmtpOut_BadCommands,
		SmtpOut_Terminations,

		Imap_Bandwidth,
		Imap_NewConnections,
		Imap_BlockedConnections,
		Imap_BadCommands,
		Imap_Terminations,

		Pop_Bandwidth,
		Pop_NewConnections,
		Pop_BlockedConnections,
		Pop_BadCommands,
		Pop_Terminations,
		
		SpamIn_Low,
		SpamIn_Medium,
		SpamIn_High,
		SpamOut_Blocked,
		
		GreyListing_Passed,
		GreyListing_Blocked,
		
		/// <summary>
		/// Entries after this shift if anything is inserted, so append new types at the end.
		/// </summary>
		MessagesIn_FromTrustedSenders,
		
		VirusCount,

		SpamIn_Total,
		GreyListing_Total,
		
		MessageDataReceived,
		MessageDataSent,
		
		//Throttling
		ThrottleViolations_MessagesSent,
		ThrottleViolations_SmtpOutBandwidth,
		ThrottleViolations_BouncesReceived,
		ThrottledMessages_MessagesSent,
		ThrottledMessages_SmtpOutBandwidth,
		ThrottledConnections_BouncesReceived,

		// Types of the report console's user and domain-admin reports
		MessagesReceived,
		MessagesSent,
		Aggregated,
		DomainMailIn,
		EmailForwarded,
		OutgoingSpam,
		ThrottledTooManyNewConnectionsFrom,
		ThrottledTooManyNewMsgsPerUser,
		ThrottledTooManyNewTotalMsgsPerUser,
		ThrottledMaxMsgSizeExceeded,
		ThrottledOverMaxNewConnectionsFrom,
		ThrottledOverMaxNewMsgsPerUser,
		SmtpIncomingUsage,
		SmtpIncomingReceived,
		SmtpIncomingBadMessage,
		SmtpIncomingException,
		SmtpIncomingException2,
		SmtpOutgoingUsage,
		SmtpOutgoingAdded,
		SmtpOutgoingBadMessage,
		SmtpOutgoingException,
		PopUsage,
		PopDownloaded,
		PopBadUsernamePassword,
		PopException,
		PopException2,
		ImapUsage,
		ImapFetched,
		ImapBadCommand,
		ImapBadUsernamePassword,
		ImapException,
		TrustedSender,
		SpamDeleted,
		SpamJunk,
		SpamSubject,
		Grey,
		GreyRecorded,
		GreyExpired,
		Viruses,
		MessagesInSent,
		MessagesOutSent,
		SuspectedSpamsVirusesInSent,
		QuarantinedIfSenderIsFriendSent,
		InboundCanceled,
		SuspectedSpamsVirusesOutSent,
		MessageTransferDelayed,
		MessageRecipientLimited,
		MessageTransferRejected,
		SmtpMessagesInSizeExceeded,
		SmtpMessagesOutRecipientMaximumProhibitedByUser,
		SmtpMessagesOutRecipientMaximumProhibitedByPolicy,
		SmtpMessagesInCount,
		SmtpMessagesInSentToAllRecipients,
		SmtpMessagesInSenderNotAcallowed,
		SmtpMessagesInRecipientNotVerified,
		SmtpMessagesOutCount,
		SmtpMessagesOutRecipientCount,
		SmtpMessagesOutRecipientMaximumProhibited,
		SmtpMessagesOutRecipientVendorReject,
		PopConnectionsCount,
		PopMessageDownloadCount,
		PopConnectionsInvalidLoginCount,
		PopConnectionsUserLocked,
		PopConnectionsInvalidIp,
		ImapConnectionsCount,
		ImapConnectionTime,
		ImapConnectionsInvalidLoginCount,
		ImapConnectionsUserLocked,
		ImapConnectionsInvalidIp,
		TrustedSendersCount,
		TotalSpamAttacks,
		TotalVirusAttacks,
		CustomFilterMessagesBlocked,
		ProbationalMessagesSentSenderOriginal,
		ProbationalMessageSentSenderRetry,
		ProbationalMessagesRejected,
		VirusesDiscovered
	}
	#endregion
}
