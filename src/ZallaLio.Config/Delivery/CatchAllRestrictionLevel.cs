namespace ZallaLio.Config.Delivery
{
    /// <summary>
    /// Options for allowing catchalls.
    /// </summary>
    public enum CatchAllRestrictionLevel
    {
        /// <summary>
        /// Allow catch alls.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// Do not allow catch alls.
        /// </summary>
        Disabled = 2
    }
}
