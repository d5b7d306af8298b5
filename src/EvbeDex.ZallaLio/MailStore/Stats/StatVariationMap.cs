/*
 * Declares plain enums that name statistic categories for users and for domains, email report
 * frequencies and account kinds. No member sets an explicit value, so each one's integer is its
 * position in its list.
 */
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// List of User stat recording types 
    /// </summary>
    public enum UserStatType
    {
        /// <summary>
        /// Because numbering follows position, inserting or reordering a member here changes the
        /// integer of every member after it.
        /// </summary>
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
        SmtpOut_Unused,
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
        SpamIn_Total,
        GreyListing_Total,

        MessageDataReceived,
        MessageDataSent,

        ThrottleViolations_MessagesSent,
        ThrottleViolations_SmtpOutBandwidth,
        ThrottleViolations_BouncesReceived,
        ThrottledMessages_MessagesSent,
        ThrottledMessages_SmtpOutBandwidth,
        /// <summary>
        /// ThrottledConnections_BouncesReceived is the last member, with the value 49.
        /// </summary>
        ThrottledConnections_BouncesReceived
    };

    /// <summary>
    /// List of Domain stat recording types 
    /// </summary>
    public enum DomainStatType
    {
        /// <summary>
        /// This list holds the same names in the same order as UserStatType, so casting one enum to
        /// the other through its integer keeps the same-named member. For example, SpamIn_Low is 22
        /// in both.
        /// </summary>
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
        SmtpOut_Unused,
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
        SpamIn_Total,
        GreyListing_Total,

        MessageDataReceived,
        MessageDataSent,

        ThrottleViolations_MessagesSent,
        ThrottleViolations_SmtpOutBandwidth,
        ThrottleViolations_BouncesReceived,
        ThrottledMessages_MessagesSent,
        ThrottledMessages_SmtpOutBandwidth,
        ThrottledConnections_BouncesReceived
    };

    /// <summary>
    /// Frequency at which email reports are sent
    /// </summary>
    public enum EmailReportFrequency
    {
        /// <summary>
        /// Daily is 0, so a field of this type that is never assigned reads as Daily.
        /// </summary>
        Daily,
        Weekly,
        Monthly
    };

    /// <summary>
    /// Types of accounts
    /// </summary>
    public enum StatAccountType
    {
        /// <summary>
        /// Unknown is 0, so default(StatAccountType) is Unknown rather than User.
        /// </summary>
        Unknown,
        User,
        Alias,
        List
    }

}
