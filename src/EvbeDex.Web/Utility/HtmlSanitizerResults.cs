namespace EvbeDex.Web.Utility
{
    /// <summary>
    /// What <see cref="HtmlSanitizer.Sanitize"/> made of a piece of HTML: the cleaned markup and
    /// whether anything unsafe (a tag, attribute or style) had to be taken out.
    /// </summary>
    public class HtmlSanitizerResults
    {
        public HtmlSanitizerResults(string html, bool hadUnsafeCode)
        {
            Html = html;
            HadUnsafeCode = hadUnsafeCode;
        }

        public string Html { get; private set; }

        public bool HadUnsafeCode { get; private set; }
    }
}
