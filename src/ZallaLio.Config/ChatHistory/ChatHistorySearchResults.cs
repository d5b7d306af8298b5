using System;

namespace ZallaLio.Config.ChatHistory
{
	/// <summary>
	/// A page of a running chat history search: how far the search is (percent), where the page
	/// starts and how many items were found in all.
	/// </summary>
	[Serializable]
	public class ChatHistorySearchResults
	{
		public int PercentProgress { get; set; }
		public int StartIndex { get; set; }
		public int TotalItems { get; set; }
		/// <summary>The items of the page, from StartIndex on.</summary>
		public System.Collections.Generic.List<ChatHistoryItem> Results { get; set; } = new System.Collections.Generic.List<ChatHistoryItem>();
	}
}
