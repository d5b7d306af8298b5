/*
 * Static regex-based helpers that convert between HTML and plain text for mail display.
 * HtmlToPlainText rewrites line-breaking and table tags to CRLF and tabs, drops the remaining tags
 * and decodes entities. PlainTextToHtml escapes text and turns CRLF into <br/>, and
 * HtmlToEmbeddableHtml strips document-level wrappers so a body can sit inside a larger page.
 * JoinParts and TrimSpaces join two bodies after trimming edge whitespace and break tags.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace EvbeDex.ZallaLio.MailStore
{
	public sealed class HtmlConverter
	{
        /// <summary>
        /// The private constructor keeps the class from being instantiated, since every member is
        /// static.
        /// </summary>
        private HtmlConverter()
        {
        }

        private static Regex rxBR = new Regex(@"\<br\s*/?\>", RegexOptions.IgnoreCase);
        private static Regex rxP = new Regex(@"\<p\>", RegexOptions.IgnoreCase);
        private static Regex rxHR = new Regex(@"\<hr[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxTable = new Regex(@"\<\/?\s*table[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxTableRow = new Regex(@"\<\/tr[^>]*\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches the end of one cell followed by the start of the next, so adjacent cells become
        /// a single tab.
        /// </summary>
        private static Regex rxTableCellCollapse = new Regex(@"\<\/td[^>]*\>[\s]*\<td[^>]*\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches the end of one row followed by the start of the next, so each pair becomes a
        /// single line break.
        /// </summary>
        private static Regex rxTableRowCollapse = new Regex(@"\<\/tr[^>]*\>[\s]*\<tr[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxTableCell = new Regex(@"\<\/td[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxEndFont = new Regex(@"\<\/font[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxHeadBlock = new Regex(@"\<HEAD[^>]*\>[\s\S]*?\</HEAD[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxStyleBlock = new Regex(@"\<STYLE[^>]*\>[\s\S]*?\</STYLE[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxTags = new Regex(@"\<[^>]*\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// \s+ also matches newlines, so any run of blank or whitespace-only lines collapses to one
        /// empty line.
        /// </summary>
        private static Regex rxMultipleLines = new Regex(@"\r\n\s+\r\n", RegexOptions.IgnoreCase);

        // HTML Files will come in as:
        // <html>
        // <head><META http-equiv="Content-Type" content="text/html; charset=utf-8"></head>
        // <body><p>We did really get this message!</p></body>
        // </html>
        private static Regex rxHTMLTags = new Regex(@"\<\/?html[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxBODYTags = new Regex(@"\<\/?body[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxHEADTags = new Regex(@"\<\/?head[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxMetaTags = new Regex(@"\<meta[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxMetaTitle = new Regex(@"\<title[^>]*\>[\s\S]*?\</title[^>]*\>", RegexOptions.IgnoreCase);

        // when e-mail signatures are created in Microsoft, etc., they get all sorts of funk added in..
        private static Regex rxCommentMSO = new Regex("\\<\\!\\-\\-\\[if \\!mso\\]\\>[\\s\\S]*?\\<\\!\\[endif\\]\\-\\-\\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches opening and closing tags with a v:, o: or w: prefix, such as &lt;o:p&gt;.
        /// </summary>
        private static Regex rxMSOTags = new Regex(@"\<\/?[vow]\:[^>]*\>", RegexOptions.IgnoreCase);

        /// <summary>
        /// returns the two parts as an HTML body (with <br>'s and also adds some whitespace around them)
        /// </summary>
        public static string JoinParts(string part1, string part2, bool isHtml, bool usePTags, string betweenHtml)
        {
            // For example, with usePTags false and betweenHtml "<hr>", "A" and "B" give
            // "A<br>\r\n<hr><br>\r\nB".
            if (isHtml)
            {
                string preHtml1 = "";
                string preHtml2 = "<br>\r\n";
                string postHtml1 = "<br>\r\n";
                string postHtml2 = "";

                if (usePTags)
                {
                   preHtml1 = "<p>";
                   preHtml2 = "</p>\r\n";
                   postHtml1 = "<p>";
                   postHtml2 = "</p>";
                }

                return preHtml1 + TrimSpaces(part1, true) + preHtml2 +
                    betweenHtml + postHtml1 + TrimSpaces(part2, true) + postHtml2;

            }

            // Otherwise it's not HTML
            return TrimSpaces(part1, false) + "\r\n\r\n" + TrimSpaces(part2, false);
        }

        /// <summary>
        /// Trims most leading and trailing white space and also any trailing 
        /// or leading breaks (for when content is seen as HTML)
        /// </summary>
        public static string TrimSpaces(string text, bool isHtml)
        {
            // Null is treated as empty, so the result is never null.
            if (text == null)
                text = "";

            if (isHtml == false)
                return text.Trim();

            // The outer loop repeats until a full pass removes nothing, because trimming one kind
            // of tag can expose another, as in "<p>&nbsp;<br>Hi".
            bool cleanedOne = true;
            while (cleanedOne == true)
            {
                cleanedOne = false;
                text = text.Trim();

                string[] whitespaceTags = {"<br>", "<br/>", "<br />", "<p>", "<p/>", "<p />", "</p>", "&nbsp;"};
                foreach (string wsTag in whitespaceTags)
                {
                    // Matching is case-insensitive through the lowered copy, while the cut is made
                    // on the original text; the length guard keeps a string that is exactly one
                    // tag, such as "<br>", from becoming empty.
                    while (text.ToLowerInvariant().EndsWith(wsTag) && text.Length > wsTag.Length)
                    {
                        text = text.Substring(0, text.Length - wsTag.Length).Trim();
                        cleanedOne = true;
                    }
                    while (text.ToLowerInvariant().StartsWith(wsTag) && text.Length > wsTag.Length)
                    {
                        text = text.Substring(wsTag.Length).Trim();
                        cleanedOne = true;
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Order matters here: collapsed row and cell pairs are handled before single closing tags,
        /// and head and style blocks go before the generic tag strip so their contents are removed
        /// instead of left behind as text.
        /// </summary>
        public static string HtmlToPlainText(string html)
        {
            html = rxBR.Replace(html, "\r\n");
            html = rxP.Replace(html, "\r\n\r\n");
            html = rxHR.Replace(html, "\r\n----------------------------------------\r\n");
            html = rxTable.Replace(html, "\r\n");
            // For example "</td></tr>\r\n<tr><td>" becomes "</td> \r\n <td>", and the cell rule
            // below then turns the remaining "</td>" into a tab.
            html = rxTableRowCollapse.Replace(html, " \r\n ");
            html = rxTableRow.Replace(html, "\r\n");
            html = rxEndFont.Replace(html, " ");

			 html = rxTableCellCollapse.Replace(html, "\t ");
            html = rxTableCell.Replace(html, "\t ");

            html = rxHeadBlock.Replace(html, "");
            html = rxStyleBlock.Replace(html, "");
            // Every other tag is removed while its inner text is kept.
            html = rxTags.Replace(html, "");
            html = rxMultipleLines.Replace(html, "\r\n\r\n");

            // Entities are decoded only after tags are stripped, so an encoded "&lt;b&gt;"
            // survives as literal text; non-breaking spaces become ordinary spaces.
            return HttpUtility.HtmlDecode(html).Replace('\u00A0', ' ');
        }

        /// <summary>
        /// As HtmlToPlainText(html); with decodeEntities false the text stays HTML-encoded (a bare "&lt;"
        /// or "&amp;" comes back encoded), ready to be shown inside a page.
        /// </summary>
        public static string HtmlToPlainText(string html, bool decodeEntities)
        {
            string text = HtmlToPlainText(html);
            return decodeEntities ? text : HttpUtility.HtmlEncode(text);
        }

        public static string PlainTextToHtml(string text)
		{	
            if (text == null) text = "";

            // Encoding comes first so that the inserted <br/> tags are not escaped; only CRLF
            // pairs are converted, and a lone LF stays as it is.
            text = HttpUtility.HtmlEncode(text).Replace("\r\n", "<br/>");
            return text;
		}

		/// <summary>
		/// Removes the html, head, body and meta tags and the whole title block, but keeps the
		/// content inside them, so anything between the head tags other than meta and title, such
		/// as a style block, remains.
		/// </summary>
		public static string HtmlToEmbeddableHtml(string html)
		{

            if (html == null) html = "";

            // MS is stupid and adds all this crap to emails..
            if (html.IndexOf("urn:schemas-microsoft-com:vml") != -1)
            {
                // Office conditional comments and prefixed tags are stripped only when the VML
                // namespace string appears somewhere in the HTML.
                html = rxCommentMSO.Replace(html, "");
                html = rxMSOTags.Replace(html, "");
            }


            html = rxHTMLTags.Replace(html, "");
            html = rxHEADTags.Replace(html, "");
            html = rxMetaTags.Replace(html, "");
            html = rxMetaTitle.Replace(html, "");
            html = rxBODYTags.Replace(html, "");

			return html;
		}

    }
}
