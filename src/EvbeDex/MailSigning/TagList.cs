using System;
using System.Collections.Generic;

namespace EvbeDex.MailSigning
{
    /// <summary>
    /// Parses "tag=value; tag=value" lists (signature fields and key records); whitespace
    /// around tags and values is dropped.
    /// </summary>
    internal static class TagList
    {
        public static Dictionary<string, string> Parse(string text)
        {
            Dictionary<string, string> tags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in text.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0)
                    continue;
                string name = part.Substring(0, eq).Trim();
                if (!tags.ContainsKey(name))
                    tags[name] = part.Substring(eq + 1).Trim();
            }
            return tags;
        }

        public static string RemoveWhiteSpace(string value)
        {
            return value.Replace(" ", "").Replace("\t", "").Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// The field with the value of its b= tag emptied, as signed.
        /// </summary>
        public static string EmptySignatureValue(string field)
        {
            int colon = field.IndexOf(':');
            int pos = colon + 1;
            while (pos < field.Length)
            {
                int semicolon = field.IndexOf(';', pos);
                int tagEnd = semicolon < 0 ? field.Length : semicolon;
                string tag = field.Substring(pos, tagEnd - pos);
                int eq = tag.IndexOf('=');
                if (eq > 0 && tag.Substring(0, eq).Trim() == "b")
                    return field.Substring(0, pos + eq + 1) + field.Substring(tagEnd);
                pos = tagEnd + 1;
            }
            return field;
        }
    }
}
