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
        RequireSpfNotFail = 4,

        /// <summary>
        /// Only administrators may set auto-responders (the web hides the users' page); the
        /// delivery treats it as Enabled.
        /// </summary>
        Only_Admins = 5,

        /// <summary>
        /// Users may use the enhanced auto-responder page; the delivery treats it as Enabled.
        /// </summary>
        AllowEnhancedResponse = 6,

        // The newer web's spam options name responses by the message's spam verdict; the delivery
        // has no verdict rule for them and responds as for Enabled.
        RespondToHamOnly = 7,
        RespondToNeitherHamNorSpam = 8,
        RespondToSuspectedSpam = 9,
        RespondToAny = 10
    }
}
