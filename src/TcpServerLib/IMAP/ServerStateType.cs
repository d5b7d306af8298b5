namespace TcpServerLib.IMAP
{
	/// <summary>
	/// State of an IMAP session
	/// </summary>
	public enum ServerStateType
	{
		/// <summary>
		/// Not authenticated
		/// </summary>
		NonAuthenticated	= 0,

		/// <summary>
		/// Authenticated
		/// </summary>
		Authenticated		= 1,

		/// <summary>
		/// A mailbox is selected
		/// </summary>
		Selected			= 2,

		/// <summary>
		/// Logging out
		/// </summary>
		Logout				= 3
	}
}
