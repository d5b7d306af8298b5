namespace EvbeDex.Spam.Commtouch
{
    /// <summary>
    /// Virus verdict of the engine, as CyrenClient sends it over the pipe (3 is an unknown result).
    /// </summary>
    public enum CommtouchAntiVirusLevel
    {
        None = 0,
        Low = 1,
        Medium = 2,
        Unknown = 3,
        High = 4
    }
}
