namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Specifies how to deal with matched after matching criteria.
    /// </summary>
    public enum ContentFilterGroupMatchType
    {
        /// <summary>
        /// Matches all specified filters
        /// </summary>
        And = 0,
        /// <summary>
        /// Matches any specified filters
        /// </summary>
        Or = 1
    }

    /// <summary>
    /// Specifies matching rules for filtering
    /// </summary>
    public enum ContentFilterType2
    {
        /// <summary>
        /// Content filter if the value of what is being searched matches
        /// </summary>
        Equals = 0,
        /// <summary>
        /// Content filter if the value of what is being searched doesn't match
        /// </summary>
        DoesntEqual = 1,
        /// <summary>
        /// Content filter if the value of what is being searched contains the criteria anywhere
        /// </summary>
        Contains = 2,
        /// <summary>
        /// Content filter if the value of what is being searched doesn't contain the criteria anywhere
        /// </summary>
        DoesntContain = 3
    }
}
