namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The store a Search looks in: the mailbox or the global address list.
    /// </summary>
    public enum SearchStoreType
    {
        Mailbox,
        GAL
    }
}
