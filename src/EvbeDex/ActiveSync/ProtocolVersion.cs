namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The ActiveSync protocol versions a device may speak (MS-ASProtocolVersion).
    /// </summary>
    public enum ProtocolVersion
    {
        ActiveSync_1_0,
        V20,
        Version2_5,
        Version12,
        Version12_1,
        Version14
    }
}
