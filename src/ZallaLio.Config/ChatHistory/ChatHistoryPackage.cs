using System;

namespace ZallaLio.Config.ChatHistory
{
	/// <summary>
	/// The chat history between the owner and one contact.
	/// </summary>
	[Serializable]
	public class ChatHistoryPackage
	{
		public string OwnerEmail { get; set; } = string.Empty;
		public string ContactEmail { get; set; } = string.Empty;
	}
}
