namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Chooses which address list an entry belongs to.
    /// </summary>
    public enum IPAccessDataType
    {
        WhiteList,
        BlackList
    }
}
