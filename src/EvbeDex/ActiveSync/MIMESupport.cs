namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// AirSync MIMESupport: which messages a device wants as full MIME (the protocol's values).
    /// </summary>
    public enum MIMESupport
    {
        Never = 0,
        SMIMEOnly = 1,
        AllMessages = 2
    }
}
