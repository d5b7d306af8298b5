using System;
using System.IO;
using System.Text;

namespace EvbeDex.Common.ZallaLioLogAnalyzer
{
    /// <summary>
    /// Reads one log file to search it.
    /// </summary>
    public class LogAnalyzer
    {
        private readonly string path;

        public LogAnalyzer(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The lines of the log that contain the query (ignoring case), each ended by "\r\n";
        /// empty when the file is missing. The file may still be written to while it is read.
        /// </summary>
        public StringBuilder Search(string query)
        {
            StringBuilder result = new StringBuilder();
            if (!File.Exists(path))
                return result;
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    if (line.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                        result.Append(line).Append("\r\n");
            }
            return result;
        }
    }
}
