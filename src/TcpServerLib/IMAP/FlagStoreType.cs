namespace TcpServerLib.IMAP
{
	/// <summary>
	/// How message flags are stored
	/// </summary>
	public enum FlagStoreType
	{
		/// <summary>
		/// Replace the existing flags
		/// </summary>
		Replace		= 0,

		/// <summary>
		/// Add to the existing flags
		/// </summary>
		Add			= 1,

		/// <summary>
		/// Remove from the existing flags
		/// </summary>
		Remove		= 2
	}
}
