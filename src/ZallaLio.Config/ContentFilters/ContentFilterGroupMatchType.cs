namespace ZallaLio.Config.ContentFilters
{
    /// <summary>
    /// How the groups should be evaluated.
    /// </summary>
    public enum ContentFilterGroupMatchType
    {
        /// <summary>
        /// Decides whether every group or any one group has to match.
        /// </summary>
        And = 0,

        Or = 1
    }
}
