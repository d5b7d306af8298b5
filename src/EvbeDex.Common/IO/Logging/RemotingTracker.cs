using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace EvbeDex.Common.IO.Logging
{
    /// <summary>
    /// Times one remote call: <c>using (new RemotingTracker()) { ... }</c>. When
    /// <see cref="Enabled"/>, the time is counted under the name (by default the calling
    /// method's) in <see cref="RemotingTrackerSummary"/>. The caller's file and line are taken
    /// as the compiler fills them in and are not counted.
    /// </summary>
    public sealed class RemotingTracker : IDisposable
    {
        private readonly string name;
        private readonly Stopwatch watch = Stopwatch.StartNew();

        public static bool Enabled { get; set; }

        public RemotingTracker([CallerMemberName] string name = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            this.name = name;
        }

        public void Dispose()
        {
            if (Enabled && watch.IsRunning)
            {
                watch.Stop();
                RemotingTrackerSummary.Summary.Add(name, watch.Elapsed);
            }
        }
    }
}
