namespace ZallaLio.Config.Searching
{
	/// <summary>
	/// The part of the advanced search form a user is in; a new search starts at the main menu.
	/// </summary>
	public enum SearchableArea
	{
		MainMenu
	}
}
