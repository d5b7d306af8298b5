using System;
using ZallaLio.Config.Security;

namespace ZallaLio.Common.Config.Security
{
	/// <summary>
	/// A user whose password breaks the password rules, and which ones.
	/// </summary>
	[Serializable]
	public class UsersOutOfPasswordCompliance
	{
		public string Username { get; set; }
		public string Domain { get; set; }
		public PasswordRequirementFlags RequirementFlags { get; set; }
		public string DisplayName { get; set; }
		public string Email { get { return Username + "@" + Domain; } }

		/// <summary>
		/// Whether the user's outgoing SMTP is blocked for it: the mail store has no such
		/// automatic block (PasswordSettings.enableAutoblockOutgoingSmtp is only carried), so "NA".
		/// </summary>
		public string AutoBlockSmtpStatus { get { return "NA"; } }
	}
}
