using System;

namespace EvbeDex.Common.IO.Logging
{
    /// <summary>
    /// The summary of the remote calls timed by <see cref="RemotingTracker"/>, written to
    /// "remotingTracker.log" in the folder given to <see cref="Start"/>.
    /// </summary>
    public static class RemotingTrackerSummary
    {
        internal static readonly TrackerSummary Summary = new TrackerSummary("remotingTracker.log");

        public static void Start(string folder)
        {
            Summary.Start(folder);
        }

        public static void Stop()
        {
            Summary.Stop();
        }
    }
}
