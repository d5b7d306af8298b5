/*
 * Builds a single digest message from queued MIME messages and writes it to a file. AddMessage
 * collects readers, and the HeaderText, FooterText and Separator setters supply framing text.
 * Write then picks the output shape: a lone text/plain or text/html body, or multipart/mixed with
 * the bodies and the attachments copied from the originals. WritePlain and WriteHTML walk each
 * message's text parts through GetMessageTextParts and list attachment names found by
 * GetMessageAttachments. The StreamWriter field is shared with MessageLineReceiverSW so that
 * attachment lines can be streamed straight into the open file.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using EvbeDex.Common.MIME;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.GroupFileAccess;
using MimePart = EvbeDex.ZallaLio.GroupFileAccess.MimePart;
using RFC2822Header = EvbeDex.ZallaLio.Mime.RFC2822Header;

namespace EvbeDex.ZallaLio.MailStore
{
    public class DigestBuilder
    {
        /// <summary>
        /// Inside Write the header argument shadows this field, so Write sets headers on the
        /// argument and never on this field.
        /// </summary>
        public RFC2822Header header = new RFC2822Header("");
        /// <summary>
        /// With stripAttachments, these three flags come from the constructor and drive the body
        /// shape chosen in Write.
        /// </summary>
        private bool textOnly;
        private bool htmlOnly;
        private bool stripAttachments;

        private ArrayList messageList = new ArrayList();

        private string headerText = "";
        private string footerText = "";
        /// <summary>
        /// Text placed between consecutive messages; when it is empty, a bare line break is used
        /// instead.
        /// </summary>
        private string separator = "";
        private string boundary = "";

        public string HeaderText { set { headerText = value; } }

        public string FooterText { set { footerText = value; } }

        public string Separator { set { separator = value; } }

        /// <summary>
        /// Assigned by the using block in Write and read by MessageLineReceiverSW, so it is valid
        /// only while Write is running.
        /// </summary>
        private StreamWriter sw;

        /// <summary>
        /// Created once per instance on first read and then reused, so every reference within a
        /// Write call marks the same outer multipart.
        /// </summary>
        private string Boundary
        {
            get
            {
                if (boundary.Length == 0)
                {
                    // For example "----SM_" followed by a new GUID string.
                    boundary = string.Format("----SM_{0}", Guid.NewGuid().ToString());
                }
                return boundary;
            }
        }

        public DigestBuilder(bool strip, bool text, bool html)
        {
            stripAttachments = strip;
            textOnly = text;
            htmlOnly = html;
        }

        public void AddMessage(MimeReader message)
        {
            messageList.Add(message);
        }

        /// <summary>
        /// Returns the plain-text digest body, already quoted-printable encoded as UTF-8 so it can
        /// follow a quoted-printable transfer-encoding header.
        /// </summary>
        private string WritePlain(MimeReader[] messages)
        {
            MimePart[] messageParts = null;
            StringBuilder sb = new StringBuilder();
            string tempString = "";

            // The header text is treated as HTML and flattened, so markup in it does not appear
            // literally in the plain body.
            if (headerText.Length > 0)
                sb.Append(string.Format("{0}", HtmlConverter.HtmlToPlainText(headerText)));

            for (int i = 0; i < messages.Length; i ++)
            {
                // Plain parts are preferred, and HTML parts are used only when a message has no
                // text/plain part; a message with neither is skipped entirely, including its
                // From/Date/Subject block.
                messageParts = GetMessageTextParts(messages[i], "plain");
                if (messageParts.Length == 0)
                {
                    messageParts = GetMessageTextParts(messages[i], "html");
                }

                if (messageParts.Length > 0)
                {
                    // The separator is keyed on the message index, so it goes before every message
                    // except the first, even when the first was skipped.
                    if (i > 0)
                    {
                        if (separator.Length > 0)
                            sb.Append(string.Format("{0}\r\n",HtmlConverter.HtmlToPlainText(separator)));
                        else
                            sb.Append("\r\n");
                    }
                    // Encoded words in these headers are decoded so that non-ASCII senders and
                    // subjects read normally.
                    string tFrom = TextEncodingConverter.FindAndDecodeWords(messages[i].Header["from"]);
                    string tDate = TextEncodingConverter.FindAndDecodeWords(messages[i].Header["date"]);
                    string tSubject = TextEncodingConverter.FindAndDecodeWords(messages[i].Header["subject"]);

                    sb.Append(string.Format("From: {0}\r\nDate: {1}\r\nSubject: {2}\r\n\r\n", tFrom, tDate, tSubject));
                    // Any exception while extracting or decoding stops output for the rest of this
                    // message's parts, but the digest carries on with the next message.
                    try
                    {
                        for (int p = 0; p < messageParts.Length; p++)
                        {
                            tempString = messages[i].ExtractPart(messageParts[p]);

                            // A missing header yields "7bit", which matches neither branch below,
                            // so the part text is kept exactly as extracted.
                            string tTransferEncoding = GetTransferEncoding(messageParts[p]);
                            Encoding tEncoding = GetEncoding(messageParts[p]);

                            if (tTransferEncoding.ToLowerInvariant() == "quoted-printable")
                            {
                                tempString = TextEncodingConverter.DecodeQuotedPrintable(tempString, tEncoding);
                            }
                            else if (tTransferEncoding.ToLowerInvariant() == "base64")
                            {
                                tempString = TextEncodingConverter.DecodeMimePartBase64(tempString, tEncoding);
                            }

                            // This check covers the HTML fallback parts chosen above, turning them
                            // into readable text.
                            if (messageParts[p].Header.ContentSubtype.ToLowerInvariant() == "html")
                            {
                                // it's not plain, so let's attempt a plain text conversion for legibility
                                tempString = HtmlConverter.HtmlToPlainText(tempString);
                            }

                            sb.Append(tempString + "\r\n");

                            // The attachment list is rebuilt and appended after each text part of
                            // the message.
                            MimePart[] AttachmentParts = GetMessageAttachments(messages[i]);
                            // The greedy capture takes everything between the first quote after
                            // filename= and the last quote on the matched line.
                            string sPattern = @"filename=""(.*)""";
                            Regex r = new Regex(sPattern, RegexOptions.None);
                            Match m;
                            string aName;
                            bool didOne = false;
                            foreach (MimePart attachmentPart in AttachmentParts)
                            {
                                if (didOne == false)
                                {
                                    sb.Append("\r\n");
                                    didOne = true;
                                }
                                m = r.Match(attachmentPart.Header.Text);
                                // When the header has no match, the group is empty and an empty
                                // name is printed.
                                aName = m.Groups[1].ToString();
                                if (stripAttachments)
                                    sb.Append(string.Format("[removed attachment: {0}]\r\n", aName));
                                else
                                    sb.Append(string.Format("[attached: {0}]\r\n", aName));
                            }
                        }
                    }
                    catch { }

                }
            }
            if (footerText.Length > 0)
                sb.Append(string.Format("{0}", HtmlConverter.HtmlToPlainText(footerText)));

            // The whole body is encoded in one pass, after every message and the footer have been
            // appended.
            return MimeEncoder.EncodeToQuotedPrintable(sb.ToString(), Encoding.UTF8);
        }


        /// <summary>
        /// HTML counterpart of WritePlain: it prefers text/html parts, converts plain parts to HTML
        /// and returns quoted-printable UTF-8.
        /// </summary>
        private string WriteHTML(MimeReader[] messages)
        {
            MimePart[] messageParts = null;
            StringBuilder sb = new StringBuilder();
            string tempString = "";

            // Header, separator and footer text are inserted as raw HTML, with only CRLF turned
            // into <br />, while message headers and attachment names are HTML-encoded.
            if (headerText.Length > 0)
                sb.Append(string.Format("{0}<br />", headerText.Replace("\r\n", "<br />")));
            for (int i = 0; i < messages.Length; i++)
            {

                messageParts = GetMessageTextParts(messages[i], "html");
                if (messageParts.Length == 0)
                {
                    messageParts = GetMessageTextParts(messages[i], "plain");
                }

                if (messageParts.Length > 0)
                {
                    if (i > 0)
                    {
                        if (separator.Length > 0)
                            sb.Append(string.Format("{0}<br />", separator.Replace("\r\n", "<br />")));
                        else
                            sb.Append("<br />");
                    }
                    string tFrom = TextEncodingConverter.FindAndDecodeWords(messages[i].Header["from"]);
                    string tDate = TextEncodingConverter.FindAndDecodeWords(messages[i].Header["date"]);
                    string tSubject = TextEncodingConverter.FindAndDecodeWords(messages[i].Header["subject"]);

                    sb.Append(string.Format("<b>From</b>: {0}<br /><b>Date</b>: {1}<br /><b>Subject</b>: {2}<br /><br />", HttpUtility.HtmlEncode(tFrom), HttpUtility.HtmlEncode(tDate), HttpUtility.HtmlEncode(tSubject)));
                    try
                    {
                        for (int p = 0; p < messageParts.Length; p++)
                        {
                            tempString = messages[i].ExtractPart(messageParts[p]);

                            string tTransferEncoding = GetTransferEncoding(messageParts[p]);
                            Encoding tEncoding = GetEncoding(messageParts[p]);

                            if (tTransferEncoding.ToLowerInvariant() == "quoted-printable")
                            {
                                tempString = TextEncodingConverter.DecodeQuotedPrintable(tempString, tEncoding);
                            }
                            else if (tTransferEncoding.ToLowerInvariant() == "base64")
                            {
                                tempString = TextEncodingConverter.DecodeMimePartBase64(tempString, tEncoding);
                            }

                            // Plain parts are escaped and line-broken, and anything else is
                            // stripped of its html/head/body/meta/title wrappers so it can sit
                            // inside one page.
                            if (messageParts[p].Header.ContentSubtype.ToLowerInvariant() == "plain")
                            {
                                // it's plain, so let's go to HTML gently
                                tempString = HtmlConverter.PlainTextToHtml(tempString);
                            }
                            else
                            {
                                tempString = HtmlConverter.HtmlToEmbeddableHtml(tempString);
                            }

                            sb.Append(tempString + "<br />");

                            MimePart[] AttachmentParts = GetMessageAttachments(messages[i]);
                            // This pattern allows an unquoted name and stops at a quote,
                            // semicolon, CR, LF or '$'; for example filename="a.pdf"; yields
                            // a.pdf.
                            string sPattern = @"filename=""?([^$\r\n"";]*)";
                            Regex r = new Regex(sPattern, RegexOptions.None);
                            Match m;
                            string aName;
                            bool didOne = false;
                            foreach (MimePart attachmentPart in AttachmentParts)
                            {
                                if (didOne == false)
                                {
                                    sb.Append("<br />");
                                    didOne = true;
                                }

                                m = r.Match(attachmentPart.Header.Text);
                                aName = m.Groups[1].ToString();

                                if (stripAttachments)
                                    sb.Append(string.Format("<i>[removed attachment: {0}]</i><br />", HttpUtility.HtmlEncode(aName)));
                                else
                                    sb.Append(string.Format("<i>[attached: {0}]</i><br />", HttpUtility.HtmlEncode(aName)));
                            }

                        }
                    }
                    catch { }

                }
            }
            if (footerText.Length > 0)
                sb.Append(string.Format("{0}<br />", footerText.Replace("\r\n", "<br />")));

            return MimeEncoder.EncodeToQuotedPrintable(sb.ToString(), Encoding.UTF8);
        }
        /// <summary>
        /// Any exception while reading the header, such as the header being absent, falls back to
        /// "7bit".
        /// </summary>
        private static string GetTransferEncoding(MimePart mimePart)
        {
            // Get the transfer encoding if it exists, otherwise default to 7bit
            try
            {
                return	mimePart.Header["Content-Transfer-Encoding"].PrimaryValue;
            }
            catch
            {
            }

            return "7bit";
        }

        /// <summary>
        /// Resolves the charset parameter of Content-Type to an Encoding, starting from iso-8859-1
        /// when no charset is given.
        /// </summary>
        private static Encoding GetEncoding(MimePart mimePart)
        {
            // default to iso-8859-1 unless we find a charset then that's the way to go..
            string tEncodingName = "iso-8859-1";

            try
            {
                foreach (MimeHeaderFieldParameter param in mimePart.Header["Content-Type"].Parameters)
                {
                    // Surrounding quotes and spaces are trimmed, so charset="utf-8" becomes utf-8;
                    // if several charset parameters appear, the last one wins.
                    if (param.Attribute.EqualsInvariant("charset"))
                        tEncodingName = param.Value.Trim(new char[] { '"', ' ' });
                }
            }
            catch { }

            // An unknown charset name makes Encoding.GetEncoding throw, which leaves
            // Encoding.Default as the result.
            Encoding e = Encoding.Default;
            try
            {
                e = Encoding.GetEncoding(tEncodingName);
            }
            catch { }

            return e;
        }

        /// <summary>
        /// Writes the complete digest, headers and body, to filePath, overwriting any existing
        /// file; messages added after this call are not included.
        /// </summary>
        public void Write(string filePath, RFC2822Header header)
        {
            MimeReader[] messages = (MimeReader[])messageList.ToArray(typeof(MimeReader));

            // Set when any queued message has at least one attachment, which forces the
            // multipart/mixed branch even if textOnly or htmlOnly is set.
            bool isTextOnly = false;

            //determine if there are attachments
            foreach (MimeReader message in messages)
            {
                MimePart[] AttachmentParts = GetMessageAttachments(message);
                if (AttachmentParts.Length > 0)
                {
                    isTextOnly = true;
                    break;
                }
            }
            using (sw = new StreamWriter(filePath, false, System.Text.Encoding.Default))
            {
                // These headers are written onto the caller's header object, so the caller sees
                // them after the call.
                header["MIME-Version"] = "1.0";

                // by default we'll use quoted-printable, we don't want to give up on 8-bit
                header["Content-Transfer-Encoding"] = "quoted-printable";

                // messages in a digest pick up the digest time, use what time it is now..
                header["Date"] = RFC2822Formatter.FormatDate(System.DateTime.Now);

                string content = "";
                MimePart[] AttachmentParts;
                // Single-part output needs a text-only or HTML-only digest and no attachments
                // anywhere; when both flags are set, the plain branch wins.
                if (textOnly == true && isTextOnly == false)
                {
                    header["Content-Type"] = "text/plain;\r\n\tcharset=\"utf-8\"";
                    content = WritePlain(messages);

                    sw.Write(header.ToString());
                    sw.Write(content);
                }
                else if (htmlOnly == true && isTextOnly == false)
                {
                    header["Content-Type"] = "text/html;\r\n\tcharset=\"utf-8\"";
                    content = WriteHTML(messages);

                    sw.Write(header.ToString());
                    sw.Write(content);
                }
                else
                {
                    // In the multipart path, the outer boundary wraps the bodies and any copied
                    // attachments.
                    header["Content-Type"] = "multipart/mixed;\r\n\tcharset=\"utf-8\";\r\n\tboundary=" + Boundary;

                    sw.Write(header.ToString());
                    sw.Write("This is a multi-part message in MIME format.\r\n\r\n");

                    // With neither flag set, both bodies are written inside a nested
                    // multipart/alternative that has its own fresh boundary; otherwise the single
                    // body sits directly under the outer boundary.
                    bool bothBodies = htmlOnly != true && textOnly != true;
                    string bodyBoundary = Boundary;
                    if (bothBodies)
                    {
                        bodyBoundary = string.Format("----SM_{0}", Guid.NewGuid().ToString());
                        sw.Write(string.Format("\r\n--{0}\r\n", Boundary));
                        sw.Write("Content-Type: multipart/alternative;\r\n\tboundary=" + bodyBoundary + "\r\n\r\n");
                    }
                    // When both flags are set, neither of these blocks runs, so only attachment
                    // sections follow.
                    if (htmlOnly != true)
                    {
                        sw.Write(string.Format("\r\n--{0}\r\n", bodyBoundary));
                        sw.Write("Content-Type: text/plain;\r\n\tcharset=\"utf-8\"\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n");
                        content = WritePlain(messages);
                        sw.Write(content);
                    }
                    if (textOnly != true)
                    {
                        sw.Write(string.Format("\r\n--{0}\r\n", bodyBoundary));
                        sw.Write("Content-Type: text/html;\r\n\tcharset=\"utf-8\"\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n");
                        content = WriteHTML(messages);
                        sw.Write(content);
                    }
                    // Closes the nested alternative before any attachment sections are written
                    // under the outer boundary.
                    if (bothBodies)
                    {
                        sw.Write(string.Format("\r\n--{0}--\r\n", bodyBoundary));
                    }
                    // Stripped attachments still appear by name in the bodies, but their content
                    // is copied only when stripAttachments is false.
                    if (stripAttachments == false)
                    {
                        foreach (MimeReader message in messages)
                        {
                            AttachmentParts = GetMessageAttachments(message);
                            foreach (MimePart attachmentPart in AttachmentParts)
                            {
                                sw.Write(string.Format("\r\n--{0}\r\n", Boundary));

                                // The attachment's original header text is copied as it stands,
                                // and its content lines are streamed through MessageLineReceiverSW
                                // into sw.
                                sw.Write(attachmentPart.Header.Text + "\r\n");
                                message.FeedMessagePart(new MessageLineFeederDelegate(MessageLineReceiverSW), attachmentPart);
                            }
                        }
                    }

                    // Closing delimiter for the outer multipart, written after every body and
                    // attachment section.
                    sw.Write(string.Format("\r\n--{0}--\r\n", Boundary));
                }
            }

        }

        /// <summary>
        /// Returns, in document order, every text part of the given subtype, such as "plain" or
        /// "html", found in the message.
        /// </summary>
        private MimePart[] GetMessageTextParts(MimeReader message, string subType)
        {
            ArrayList partList = new ArrayList();
            GetTextParts(partList, message.MainPart, subType);
            return (MimePart[])partList.ToArray(typeof(MimePart));
        }

        private void GetTextParts(ArrayList partList, MimePart mimePart, string subType)
        {
            // Only multipart/mixed and multipart/alternative are descended; other multipart kinds,
            // such as related, and their children are ignored.
            if (mimePart.Header.ContentType.ToLowerInvariant() == "multipart")
            {
                // Only scan into known multiparts
                if (mimePart.Header.ContentSubtype.ToLowerInvariant() == "mixed" || mimePart.Header.ContentSubtype.ToLowerInvariant() == "alternative")
                {
                    foreach (MimePart part in mimePart.Parts)
                    {
                        // Call this function recursively
                        GetTextParts(partList, part, subType);
                    }
                }
            }
            else if (mimePart.Header.ContentType.ToLowerInvariant() == "text" && mimePart.Header.ContentSubtype.ToLowerInvariant() == subType)
            {
                //Add to collection
                partList.Add(mimePart);
            }
        }

        /// <summary>
        /// Collects attachment parts across the whole message tree, in document order.
        /// </summary>
        private MimePart[] GetMessageAttachments(MimeReader message)
        {
            ArrayList partList = new ArrayList();
            GetAttachments(partList, message.MainPart);
            return (MimePart[])partList.ToArray(typeof(MimePart));
        }

        private void GetAttachments(ArrayList partList, MimePart mimePart)
        {
            if (mimePart.Header.ContentType.ToLowerInvariant() == "multipart")
            {
                // Only scan into known multiparts
                if (mimePart.Header.ContentSubtype.ToLowerInvariant() == "mixed" || mimePart.Header.ContentSubtype.ToLowerInvariant() == "alternative")
                {
                    foreach (MimePart part in mimePart.Parts)
                    {
                        // Call this function recursively
                        GetAttachments(partList, part);
                    }
                }
            }
            // Every part, multipart containers included, is tested; a missing Content-Disposition
            // or any exception while reading it means the part is not collected.
            try
            {
                // A part counts as an attachment when its disposition is "attachment" or the
                // disposition text contains "filename", so inline parts with a file name are
                // included too.
                if (mimePart.Header["Content-Disposition"].PrimaryValue.ToLowerInvariant() == "attachment" || mimePart.Header["Content-Disposition"].ToString().IndexOf("filename") > -1)
                {
                    partList.Add(mimePart);
                }
            }
            catch { }
        }

        /// <summary>
        /// Line callback for MimeReader.FeedMessagePart; it appends a line break to each line it
        /// writes into the file Write has open.
        /// </summary>
        private void MessageLineReceiverSW(ref string line)
        {
            sw.WriteLine(line);
        }

    }
}
