using System;

namespace ZallaLio.Config.Searching
{
	/// <summary>
	/// The free text a search looks for; empty matches everything.
	/// </summary>
	[Serializable]
	public class SearchQueryBase
	{
		public string Query = "";
	}
}
