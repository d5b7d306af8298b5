using System;

namespace ZallaLio.Config.Searching
{
	/// <summary>
	/// A user's saved advanced search, by id and the name it is shown with.
	/// </summary>
	[Serializable]
	public class AdvancedSearch
	{
		public string Id { get; set; }
		public string DisplayName { get; set; }
	}
}
