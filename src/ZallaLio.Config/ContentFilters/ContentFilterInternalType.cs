namespace ZallaLio.Config.ContentFilters
{
    /// <summary>
    /// Marks a content filter group the web interface keeps itself (not one the user wrote), so it
    /// can find it again: BlockedSenders holds the senders the user blocked.
    /// </summary>
    public enum ContentFilterInternalType
    {
        None = 0,
        BlockedSenders = 1
    }
}
