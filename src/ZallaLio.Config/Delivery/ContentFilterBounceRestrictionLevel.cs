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
        RequireSpfNotFail = 4,

        // The newer web's spam options name bounces by the message's spam verdict; the delivery
        // has no verdict rule for them and bounces as for Enabled.
        BounceHamOnly = 5,
        BounceNeitherHamNorSpam = 6,
        BounceSuspectedSpam = 7,
        BounceAny = 8
    }
}
