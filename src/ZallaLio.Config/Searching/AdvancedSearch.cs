using System;
using System.Collections.Generic;

namespace ZallaLio.Config.Searching
{
	/// <summary>
	/// A user's saved advanced search, by id and the name it is shown with: the section it searches,
	/// its text and the value of each criterion by key.
	/// </summary>
	[Serializable]
	public class AdvancedSearch
	{
		public string Id { get; set; }
		public string DisplayName { get; set; }
		public SearchableArea Section { get; set; }
		public string SearchQuery { get; set; }
		public Dictionary<string, string> SearchCriteriaMap { get; set; } = new Dictionary<string, string>();
	}
}
