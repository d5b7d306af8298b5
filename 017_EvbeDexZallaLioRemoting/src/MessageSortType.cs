namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Fields a message listing can be sorted by.
	/// </summary>
	public enum MessageSortType
	{
		Date,
		Size,
		Subject,
		From,
		To,
		InternalDate,
		/// <summary>No sort chosen: callers replace it with Date.</summary>
		None
	}
}
