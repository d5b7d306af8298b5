namespace EvbeDex.ZallaLio.Remoting
{
    /// <remark>
    ///     Used by the UpdateObject page to determine which data to manipulate
    /// </remark>
    public enum GlobalUserUpdateType
    {
        /// <summary>
        /// Selects whether a bulk update touches existing users, the defaults for new users, or
        /// both.
        /// </summary>
        UserSettings,
        UserDefaults,
        Both,
    }
}
