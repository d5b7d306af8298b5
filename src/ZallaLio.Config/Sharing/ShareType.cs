namespace ZallaLio.Config.Sharing
{
	/// <summary>
	/// The possible types of sharing
	/// </summary>
	public enum ShareType : int
	{
		/// <summary>
		/// No type, the syste, uses this internally
		/// </summary>
		Undefined = 0,

		/// <summary>
		/// Share type is an addressbook
		/// </summary>
		AddressBook = 1,

		/// <summary>
		/// Share type is a calendar
		/// </summary>
		Calendar = 2,

		/// <summary>
		/// Share type is a folder
		/// </summary>
		Folder = 3,

		/// <summary>
		/// Share type is a tasks folder
		/// </summary>
        Tasks = 4,

        /// <summary>
        /// Share type is a notes folder
        /// </summary>
        Notes = 5,

        /// <summary>
        /// The user's own calendar, task list and address book (a view setting's type; not shared)
        /// </summary>
        PersonalCalendar = 6,
        PersonalTask = 7,
        PersonalContact = 8,
        /// <summary>
        /// A calendar of the user whose free/busy times are published.
        /// </summary>
        Publisher = 9,
        Room = 10
	}
}
