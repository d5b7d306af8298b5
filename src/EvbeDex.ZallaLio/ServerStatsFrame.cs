/*
 * Holds the server statistics for one frame, keyed by year, month and slot. Values that are
 * sampled over time (CPU, memory, handles, threads, connections, spool) are AveragedStat objects
 * that gather readings through AddSample and report a truncated mean. Counts, bandwidth and byte
 * totals are plain int or long fields that start at -1, so an untouched value can be told apart
 * from a recorded zero. A frame is built once with its key, and Reset lets the same object be
 * reused for a later slot by giving it a new key and returning all statistics to their starting
 * values.
 */
namespace EvbeDex.ZallaLio
{
    public class ServerStatsFrame
    {
        /// <summary>
        /// These three values only key the frame. Neither the constructor nor Reset checks their
        /// ranges, so any integers are accepted.
        /// </summary>
        public int year;
        public int month;
        public int slot;

        /// <summary>
        /// Each frame creates its own AveragedStat instances here, and Reset clears them in place
        /// rather than replacing them, so a reference taken to one of these objects stays tied to
        /// this frame across reuse.
        /// </summary>
        public AveragedStat cpu = new AveragedStat();
        public AveragedStat memory = new AveragedStat();
        public AveragedStat nonPagedMemory = new AveragedStat();
        public AveragedStat handles = new AveragedStat();
        public AveragedStat processThreads = new AveragedStat();
        public AveragedStat activeConnections = new AveragedStat();
        /// <summary>
        /// A counter of -1 means no value has been recorded for this slot. Code that sums or
        /// displays counters needs to treat -1 as "no value" rather than as a real count.
        /// </summary>
        public int newConnections = -1;
        public AveragedStat spoolCount = new AveragedStat();

        public int messagesIncoming = -1;
        public int messagesOutgoing = -1;

        /// <summary>
        /// Bandwidth and message-data totals are long, while the connection and message counters
        /// are int. This lets byte totals grow past the int limit of about 2.1 billion.
        /// </summary>
        public long smtpIn_Bandwidth = -1;
        public AveragedStat smtpIn_ActiveConnections = new AveragedStat();
        public int smtpIn_NewConnections = -1;
        public int smtpIn_BlockedConnections = -1;
        public int smtpIn_BadCommands = -1;
        public int smtpIn_Terminations = -1;

        public long smtpOut_Bandwidth = -1;
        public AveragedStat smtpOut_ActiveConnections = new AveragedStat();
        public int smtpOut_FailedConnections = -1;
        public int smtpOut_NewConnections = -1;
        public int smtpOut_Terminations = -1;

        public long imap_Bandwidth = -1;
        public AveragedStat imap_ActiveConnections = new AveragedStat();
        public int imap_NewConnections = -1;
        public int imap_BlockedConnections = -1;
        public int imap_BadCommands = -1;
        public int imap_Terminations = -1;

        public long pop_Bandwidth = -1;
        public AveragedStat pop_ActiveConnections = new AveragedStat();
        public int pop_NewConnections = -1;
        public int pop_BlockedConnections = -1;
        public int pop_BadCommands = -1;
        public int pop_Terminations = -1;

        public AveragedStat spamAssassin_ActiveConnections = new AveragedStat();
        public int spamAssassin_NewConnections = -1;
        public int spamAssassin_FailedConnections = -1;

        public AveragedStat clamAv_ActiveConnections = new AveragedStat();
        public int clamAv_NewConnections = -1;
        public int clamAv_FailedConnections = -1;

        public int spamIn_Low = -1;
        public int spamIn_Medium = -1;
        public int spamIn_High = -1;
        public int spamIn_Total = -1;
        public int spamOut_Blocked = -1;
        public int greyListing_Allowed = -1;
        public int greyListing_Blocked = -1;
        public int greyListing_Total = -1;
        public int virusCount = -1;
        public int dosViolations = -1;
        public int harvestingViolations = -1;
        public int internalSpammerViolations = -1;
        public int blackListedConnections = -1;
        public int whiteListedConnections = -1;

        public long messageDataReceived = -1;
        public long messageDataSent = -1;

        /// <summary>
        /// There is one separate field per priority instead of an array. Each priority field
        /// therefore needs its own line in Reset, and adding a priority means touching both places.
        /// </summary>
        public int priority10_MessagesSent = -1;
        public int priority1_MessagesSent = -1;
        public int priority2_MessagesSent = -1;
        public int priority3_MessagesSent = -1;
        public int priority4_MessagesSent = -1;
        public int priority5_MessagesSent = -1;
        public int priority6_MessagesSent = -1;
        public int priority7_MessagesSent = -1;
        public int priority8_MessagesSent = -1;
        public int priority9_MessagesSent = -1;

        public long priority10_SmtpOutBandwidth = -1;
        public long priority1_SmtpOutBandwidth = -1;
        public long priority2_SmtpOutBandwidth = -1;
        public long priority3_SmtpOutBandwidth = -1;
        public long priority4_SmtpOutBandwidth = -1;
        public long priority5_SmtpOutBandwidth = -1;
        public long priority6_SmtpOutBandwidth = -1;
        public long priority7_SmtpOutBandwidth = -1;
        public long priority8_SmtpOutBandwidth = -1;
        public long priority9_SmtpOutBandwidth = -1;

        /// <summary>
        /// The throttle counters are int, unlike the long per-priority bandwidth fields above. They
        /// follow the same -1 "not recorded" rule.
        /// </summary>
        public int throttleViolations_MessagesSent = -1;
        public int throttleViolations_SmtpOutBandwidth = -1;
        public int throttleViolations_BouncesReceived = -1;
        public int throttledMessages_MessagesSent = -1;
        public int throttledMessages_SmtpOutBandwidth = -1;
        public int throttledConnections_BouncesReceived = -1;

        /// <summary>
        /// The constructor sets only the key. Every statistic keeps its field initializer, which is
        /// the same state that Reset restores.
        /// </summary>
        public ServerStatsFrame(int year, int month, int slot)
        {
            this.year = year;
            this.month = month;
            this.slot = slot;
        }

        /// <summary>
        /// Reuse the ServerStatsFrame object and reset it's data.
        /// </summary>
        public void Reset(int year, int month, int slot)
        {
            // Reset must stay in step with the field list. A statistic declared above but left out
            // here would carry the previous slot's value into the new slot.
            this.year = year;
            this.month = month;
            this.slot = slot;

            // AveragedStat.Reset puts the sample count back to -1 and the sum to 0. AveragedValue
            // therefore reads 0 until the new slot receives samples.
            cpu.Reset();
            memory.Reset();
            nonPagedMemory.Reset();
            handles.Reset();
            processThreads.Reset();
            activeConnections.Reset();
            newConnections = -1;
            spoolCount.Reset();
            messagesIncoming = -1;
            messagesOutgoing = -1;
            smtpIn_Bandwidth = -1;
            smtpIn_ActiveConnections.Reset();
            smtpIn_NewConnections = -1;
            smtpIn_BlockedConnections = -1;
            smtpIn_BadCommands = -1;
            smtpIn_Terminations = -1;
            smtpOut_Bandwidth = -1;
            smtpOut_ActiveConnections.Reset();
            smtpOut_FailedConnections = -1;
            smtpOut_NewConnections = -1;
            smtpOut_Terminations = -1;
            smtpIn_NewConnections = -1;
            smtpIn_BlockedConnections = -1;
            smtpIn_BadCommands = -1;
            smtpIn_Terminations = -1;
            imap_Bandwidth = -1;
            imap_ActiveConnections.Reset();
            imap_NewConnections = -1;
            imap_BlockedConnections = -1;
            imap_BadCommands = -1;
            imap_Terminations = -1;
            pop_Bandwidth = -1;
            pop_ActiveConnections.Reset();
            pop_NewConnections = -1;
            pop_BlockedConnections = -1;
            pop_BadCommands = -1;
            pop_Terminations = -1;
            spamAssassin_ActiveConnections.Reset();
            spamAssassin_NewConnections = -1;
            spamAssassin_FailedConnections = -1;
            clamAv_ActiveConnections.Reset();
            clamAv_NewConnections = -1;
            clamAv_FailedConnections = -1;
            spamIn_Low = -1;
            spamIn_Medium = -1;
            spamIn_High = -1;
            spamIn_Total = -1;
            spamOut_Blocked = -1;
            greyListing_Allowed = -1;
            greyListing_Blocked = -1;
            greyListing_Total = -1;
            virusCount = -1;
            dosViolations = -1;
            harvestingViolations = -1;
            internalSpammerViolations = -1;
            blackListedConnections = -1;
            whiteListedConnections = -1;
            messageDataReceived = -1;
            messageDataSent = -1;
            // The per-priority counters and bandwidth fields return to -1, one field at a time, in
            // declaration order.
            priority10_MessagesSent = -1;
            priority1_MessagesSent = -1;
            priority2_MessagesSent = -1;
            priority3_MessagesSent = -1;
            priority4_MessagesSent = -1;
            priority5_MessagesSent = -1;
            priority6_MessagesSent = -1;
            priority7_MessagesSent = -1;
            priority8_MessagesSent = -1;
            priority9_MessagesSent = -1;
            priority10_SmtpOutBandwidth = -1;
            priority1_SmtpOutBandwidth = -1;
            priority2_SmtpOutBandwidth = -1;
            priority3_SmtpOutBandwidth = -1;
            priority4_SmtpOutBandwidth = -1;
            priority5_SmtpOutBandwidth = -1;
            priority6_SmtpOutBandwidth = -1;
            priority7_SmtpOutBandwidth = -1;
            priority8_SmtpOutBandwidth = -1;
            priority9_SmtpOutBandwidth = -1;
            // The throttle counters are the last group declared, so after these lines the frame
            // matches a freshly constructed one for the new key.
            throttleViolations_MessagesSent = -1;
            throttleViolations_SmtpOutBandwidth = -1;
            throttleViolations_BouncesReceived = -1;
            throttledMessages_MessagesSent = -1;
            throttledMessages_SmtpOutBandwidth = -1;
            throttledConnections_BouncesReceived = -1;
        }
    }
}
