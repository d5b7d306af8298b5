namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Search Status values (the protocol's values).
    /// </summary>
    public enum SearchStatus
    {
        Success = 1,
        BadRequest = 2,
        Error = 3
    }
}
