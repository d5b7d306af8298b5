namespace RenbeRix.HelperClasses.Caching
{
    /// <summary>
    /// Which parts of the web interface (calendar, chat, contacts...) a user's domain turns on.
    /// </summary>
    public class UserTreeOptions
    {
        public bool ShowCalendar;
        public bool ShowChat;
        public bool ShowContacts;
        public bool EnableFileStorage;
        public bool ShowNotes;
        public bool ShowTasks;
        public bool ShowReports;
    }
}
