namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// FolderCreate Status values (the protocol's values; 3: a system folder or type that cannot be created).
    /// </summary>
    public enum FolderCreateStatus
    {
        Success = 1,
        FolderExists = 2,
        InvalidFolderType = 3,
        MailServerError = 6,
        SyncKeyMismatch = 9,
        FieldInvalid = 10,
        FolderCreationError = 11
    }
}
