namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Fields an administrator can set in one bulk update across all hosted domains. The numbers
	/// are fixed explicitly because both ends of the remoting call exchange them, so add new fields
	/// after 77 and never renumber or reuse a value.
	/// </summary>
	public enum GlobalUpdateFieldType
	{
		MaxMailboxSize = 0,
		MaxMessageSize = 1,
		MaxRecipients = 2,
		MaxSize = 3,
		MaxAliases = 4,
		MaxLists = 5,
		MaxDomainAliases = 6,
		MaxUsers = 7,
		MaxIMUsers = 8,
		MaxPopRetrievalAccounts = 9,
		MaxImapRetrievalAccounts = 10,
		/// <summary>
		/// Each limit and its Enabled switch are separate members, so an update names each of them
		/// on its own.
		/// </summary>
		MaxMessagesSentPerHour = 11,
		MaxMessagesSentPerHourEnabled = 12,
		MaxSmtpOutBandwidthPerHour = 13,
		MaxSmtpOutBandwidthPerHourEnabled = 14,
		MaxBouncesReceivedPerHour = 15,
		MaxBouncesReceivedPerHourEnabled = 16,
		RestrictAutoResponses = 17,
		ShowSpamMenu = 18,
		ShowContentFilteringMenu = 19,
		ShowStatMenu = 20,
		ShowUserReports = 21,
		ShowDomainReports = 22,
		ShowDomainAliasMenu = 23,
		ShowListMenu = 24,
		ShowIMMenu = 25,
		ShowCalendar = 26,
		ShowContacts = 27,
		ShowTasks = 28,
		CaRestrictionLevel = 29,
		ShowNotes = 30,
		SyncML = 31,
		ServerIP = 32,
		SmtpPort = 33,
		ImapPort = 34,
		PopPort = 35,
		ListCommandAddress = 36,
		IsSmtpAuthenticationRequired = 37,
		AlternateSmtpPortEnabled = 38,
		AlternateSmtpPort = 39,
		LDAPPort = 40,
		LDAPDisallowOptOut = 41,
		SpamForwardOption = 42,
		SpamRelayOption = 43,
		MessagePriority = 44,
		MessagePriorityEnabled = 45,
		BypassGreylisting = 46,
		BypassForwardBlacklist = 47,
		EnableSharedCalendars = 48,
		EnableSharedFolders = 49,
		EnableSharedTasks = 50,
		EnableSharedContacts = 51,
		EnableSharedGAL = 52,
		EnablePopRetrieval = 53,
		EnableIMAPRetrieval = 54,
		EnableSharedNotes = 55,
		EnableEmailReports = 56,
		/// <summary>
		/// Each custom retry slot has three fields: priority, number and switch.
		/// </summary>
		EnableMailSigning = 57,
		AutoResponderPriority = 58,
		AutoResponderPriorityEnabled = 59,
		BouncePriority = 60,
		BouncePriorityEnabled = 61,
		EmailReportPriority = 62,
		EmailReportPriorityEnabled = 63,
		EventEmailPriority = 64,
		EventEmailPriorityEnabled = 65,
		CustomRetry1Priority = 66,
		CustomRetry1Number = 67,
		CustomRetry1PriorityEnabled = 68,
		CustomRetry2Priority = 69,
		CustomRetry2Number = 70,
		CustomRetry2PriorityEnabled = 71,
		MailingListPriority = 72,
		MailingListPriorityEnabled = 73,
		PrioritySizeThreshold = 74,
		SizeThresholdEnabled = 75,
		SizeThresholdPriority = 76,
		EnableDomainUserServiceControl = 77
	}
}
