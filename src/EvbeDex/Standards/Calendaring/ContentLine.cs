using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// One unfolded iCalendar line: NAME;PARAM=VALUE:value.
    /// </summary>
    internal class ContentLine
    {
        public string Name = "";
        public Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Value = "";

        public static List<ContentLine> ReadAll(string text)
        {
            List<ContentLine> lines = new List<ContentLine>();
            string unfolded = text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n ", "").Replace("\n\t", "");
            foreach (string raw in unfolded.Split('\n'))
            {
                if (raw.Trim().Length > 0)
                    lines.Add(Parse(raw));
            }
            return lines;
        }

        private static ContentLine Parse(string raw)
        {
            ContentLine line = new ContentLine();
            bool quoted = false;
            int valueStart = raw.Length;
            for (int i = 0; i < raw.Length; i++)
            {
                if (raw[i] == '"')
                    quoted = !quoted;
                else if (raw[i] == ':' && !quoted)
                {
                    valueStart = i;
                    break;
                }
            }
            string head = raw.Substring(0, valueStart);
            line.Value = valueStart < raw.Length ? raw.Substring(valueStart + 1) : "";
            string[] parts = head.Split(';');
            line.Name = parts[0].Trim().ToUpperInvariant();
            for (int i = 1; i < parts.Length; i++)
            {
                int eq = parts[i].IndexOf('=');
                if (eq > 0)
                    line.Parameters[parts[i].Substring(0, eq).Trim()] = parts[i].Substring(eq + 1).Trim('"');
            }
            return line;
        }

        public string Text
        {
            get { return Value.Replace("\\n", "\n").Replace("\\N", "\n").Replace("\\,", ",").Replace("\\;", ";").Replace("\\\\", "\\"); }
        }

        public DateTimeZone ToDateTimeZone()
        {
            string value = Value.Trim();
            string tzid;
            if (!Parameters.TryGetValue("TZID", out tzid))
                tzid = value.EndsWith("Z") ? "UTC" : "LOCAL";
            DateTime parsed;
            if (value.Length == 8 && DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                return new DateTimeZone(parsed, tzid) { IsDateOnly = true };
            if (DateTime.TryParseExact(value.TrimEnd('Z'), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                return new DateTimeZone(parsed, tzid);
            return new DateTimeZone(DateTime.MinValue, "LOCAL");
        }

        public static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }

        public static string FormatDate(DateTimeZone date)
        {
            if (date.IsDateOnly)
                return ";VALUE=DATE:" + date.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            string value = date.Date.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
            if (date.IsUtc)
                return ":" + value + "Z";
            if (string.Equals(date.TimeZone, "LOCAL", StringComparison.OrdinalIgnoreCase))
                return ":" + value;
            return ";TZID=" + date.TimeZone + ":" + value;
        }

        /// <summary>
        /// Appends a line, folded at 75 characters.
        /// </summary>
        public static void Write(StringBuilder sb, string line)
        {
            int pos = 0;
            bool first = true;
            do
            {
                int take = Math.Min(first ? 75 : 74, line.Length - pos);
                if (!first)
                    sb.Append(' ');
                sb.Append(line, pos, take).Append("\r\n");
                pos += take;
                first = false;
            }
            while (pos < line.Length);
        }
    }
}
