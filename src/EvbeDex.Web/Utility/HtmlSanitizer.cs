using AngleSharp;

namespace EvbeDex.Web.Utility
{
    /// <summary>
    /// Cleans HTML of scripts and other unsafe markup before the web interface shows or stores it
    /// (done by the Ganss.Xss sanitizer), and reports whether anything was removed.
    /// </summary>
    public static class HtmlSanitizer
    {
        /// <summary>
        /// The sanitized html; baseUrl resolves relative links (empty: left as they are) and
        /// outputFormatter writes the result (null: the sanitizer's own).
        /// </summary>
        public static HtmlSanitizerResults Sanitize(string html, string baseUrl = "", IMarkupFormatter outputFormatter = null)
        {
            if (string.IsNullOrEmpty(html))
                return new HtmlSanitizerResults(html ?? string.Empty, false);

            var sanitizer = new Ganss.Xss.HtmlSanitizer();
            bool hadUnsafeCode = false;
            sanitizer.RemovingTag += (s, e) => hadUnsafeCode = true;
            sanitizer.RemovingAttribute += (s, e) => hadUnsafeCode = true;
            sanitizer.RemovingStyle += (s, e) => hadUnsafeCode = true;
            sanitizer.RemovingAtRule += (s, e) => hadUnsafeCode = true;
            sanitizer.RemovingCssClass += (s, e) => hadUnsafeCode = true;
            string sanitized = sanitizer.Sanitize(html, baseUrl ?? string.Empty, outputFormatter);
            return new HtmlSanitizerResults(sanitized, hadUnsafeCode);
        }
    }
}
