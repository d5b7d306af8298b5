using System;
using EvbeDex.Common.XSS;

namespace EvbeDex.Common.ExtensionMethods
{
    /// <summary>
    /// The <see cref="XSSHelper"/> methods and address splitting as string extensions.
    /// </summary>
    public static class WebStringExtensions
    {
        public static string SanitizeForHtml(this string s)
        {
            return XSSHelper.SanitizeForHtml(s);
        }

        public static string SanitizeForAttribute(this string s)
        {
            return XSSHelper.SanitizeForAttribute(s);
        }

        public static string SanitizeForScript(this string s)
        {
            return XSSHelper.SanitizeForScript(s);
        }

        public static string StripDomain(this string email)
        {
            return Parser.StripDomain(email);
        }

        public static string StripUserName(this string email)
        {
            return Parser.StripUserName(email);
        }
    }
}
