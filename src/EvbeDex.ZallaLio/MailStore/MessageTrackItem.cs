namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Tracks one recipient of a spooled message for the delivery statistics.
	/// </summary>
	public class MessageTrackItem
	{
		/// <summary>
		/// The sender and recipient.
		/// </summary>
		public MessageEndPoint endPoint;

		/// <summary>
		/// Set once the message was delivered to the recipient.
		/// </summary>
		public bool sent = false;

		/// <summary>
		/// Set once the delivery was counted in the statistics.
		/// </summary>
		public bool writtenToStats = false;

		public MessageTrackItem(string fromAddress, string recipientAddress)
		{
			endPoint = new MessageEndPoint(fromAddress, recipientAddress);
		}
	}
}
