using System;
using System.Net;
using System.Text.RegularExpressions;

namespace EvbeDex.Common
{
    /// <summary>
    /// Splits and checks e-mail addresses and IP addresses.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Returns the domain of an address ("user@example.com" gives "example.com"), or an empty
        /// string when the address has no '@'.
        /// </summary>
        public static string StripDomain(string email)
        {
            if (email == null)
                return string.Empty;
            int at = email.LastIndexOf('@');
            return at < 0 ? string.Empty : email.Substring(at + 1);
        }

        /// <summary>
        /// Returns the user name of an address ("user@example.com" gives "user"), or the whole
        /// text when it has no '@'.
        /// </summary>
        public static string StripUserName(string email)
        {
            if (email == null)
                return string.Empty;
            int at = email.LastIndexOf('@');
            return at < 0 ? email : email.Substring(0, at);
        }

        /// <summary>
        /// Returns the bare address of a header value: "Name &lt;user@example.com&gt;" gives
        /// "user@example.com"; a value without angle brackets is returned trimmed.
        /// </summary>
        public static string StripAddress(string address)
        {
            if (address == null)
                return string.Empty;
            int start = address.LastIndexOf('<');
            if (start >= 0)
            {
                int end = address.IndexOf('>', start + 1);
                return (end < 0 ? address.Substring(start + 1) : address.Substring(start + 1, end - start - 1)).Trim();
            }
            return address.Trim();
        }

        /// <summary>
        /// Returns the display name of an address ("\"Jo\" &lt;jo@example.com&gt;" gives "Jo"), or
        /// the bare address when there is no display name.
        /// </summary>
        public static string GetFriendlyEmail(string address)
        {
            if (address == null)
                return string.Empty;
            int start = address.IndexOf('<');
            if (start > 0)
            {
                string name = address.Substring(0, start).Trim().Trim('"').Trim();
                if (name.Length > 0)
                    return name;
            }
            return StripAddress(address);
        }

        /// <summary>
        /// True when the text is an IPv4 address in dotted form (four parts) or an IPv6 address.
        /// </summary>
        public static bool VerifyIP(string address)
        {
            IPAddress ip;
            if (string.IsNullOrEmpty(address) || !IPAddress.TryParse(address.Trim(), out ip))
                return false;
            if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                return true;
            return address.Trim().Split('.').Length == 4;
        }

        private static readonly Regex EmailPattern = new Regex(
            @"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?)*$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// True when the text is one bare address: a user name of the characters RFC 5322 allows
        /// (dots only between them) and a domain of letter, digit and hyphen labels.
        /// </summary>
        public static bool VerifyEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && email.Length <= 254 && email.IndexOf('@') <= 64 && EmailPattern.IsMatch(email);
        }
    }
}
