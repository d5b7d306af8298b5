namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// FolderSync Status values (the protocol's values).
    /// </summary>
    public enum FolderSyncStatus
    {
        Success = 1,
        SomeOtherError = 6,
        SyncKeyBad = 9
    }
}
