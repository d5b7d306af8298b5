using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EvbeDex.Common.Text
{
    /// <summary>
    /// Takes bare e-mail addresses out of header values such as "Jo &lt;jo@example.com&gt;".
    /// </summary>
    public static class EmailParser
    {
        private static readonly Regex AddressPattern = new Regex(@"[A-Za-z0-9!#$%&'*+/=?^_`{|}~.-]+@[A-Za-z0-9-]+(?:\.[A-Za-z0-9-]+)+");

        /// <summary>
        /// Every e-mail address found anywhere in the text (such as a whole header line), in order.
        /// </summary>
        public static List<string> GetEmailAddressesWithRegex(string text)
        {
            var result = new List<string>();
            foreach (Match match in AddressPattern.Matches(text ?? string.Empty))
                result.Add(match.Value);
            return result;
        }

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

        /// <summary>
        /// The addresses of a list with their display names; entries without an address are left out.
        /// </summary>
        public static EmailAddress[] GetEmailAddressesFromString(string text)
        {
            var result = new List<EmailAddress>();
            foreach (string entry in SplitList(text))
            {
                string address = GetEmailAddressNoEx(entry);
                if (address.Length == 0)
                    continue;
                int lt = entry.IndexOf('<');
                string name = lt > 0 ? entry.Substring(0, lt).Trim().Trim('"').Trim() : string.Empty;
                result.Add(new EmailAddress(name, address));
            }
            return result.ToArray();
        }

        /// <summary>
        /// True when the text is a list of one or more e-mail addresses (separated by ',' or ';')
        /// and every entry holds an address.
        /// </summary>
        public static bool IsValidEmail(string text)
        {
            int count = 0;
            foreach (string entry in SplitList(text))
            {
                if (entry.Trim().Length == 0)
                    continue;
                if (GetEmailAddressNoEx(entry).Length == 0)
                    return false;
                count++;
            }
            return count > 0;
        }

        /// <summary>
        /// True when the text holds exactly one e-mail address.
        /// </summary>
        public static bool IsValidSingleEmail(string text)
        {
            return SplitList(text).Count == 1 && GetEmailAddressNoEx(text).Length > 0;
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
