using System.Collections.Generic;
using System.Text;

namespace EvbeDex.MailSigning
{
    /// <summary>
    /// A message split into its header fields (each with its folded lines, without the final
    /// CRLF) and its body, with line ends made CRLF.
    /// </summary>
    internal class MessageText
    {
        public readonly List<string> Fields = new List<string>();
        public readonly string Body;

        public MessageText(string message)
        {
            string text = NormalizeLineEnds(message);
            int end = text.IndexOf("\r\n\r\n");
            string header;
            if (end < 0)
            {
                header = text.EndsWith("\r\n") ? text.Substring(0, text.Length - 2) : text;
                Body = "";
            }
            else
            {
                header = text.Substring(0, end);
                Body = text.Substring(end + 4);
            }

            foreach (string line in header.Split(new[] { "\r\n" }, System.StringSplitOptions.None))
            {
                if ((line.StartsWith(" ") || line.StartsWith("\t")) && Fields.Count > 0)
                    Fields[Fields.Count - 1] += "\r\n" + line;
                else if (line.Length > 0)
                    Fields.Add(line);
            }
        }

        public static string NormalizeLineEnds(string text)
        {
            return text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
        }

        public static string NameOf(string field)
        {
            int colon = field.IndexOf(':');
            return (colon < 0 ? field : field.Substring(0, colon)).Trim();
        }

        public static string ValueOf(string field)
        {
            int colon = field.IndexOf(':');
            return colon < 0 ? "" : field.Substring(colon + 1);
        }

        /// <summary>
        /// The body's lines with trailing empty lines removed.
        /// </summary>
        public List<string> BodyLines()
        {
            List<string> lines = new List<string>(Body.Split(new[] { "\r\n" }, System.StringSplitOptions.None));
            while (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
                lines.RemoveAt(lines.Count - 1);
            return lines;
        }

        /// <summary>
        /// Runs of spaces and tabs made one space.
        /// </summary>
        public static string CompressWhiteSpace(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            bool inSpace = false;
            foreach (char c in text)
            {
                if (c == ' ' || c == '\t')
                {
                    if (!inSpace)
                        sb.Append(' ');
                    inSpace = true;
                }
                else
                {
                    sb.Append(c);
                    inSpace = false;
                }
            }
            return sb.ToString();
        }
    }
}
