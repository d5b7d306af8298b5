namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// FolderHierarchy Type of a folder (the protocol's values): the default folders, then the
    /// user-created ones.
    /// </summary>
    public enum FolderType
    {
        UserCreatedGeneric = 1,
        UserMailInbox = 2,
        UserMailDrafts = 3,
        UserMailDelete = 4,
        UserMailSent = 5,
        UserCreatedMailTasks = 7,
        UserCreatedMailCalendar = 8,
        UserCreatedMailContacts = 9,
        Notes = 10,
        UserCreatedMail = 12,
        UserCalendar = 13,
        UserContact = 14,
        UserTasks = 15,
        UserNotes = 17
    }
}
