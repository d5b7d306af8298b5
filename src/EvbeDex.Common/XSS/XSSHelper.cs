using System;
using System.Text;
using System.Web;

namespace EvbeDex.Common.XSS
{
    /// <summary>
    /// Makes text safe to put into a page: as HTML text, as an attribute value, as the inside of
    /// a quoted JavaScript string, or as a link address. Null gives an empty string.
    /// </summary>
    public static class XSSHelper
    {
        public static string SanitizeForHtml(string text)
        {
            return HttpUtility.HtmlEncode(text ?? string.Empty);
        }

        public static string SanitizeForAttribute(string text)
        {
            return HttpUtility.HtmlAttributeEncode(text ?? string.Empty).Replace("'", "&#39;").Replace(">", "&gt;");
        }

        /// <summary>
        /// Escapes backslashes and both quote characters, and writes '&lt;' and '&gt;' as \x3c and
        /// \x3e so the text cannot close a script block. Line breaks are left as they are.
        /// </summary>
        public static string SanitizeForScript(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var sb = new StringBuilder(text.Length + 8);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '<': sb.Append("\\x3c"); break;
                    case '>': sb.Append("\\x3e"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// A link address for an href attribute: an address with a scheme other than http, https,
        /// ftp or mailto (javascript:, data:...) gives "#"; the rest is attribute-encoded.
        /// </summary>
        public static string SanitizeForAHref(string url)
        {
            string trimmed = (url ?? string.Empty).Trim();
            int colon = trimmed.IndexOf(':');
            int slash = trimmed.IndexOfAny(new[] { '/', '?', '#' });
            if (colon >= 0 && (slash < 0 || colon < slash))
            {
                string scheme = trimmed.Substring(0, colon).ToLowerInvariant();
                if (scheme != "http" && scheme != "https" && scheme != "ftp" && scheme != "mailto")
                    return "#";
            }
            return SanitizeForAttribute(trimmed);
        }
    }
}
