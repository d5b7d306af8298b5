/*
 * Maps stored setting strings to the user settings enums for header display and message sorting,
 * testing each known string in turn with EqualsInvariant and falling back to a default when none
 * matches.
 */
namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Converts setting strings to mail setting options.
	/// </summary>
	public class MailSettingsConversions
	{

		public MailSettingsConversions()
		{
		}

        public static global::ZallaLio.Config.UserSettings.HeaderDisplayOptions StringToHeaderDisplayOptions(string headerdisplay)
		{
			if(headerdisplay.EqualsInvariant("basic"))
				return global::ZallaLio.Config.UserSettings.HeaderDisplayOptions.Basic;

			if(headerdisplay.EqualsInvariant("full"))
			    return global::ZallaLio.Config.UserSettings.HeaderDisplayOptions.Full;

			// Any string other than the two known ones, for example "compact", falls back to
			// Basic, so an unknown value and "basic" give the same option.
			return global::ZallaLio.Config.UserSettings.HeaderDisplayOptions.Basic;
		}

        public static global::ZallaLio.Config.UserSettings.MessageSortingOptions StringToMessageSortingOptions(string sort)
		{
			if(sort.EqualsInvariant("date"))
				return  global::ZallaLio.Config.UserSettings.MessageSortingOptions.Date;

			// The setting string "from" maps to the From option.
			if(sort.EqualsInvariant("from"))
				return  global::ZallaLio.Config.UserSettings.MessageSortingOptions.From;

			if(sort.EqualsInvariant("internaldate"))
				return  global::ZallaLio.Config.UserSettings.MessageSortingOptions.InternalDate;

			if(sort.EqualsInvariant("size"))
                return global::ZallaLio.Config.UserSettings.MessageSortingOptions.Size;

			if(sort.EqualsInvariant("subject"))
			    return global::ZallaLio.Config.UserSettings.MessageSortingOptions.Subject;

			// An unmatched string such as "priority" falls back to Date, the same option "date"
			// gives.
			return  global::ZallaLio.Config.UserSettings.MessageSortingOptions.Date;
		}
	}
}
