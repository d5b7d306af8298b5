using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.Common
{
    /// <summary>
    /// Text hashing, date text and HTML text helpers.
    /// </summary>
    public static class TextHelper
    {
        /// <summary>
        /// The text without any of the values at its start or end, however often they repeat
        /// there (compared without case), e.g. Trim("<br>x<br /><br>", "<br>", "<br />") is "x".
        /// </summary>
        public static string Trim(string text, params string[] values)
        {
            bool trimmed = true;
            while (trimmed && text.Length > 0)
            {
                trimmed = false;
                foreach (string value in values)
                {
                    if (value.Length == 0)
                        continue;
                    if (text.StartsWith(value, StringComparison.OrdinalIgnoreCase))
                    {
                        text = text.Substring(value.Length);
                        trimmed = true;
                    }
                    if (text.EndsWith(value, StringComparison.OrdinalIgnoreCase))
                    {
                        text = text.Substring(0, text.Length - value.Length);
                        trimmed = true;
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// A hash of the text that is the same on every run and platform (the hashes are saved to
        /// disk): h = h * 31 + c over the characters, starting from 0.
        /// </summary>
        public static int HashString(string text)
        {
            int hash = 0;
            unchecked
            {
                foreach (char c in text)
                    hash = hash * 31 + c;
            }
            return hash;
        }

        /// <summary>
        /// <see cref="HashString"/>, giving 0 for null.
        /// </summary>
        public static int HashStringSafe(string text)
        {
            return text == null ? 0 : HashString(text);
        }

        /// <summary>
        /// One hash of a list of texts, built like <see cref="HashString"/> from the texts' hashes
        /// (a null text counts as 0); 0 for a null list.
        /// </summary>
        public static int HashStringArray(IEnumerable<string> texts)
        {
            int hash = 0;
            if (texts == null)
                return hash;
            unchecked
            {
                foreach (string text in texts)
                    hash = hash * 31 + HashStringSafe(text);
            }
            return hash;
        }

        /// <summary>
        /// The name with every character that a Windows file name cannot hold (control
        /// characters and " * / : &lt; &gt; ? \ |) replaced by '_'.
        /// </summary>
        public static string MakeValidFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] < ' ' || "\"*/:<>?\\|".IndexOf(chars[i]) >= 0)
                    chars[i] = '_';
            }
            return new string(chars);
        }

        /// <summary>
        /// Puts a &lt;wbr&gt; into every run of more than maxRun characters without white space,
        /// so that the browser can break long words. Tags are copied as they are and an entity
        /// (&amp;amp;) counts as one character.
        /// </summary>
        public static string InsertWBRsIntoHtml(string html, int maxRun)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            var sb = new StringBuilder(html.Length + 16);
            int run = 0;
            int i = 0;
            while (i < html.Length)
            {
                char c = html[i];
                int length = 1;
                if (c == '<')
                {
                    int end = html.IndexOf('>', i);
                    length = (end < 0 ? html.Length : end + 1) - i;
                    sb.Append(html, i, length);
                    i += length;
                    continue;
                }
                if (c == '&')
                {
                    int semi = i + 1;
                    while (semi < html.Length && semi - i <= 10 && (char.IsLetterOrDigit(html[semi]) || html[semi] == '#'))
                        semi++;
                    if (semi < html.Length && html[semi] == ';')
                        length = semi + 1 - i;
                }
                if (char.IsWhiteSpace(c))
                {
                    run = 0;
                }
                else
                {
                    if (run == maxRun)
                    {
                        sb.Append("<wbr>");
                        run = 0;
                    }
                    run++;
                }
                sb.Append(html, i, length);
                i += length;
            }
            return sb.ToString();
        }

        /// <summary>
        /// The current local time as an RFC 822 date ("Sun, 13 Dec 2026 16:03:58 +0000").
        /// </summary>
        public static string GetRFC822Date()
        {
            return EvbeDex.Common.Text.Rfc822DateTime.ToString(DateTime.Now);
        }

        /// <summary>
        /// The text made safe inside a quoted JavaScript string: backslashes, both quote marks and
        /// line breaks are escaped.
        /// </summary>
        public static string EscapeString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n");
        }
    }
}
