using RenbeRix.HelperClasses;
using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Services.StsSync
{
	/// <summary>
	/// Finds the provider of a list: the list name is the guid of the lookup that Add To Outlook
	/// stored, whose type picks the calendar, contacts (user or domain) or tasks provider.
	/// </summary>
	public static class StsProviderFactory
	{
		public static bool TryGetStsProvider(string listName, string appPath, out IStsProvider provider)
		{
			provider = null;
			CalendarLookupData lookup = RemoteWrapper.GetCalendarLookupData(listName);
			if (lookup == null)
				return false;

			StsProviderArguments args = new StsProviderArguments { lookupData = lookup, listName = listName, appPath = appPath };
			switch (lookup.CalendarType.ToLowerInvariant())
			{
				case "calendar": provider = new CalendarProvider(args); break;
				case "contacts":
				case "domaincontacts": provider = new ContactsProvider(args); break;
				case "tasks": provider = new TasksProvider(args); break;
				default: return false;
			}
			return ((StsProviderBase)provider).IsLoggedIn;
		}
	}
}
