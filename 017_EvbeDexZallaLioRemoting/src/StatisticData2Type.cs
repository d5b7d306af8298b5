using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Values are explicit and kept stable as identifiers for stored statistics; new types take the
	/// next free number, currently 163.
	/// </summary>
	public enum StatisticData2Type
	{
		CPU				= 0,
		Memory			= 1,
		ProcessThreads	= 2,
		
		ActiveConnections = 3,
		NewConnections = 4,
		
		SpoolCount = 5,
		
		MessagesIn = 6,
		MessagesOut = 7,

		SmtpIn_Bandwidth			= 8,
		SmtpIn_ActiveConnections	= 9,
		SmtpIn_NewConnections		= 10,
		SmtpIn_BlockedConnections	= 11,
		SmtpIn_BadCommands			= 12,
		SmtpIn_Terminations			= 13,
		
		SmtpOut_Bandwidth 			= 14,
		SmtpOut_ActiveConnections	= 15,
		SmtpOut_FailedConnections	= 16,
		SmtpOut_NewConnections		= 17,
		/// <summary>
		/// SpamIn_Total uses 18 amid the outgoing group; its number must not change to tidy the
		/// order.
		/// </summary>
		SpamIn_Total				= 18,
		SmtpOut_BadCommands			= 19,
		SmtpOut_Terminations		= 20,

		Imap_Bandwidth				= 21,
		Imap_ActiveConnections		= 22,
		Imap_NewConnections			= 23,
		Imap_BlockedConnections		= 24,
		Imap_BadCommands			= 25,
		Imap_Terminations			= 26,

		Pop_Bandwidth				= 27,
		Pop_ActiveConnections		= 28,
		Pop_NewConnections			= 29,
		Pop_BlockedConnections		= 30,
		Pop_BadCommands				= 31,
		Pop_Terminations			= 32,

		SpamAssassin_ActiveConnections	= 33,
		SpamAssassin_NewConnections		= 34,
		SpamAssassin_FailedConnections	= 35,

		ClamAv_ActiveConnections		= 36,
		ClamAv_NewConnections			= 37,
		ClamAv_FailedConnections		= 38,
		
		SpamIn_Low						= 39,
		SpamIn_Medium					= 40,
		SpamIn_High						= 41,
		SpamOut_Blocked					= 42,
		
		GreyListing_Passed				= 43,
		GreyListing_Blocked				= 44,
		
		VirusCount						= 45,
		
		DosViolations					= 46,
		HarvestingViolations			= 47,
		InternalSpammerViolations		= 48,
		BlackListedConnections			= 49,
		WhiteListedConnections			= 50,
		
		GreyListing_Total				= 51,
		
		MessageDataReceived				= 52,
		MessageDataSent					= 53,

		//Priority queue allocation stats

		Priority10_MessagesSent			= 54,
		Priority1_MessagesSent			= 55,
		Priority2_MessagesSent			= 56,
		Priority3_MessagesSent			= 57,
		Priority4_MessagesSent			= 58,
		Priority5_MessagesSent			= 59,
		Priority6_MessagesSent			= 60,
		Priority7_MessagesSent			= 61,
		Priority8_MessagesSent			= 62,
		Priority9_MessagesSent			= 63,
		
		Priority10_SmtpOutBandwidth		= 64,
		Priority1_SmtpOutBandwidth		= 65,
		Priority2_SmtpOutBandwidth		= 66,
		Priority3_SmtpOutBandwidth		= 67,
		Priority4_SmtpOutBandwidth		= 68,
		Priority5_SmtpOutBandwidth		= 69,
		Priority6_SmtpOutBandwidth		= 70,
		Priority7_SmtpOutBandwidth		= 71,
		Priority8_SmtpOutBandwidth		= 72,
		Priority9_SmtpOutBandwidth		= 73,

		//Throttling
		ThrottleViolations_MessagesSent			= 74,
		ThrottleViolations_SmtpOutBandwidth		= 75,
		ThrottleViolations_BouncesReceived		= 76,
		ThrottledMessages_MessagesSent			= 77,
		ThrottledMessages_SmtpOutBandwidth		= 78,
		ThrottledConnections_BouncesReceived	= 79,
		
		/// <summary>
		/// Process counters were added after the others and must keep 80 and 81.
		/// </summary>
		NonpagedMemory	= 80,
		Handles			= 81,

		// Types of the report console's system trends
		ConnectionsTotal = 82,
		ConnectionsIMAP = 83,
		ConnectionsIMAPSecure = 84,
		ConnectionsPOPSecure = 85,
		ConnectionsPOP = 86,
		ConnectionsSMTP = 87,
		ConnectionsHTTP = 88,
		MessagesAccepted = 89,
		MessagesSent = 90,
		MessagesDelivered = 91,
		MessagesBlocked = 92,
		MessageSizeIn = 93,
		MessageSizeOut = 94,
		ThrottledMessagesSentSMTP = 95,
		ThrottledConnectionsViolatedSMTP = 96,
		ThrottledMessagesViolationSMTP = 97,
		ThrottleViolationsDomain = 98,
		ThrottleViolationsIP = 99,
		ThrottleViolationsUser = 100,
		Priority0BCONN = 101,
		Priority1BCONN = 102,
		Priority2BCONN = 103,
		Priority3BCONN = 104,
		Priority4BCONN = 105,
		Priority5BCONN = 106,
		Priority6BCONN = 107,
		Priority7BCONN = 108,
		Priority8BCONN = 109,
		PriorityUserBCONN = 110,
		Priority0CONN = 111,
		Priority1CONN = 112,
		Priority2CONN = 113,
		Priority3CONN = 114,
		Priority4CONN = 115,
		Priority5CONN = 116,
		Priority6CONN = 117,
		Priority7CONN = 118,
		Priority8CONN = 119,
		PriorityUserCONN = 120,
		IncomingConnections = 121,
		IncomingSessions = 122,
		IncomingSessionsActiveMax = 123,
		IncomingSessionsMax = 124,
		ConnectionsRejectedPerSecondInbound = 125,
		NumberOfProcessingErrors = 126,
		OutgoingSessions = 127,
		OutgoingSessionsActiveMax = 128,
		OutgoingSessionsMax = 129,
		OutgoingSessionFailures = 130,
		NumberOfEmailsDelayed = 131,
		POPConnections = 132,
		POPSessions = 133,
		POPSessionsActiveMax = 134,
		POPSessionsMax = 135,
		POPConnectionsRejected = 136,
		POPProcessingErrors = 137,
		IMAPConnections = 138,
		IMAPSessions = 139,
		IMAPSessionsActiveMax = 140,
		IMAPSessionsMax = 141,
		IMAPConnectionsRejected = 142,
		IMAPProcessingErrors = 143,
		SpamAssassinTime = 144,
		SpamAssassinHitRate = 145,
		SpamAssassinTotalTime = 146,
		OutgoingSessionAttempts = 147,
		ClamAVTime = 148,
		ClamAVHitRate = 149,
		ClamAVTotalTime = 150,
		SpamAssassinScoreLow = 151,
		SpamAssassinScoreMedium = 152,
		SpamAssassinScoreHigh = 153,
		GreylistingDelayed = 154,
		GreylistingPassed = 155,
		GreylistingSaved = 156,
		VirusCaughtClamAV = 157,
		IDSHits = 158,
		IDSMessagesBlocked = 159,
		IDSRulesTriggered = 160,
		MessagesBlacklisted = 161,
		MessagesWhitelisted = 162
	}
	
	/// <summary>
	/// Sampling intervals with explicit values from 0 for TenMinutes to 7 for Quarterly, then the quarter-hour, quarter-day and half-day steps.
	/// </summary>
	public enum StatisticData2Step
	{
		TenMinutes		= 0,
		Hourly			= 1,
		TwoHours		= 2,
		EightHours		= 3,
		Daily			= 4,
		Weekly			= 5,
		Monthly			= 6,
		Quarterly		= 7,
		QuarterHour		= 8,
		QuarterDay		= 9,
		HalfDay			= 10
	}
}
