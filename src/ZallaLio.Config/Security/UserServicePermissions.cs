using System;

namespace ZallaLio.Config.Security
{
	/// <summary>
	/// Options for User service permissions
	/// </summary>
	[Flags]
	public enum UserServicePermissions
	{
		/// <summary>
		/// Pop is allowed
		/// </summary>
		Pop = 1,
		/// <summary>
		/// Imap is allowed
		/// </summary>
		Imap = 2,
		/// <summary>
		/// Incoming SMTP is allowed
		/// </summary>
		IncomingSmtp = 4,
		/// <summary>
		/// Outgoing SMTP is allowed
		/// </summary>
		OutgoingSmtp = 8,
		/// <summary>
		/// Web mail is allowed
		/// </summary>
		WebMail = 16,
		/// <summary>
		/// Shortcut for All options
		/// </summary>
		All = Pop | Imap | IncomingSmtp | OutgoingSmtp | WebMail,
		/// <summary>
		/// ActiveSync is allowed
		/// </summary>
		ActiveSync = 32,
		/// <summary>
		/// Managing email aliases is allowed (domain admins always are)
		/// </summary>
		EmailAlias = 64
	}
}
