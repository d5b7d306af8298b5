namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// AirSyncBase body types (the protocol's values); RTF bodies travel as compressed RTF.
    /// </summary>
    public enum BodyType
    {
        PlainText = 1,
        HTML = 2,
        RTF = 3,
        MIME = 4
    }
}
