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
		None,
		/// <summary>Whether the message has attachments; the service sorts it as Date.</summary>
		AttachmentString
	}
}
