namespace EvbeDex.Common.IO.Logging
{
    /// <summary>
    /// Whether the waits for locks taken with FullLock are counted in
    /// <see cref="LockTrackerSummary"/>; off until a program turns it on.
    /// </summary>
    public static class LockTracker
    {
        public static bool Enabled { get; set; }
    }
}
