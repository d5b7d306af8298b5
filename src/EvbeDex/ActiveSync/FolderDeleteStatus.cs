namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// FolderDelete Status values (the protocol's values).
    /// </summary>
    public enum FolderDeleteStatus
    {
        Success = 1,
        SpecialFolder = 3,
        FolderMissing = 4,
        ParentDoesntExist = 5,
        SyncKeyMismatch = 9
    }
}
