namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A message the store asks the delivery engine to send, such as a reminder.
	/// </summary>
	public class NewMessageEventArg
	{
		public string to;
		public string from;
		public string subject;
		public string body;

		/// <summary>
		/// True if body is HTML; otherwise it is plain text.
		/// </summary>
		public bool isHtml = false;

		public NewMessageEventArg(string to, string from, string subject, string body)
		{
			this.to = to;
			this.from = from;
			this.subject = subject;
			this.body = body;
		}
	}
}
