using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace EvbeDex.Common.IO.Logging
{
    /// <summary>
    /// Counts timed operations by name and, while started, appends a summary of them to a log
    /// file every 15 minutes and on stop: one line per name with the number of operations and
    /// their total and longest time. The counts start again after each summary.
    /// </summary>
    internal class TrackerSummary
    {
        private static readonly TimeSpan Interval = TimeSpan.FromMinutes(15);

        private readonly string fileName;
        private readonly object tallyLock = new object();
        private Dictionary<string, long[]> tally = new Dictionary<string, long[]>();
        private Timer timer;
        private string path;

        public TrackerSummary(string fileName)
        {
            this.fileName = fileName;
        }

        public bool IsStarted
        {
            get { return timer != null; }
        }

        public void Start(string folder)
        {
            lock (tallyLock)
            {
                path = Path.Combine(folder, fileName);
                if (timer == null)
                    timer = new Timer(state => Write(), null, Interval, Interval);
            }
        }

        public void Stop()
        {
            Timer stopped;
            lock (tallyLock)
            {
                stopped = timer;
                timer = null;
            }
            if (stopped != null)
            {
                stopped.Dispose();
                Write();
            }
        }

        /// <summary>
        /// Counts one operation of the name that took the given time; nothing while not started.
        /// </summary>
        public void Add(string name, TimeSpan elapsed)
        {
            if (timer == null)
                return;
            long ms = (long)elapsed.TotalMilliseconds;
            lock (tallyLock)
            {
                long[] entry;
                if (!tally.TryGetValue(name, out entry))
                    tally[name] = entry = new long[3];
                entry[0]++;
                entry[1] += ms;
                entry[2] = Math.Max(entry[2], ms);
            }
        }

        private void Write()
        {
            Dictionary<string, long[]> written;
            string target;
            lock (tallyLock)
            {
                written = tally;
                tally = new Dictionary<string, long[]>();
                target = path;
            }
            if (written.Count == 0 || target == null)
                return;
            var sb = new StringBuilder();
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            foreach (var entry in written)
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} calls={2} totalMs={3} maxMs={4}{5}", time, entry.Key, entry.Value[0], entry.Value[1], entry.Value[2], Environment.NewLine);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.AppendAllText(target, sb.ToString());
        }
    }
}
