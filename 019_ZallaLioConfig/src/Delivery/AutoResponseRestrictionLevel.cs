namespace ZallaLio.Config.Delivery
{
    /// <summary>
    /// Options for allowing auto responses.
    /// </summary>
    public enum AutoResponseRestrictionLevel
    {
        /// <summary>
        /// Allow responses.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// Do not allow responses.
        /// </summary>
        Disabled = 2,

        /// <summary>
        /// Allow responses only if spf passes.
        /// </summary>
        RequireSpfPass = 3,

        /// <summary>
        /// Allow responses only if spf does not fail.
        /// </summary>
        RequireSpfNotFail = 4
    }
}
