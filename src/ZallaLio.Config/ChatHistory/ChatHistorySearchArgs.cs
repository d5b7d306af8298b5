using System;

namespace ZallaLio.Config.ChatHistory
{
	/// <summary>
	/// What a chat history search looks for: the participants (From, To), the text and the UTC
	/// date range within the domain.
	/// </summary>
	[Serializable]
	public class ChatHistorySearchArgs
	{
		public DateTime StartDateUtc { get; set; }
		public DateTime EndDateUtc { get; set; }
		public string From { get; set; } = string.Empty;
		public string To { get; set; } = string.Empty;
		public string Text { get; set; } = string.Empty;
		public string Domain { get; set; } = string.Empty;
	}
}
