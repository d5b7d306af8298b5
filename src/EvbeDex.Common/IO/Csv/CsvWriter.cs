using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvbeDex.Common.IO.Csv
{
    /// <summary>
    /// Writes comma-separated rows (RFC 4180): a field holding a comma, a quote, a line break or
    /// leading or trailing spaces is quoted, with its quotes doubled; rows end with CRLF.
    /// </summary>
    public class CsvWriter
    {
        private readonly TextWriter writer;

        public List<string> Headers = new List<string>();

        public CsvWriter(StringBuilder output)
        {
            writer = new StringWriter(output);
        }

        /// <summary>
        /// Writes UTF-8 to the stream; the stream stays open when the writer is closed.
        /// </summary>
        public CsvWriter(Stream output)
        {
            writer = new StreamWriter(output, new UTF8Encoding(false), 4096, true);
        }

        public void WriteHeader()
        {
            Write(Headers);
        }

        public void Write(IEnumerable<string> fields)
        {
            bool first = true;
            foreach (string field in fields)
            {
                if (!first)
                    writer.Write(',');
                writer.Write(Quote(field ?? ""));
                first = false;
            }
            writer.Write("\r\n");
        }

        /// <summary>
        /// Writes out what is buffered and closes the writer.
        /// </summary>
        public void Close()
        {
            writer.Flush();
            writer.Dispose();
        }

        private static string Quote(string field)
        {
            bool quote = field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ||
                (field.Length > 0 && (char.IsWhiteSpace(field[0]) || char.IsWhiteSpace(field[field.Length - 1])));
            return quote ? "\"" + field.Replace("\"", "\"\"") + "\"" : field;
        }
    }
}
