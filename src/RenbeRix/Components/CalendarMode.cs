namespace RenbeRix.Components
{
	/// <summary>
	/// The calendar page's view: one day, one week, one month, or the list of all events.
	/// </summary>
	public enum CalendarMode
	{
		Daily,
		Weekly,
		Monthly,
		All
	}
}
