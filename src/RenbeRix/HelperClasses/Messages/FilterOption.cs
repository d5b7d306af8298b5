namespace RenbeRix.HelperClasses.Messages
{
	/// <summary>
	/// A message list filter on one flag (read, replied, forwarded): every message, only those with
	/// the flag, or only those without it.
	/// </summary>
	public enum FilterOption
	{
		All,
		Yes,
		No
	}
}
