using System;

namespace RenbeRix.UserControls
{
	/// <summary>
	/// Raised by <see cref="SearchBar"/>'s DoSearch: the trimmed text the user searches for.
	/// </summary>
	public class SearchBarDoSearchEventArgs : EventArgs
	{
		public SearchBarDoSearchEventArgs(string query)
		{
			Query = query;
		}

		public string Query { get; private set; }
	}
}
