using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvbeDex.Common.IO.Csv
{
    /// <summary>
    /// Reads comma-separated rows (RFC 4180): a quoted field may hold commas, doubled quotes and
    /// line breaks. The text is read as UTF-8 unless a byte order mark says otherwise.
    /// </summary>
    public class CSVReader
    {
        private readonly TextReader reader;

        public CSVReader(Stream input)
        {
            reader = new StreamReader(input, Encoding.UTF8, true);
        }

        /// <summary>
        /// The fields of the next row, passing over empty lines; null at the end of the input.
        /// </summary>
        public string[] GetCSVLine()
        {
            string line;
            do
            {
                line = reader.ReadLine();
                if (line == null)
                    return null;
            }
            while (line.Length == 0);

            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            int i = 0;
            while (true)
            {
                if (i == line.Length)
                {
                    if (!quoted)
                        break;
                    // A quoted field goes on over the line break.
                    string next = reader.ReadLine();
                    if (next == null)
                        break;
                    field.Append("\r\n");
                    line = next;
                    i = 0;
                    continue;
                }
                char c = line[i++];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i < line.Length && line[i] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }
}
