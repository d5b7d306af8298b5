namespace ZallaLio.Config
{
	/// <summary>
	/// MailboxImportStatusType object
	/// </summary>
	public enum MailboxImportStatusType: int
	{
		/// <summary>
		/// Exchange
		/// </summary>
		Exchange = 0,
		/// <summary>
		/// Imap
		/// </summary>
		Imap = 1,
		/// <summary>
		/// Pop
		/// </summary>
		Pop = 2
	}
}
