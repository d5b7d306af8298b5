namespace EvbeDex.Spam.Commtouch
{
    /// <summary>
    /// Spam verdict of the engine, as CyrenClient sends it over the pipe (3 is an unknown result).
    /// </summary>
    public enum CommtouchAntiSpamLevel
    {
        None = 0,
        Suspect = 1,
        Bulk = 2,
        Unknown = 3,
        Confirmed = 4
    }
}
