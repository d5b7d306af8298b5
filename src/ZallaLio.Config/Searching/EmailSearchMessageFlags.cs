namespace ZallaLio.Config.Searching
{
	/// <summary>
	/// The message flags a mailbox search can require set (true) or unset (false).
	/// </summary>
	public enum EmailSearchMessageFlags
	{
		Read,
		Answered,
		Forwarded,
		Flagged
	}
}
