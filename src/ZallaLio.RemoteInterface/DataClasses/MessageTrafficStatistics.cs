using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Summary description for MessageTrafficStatistics.
	/// </summary>
	[Serializable()]
	public class MessageTrafficStatistics
	{
		#region Members
		
		// Virus count statistics
		/// <summary>
		/// How many viruses detected within the last 5 minutes
		/// </summary>
		public uint
			virusCount_Last5Minutes = 0;
		/// <summary>
		/// How many viruses detected within the last hour
		/// </summary>
		public uint
			virusCount_LastHour = 0;
		/// <summary>
		/// How many viruses detected within the last 24 hours
		/// </summary>
		public uint
			virusCount_Last24Hours = 0;
		/// <summary>
		/// How many viruses detected in total since the last server restart
		/// </summary>
		public UInt64
			virusCount_SinceLastStart = 0;

		// Low spam count statistics
		/// <summary>
		/// How many mesages classified with a low amount of spam we detected  within the last 5 minutes
		/// </summary>
		public uint
			spamLowCount_Last5Minutes = 0;
		/// <summary>
		/// How many mesages classified with a low amount of spam we detected  within the last hour
		/// </summary>
		public uint
			spamLowCount_LastHour = 0;
		/// <summary>
		/// How many mesages classified with a low amount of spam we detected  within the last 24 hours
		/// </summary>
		public uint
			spamLowCount_Last24Hours = 0;
		/// <summary>
		/// How many mesages classified with a low amount of spam we detected  in total since the last server restart
		/// </summary>
		public UInt64
			spamLowCount_SinceLastStart = 0;

		// Med spam count statistics
		/// <summary>
		/// How many mesages classified with a medium amount of spam we detected  within the last 5 minutes
		/// </summary>
		public uint
			spamMedCount_Last5Minutes = 0;
		/// <summary>
		/// How many mesages classified with a medium amount of spam we detected  within the last hour
		/// </summary>
		public uint
			spamMedCount_LastHour = 0;
		/// <summary>
		/// How many mesages classified with a medium amount of spam we detected  within the last 24 hours
		/// </summary>
		public uint
			spamMedCount_Last24Hours = 0;
		/// <summary>
		/// How many mesages classified with a medium amount of spam we detected  in total since the last server restart
		/// </summary>
		public UInt64
			spamMedCount_SinceLastStart = 0;

		// High spam count statistics
		/// <summary>
		/// How many mesages classified with a high amount of spam we detected  within the last 5 minutes
		/// </summary>
		public uint
			spamHighCount_Last5Minutes = 0;
		/// <summary>
		/// How many mesages classified with a high amount of spam we detected  within the last hour
		/// </summary>
		public uint
			spamHighCount_LastHour = 0;
		/// <summary>
		/// How many mesages classified with a high amount of spam we detected  within the last 24 hours
		/// </summary>
		public uint
			spamHighCount_Last24Hours = 0;
		/// <summary>
		/// How many mesages classified with a high amount of spam we detected  in total since the last server restart
		/// </summary>
		public UInt64
			spamHighCount_SinceLastStart = 0;

		/// <summary>
		/// How many spam messages we detected within the last 5 minutes
		/// </summary>
		public uint
			spamCount_Last5Minutes = 0;
		/// <summary>
		/// How many spam messages we detected within the last hour
		/// </summary>
		public uint
			spamCount_LastHour = 0;
		/// <summary>
		/// How many spam messages we detected within the last 24 hours
		/// </summary>
		public uint
			spamCount_Last24Hours = 0;
		/// <summary>
		/// How many spam messages we detected in total since the last server restart
		/// </summary>
		public UInt64
			spamCount_SinceLastStart = 0;



		/// <summary>
		/// How many outgoing messages were processed within the last 5 minutes
		/// </summary>
		public uint
			outgoing_Last5Minutes = 0;
		/// <summary>
		/// How many outgoing messages were processed within the last hour
		/// </summary>
		public uint
			outgoing_LastHour = 0;
		/// <summary>
		/// How many outgoing messages were processed within the last 24 hours
		/// </summary>
		public uint
			outgoing_Last24Hours = 0;
		/// <summary>
		/// How many outgoing messages were processed in total since the last server restart
		/// </summary>
		public UInt64
			outgoing_SinceLastStart = 0;

		/// <summary>
		/// How many incoming messages were processed within the last 5 minutes
		/// </summary>
		public uint
			incoming_Last5Minutes = 0;
		/// <summary>
		/// How many incoming messages were processed within the last hour
		/// </summary>
		public uint
			incoming_LastHour = 0;
		/// <summary>
		/// How many incoming messages were processed within the last 24 hours
		/// </summary>
		public uint
			incoming_Last24Hours = 0;
		/// <summary>
		/// How many incoming messages were processed in total since the last server restart
		/// </summary>
		public UInt64
			incoming_SinceLastStart = 0;

		/// <summary>
		/// How many connections were blocked within the last 5 minutes
		/// </summary>
		public uint
			greylistingBlocked_Last5Minutes = 0;
		/// <summary>
		/// How many connections were blocked within the last hour
		/// </summary>
		public uint
			greylistingBlocked_LastHour = 0;
		/// <summary>
		/// How many connections were blocked within the last 24 hours
		/// </summary>
		public uint
			greylistingBlocked_Last24Hours = 0;
		/// <summary>
		/// How many connections were blocked in total since the last server restart
		/// </summary>
		public UInt64
			greylistingBlocked_SinceLastStart = 0;

		/// <summary>
		/// How many connections were allowed within the last 5 minutes
		/// </summary>
		public uint
			greylistingAllowed_Last5Minutes = 0;
		/// <summary>
		/// How many connections were allowed within the last hour
		/// </summary>
		public uint
			greylistingAllowed_LastHour = 0;
		/// <summary>
		/// How many connections were allowed within the last 24 hours
		/// </summary>
		public uint
			greylistingAllowed_Last24Hours = 0;
		/// <summary>
		/// How many connections were allowed in total since the last server restart
		/// </summary>
		public UInt64
			greylistingAllowed_SinceLastStart = 0;

		/// <summary>
		/// How many total messages were delivered in the last 5 minutes
		/// </summary>
		public uint
			deliveryCount_Last5Minutes = 0;
		/// <summary>
		/// How many total messages were delivered in the last hour
		/// </summary>
		public uint
			deliveryCount_LastHour = 0;
		/// <summary>
		/// How many total messages were delivered in the last 24 hours
		/// </summary>
		public uint
			deliveryCount_Last24Hours = 0;
		/// <summary>
		/// How many total messages were delivered since the last service restart
		/// </summary>
		public UInt64
			deliveryCount_SinceLastStart = 0;

		/// <summary>
		/// How many remote messages were delivered in the last 5 minutes
		/// </summary>
		public uint
			remoteDeliveryCount_Last5Minutes = 0;
		/// <summary>
		/// How many remote messages were delivered in the last hour
		/// </summary>
		public uint
			remoteDeliveryCount_LastHour = 0;
		/// <summary>
		/// How many remote messages were delivered in the last 24 hours
		/// </summary>
		public uint
			remoteDeliveryCount_Last24Hours = 0;
		/// <summary>
		/// How many remote messages were delivered since the last service restart
		/// </summary>
		public UInt64
			remoteDeliveryCount_SinceLastStart = 0;

		/// <summary>
		/// How many local messages were delivered in the last 5 minutes
		/// </summary>
		public uint
			localDeliveryCount_Last5Minutes = 0;
		/// <summary>
		/// How many local messages were delivered in the last hour
		/// </summary>
		public uint
			localDeliveryCount_LastHour = 0;
		/// <summary>
		/// How many local messages were delivered in the last 24 hours
		/// </summary>
		public uint
			localDeliveryCount_Last24Hours = 0;
		/// <summary>
		/// How many local messages were delivered since the last service restart
		/// </summary>
		public UInt64
			localDeliveryCount_SinceLastStart = 0;
		
		/// <summary>
		/// The time the service was last started
		/// </summary>
		public DateTime lastServiceStart = DateTime.Now;
		#endregion

		public uint VirusCountLast5Minutes { get { return virusCount_Last5Minutes; } }
		public uint VirusCountLastHour { get { return virusCount_LastHour; } }
		public uint VirusCountLast24Hours { get { return virusCount_Last24Hours; } }
		public UInt64 VirusCountSinceLastStart { get { return virusCount_SinceLastStart; } }
		public uint SpamLowCountLast5Minutes { get { return spamLowCount_Last5Minutes; } }
		public uint SpamLowCountLastHour { get { return spamLowCount_LastHour; } }
		public uint SpamLowCountLast24Hours { get { return spamLowCount_Last24Hours; } }
		public UInt64 SpamLowCountSinceLastStart { get { return spamLowCount_SinceLastStart; } }
		public uint SpamMedCountLast5Minutes { get { return spamMedCount_Last5Minutes; } }
		public uint SpamMedCountLastHour { get { return spamMedCount_LastHour; } }
		public uint SpamMedCountLast24Hours { get { return spamMedCount_Last24Hours; } }
		public UInt64 SpamMedCountSinceLastStart { get { return spamMedCount_SinceLastStart; } }
		public uint SpamHighCountLast5Minutes { get { return spamHighCount_Last5Minutes; } }
		public uint SpamHighCountLastHour { get { return spamHighCount_LastHour; } }
		public uint SpamHighCountLast24Hours { get { return spamHighCount_Last24Hours; } }
		public UInt64 SpamHighCountSinceLastStart { get { return spamHighCount_SinceLastStart; } }
		public uint OutgoingLast5Minutes { get { return outgoing_Last5Minutes; } }
		public uint OutgoingLastHour { get { return outgoing_LastHour; } }
		public uint OutgoingLast24Hours { get { return outgoing_Last24Hours; } }
		public UInt64 OutgoingSinceLastStart { get { return outgoing_SinceLastStart; } }
		public uint IncomingLast5Minutes { get { return incoming_Last5Minutes; } }
		public uint IncomingLastHour { get { return incoming_LastHour; } }
		public uint IncomingLast24Hours { get { return incoming_Last24Hours; } }
		public UInt64 IncomingSinceLastStart { get { return incoming_SinceLastStart; } }
		public uint GreylistingBlockedLast5Minutes { get { return greylistingBlocked_Last5Minutes; } }
		public uint GreylistingBlockedLastHour { get { return greylistingBlocked_LastHour; } }
		public uint GreylistingBlockedLast24Hours { get { return greylistingBlocked_Last24Hours; } }
		public UInt64 GreylistingBlockedSinceLastStart { get { return greylistingBlocked_SinceLastStart; } }
		public uint GreylistingAllowedLast5Minutes { get { return greylistingAllowed_Last5Minutes; } }
		public uint GreylistingAllowedLastHour { get { return greylistingAllowed_LastHour; } }
		public uint GreylistingAllowedLast24Hours { get { return greylistingAllowed_Last24Hours; } }
		public UInt64 GreylistingAllowedSinceLastStart { get { return greylistingAllowed_SinceLastStart; } }
		public uint DeliveryCountLast5Minutes { get { return deliveryCount_Last5Minutes; } }
		public uint DeliveryCountLastHour { get { return deliveryCount_LastHour; } }
		public uint DeliveryCountLast24Hours { get { return deliveryCount_Last24Hours; } }
		public UInt64 DeliveryCountSinceLastStart { get { return deliveryCount_SinceLastStart; } }
		public uint RemoteDeliveryCountLast5Minutes { get { return remoteDeliveryCount_Last5Minutes; } }
		public uint RemoteDeliveryCountLastHour { get { return remoteDeliveryCount_LastHour; } }
		public uint RemoteDeliveryCountLast24Hours { get { return remoteDeliveryCount_Last24Hours; } }
		public UInt64 RemoteDeliveryCountSinceLastStart { get { return remoteDeliveryCount_SinceLastStart; } }
		public uint LocalDeliveryCountLast5Minutes { get { return localDeliveryCount_Last5Minutes; } }
		public uint LocalDeliveryCountLastHour { get { return localDeliveryCount_LastHour; } }
		public uint LocalDeliveryCountLast24Hours { get { return localDeliveryCount_Last24Hours; } }
		public UInt64 LocalDeliveryCountSinceLastStart { get { return localDeliveryCount_SinceLastStart; } }
	}
}
