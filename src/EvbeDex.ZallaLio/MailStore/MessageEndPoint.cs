namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The sender and recipient addresses of a delivery; toLow is the recipient in lower case for
	/// comparisons.
	/// </summary>
	public class MessageEndPoint
	{
		public string from;
		public string to;
		public string toLow;

		public MessageEndPoint(string from, string to)
		{
			this.from = from;
			this.to = to;
			this.toLow = to.ToLowerInvariant();
		}
	}
}
