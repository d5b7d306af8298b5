namespace ZallaLio.Config.AutoClean
{
	/// <summary>
	/// The auto cleaning types supported on mailboxes
	/// </summary>
	public enum AutoCleanType : int
	{
		/// <summary>
		/// Auto clean basedon size
		/// </summary>
		Size = 0,
		/// <summary>
		/// Auto clean based on date
		/// </summary>
		Date = 1
	}
}
