namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Settings Status values (the protocol's values).
    /// </summary>
    public enum SettingsStatus
    {
        Success = 1
    }
}
