namespace ZallaLio.Config.Delivery
{
    /// <summary>
    /// Options for allowing content filter bounces.
    /// </summary>
    public enum ContentFilterBounceRestrictionLevel
    {
        /// <summary>
        /// Allow bounces.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// Do not allow bounces.
        /// </summary>
        Disabled = 2,

        /// <summary>
        /// Allow bounces only if spf passes.
        /// </summary>
        RequireSpfPass = 3,

        /// <summary>
        /// Allow bounces only if spf does not fail.
        /// </summary>
        RequireSpfNotFail = 4
    }
}
