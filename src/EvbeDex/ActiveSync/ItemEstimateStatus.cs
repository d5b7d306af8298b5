namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// GetItemEstimate Status values (the protocol's values).
    /// </summary>
    public enum ItemEstimateStatus
    {
        Success = 1,
        CollectionIdInvalid = 2,
        InvalidSyncKey = 4
    }
}
