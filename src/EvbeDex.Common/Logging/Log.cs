using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace EvbeDex.Common.Logging
{
    /// <summary>
    /// A text log file. Each line added at or above the log's level is kept in memory as
    /// "yyyy-MM-dd HH:mm:ss.fff [Level] text" (the time it was added) until <see cref="Flush"/>
    /// appends the kept lines to the file, creating its folder when missing.
    /// </summary>
    public class Log
    {
        private readonly object cacheLock = new object();
        private List<string> cache = new List<string>();

        public Log(string path, LogLevels level)
        {
            Path = path;
            Level = level;
        }

        public string Path { get; private set; }

        public LogLevels Level { get; set; }

        public void Add(string text, LogLevels level)
        {
            if (level < Level)
                return;
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " [" + level + "] " + text;
            lock (cacheLock)
                cache.Add(line);
        }

        public void Flush()
        {
            List<string> lines;
            lock (cacheLock)
            {
                if (cache.Count == 0)
                    return;
                lines = cache;
                cache = new List<string>();
            }
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            File.AppendAllLines(Path, lines, new UTF8Encoding(false));
        }
    }
}
