namespace EvbeDex.ZallaLio.Remoting
{
	#region MailboxSearchType

	/// <summary>
	/// Members take implicit values from zero in declaration order, so From is 0 and To is 8.
	/// Inserting or reordering members changes those numbers, which breaks any client or server
	/// that exchanges a search type as its integer value; append new members at the end.
	/// </summary>
	public enum MailboxSearchType
	{
		/// <summary>
		/// Search by "From" where available, returns all messages that contain a From Header
		/// that contains the given term.
		/// </summary>
		From,
		/// <summary>
		/// Search by "Subject" where available, returns all messages that contain a Subject
		/// Header that contains to the given term.
		/// </summary>
		Subject,
		/// <summary>
		/// Search by messages that are newer than the given MM/dd/yyyy formatted date.
		/// </summary>
		GreaterThanDate,
		/// <summary>
		/// Search by messages that are older than the given MM/dd/yyyy formatted date.
		/// </summary>
		LessThanDate,
		/// <summary>
		/// Search by messages that were received on the given MM/dd/yyyy formatted date.
		/// </summary>
		OnDate,
		/// <summary>
		/// Search by messages that are larger than the given number.
		/// </summary>
		GreaterThanSize,
		/// <summary>
		/// Search by messages that are smaller than the given number.
		/// </summary>
		LessThanSize,
		/// <summary>
		/// Search by messages' body (actual content) contains.
		/// </summary>
		Body,
		/// <summary>
		/// Searches messages' To, Cc, and Bcc headers.
		/// </summary>
		To,
	}

	#endregion
}
