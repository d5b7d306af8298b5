using System;

namespace ZallaLio.Config.ChatHistory
{
	/// <summary>
	/// One found chat log of a chat history search: its two users, when it was held, how many
	/// lines it has and its size as shown.
	/// </summary>
	[Serializable]
	public class ChatHistoryItem
	{
		public string From { get; set; } = string.Empty;
		public string To { get; set; } = string.Empty;
		public DateTime Date { get; set; }
		public int NumberOfLines { get; set; }
		public string SizeOfLog { get; set; } = string.Empty;
	}
}
