namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// FolderUpdate Status values (the protocol's values).
    /// </summary>
    public enum FolderUpdateStatus
    {
        Success = 1,
        FolderExists = 2,
        SpecialFolder = 3,
        FolderMissing = 4,
        ParentDoesntExist = 5,
        MailServerError = 6,
        SyncKeyMismatch = 9,
        FieldInvalid = 10
    }
}
