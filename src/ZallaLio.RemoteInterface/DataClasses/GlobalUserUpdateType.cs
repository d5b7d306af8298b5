namespace ZallaLio.RemoteInterface.DataClasses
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
        /// <summary>
        /// The names the service's GlobalUpdater switches on, each equal to the member of the same
        /// meaning above.
        /// </summary>
        Settings = UserSettings,
        DefaultUserSettingsOnly = UserDefaults,
        DefaultsAndUserSettings = Both,
    }
}
