namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// ItemOperations Status values (the protocol's values).
    /// </summary>
    public enum FetchStatus
    {
        Success = 1,
        ServerError = 3
    }
}
