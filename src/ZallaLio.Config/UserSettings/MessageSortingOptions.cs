namespace ZallaLio.Config.UserSettings
{
	/// <summary>
	/// Possible message sorting options
	/// </summary>
	public enum MessageSortingOptions : int
	{
		/// <summary>
		/// Sorting by From
		/// </summary>
		From = 0,
		/// <summary>
		/// Sorting by subject
		/// </summary>
		Subject = 1,
		/// <summary>
		/// Sorting by date
		/// </summary>
		Date = 2,
		/// <summary>
		/// Sorting by size
		/// </summary>
		Size = 3,
		/// <summary>
		/// Sorting by internal date
		/// </summary>
		InternalDate = 4
	}

}
