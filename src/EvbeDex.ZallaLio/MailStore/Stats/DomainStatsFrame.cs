/*
 * Accumulates per-domain counters for one period, identified by year, month and slot, which a
 * caller feeds through AddStat and can clear with Reset. Every counter starts at -1, which the
 * code treats as nothing recorded, so an untouched counter can be told apart from one whose events
 * summed to zero. AddStat picks the field by DomainStatType, then either replaces the -1 with the
 * first value or adds to the running total. Reset returns every counter and hasStats to their
 * initial state but keeps the period, so the same frame can collect a fresh batch for it.
 */
using System.Data.SQLite;
using System.Data.SqlClient;
using EvbeDex.Common.Data;
using EvbeDex.Common.Events;
using EvbeDex.Config;
using EvbeDex.Spam;

using EvbeDex.ZallaLio.MailStore.Spam1;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
	/// <summary>
	/// Callers read the totals straight from these public fields. AddStat and Reset change them
	/// without taking any lock.
	/// </summary>
	public class DomainStatsFrame
	{
		/// <summary>
		/// Becomes true once AddStat has run since construction or the last Reset, even when the
		/// type matched no counter, and goes back to false only in Reset.
		/// </summary>
		public bool hasStats = false;

		/// <summary>
		/// These identify the period the frame belongs to. Only the constructor sets them, and
		/// Reset leaves them as they are.
		/// </summary>
		public int year, month, slot;
		/// <summary>
		/// A value of -1 means nothing has been added yet. The first AddStat for a counter
		/// overwrites it instead of adding, so one call with 5 gives 5, not 4.
		/// </summary>
		public int messagesIncoming = -1;
		public int messagesOutgoing = -1;
		public int messagesFromTrustedSenders = -1;
		/// <summary>
		/// The bandwidth and data-size counters are long, so their totals can grow past the int
		/// range even though each addition is an int.
		/// </summary>
		public long smtpIn_Bandwidth = -1;
		public int smtpIn_NewConnections = -1;
		public int smtpIn_BlockedConnections = -1;
		public int smtpIn_BadCommands = -1;
		public int smtpIn_Terminations = -1;
		public long smtpOut_Bandwidth = -1;
		public int smtpOut_NewConnections = -1;
		public int smtpOut_FailedConnections = -1;
		public int smtpOut_Terminations = -1;
		public long imap_Bandwidth = -1;
		public int imap_NewConnections = -1;
		public int imap_BlockedConnections = -1;
		public int imap_BadCommands = -1;
		public int imap_Terminations = -1;
		public long pop_Bandwidth = -1;
		public int pop_NewConnections = -1;
		public int pop_BlockedConnections = -1;
		public int pop_BadCommands = -1;
		public int pop_Terminations = -1;
		public int spamIn_Low = -1;
		public int spamIn_Medium = -1;
		public int spamIn_High = -1;
		public int spamIn_Total = -1;
		public int spamOut_Blocked = -1;
		public int greyListing_Allowed = -1;
		public int greyListing_Blocked = -1;
		public int greyListing_Total = -1;
		public int virusCount = -1;
		public long messageDataReceived = -1;
		public long messageDataSent = -1;

		/// <summary>
		/// The throttle counters follow the same -1 convention as the others and are cleared by
		/// Reset along with them.
		/// </summary>
		public int throttleViolations_MessagesSent = -1;
		public int throttleViolations_SmtpOutBandwidth = -1;
		public int throttleViolations_BouncesReceived = -1;

		public int throttledMessages_MessagesSent = -1;
		public int throttledMessages_SmtpOutBandwidth = -1;
		public int throttledConnections_BouncesReceived = -1;

		/// <summary>
		/// Records only the period. Every counter keeps its -1 start value, and hasStats stays
		/// false until the first AddStat call.
		/// </summary>
		public DomainStatsFrame(int year, int month, int slot)
		{
			this.year = year;
			this.month = month;
			this.slot = slot;
		}

		/// <summary>
		/// Adds addValue to the counter chosen by type. Trace: smtpIn_NewConnections starts at -1,
		/// AddStat(SmtpIn_NewConnections, 3) sets it to 3, and a second call with 4 makes it 7.
		/// Adding 0 to an unset counter turns it from -1 into 0, so that counter now counts as
		/// recorded.
		/// </summary>
		public void AddStat(DomainStatType type, int addValue)
		{
			// This is set before the switch, so it turns true even for a type that falls through
			// to the default branch and changes no counter.
			hasStats = true;
			switch (type)
			{
				case DomainStatType.GreyListing_Blocked:
					greyListing_Blocked = (greyListing_Blocked == -1) ? addValue : greyListing_Blocked + addValue;
					break;
				case DomainStatType.GreyListing_Passed:
					// The GreyListing_Passed type is the only case that writes
					// greyListing_Allowed, even though the two names differ.
					greyListing_Allowed = (greyListing_Allowed == -1) ? addValue : greyListing_Allowed + addValue;
					break;
				case DomainStatType.GreyListing_Total:
					greyListing_Total = (greyListing_Total == -1) ? addValue : greyListing_Total + addValue;
					break;
				case DomainStatType.Imap_BadCommands:
					imap_BadCommands = (imap_BadCommands == -1) ? addValue : imap_BadCommands + addValue;
					break;
				case DomainStatType.Imap_Bandwidth:
					// For the long fields, addValue is widened to long before the sum, so a large
					// total does not wrap at the int limit.
					imap_Bandwidth = (imap_Bandwidth == -1) ? addValue : imap_Bandwidth + addValue;
					break;
				case DomainStatType.Imap_BlockedConnections:
					imap_BlockedConnections = (imap_BlockedConnections == -1) ? addValue : imap_BlockedConnections + addValue;
					break;
				case DomainStatType.Imap_NewConnections:
					imap_NewConnections = (imap_NewConnections == -1) ? addValue : imap_NewConnections + addValue;
					break;
				case DomainStatType.Imap_Terminations:
					imap_Terminations = (imap_Terminations == -1) ? addValue : imap_Terminations + addValue;
					break;
				case DomainStatType.MessageDataReceived:
					messageDataReceived = (messageDataReceived == -1) ? addValue : messageDataReceived + addValue;
					break;
				case DomainStatType.MessageDataSent:
					messageDataSent = (messageDataSent == -1) ? addValue : messageDataSent + addValue;
					break;
				case DomainStatType.MessagesIn:
					messagesIncoming = (messagesIncoming == -1) ? addValue : messagesIncoming + addValue;
					break;
				case DomainStatType.MessagesIn_FromTrustedSenders:
					messagesFromTrustedSenders = (messagesFromTrustedSenders == -1) ? addValue : messagesFromTrustedSenders + addValue;
					break;
				case DomainStatType.MessagesOut:
					messagesOutgoing = (messagesOutgoing == -1) ? addValue : messagesOutgoing + addValue;
					break;
				case DomainStatType.Pop_BadCommands:
					pop_BadCommands = (pop_BadCommands == -1) ? addValue : pop_BadCommands + addValue;
					break;
				case DomainStatType.Pop_Bandwidth:
					pop_Bandwidth = (pop_Bandwidth == -1) ? addValue : pop_Bandwidth + addValue;
					break;
				case DomainStatType.Pop_BlockedConnections:
					pop_BlockedConnections = (pop_BlockedConnections == -1) ? addValue : pop_BlockedConnections + addValue;
					break;
				case DomainStatType.Pop_NewConnections:
					pop_NewConnections = (pop_NewConnections == -1) ? addValue : pop_NewConnections + addValue;
					break;
				case DomainStatType.Pop_Terminations:
					pop_Terminations = (pop_Terminations == -1) ? addValue : pop_Terminations + addValue;
					break;
				case DomainStatType.SmtpIn_BadCommands:
					smtpIn_BadCommands = (smtpIn_BadCommands == -1) ? addValue : smtpIn_BadCommands + addValue;
					break;
				case DomainStatType.SmtpIn_Bandwidth:
					smtpIn_Bandwidth = (smtpIn_Bandwidth == -1) ? addValue : smtpIn_Bandwidth + addValue;
					break;
				case DomainStatType.SmtpIn_BlockedConnections:
					smtpIn_BlockedConnections = (smtpIn_BlockedConnections == -1) ? addValue : smtpIn_BlockedConnections + addValue;
					break;
				case DomainStatType.SmtpIn_NewConnections:
					smtpIn_NewConnections = (smtpIn_NewConnections == -1) ? addValue : smtpIn_NewConnections + addValue;
					break;
				case DomainStatType.SmtpIn_Terminations:
					smtpIn_Terminations = (smtpIn_Terminations == -1) ? addValue : smtpIn_Terminations + addValue;
					break;
				case DomainStatType.SmtpOut_Bandwidth:
					smtpOut_Bandwidth = (smtpOut_Bandwidth == -1) ? addValue : smtpOut_Bandwidth + addValue;
					break;
				case DomainStatType.SmtpOut_FailedConnections:
					smtpOut_FailedConnections = (smtpOut_FailedConnections == -1) ? addValue : smtpOut_FailedConnections + addValue;
					break;
				case DomainStatType.SmtpOut_NewConnections:
					smtpOut_NewConnections = (smtpOut_NewConnections == -1) ? addValue : smtpOut_NewConnections + addValue;
					break;
				case DomainStatType.SmtpOut_Terminations:
					smtpOut_Terminations = (smtpOut_Terminations == -1) ? addValue : smtpOut_Terminations + addValue;
					break;
				case DomainStatType.SpamIn_High:
					spamIn_High = (spamIn_High == -1) ? addValue : spamIn_High + addValue;
					break;
				case DomainStatType.SpamIn_Low:
					spamIn_Low = (spamIn_Low == -1) ? addValue : spamIn_Low + addValue;
					break;
				case DomainStatType.SpamIn_Medium:
					spamIn_Medium = (spamIn_Medium == -1) ? addValue : spamIn_Medium + addValue;
					break;
				case DomainStatType.SpamIn_Total:
					spamIn_Total = (spamIn_Total == -1) ? addValue : spamIn_Total + addValue;
					break;
				case DomainStatType.SpamOut_Blocked:
					spamOut_Blocked = (spamOut_Blocked == -1) ? addValue : spamOut_Blocked + addValue;
					break;
				case DomainStatType.ThrottledConnections_BouncesReceived:
					// The three throttled-count fields are int, so a cast here leaves the value as
					// it is.
					throttledConnections_BouncesReceived = (throttledConnections_BouncesReceived == -1) ? (int)addValue : throttledConnections_BouncesReceived + (int)addValue;
					break;
				case DomainStatType.ThrottledMessages_MessagesSent:
					throttledMessages_MessagesSent = (throttledMessages_MessagesSent == -1) ? (int)addValue : throttledMessages_MessagesSent + (int)addValue;
					break;
				case DomainStatType.ThrottledMessages_SmtpOutBandwidth:
					throttledMessages_SmtpOutBandwidth = (throttledMessages_SmtpOutBandwidth == -1) ? (int)addValue : throttledMessages_SmtpOutBandwidth + (int)addValue;
					break;
				case DomainStatType.ThrottleViolations_BouncesReceived:
					throttleViolations_BouncesReceived = (throttleViolations_BouncesReceived == -1) ? addValue : throttleViolations_BouncesReceived + addValue;
					break;
				case DomainStatType.ThrottleViolations_MessagesSent:
					throttleViolations_MessagesSent = (throttleViolations_MessagesSent == -1) ? addValue : throttleViolations_MessagesSent + addValue;
					break;
				case DomainStatType.ThrottleViolations_SmtpOutBandwidth:
					throttleViolations_SmtpOutBandwidth = (throttleViolations_SmtpOutBandwidth == -1) ? addValue : throttleViolations_SmtpOutBandwidth + addValue;
					break;
				case DomainStatType.VirusCount:
					virusCount = (virusCount == -1) ? addValue : virusCount + addValue;
					break;
				// Types without a case of their own change no counter, but they still leave
				// hasStats set to true.
				default:
					break;
			}
		}

		/// <summary>
		/// Clears all accumulated data for reuse of the frame. The period fields stay, so the next
		/// batch of AddStat calls is counted against the same year, month and slot.
		/// </summary>
		public void Reset()
		{
			// Together with the lines below, this restores exactly the state that the field
			// initialisers give a new frame.
			hasStats = false;

			messagesIncoming = -1;
			messagesOutgoing = -1;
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
			messageDataReceived = -1;
			messageDataSent = -1;

			throttleViolations_MessagesSent = -1;
			throttleViolations_SmtpOutBandwidth = -1;
			throttleViolations_BouncesReceived = -1;

			throttledMessages_MessagesSent = -1;
			throttledMessages_SmtpOutBandwidth = -1;
			throttledConnections_BouncesReceived = -1;
		}
	}
}
