namespace TcpServerLib.IMAP
{
	/// <summary>
	/// Information about a selected mailbox
	/// </summary>
	public struct MailboxInfo
	{
		/// <summary>
		/// The counts describe the selected mailbox. The flag lists and UID validity are held as
		/// strings.
		/// </summary>
		public int numExists;
		public int numRecent;
		public int firstUnseen;
		public string flagsStr;
		public string permanentFlagsStr;
		public string uidValidityStr;
	}
}
