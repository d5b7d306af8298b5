namespace TcpServerLib.IMAP
{
	/// <summary>
	/// Reply status of an IMAP command
	/// </summary>
	public enum CommandReplyType
	{
		/// <summary>
		/// Command completed successfully
		/// </summary>
		OK		= 0,

		/// <summary>
		/// Command failed
		/// </summary>
		NO		= 1,

		/// <summary>
		/// Command was not recognized or badly formed
		/// </summary>
		BAD		= 2
	}
}
