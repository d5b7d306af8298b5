namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The special folders of a mailbox; each name has a global resource "@" + name holding its
	/// display text.
	/// </summary>
	public enum ZallaLioFolderName
	{
		Inbox,
		Drafts,
		SentItems,
		DeletedItems,
		JunkEmail
	}
}
