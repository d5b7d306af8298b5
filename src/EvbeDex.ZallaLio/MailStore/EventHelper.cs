/*
 * Builds system-generated messages and drops each into the mail spool as a .eml message file plus
 * a .hdr envelope file. SendEmailBCC derives a plain-text alternative from HTML with a fixed chain
 * of regular expressions, encodes the bodies through the shared Encoder, builds the MIME message
 * and hands its text to AddMessageToSpool. SentAlertEmail builds a simpler plain-text message with
 * MimeMessageCreator and takes the same route. AddMessageToSpool names the file pair and formats
 * the envelope, and WriteToSpool writes each file. The regexes and the SpoolManager are static and
 * shared by every call.
 */
using System;
using EvbeDex.Common.EnumerableExtensions;
using EvbeDex.Common.SimpleLogging;
using Abderaware.Net.Mime;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.Common.Text;

using EvbeDex.Common.MIME;

namespace EvbeDex.ZallaLio.MailStore
{
    public class EventHelper
    {
        /// <summary>
        /// Its NextPath is the spool folder that both send methods write into.
        /// </summary>
        private static SpoolManager spoolMan = new SpoolManager();
        private static System.Text.RegularExpressions.Regex rxBR = new System.Text.RegularExpressions.Regex(@"\<br\s*/?\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches only a bare &lt;p&gt;; a paragraph tag with attributes gets no line break and is
        /// simply removed by rxTags.
        /// </summary>
        private static System.Text.RegularExpressions.Regex rxP = new System.Text.RegularExpressions.Regex(@"\<p\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxHR = new System.Text.RegularExpressions.Regex(@"\<hr[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxTable = new System.Text.RegularExpressions.Regex(@"\<\/?\s*table[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxTableRow = new System.Text.RegularExpressions.Regex(@"\<\/tr[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxTableCellCollapse = new System.Text.RegularExpressions.Regex(@"\<\/td[^>]*\>[\s]*\<td[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxTableRowCollapse = new System.Text.RegularExpressions.Regex(@"\<\/tr[^>]*\>[\s]*\<tr[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxTableCell = new System.Text.RegularExpressions.Regex(@"\<\/td[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxEndFont = new System.Text.RegularExpressions.Regex(@"\<\/font[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxHeadBlock = new System.Text.RegularExpressions.Regex(@"\<HEAD[^>]*\>[\s\S]*?\</HEAD[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxStyleBlock = new System.Text.RegularExpressions.Regex(@"\<STYLE[^>]*\>[\s\S]*?\</STYLE[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static System.Text.RegularExpressions.Regex rxTags = new System.Text.RegularExpressions.Regex(@"\<[^>]*\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        /// <summary>
        /// The \s+ also spans line breaks, so a run of blank or whitespace-only lines collapses to
        /// one empty line: \r\n  \r\n\r\n becomes \r\n\r\n.
        /// </summary>
        private static System.Text.RegularExpressions.Regex rxMultipleLines = new System.Text.RegularExpressions.Regex(@"\r\n\s+\r\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        /// <summary>
        /// toAddresses decides who the spool delivers to, while toHeader is only written into the
        /// To header, so a recipient left out of toHeader receives the message without being shown.
        /// Any exception in the method is swallowed, so nothing is spooled and the caller is not
        /// told.
        /// </summary>
        public static void SendEmailBCC(bool html, string from, string toAddresses, string toHeader, string subject, string bodyText)
        {
            try
            {
                Message message;
                string html_body = "";
                string text_body = "";

                if (!html)
                {
                    html_body = bodyText;
                    text_body = bodyText;
                }
                else //HTML
                {
                    html_body = bodyText;
                    // Example: Hi<br>there<p>Bye becomes Hi\r\nthere\r\n\r\nBye, and an <hr>
                    // becomes a line of dashes.
                    string converted = rxBR.Replace(html_body, "\r\n");
                    converted = rxP.Replace(converted, "\r\n\r\n");
                    converted = rxHR.Replace(converted, "\r\n----------------------------------------\r\n");
                    converted = rxTable.Replace(converted, "\r\n");
                    // Each collapse pattern runs before its single-tag form, so </tr> <tr> or
                    // </td> <td> is replaced together with the whitespace between them and yields
                    // one separator instead of a separator plus leftover spacing.
                    converted = rxTableRowCollapse.Replace(converted, " \r\n ");
                    converted = rxTableRow.Replace(converted, "\r\n");
                    converted = rxEndFont.Replace(converted, " ");
                    converted = rxTableCellCollapse.Replace(converted, "\t ");
                    converted = rxTableCell.Replace(converted, "\t ");
                    // HEAD and STYLE blocks are removed with their contents before rxTags strips
                    // the remaining tags; otherwise their title or CSS text would stay in the
                    // plain-text body.
                    converted = rxHeadBlock.Replace(converted, "");
                    converted = rxStyleBlock.Replace(converted, "");
                    converted = rxTags.Replace(converted, "");
                    converted = rxMultipleLines.Replace(converted, "\r\n\r\n");

                    text_body = converted;
                }
                // The encoder returns the encoded text together with the charset and transfer
                // encoding it chose; both are copied into the headers below so they describe the
                // body as encoded.
                EncodedResult textEncoding = EvbeDex.Common.Text.Encoder.EncodeBodyString(text_body, Encoding.UTF8.CodePage);
                text_body = textEncoding.text;
                
                EncodedResult htmlEncoding;
                Part textPlain;
                if (html)
                {
                    htmlEncoding = EvbeDex.Common.Text.Encoder.EncodeBodyString(html_body, Encoding.UTF8.CodePage);
                    html_body = htmlEncoding.text;

                    // In multipart/alternative the last part is the preferred one, so the HTML
                    // part is added after the plain-text part and clients that can render HTML
                    // show it.
                    message = new Message("multipart", "alternative");

                    textPlain = new Part("text", "plain");

                    textPlain.Body = text_body;
                    textPlain.ContentSubtypeParameters.Remove("charset");
                    textPlain.ContentSubtypeParameters.Add("charset", textEncoding.encoding.BodyName);
                    // Only quoted-printable is named; any other transfer encoding reported by the
                    // encoder is declared as 7bit.
                    textPlain.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", textEncoding.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");

                    message.Parts.Add(textPlain);

                    Part textHtml = new Part("text", "html");
                    textHtml.Body = html_body;
                    textHtml.ContentSubtypeParameters.Remove("charset");
                    textHtml.ContentSubtypeParameters.Add("charset", htmlEncoding.encoding.BodyName);
                    textHtml.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", htmlEncoding.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");

                    message.Parts.Add(textHtml);
                }
                else
                {
                    message = new Message("text", "plain");
                    message.Body = text_body;
                    message.ContentSubtypeParameters.Remove("charset");
                    message.ContentSubtypeParameters.Add("charset", textEncoding.encoding.BodyName);
                    message.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", textEncoding.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");
                }

                string convertedSub = EvbeDex.Common.Text.Encoder.EncodeHeaderString(subject, Encoding.UTF8.CodePage, "Subject: ").text;
                message.Subject = convertedSub;
                message.From = from;
                message.ReplyTo = from;
                message.To = toHeader;
                message.Date = Rfc822DateTime.ToString(DateTime.Now);
                Header id = new Header();
                id.Name = "Message-ID";
                // Two hyphen-free GUIDs form a <local@domain> identifier, each side 32 hexadecimal
                // digits.
                id.Value = string.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Guid.NewGuid().ToString().Replace("-", ""));
                message.Headers.Add(id);
                
                string messageText = message.GetMimeText();
                
                message.MessageID = string.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Guid.NewGuid().ToString().Replace("-", ""));

                // The bare address is extracted for the envelope sender; if parsing throws, the
                // raw from string is used instead.
                string fromAddy = from;
                try
                {
                    fromAddy = EvbeDex.Common.Text.EmailParser.GetEmailAddress(from);
                }
                catch
                {
                }
                // The authenticated user is bypass, which AddMessageToSpool writes into the header
                // file unchanged.
                AddMessageToSpool(spoolMan.NextPath, fromAddy, EvbeDex.Common.Text.EmailParser.GetEmailAddresses(toAddresses), messageText, "bypass");

                message.Dispose();
                message = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike SendEmailBCC, this writes 8-bit UTF-8 plain text with an X-ZallaLio-Event: true
        /// header, uses the unparsed from string as the return path, and lets exceptions reach the
        /// caller; owner becomes the authenticated user.
        /// </summary>
        public static void SentAlertEmail(string from, string toAddresses, string subject, string body, string owner)
        {
            MimeMessageCreator message = new MimeMessageCreator("text", "plain", Encoding.UTF8.CodePage, MIMETransferEncoding._8Bit);
            message.To = toAddresses;
            message.Data = body;
            message.Date = EvbeDex.Common.TextHelper.GetRFC822Date();
            message.From = from;
            message.Subject = subject;
            message.SetHeader("X-ZallaLio-Event", "true");

            AddMessageToSpool(spoolMan.NextPath, from, EvbeDex.Common.Text.EmailParser.GetEmailAddresses(toAddresses), message.ToString(), owner);
        }

        /// <summary>
        /// Writes the message as &lt;name&gt;.eml and an envelope as &lt;name&gt;.hdr in spoolPath,
        /// both sharing one unique base name from Mailman.
        /// </summary>
        public static void AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string messageText, string authenticatedUser)
        {
            string baseFileName = Mailman.Get().GetUniqueSpoolFileName();
            string hdrFilePath = System.IO.Path.Combine(spoolPath, string.Format("{0}.hdr", baseFileName));
            string emlFilePath = System.IO.Path.Combine(spoolPath, string.Format("{0}.eml", baseFileName));
            string toMimeHeader = "";

            if (recipients.Length > 0)
            {
                toMimeHeader += recipients[0];
                for (int i = 1; i < recipients.Length; i++)
                {
                    toMimeHeader += ",";
                    toMimeHeader += recipients[i];
                }
            }
            else
                return;

            // A null or empty owner becomes bypass; otherwise e.g. admin becomes _event@admin,
            // while a value already containing @ is kept.
            if (string.IsNullOrEmpty(authenticatedUser))
                authenticatedUser = "bypass";

            //If we dont have an @ sign lets make an email address so it doesnt fail validation
            else if (!authenticatedUser.Contains("@"))
                authenticatedUser = string.Format("_event@{0}", authenticatedUser);

            string msgTxt = messageText;

            // The header file holds the line Written, then the return path, the comma-joined
            // recipients, the auth line and a fixed messageType line, each ending in CRLF.
            const string hdrText = "Written\r\n{0}\r\n{1}\r\nauth: {2}\r\nmessageType: 4\r\n";
            string hdrTxt = string.Format(hdrText, returnPath, toMimeHeader, authenticatedUser);

            // The .eml is written first, so once the header file exists the message file beside it
            // is already complete.
            WriteToSpool(emlFilePath, ref msgTxt);
            WriteToSpool(hdrFilePath, ref hdrTxt);
        }

        public static void WriteToSpool(string filePath, ref string text)
        {
            System.IO.StreamWriter writer = null;
            try
            {
                // FileMode.Create truncates any existing file. Text is written as UTF-8 without
                // a byte order mark.
                System.IO.Stream createStream = new System.IO.BufferedStream(new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write));
                writer = new System.IO.StreamWriter(createStream, new System.Text.UTF8Encoding(false));

                writer.Write(text);
            }
            finally
            {
                // Closing the writer flushes its buffer and closes the BufferedStream and
                // FileStream beneath it; it runs even when Write throws.
                if (writer != null)
                    writer.Close();
            }
        }
    }
}
