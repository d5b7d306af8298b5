using System;

namespace ZallaLio.Config.Searching
{
	/// <summary>
	/// What an advanced search found.
	/// </summary>
	[Serializable]
	public class AdvancedSearchResult
	{
		public int TotalCount { get; set; }
	}
}
