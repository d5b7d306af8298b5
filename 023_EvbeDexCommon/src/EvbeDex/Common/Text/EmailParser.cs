using System;
using System.Collections.Generic;

namespace EvbeDex.Common.Text
{
    /// <summary>
    /// Takes bare e-mail addresses out of header values such as "Jo &lt;jo@example.com&gt;".
    /// </summary>
    public static class EmailParser
    {
        /// <summary>
        /// The bare address of one header value; throws FormatException when it holds no
        /// address (no '@').
        /// </summary>
        public static string GetEmailAddress(string text)
        {
            string address = Parser.StripAddress(text);
            int at = address.IndexOf('@');
            if (at <= 0 || at == address.Length - 1 || address.IndexOfAny(new[] { ' ', ',', ';', '<', '>' }) >= 0)
                throw new FormatException("No e-mail address in: " + text);
            return address;
        }

        /// <summary>
        /// <see cref="GetEmailAddress"/>, giving an empty string instead of throwing.
        /// </summary>
        public static string GetEmailAddressNoEx(string text)
        {
            try
            {
                return GetEmailAddress(text);
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The bare addresses of a list separated by ',' or ';' (a separator inside quotes is
        /// part of a display name); entries without an address are left out.
        /// </summary>
        public static string[] GetEmailAddresses(string text)
        {
            var result = new List<string>();
            foreach (string entry in SplitList(text))
            {
                string address = GetEmailAddressNoEx(entry);
                if (address.Length > 0)
                    result.Add(address);
            }
            return result.ToArray();
        }

        public static string[] GetEmailAddressesFromString(string text)
        {
            return GetEmailAddresses(text);
        }

        private static List<string> SplitList(string text)
        {
            var entries = new List<string>();
            if (string.IsNullOrEmpty(text))
                return entries;
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"')
                    quoted = !quoted;
                else if ((c == ',' || c == ';') && !quoted)
                {
                    entries.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            entries.Add(text.Substring(start));
            return entries;
        }
    }
}
