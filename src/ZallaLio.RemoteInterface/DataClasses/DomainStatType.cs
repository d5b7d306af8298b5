/*
 * Names the statistics that can be requested or reported. No member sets a value, so values count
 * up from 0 in declaration order: MessagesIn is 0 and MessagesOut is 1. Inserting or reordering a
 * member shifts every later value, which changes the meaning of any number already stored or sent
 * for it.
 */
namespace ZallaLio.RemoteInterface.DataClasses
{
    public enum DomainStatType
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
        MessagesIn_FromTrustedSenders,
        VirusCount,

        /// <summary>
        /// This group follows VirusCount at 29, so SpamIn_Total is 30 and MessageDataSent is 33.
        /// </summary>
        SpamIn_Total,
        GreyListing_Total,
        MessageDataReceived,
        MessageDataSent,

        /// <summary>
        /// The three throttle-violation members take 34 to 36, and the three throttled members
        /// below them take 37 to 39.
        /// </summary>
        ThrottleViolations_MessagesSent,
        ThrottleViolations_SmtpOutBandwidth,
        ThrottleViolations_BouncesReceived,

        ThrottledMessages_MessagesSent,
        ThrottledMessages_SmtpOutBandwidth,
        ThrottledConnections_BouncesReceived,

        // Types of the report console's system-admin summaries
        MessagesStored,
        /// <summary>
        /// MessagesStored, just above, is 40, so this member is 41. GreyListingBlocked below is 74,
        /// a separate value from GreyListing_Blocked at 27.
        /// </summary>
        MessagesQuarantined,
        MessagesReceived,
        MessagesSent,
        MessagesFiltered,
        OutgoingBlocked,
        SpamThrottleAttempts,
        SpamThrottleViolations,
        SpamThrottleConnections,
        EmailThrottleMsgViolations,
        EmailThrottleRcptViolations,
        EmailThrottleBytesViolations,
        SMTPInConnects,
        SMTPInLogins,
        SMTPInInvalidLogins,
        SMTPInProtocolErrors,
        SMTPInRejects,
        SMTPOutConnects,
        SMTPOutLogins,
        SMTPOutInvalidLogins,
        SMTPOutProtocolErrors,
        POPConnects,
        POPLogins,
        POPInvalidLogins,
        POPProtocolErrors,
        POPSocketErrors,
        IMAPConnects,
        IMAPLogins,
        IMAPInvalidLogins,
        IMAPProtocolErrors,
        IMAPSocketErrors,
        IncomingMessages,
        IncomingBlocked,
        IncomingRejected,
        GreyListingBlocked,
        GreyListingSuppressed,
        GreyListingWhiteListed,
        VirusesFound,
        // Types of the web interface's system-admin summaries
        MessagesSmtpInAccepted,
        /// <summary>
        /// MessagesSmtpInAccepted, just above, is 78, so this member is 79 and VirusesRemoved, the
        /// last member, is 91.
        /// </summary>
        MessagesSmtpInReceived,
        MessagesSmtpInSizeBytes,
        MessagesSmtpInTransactions,
        MessagesSmtpOutQueuedMessages,
        MessagesSmtpOutSizeBytes,
        MessagesSmtpOutConnectionFailures,
        MessagesSmtpOutReceiverFailures,
        MessagesPopSizeBytes,
        MessagesPopTransactions,
        MessagesImapSizeBytes,
        MessagesImapTransactions,
        AntiSpamCompleted_OutboundBlocked,
        VirusesRemoved,
    }
}
