using System;

namespace EvbeDex.Common.IO.Logging
{
    /// <summary>
    /// The summary of the waits for locks taken with FullLock, by lock name, written to
    /// "lockTracker.log" in the folder given to <see cref="Start"/>.
    /// </summary>
    public static class LockTrackerSummary
    {
        internal static readonly TrackerSummary Summary = new TrackerSummary("lockTracker.log");

        public static void Start(string folder)
        {
            Summary.Start(folder);
        }

        public static void Stop()
        {
            Summary.Stop();
        }

        internal static void Add(string name, TimeSpan waited)
        {
            Summary.Add(name, waited);
        }
    }
}
