namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The kind of a Sync command; the name is the AirSync element written for it.
    /// </summary>
    public enum SyncChangeType
    {
        Add,
        Change,
        Delete,
        Fetch,
        SoftDelete
    }
}
