namespace ZallaLio.Config.ContentFilters
{
    /// <summary>
    /// Types for evaluating the content
    /// </summary>
    public enum ContentFilterType2
    {
        /// <summary>
        /// Evaluate the content to check for an exact match
        /// </summary>
        Equals = 0,

        /// <summary>
        /// Evaluate the content to check for a negative exact match
        /// </summary>
        DoesntEqual = 1,

        /// <summary>
        /// Evaluate the content to check to see if it contains the data
        /// </summary>
        Contains = 2,

        /// <summary>
        /// Evaluate the content to check to see if it does not contain the data
        /// </summary>
        DoesntContain = 3
    }
}
