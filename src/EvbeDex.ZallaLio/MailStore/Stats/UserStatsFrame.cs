using EvbeDex.Common;
using System;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// Represents a statistics frame for a user
    /// </summary>
    /// <remarks>A fram represents a specific time period of data and is stored accoridng to the type of 
    /// reporting which was requested when the stats were being collected</remarks>
    public class UserStatsFrame
    {
        /// <summary>
        /// Gets or sets the year this frame represents
        /// </summary>
        public int year;
        /// <summary>
        /// Gets or sets the month this frame represents
        /// </summary>
        public int month;
        /// <summary>
        /// Gets or sets the slot this frame represents
        /// </summary>
        public int slot;

        // Flag - set to zero and set each flag as stats
        // are being added.
        public bool hasStats = false;

        // Mail Received/Sent
        public int messagesIncoming = -1;
        /// <summary>
        /// -1 means no data was added to this frame, as opposed to a real count of zero. AddStat
        /// and Reset both depend on this value.
        /// </summary>
        public int messagesOutgoing = -1;
        public int messagesFromTrustedSenders = -1;

        // SMTP in
        public long smtpIn_Bandwidth = -1;
        /// <summary>
        /// Like every counter in this frame, this starts at -1 until its first AddStat.
        /// </summary>
        public int smtpIn_NewConnections = -1;
        public int smtpIn_BlockedConnections = -1;
        public int smtpIn_BadCommands = -1;
        public int smtpIn_Terminations = -1;

        // SMTP out
        public long smtpOut_Bandwidth = -1;
        /// <summary>
        /// This is -1 until something is added, as with the SMTP in counters.
        /// </summary>
        public int smtpOut_NewConnections = -1;
        public int smtpOut_FailedConnections = -1;
        public int smtpOut_Terminations = -1;

        // IMAP
        public long imap_Bandwidth = -1;
        /// <summary>
        /// The IMAP counters use the same -1 meaning of no data.
        /// </summary>
        public int imap_NewConnections = -1;
        public int imap_BlockedConnections = -1;
        public int imap_BadCommands = -1;
        public int imap_Terminations = -1;

        // POP
        public long pop_Bandwidth = -1;
        /// <summary>
        /// The POP counters use the same -1 meaning of no data.
        /// </summary>
        public int pop_NewConnections = -1;
        public int pop_BlockedConnections = -1;
        public int pop_BadCommands = -1;
        public int pop_Terminations = -1;

        // Spam
        public int spamIn_Low = -1;
        /// <summary>
        /// Each spam level and the total are counted separately. The total is never derived from
        /// Low, Medium and High here.
        /// </summary>
        public int spamIn_Medium = -1;
        public int spamIn_High = -1;
        public int spamIn_Total = -1;
        public int spamOut_Blocked = -1;

        // Grey Listing
        public int greyListing_Allowed = -1;
        /// <summary>
        /// greyListing_Allowed is filled by the GreyListing_Passed stat type.
        /// </summary>
        public int greyListing_Blocked = -1;
        public int greyListing_Total = -1;

        // Virus
        public int virusCount = -1;

        // Data Transfer
        public long messageDataReceived = -1;
        /// <summary>
        /// Data and bandwidth fields are long, so they can pass the int range even though each
        /// addition is an int.
        /// </summary>
        public long messageDataSent = -1;

        #region Throttling

        /// <summary>
        /// Gets or sets the count of messages that would have been sent if not throttled
        /// for the account
        /// </summary>
        public int throttleViolations_MessagesSent = -1;

        /// <summary>
        /// Gets or sets the count of SMTP Out Mb that would have been sent if not throttled
        /// for the account
        /// </summary>
        public int throttleViolations_SmtpOutBandwidth = -1;

        /// <summary>
        /// Gets or sets the count of SMTP Mail From requests that would have been allowed if not throttled
        /// for the account
        /// </summary>
        public int throttleViolations_BouncesReceived = -1;

        /// <summary>
        /// Gets or sets the count of messages that were deferred because of hourly send limits for accounts
        /// </summary>
        public int throttledMessages_MessagesSent = -1;

        /// <summary>
        /// Gets or sets the count of SMTP Out Mb that were deferred because of hourly send limits for accounts
        /// </summary>
        public int throttledMessages_SmtpOutBandwidth = -1;

        /// <summary>
        /// Gets or sets the count of SMPT Mail From requests that were deferred because of hourly limits for accounts
        /// </summary>
        public int throttledConnections_BouncesReceived = -1;

        #endregion

        /// <summary>
        /// Initializes a new instance of the UserStatsFrame class
        /// </summary>
        /// <param name="year">The frame's year</param>
        /// <param name="month">The frame's month</param>
        /// <param name="slot">The frame's slot</param>
        public UserStatsFrame(int year, int month, int slot)
        {
            // Year, month and slot identify the frame, and Reset never changes them.
            this.year = year;
            this.month = month;
            this.slot = slot;
        }

        /// <summary>
        /// Adds a statistic to this stat frame
        /// </summary>
        /// <param name="type">Type of statistic</param>
        /// <param name="addValue">The value to add</param>
        public void AddStat(UserStatType type, int addValue)
        {
            // The flag is set before the switch, so even a stat type with no case below marks the
            // frame as having stats.
            hasStats = true;
            switch (type)
            {
                case UserStatType.MessagesIn:
                    // The first addition replaces the -1 instead of adding to it. For example, -1
                    // then +5 gives 5, and +3 more gives 8. If a running total ever lands exactly
                    // on -1, the next addition treats it as empty.
                    messagesIncoming = (messagesIncoming == -1 ? addValue : messagesIncoming + addValue);
                    break;
                case UserStatType.MessagesOut:
                    messagesOutgoing = (messagesOutgoing == -1 ? addValue : messagesOutgoing + addValue);
                    break;
                case UserStatType.MessageDataReceived:
                    // The int addValue is widened to long before the sum, so these long totals do
                    // not wrap at the int limit.
                    messageDataReceived = (messageDataReceived == -1 ? addValue : messageDataReceived + addValue);
                    break;
                case UserStatType.MessageDataSent:
                    messageDataSent = (messageDataSent == -1 ? addValue : messageDataSent + addValue);
                    break;
                case UserStatType.MessagesIn_FromTrustedSenders:
                    messagesFromTrustedSenders = (messagesFromTrustedSenders == -1 ? addValue : messagesFromTrustedSenders + addValue);
                    break;
                case UserStatType.SmtpIn_Bandwidth:
                    smtpIn_Bandwidth = (smtpIn_Bandwidth == -1 ? addValue : smtpIn_Bandwidth + addValue);
                    break;
                case UserStatType.SmtpIn_NewConnections:
                    // The int counters add without overflow checking, so they wrap around on
                    // overflow.
                    smtpIn_NewConnections = (smtpIn_NewConnections == -1 ? addValue : smtpIn_NewConnections + addValue);
                    break;
                case UserStatType.SmtpIn_BlockedConnections:
                    smtpIn_BlockedConnections = (smtpIn_BlockedConnections == -1 ? addValue : smtpIn_BlockedConnections + addValue);
                    break;
                case UserStatType.SmtpIn_BadCommands:
                    smtpIn_BadCommands = (smtpIn_BadCommands == -1 ? addValue : smtpIn_BadCommands + addValue);
                    break;
                case UserStatType.SmtpIn_Terminations:
                    smtpIn_Terminations = (smtpIn_Terminations == -1 ? addValue : smtpIn_Terminations + addValue);
                    break;
                case UserStatType.SmtpOut_Bandwidth:
                    smtpOut_Bandwidth = (smtpOut_Bandwidth == -1 ? addValue : smtpOut_Bandwidth + addValue);
                    break;
                case UserStatType.SmtpOut_NewConnections:
                    smtpOut_NewConnections = (smtpOut_NewConnections == -1 ? addValue : smtpOut_NewConnections + addValue);
                    break;
                case UserStatType.SmtpOut_FailedConnections:
                    smtpOut_FailedConnections = (smtpOut_FailedConnections == -1 ? addValue : smtpOut_FailedConnections + addValue);
                    break;
                case UserStatType.SmtpOut_Terminations:
                    smtpOut_Terminations = (smtpOut_Terminations == -1 ? addValue : smtpOut_Terminations + addValue);
                    break;
                case UserStatType.Imap_Bandwidth:
                    imap_Bandwidth = (imap_Bandwidth == -1 ? addValue : imap_Bandwidth + addValue);
                    break;
                case UserStatType.Imap_NewConnections:
                    imap_NewConnections = (imap_NewConnections == -1 ? addValue : imap_NewConnections + addValue);
                    break;
                case UserStatType.Imap_BlockedConnections:
                    imap_BlockedConnections = (imap_BlockedConnections == -1 ? addValue : imap_BlockedConnections + addValue);
                    break;
                case UserStatType.Imap_BadCommands:
                    imap_BadCommands = (imap_BadCommands == -1 ? addValue : imap_BadCommands + addValue);
                    break;
                case UserStatType.Imap_Terminations:
                    imap_Terminations = (imap_Terminations == -1 ? addValue : imap_Terminations + addValue);
                    break;
                case UserStatType.Pop_Bandwidth:
                    pop_Bandwidth = (pop_Bandwidth == -1 ? addValue : pop_Bandwidth + addValue);
                    break;
                case UserStatType.Pop_NewConnections:
                    pop_NewConnections = (pop_NewConnections == -1 ? addValue : pop_NewConnections + addValue);
                    break;
                case UserStatType.Pop_BlockedConnections:
                    pop_BlockedConnections = (pop_BlockedConnections == -1 ? addValue : pop_BlockedConnections + addValue);
                    break;
                case UserStatType.Pop_BadCommands:
                    pop_BadCommands = (pop_BadCommands == -1 ? addValue : pop_BadCommands + addValue);
                    break;
                case UserStatType.Pop_Terminations:
                    pop_Terminations = (pop_Terminations == -1 ? addValue : pop_Terminations + addValue);
                    break;
                case UserStatType.SpamIn_Low:
                    spamIn_Low = (spamIn_Low == -1 ? addValue : spamIn_Low + addValue);
                    break;
                case UserStatType.SpamIn_Medium:
                    spamIn_Medium = (spamIn_Medium == -1 ? addValue : spamIn_Medium + addValue);
                    break;
                case UserStatType.SpamIn_High:
                    spamIn_High = (spamIn_High == -1 ? addValue : spamIn_High + addValue);
                    break;
                case UserStatType.SpamIn_Total:
                    spamIn_Total = (spamIn_Total == -1 ? addValue : spamIn_Total + addValue);
                    break;
                case UserStatType.SpamOut_Blocked:
                    spamOut_Blocked = (spamOut_Blocked == -1 ? addValue : spamOut_Blocked + addValue);
                    break;
                case UserStatType.GreyListing_Blocked:
                    greyListing_Blocked = (greyListing_Blocked == -1 ? addValue : greyListing_Blocked + addValue);
                    break;
                // The Passed stat type is stored in greyListing_Allowed; there is no field named
                // Passed.
                case UserStatType.GreyListing_Passed:
                    greyListing_Allowed = (greyListing_Allowed == -1 ? addValue : greyListing_Allowed + addValue);
                    break;
                case UserStatType.GreyListing_Total:
                    greyListing_Total = (greyListing_Total == -1 ? addValue : greyListing_Total + addValue);
                    break;
                case UserStatType.VirusCount:
                    virusCount = (virusCount == -1 ? addValue : virusCount + addValue);
                    break;

                case UserStatType.ThrottleViolations_MessagesSent:
                    throttleViolations_MessagesSent = (throttleViolations_MessagesSent == -1 ? addValue : throttleViolations_MessagesSent + addValue);
                    break;
                case UserStatType.ThrottleViolations_SmtpOutBandwidth:
                    throttleViolations_SmtpOutBandwidth = (throttleViolations_SmtpOutBandwidth == -1 ? addValue : throttleViolations_SmtpOutBandwidth + addValue);
                    break;
                case UserStatType.ThrottleViolations_BouncesReceived:
                    throttleViolations_BouncesReceived = (throttleViolations_BouncesReceived == -1 ? addValue : throttleViolations_BouncesReceived + addValue);
                    break;
                case UserStatType.ThrottledMessages_MessagesSent:
                    throttledMessages_MessagesSent = (throttledMessages_MessagesSent == -1 ? addValue : throttledMessages_MessagesSent + addValue);
                    break;
                case UserStatType.ThrottledMessages_SmtpOutBandwidth:
                    throttledMessages_SmtpOutBandwidth = (throttledMessages_SmtpOutBandwidth == -1 ? addValue : throttledMessages_SmtpOutBandwidth + addValue);
                    break;
                case UserStatType.ThrottledConnections_BouncesReceived:
                    throttledConnections_BouncesReceived = (throttledConnections_BouncesReceived == -1 ? addValue : throttledConnections_BouncesReceived + addValue);
                    break;
            }
        }

        /// <summary>
        /// Reset puts every counter back to -1 and clears hasStats, which leaves the frame as it
        /// was just after construction.
        /// </summary>
        public void Reset()
        {
            hasStats = false;
            messagesIncoming = -1;
            messagesOutgoing = -1;
            messageDataReceived = -1;
            messageDataSent = -1;
            messagesFromTrustedSenders = -1;
            smtpIn_Bandwidth = -1;
            smtpIn_NewConnections = -1;
            smtpIn_BlockedConnections = -1;
            smtpIn_BadCommands = -1;
            smtpIn_Terminations = -1;
            smtpOut_Bandwidth = -1;
            smtpOut_NewConnections = -1;
            smtpOut_FailedConnections = -1;
            smtpOut_Terminations = -1;
            imap_Bandwidth = -1;
            imap_NewConnections = -1;
            imap_BlockedConnections = -1;
            imap_BadCommands = -1;
            imap_Terminations = -1;
            pop_Bandwidth = -1;
            pop_NewConnections = -1;
            pop_BlockedConnections = -1;
            pop_BadCommands = -1;
            pop_Terminations = -1;
            spamIn_Low = -1;
            spamIn_Medium = -1;
            spamIn_High = -1;
            spamIn_Total = -1;
            spamOut_Blocked = -1;
            greyListing_Allowed = -1;
            greyListing_Blocked = -1;
            greyListing_Total = -1;
            virusCount = -1;

            throttleViolations_MessagesSent = -1;
            throttleViolations_SmtpOutBandwidth = -1;
            throttleViolations_BouncesReceived = -1;
            throttledMessages_MessagesSent = -1;
            throttledMessages_SmtpOutBandwidth = -1;
            throttledConnections_BouncesReceived = -1;
        }
    }
}
