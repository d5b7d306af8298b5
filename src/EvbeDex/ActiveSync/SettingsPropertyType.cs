namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The Settings a device gets or sets.
    /// </summary>
    public enum SettingsPropertyType
    {
        Oof,
        DevicePassword,
        DeviceInformation,
        UserInformation
    }
}
