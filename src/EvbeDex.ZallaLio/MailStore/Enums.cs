namespace EvbeDex.ZallaLio.MailStore {

	#region UserGroupType Enum

	/// <summary>
	/// Enumeration designating user group types.
	/// </summary>
	public enum UserGroupType {
		/// <summary>
		/// Denotes all users regardless of access level.
		/// </summary>
		Everyone,

		/// <summary>
		/// Denotes administrative users with permissions to edit settings,
		/// reports, etc.
		/// </summary>
		Administrator,

		/// <summary>
		/// Denotes users with a custom set of administrative permissions.
		/// </summary>
		Custom
	}

	#endregion

	#region ServerType Enum

	/// <summary>
	/// Enumeration designating mail server types.
	/// </summary>
	public enum ServerType {
		/// <summary>
		/// Denotes an SMTP server.
		/// </summary>
		Smtp,

		/// <summary>
		/// Denotes a POP3 server.
		/// </summary>
		Pop,

		/// <summary>
		/// Denotes an IMAP4 server.
		/// </summary>
		Imap,

		/// <summary>
		/// Denotes an LDAP server.
		/// </summary>
		Ldap
	}

	#endregion

	#region ThrottleType Enum

	/// <summary>
	/// Enumeration designating throttle types.
	/// </summary>
	public enum ThrottleType {
		/// <summary>
		/// Denotes a throttle on the number of messages that can be sent per 
		/// hour.
		/// </summary>
		MessagesOut,

		/// <summary>
		/// Denotes a throttle on the number of bytes of data that can be 
		/// transfered per hour.
		/// </summary>
		Bandwidth,

        /// <summary>
        /// Denotes a throttle on the number of undelivered messages can be sent per
        /// hour.
        /// </summary>
        BouncesReceived,
	}

	#endregion

	#region ThrottleLevel Enum

	/// <summary>
	/// Enumeration designating throttle levels.
	/// </summary>
	public enum ThrottleLevel {
		/// <summary>
		/// Denotes a throttle that effects the entire system.
		/// </summary>
		System,

		/// <summary>
		/// Denotes a throttle that effects an entire domain.
		/// </summary>
		Domain,

		/// <summary>
		/// Denotes a throttle that effects a single user.
		/// </summary>
		User
	}
	#endregion

	#region AccountType Enum

	/// <summary>
	/// Enumeration designating account types.
	/// </summary>
	public enum AccountType {
		/// <summary>
		/// Denotes a user account.
		/// </summary>
		User,

		/// <summary>
		/// Denotes an alias account.
		/// </summary>
		Alias,

		/// <summary>
		/// Denotes a list account.
		/// </summary>
		List
	}

	#endregion

	#region MailboxAccessReplyType

	/// <summary>
	/// Enumeration designating reply types to mailbox access requests.
	/// </summary>
	public enum MailboxAccessReplyType {
		/// <summary>
		/// Denotes that the request was accepted, and mailbox access has
		/// been obtained.
		/// </summary>
		Accessed,

		/// <summary>
		/// Denotes that the request failed because the mailbox was locked.
		/// </summary>
		Locked,

		/// <summary>
		/// Denotes that the requested mailbox was not found.
		/// </summary>
		NotFound,

		/// <summary>
		/// Denotes that the request is granted and access is allowed.
		/// </summary>
		OK
	}

	#endregion

	#region MailboxUpdateType Enum

	/// <summary>
	/// Enumeration designating types of mailbox update messages.
	/// </summary>
	public enum MailboxUpdateType {
		/// <summary>
		/// Denotes a mailbox update message telling of deleted messages.
		/// </summary>
		MessagesDeleted,

		/// <summary>
		/// Denotes a mailbox update message telling of new messages.
		/// </summary>
		MessagesAdded

	}

	#endregion

	#region MailboxAccessType Enum

	/// <summary>
	/// Enumeration designating the levels of mailbox access.
	/// </summary>
	public enum MailboxAccessType {
		/// <summary>
		/// Denotes that the mailbox is accessed exclusively and updates are
		/// not possible.
		/// </summary>
		Exclusive,

		/// <summary>
		/// Denotes that the mailbox is accessed in a shared state and updates
		/// are possible.
		/// </summary>
		Shared,

		/// <summary>
		/// Denotes no access to the mailbox.
		/// </summary>
		None
	}

	#endregion

	#region IPAccess Enum

	/// <summary>
	/// Enumeration designating IP access control list types.
	/// </summary>
	public enum IPAccessType {
		/// <summary>
		/// Denotes a black listing where IP addresses are usually allowed
		/// to connect, but black listed entries are denied.
		/// </summary>
		BlackList,

		/// <summary>
		/// Denotes a white listing where IP addresses are denied by default,
		/// but white listed entries are granted.
		/// </summary>
		WhiteList
	}

	#endregion

	#region IntrusionDetectionType Enum

	/// <summary>
	/// Enumeration designating intrusion detection types.
	/// </summary>
	public enum IntrusionDetectionType {
		/// <summary>
		/// Denotes a denial of service attempt.
		/// </summary>
		DenialOfService,

		/// <summary>
		/// Denotes an email harvesting attempt.
		/// </summary>
		EmailHarvesting,

		/// <summary>
		/// Denotes an internal spammer.
		/// </summary>
		InternalSpammer
	}

	#endregion

	#region New Message Processor Enums

	/// <summary>
	/// Enumeration designating note types.
	/// </summary>
	public enum NoteType {
		/// <summary>
		/// Denotes a textual note.
		/// </summary>
		Text
	}

	#endregion

    #region KillListComparisonType Enum
    /// <summary>
    /// Enumeration designating kill list comparison types.
    /// </summary>
    public enum KillListComparisonType
    {
        /// <summary>
        /// Begins with comparison
        /// </summary>
        BeginsWith,

        /// <summary>
        /// Ends with comparison
        /// </summary>
        EndsWith,

        /// <summary>
        /// Equality comparison
        /// </summary>
        Equals
    }
    #endregion
}
