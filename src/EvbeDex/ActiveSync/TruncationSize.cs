namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// AirSync Truncation / MIMETruncation / RTFTruncation values (the protocol's values).
    /// </summary>
    public enum TruncationSize
    {
        ALL = 0,
        FourKB = 1,
        FiveKB = 2,
        SevenKB = 3,
        TenKB = 4,
        TwentyKB = 5,
        FiftyKB = 6,
        HundredKB = 7,
        UnTruncated = 8
    }
}
