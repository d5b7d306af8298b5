namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Ping Status values (the protocol's values).
    /// </summary>
    public enum PingStatus
    {
        HeartbeatExpired = 1,
        ChangesOccurred = 2,
        NoFolders = 3,
        ManagerError = 8
    }
}
