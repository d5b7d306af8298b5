namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The kinds of data a statistics file holds. The values are stored in the file header, and 0
	/// marks a bad header entry.
	/// </summary>
	public enum StatisticDataType
	{
		BytesReceived = 1,
		BytesSent = 2,
		MessagesReceived = 3,
		MessagesSent = 4
	}
}
