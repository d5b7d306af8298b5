namespace EvbeDex.Common.Logging
{
    /// <summary>
    /// How important a log line is, least first. A <see cref="Log"/> writes the lines at or above
    /// its own level.
    /// </summary>
    public enum LogLevels
    {
        Debug = -1,
        Verbose = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Important = 4,
        Audit = 5,
        Auth = 6,
        Security = 7,
        Administrative = 8,
        Critical = 9,
        AllFull = 10,
        // The names the web's administrative log calls an edit (Low) and an addition (Production).
        Low = Verbose,
        Production = Information
    }
}
