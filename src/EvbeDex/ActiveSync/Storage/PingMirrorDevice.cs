namespace EvbeDex.ActiveSync.Storage
{
    /// <summary>
    /// Whether a device pings folders that another device of the same mailbox syncs (and takes
    /// that device's folders, mapped items and options).
    /// </summary>
    public enum PingMirrorDevice
    {
        False,
        True
    }
}
