namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// AirSync Status values of a Sync reply, its collections and its responses (the protocol's values).
    /// </summary>
    public enum SyncStatus
    {
        Success = 1,
        InvalidSyncKey = 3,
        MalformedMessage = 4,
        ConversionError = 6,
        Conflict = 7,
        ObjectNotFound = 8,
        FolderSyncRequired = 12
    }
}
