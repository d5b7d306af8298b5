/*
 * Defines the calendar grid's eight columns, keyed by IDs 1 to 8. The same ID picks a default
 * entry, a data field name and a display label. GetAll returns the user's saved column list, or a
 * new list of the defaults, and relabels each item from its ID. SetAll stores a list on the
 * settings object and sends the settings to the server for the current user. The settings object's
 * calendarColumns list is the state the two methods share.
 */
using ZallaLio.Config.GridColumn;
using ZallaLio.RemoteInterface.DataClasses;
using System.Collections.Generic;

namespace RenbeRix.HelperClasses.GridColumn
{
	public class CalendarColumnFactory : GridColumnFactoryBase
    {
        /// <summary>
        /// A new dictionary and new configs are built on every read, so changing the returned
        /// defaults does not affect later reads.
        /// </summary>
        public virtual Dictionary<int, GridColumnConfig> DefaultColumns
        {
            get
            {
			    return new Dictionary<int, GridColumnConfig>
			    {
			        { 1, new GridColumnConfig( 1, GlobalStrings.Subject, true ) },
                    { 2, new GridColumnConfig(2, GlobalStrings.StartDate, true) },
                    { 3, new GridColumnConfig(3, GlobalStrings.EndDate, true) },
                    { 4, new GridColumnConfig(4, GlobalStrings.EventInput_Location, false) },
                    { 5, new GridColumnConfig(5, GlobalStrings.Attendees, false) },
                    { 6, new GridColumnConfig(6, GlobalStrings.EmailNotification, false) },
                    { 7, new GridColumnConfig(7, GlobalStrings.Recurrence, true) },
                    { 8, new GridColumnConfig(8, GlobalStrings.Calendar, true) }
			    };
            }
        }

        /// <summary>
        /// Returns null for any ID outside 1 to 8, for example 9. Adding a column needs matching
        /// cases here, in TranslationLookup and in DefaultColumns.
        /// </summary>
        protected override string DataFieldLookup(int id)
        {
            string retVal = null;
            switch (id)
            {
                case 1:
                    retVal = "Subject";
                    break;
                case 2:
                    retVal = "DateStart";
                    break;
                case 3:
                    retVal = "DateEnd";
                    break;
                case 4:
                    retVal = "Location";
                    break;
                case 5:
                    retVal = "AttendeeCSV";
                    break;
                case 6:
                    retVal = "AlarmCSV";
                    break;
                case 7:
                    retVal = "RecurringFrequency";
                    break;
                case 8:
                    retVal = "FriendlyName";
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Gives the same labels that DefaultColumns uses for each ID, and null for an unknown ID.
        /// </summary>
        private string TranslationLookup(int id)
        {
            string retVal = null;
            switch (id)
            {
                case 1:
                    retVal = GlobalStrings.Subject;
                    break;
                case 2:
                    retVal = GlobalStrings.StartDate;
                    break;
                case 3:
                    retVal = GlobalStrings.EndDate;
                    break;
                case 4:
                    retVal = GlobalStrings.EventInput_Location;
                    break;
                case 5:
                    retVal = GlobalStrings.Attendees;
                    break;
                case 6:
                    retVal = GlobalStrings.EmailNotification;
                    break;
                case 7:
                    retVal = GlobalStrings.Recurrence;
                    break;
                case 8:
                    retVal = GlobalStrings.Calendar;
                    break;
            }
            return retVal;
        }

        public override List<GridColumnConfig> GetAll(UserMailSettingsData umsd)
        {
            // This returns the list stored in the settings object itself, not a copy. Renaming the
            // items changes the settings in place.
            // A user who never set up the list's columns gets its defaults.
            var retVal = umsd != null && umsd.calendarColumns.Count > 0 ? umsd.calendarColumns : new List<GridColumnConfig>(DefaultColumns.Values);
            // Labels are rebuilt from the current strings on every call, replacing any stored
            // name. For example, an item with ID 2 gets GlobalStrings.StartDate, and an unknown ID
            // gets a null name.
            foreach(var item in retVal)
            {
                item.Name = TranslationLookup(item.ID);
            }
            return retVal;
        }

        /// <summary>
        /// umsd must not be null, since it is dereferenced. The list is assigned before the remote
        /// call so that the saved settings carry it.
        /// </summary>
        public virtual void SetAll(List<GridColumnConfig> columnConfigs, UserMailSettingsData umsd)
        {
            umsd.calendarColumns = columnConfigs;
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsd);
        }
	}
}
