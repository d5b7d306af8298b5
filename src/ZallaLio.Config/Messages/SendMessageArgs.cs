using System;

using ZallaLio.Config.SMTP;

namespace ZallaLio.Config.Messages
{
	// Used to get around the 5 param max in a single method call when trying to use a builder pattern.
	[Serializable]
	public class SendMessageArgs
	{
		public string requestingUsersAddress = "";
		public string senderAddress = "";
		/// <summary>
		/// An empty array rather than null means no recipients.
		/// </summary>
		public string[] recipients = new string[0];
		public string smtpAccountGuid = "";
		/// <summary>
		/// The copy kept in Sent Items is flagged for follow-up.
		/// </summary>
		public bool markForFollowUp;
	}
}
