/*
 * Handles mail sent to a mailing list and mail sent to the list server's command address. An
 * instance is built for one spooled message and one list address, and Process then decides whether
 * the sender is unsubscribing, is rejected, or may post. For an accepted post, the list hands
 * batches of subscribers to WriteMessageToSpool, which spools one edited copy plus a header file
 * per batch, and CopyMessageToDigestBox stores a copy for digest readers. The static
 * ProcessCommand path needs no instance: it finds the first command line in the message's text
 * parts, runs it and spools a reply. Both paths share the static mailman and spool manager.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;
using System.Text.RegularExpressions;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Processes one list posting per instance; the command-handling members are static and are
    /// used without an instance.
    /// </summary>
    public class ListProcessor
    {
        private MimeReader message = null;       // the incoming mime message
        private string listAddress = "";         // the address of the list
        private string returnPath = "";          // the return path of the message
        /// <summary>
        /// Static, so every instance and the static command path share the same lookup object for
        /// lists, domains, mailboxes and spool file names.
        /// </summary>
        private static Mailman mailman = Mailman.Get();     // the mailman to control the subscribers and lists
        /// <summary>
        /// Shared by every instance and by ProcessCommand; each reply and each spool copy asks it
        /// for NextPath to choose the spool directory.
        /// </summary>
        private static SpoolManager spoolManager = new SpoolManager();
        private List list = null;                // the list object
        private SpoolMessage spoolMessage = null;// the message we are processing
        /// <summary>
        /// Static and shared by all calls; ExtractCommandLine overwrites it for each text part it
        /// reads, so it holds only the last part examined.
        /// </summary>
        private static string textPart = "";    // the total text part for plain and html parts together
        /// <summary>
        /// Copies the parsed message, its return path and the list address out of the spool
        /// message, then looks the list up. A list that cannot be found throws here, so Process and
        /// the helpers can rely on list being set.
        /// </summary>
        public ListProcessor(SpoolMessage spoolMessage, string listAddress)
        {
            this.spoolMessage = spoolMessage;
            message = spoolMessage.Message;
            returnPath = spoolMessage.HeaderFile.ReturnPath;
            this.listAddress = listAddress;
            // attempt to get the list
            if (!mailman.GetList(listAddress, out list))
            {
                throw new Exception(String.Format("Failed to retrieve the list '{0}'", listAddress));
            }
        }
        /// <summary>
        /// The checks run in a fixed order, and each rejection spools a reply to the sender and
        /// returns: subject unsubscribe, disabled list, password, size, then posting permission.
        /// Because the unsubscribe check comes first, a sender can leave a disabled list, and no
        /// password is asked for to do so.
        /// </summary>
        public void Process()
        {
            RFC2822AddressLine fromHeader = new RFC2822AddressLine(message.Header["from"]);
            string fromEmailAddress = "";
            if (fromHeader.Addresses.Length > 0)
            {
                // Only the first From address is used; with no parsable address fromEmailAddress
                // stays empty and is still used as the reply target below.
                fromEmailAddress = String.Format("{0}@{1}", fromHeader.Addresses[0].localPart, fromHeader.Addresses[0].domain);
            }

            // check for an unsubscribe with a subject of unsubscribe
            if (list.settings.allowUnsubscribeViaSubject && message.Header["subject"].Trim().ToLower() == "unsubscribe")
            {
                // remove the sender from the list
                list.RemoveSubscribers(new string[] { fromEmailAddress });
                // A subject of exactly 'unsubscribe', ignoring case and surrounding spaces,
                // removes the sender from both the normal and the digest subscribers, so digest
                // readers leave by the same subject line.
                list.RemoveDigestSubscribers(new string[] { fromEmailAddress });

                if (list.settings.sendUnsubscribeEmail)
                {
                    // The confirmation is optional; the removal above has already taken effect
                    // whether or not it is sent.
                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, listAddress, new string[] { fromEmailAddress }, String.Format("You have unsubscribed from {0}", listAddress), new string[0], String.Format("You have unsubscribed from {0}\r\n", listAddress));
                }
                return;
            }

            // make sure the list is enabled
            if (list.settings.disabled)
            {
                // A disabled list refuses every post except the subject unsubscribe handled above.
                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, listAddress, new string[] { fromEmailAddress }, String.Format("Failed to post to the {0} list", listAddress), new string[0], String.Format("The list has been disabled.\r\n"));
                return;
            }

            // check for password
            if (list.settings.requirePassword)
            {
                // ExtractPassword reads the trimmed text between '[:' and ':]' in the subject, so
                // 'Re: [:abc:] Notes' yields 'abc'; a subject without the markers yields an empty
                // string.
                string password = ExtractPassword(message.Header["subject"]);
                if (password != list.settings.password)
                {
                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", listAddress, new string[] { fromEmailAddress }, String.Format("Failed to post to the {0} list", listAddress), new string[0], String.Format("The password you provided to post to the {0} mailing list was incorrect.\r\n", listAddress));
                    return;
                }
            }

            // check for the message size
            if (list.settings.maxMessageSize > 0 && ((message.Size / 1024) >= list.settings.maxMessageSize))
            {
                // Size is divided by 1024 with integer division and compared with maxMessageSize
                // in kilobytes: with a limit of 100, a size of 102399 gives 99 and passes, while
                // 102400 gives 100 and is rejected. A limit of zero or less turns the check off.
                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", listAddress, new string[] { fromEmailAddress }, String.Format("Failed to post to the {0} list", listAddress), new string[0], String.Format("The size of your message exceeded the maximum size allowed of {1} kilobytes.\r\n", listAddress, list.settings.maxMessageSize));
                return;
            }

            // check posting permission
            if (list.CanPost(fromEmailAddress))
            {
                // crazy cool callback delegate!
                list.FeedSubscribers(new ListSubcriberFeederDelegate(WriteMessageToSpool), list.settings.recipientsPerMessage);

                // check the digest mode
                if (list.settings.enableDigest)
                {
                    // Digest storage happens after the per-subscriber copies have been handed to
                    // FeedSubscribers, and only for posts that passed every check above.
                    CopyMessageToDigestBox();
                }
            }
            else
            {
                // A sender that CanPost refuses gets a refusal; nothing is spooled for subscribers
                // and no digest copy is made.
                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", listAddress, new string[] { fromEmailAddress }, String.Format("You do not have permission to post to the {0} list", listAddress), new string[0], String.Format("Sorry, you do not have permission to post to the {0} mailing list.\r\n", listAddress));
            }
        }

        /// <summary>
        /// Modifies a copy of the incoming mime message and writes it to the spool so it can be picked up for final delivery.
        /// </summary>
        /// <param name="recipients">Recipients to send the copy of the message to</param>
        private void WriteMessageToSpool(string[] recipients)
        {
            // make a copy of the message and modify it
            string messageFileName = Path.GetFileName(message.FilePath);
            // The unique name is used for both output files and is also embedded in the new
            // Message-ID, so each batch gets its own identifier.
            string spoolFile = mailman.GetUniqueSpoolFileName();

            // Both output files share this base path in the spool directory and differ only by the
            // .eml and .hdr extensions.
            string finalPath = Path.Combine(spoolManager.NextPath, spoolFile);

            string messagePath = finalPath + ".eml";
            string headerPath = finalPath + ".hdr";

            // create the header file for the new spool message
            StringBuilder sb = new StringBuilder();
            // An empty batch writes nothing; the check comes before any file is created.
            if (recipients.Length == 0)
            {
                return;
            }

            // Recipients are joined with commas and no spaces, e.g. {a@x, b@y} becomes 'a@x,b@y',
            // and written as one line of the header file.
            sb.Append(recipients[0]);
            for (int i = 1; i < recipients.Length; i++)
            {
                sb.AppendFormat(",{0}", recipients[i]);
            }

            // Any failure from here on is caught and not rethrown, so a failed copy for one batch
            // does not propagate to the caller.
            try
            {
                // clone the message
                MessageCloner cloner = new MessageCloner(message.FilePath);

                // do some edits to the cloned message
                cloner.header["message-id"] = String.Format("<{0}_{1}@{2}>", Environment.TickCount, spoolFile, mailman.settings.hostName);
                // The Message-ID above takes the form <ticks_spoolname@host>. The subject loses
                // everything up to and including ':]', so the posting password does not reach
                // subscribers.
                cloner.header["subject"] = StripPassword(cloner.header["subject"]);
                // The list's subject prefix is added only when the subject does not already
                // contain it, so replies that keep the prefix are not tagged twice: with prefix
                // '[news]', 'Re: [news] Hi' stays as is and 'Hi' becomes '[news] Hi'.
                if (list.settings.prependSubject && cloner.header["subject"].IndexOf(list.settings.subject) == -1)
                {
                    cloner.header["subject"] = list.settings.subject + " " + cloner.header["subject"];
                }
                // Replies go either to the list or to the original return path, never to both.
                if (list.settings.replyToList)
                {
                    cloner.header["reply-to"] = listAddress;
                }
                else
                {
                    cloner.header["reply-to"] = returnPath;
                }
                // Precedence and Sender mark the copy as list traffic sent on behalf of the
                // moderator.
                cloner.header["precedence"] = "list";
                cloner.header["sender"] = list.moderator;

                // write the cloned message out
                using (StreamWriter sw = new StreamWriter(messagePath, false, Encoding.Default))
                {
                    // Only the edited header comes from the cloner; the body is rebuilt from the
                    // original parsed message by WriteMessageParts, which writes no top-level
                    // headers and so relies on this header for the top-level Content-Type and
                    // boundary.
                    sw.Write(cloner.header.ToString());
                    WriteMessageParts(message, sw);
                }

                // write the cloned message's header out as well
                using (StreamWriter sw = new StreamWriter(headerPath, false, Encoding.Default))
                {
                    // Header file layout: a 'Written ' line, the moderator address, the
                    // comma-joined recipients and, for authenticated submissions, an 'auth:' line
                    // naming the user. The .hdr file is written only after the .eml file has been
                    // closed.
                    sw.WriteLine("Written ");
                    sw.WriteLine(list.moderator);
                    sw.WriteLine(sb.ToString());
                    if (spoolMessage.HeaderFile.IsAuthenticated)
                    {
                        sw.WriteLine(String.Format("auth: {0}", spoolMessage.HeaderFile.AuthenticatedUser));
                    }
                }
            }
            catch
            {
                // here we want to avoid creating the .hdr file
                if (File.Exists(headerPath) == false)
                {
                    // When the failure happens before the header file exists, a partly written
                    // message file is deleted, so no .eml is left without its .hdr; once the .hdr
                    // exists, both files are kept.
                    if (File.Exists(messagePath) == true)
                    {
                        File.Delete(messagePath);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the recursive body write at the top-level part with notParent false, so the top
        /// level writes no headers of its own.
        /// </summary>
        private void WriteMessageParts(MimeReader message, StreamWriter sw)
        {
            WriteParts(message, message.MainPart, sw, false);
        }

        /// <summary>
        /// Writes one part and, for multipart, all its children depth first. notParent is true for
        /// every part reached through recursion; it makes a nested multipart write a rebuilt
        /// Content-Type line, while other nested parts copy their original header text.
        /// </summary>
        private void WriteParts(MimeReader message, MimePart mimePart, StreamWriter sw, bool notParent)
        {
            // Fallback for finding the boundary in raw header text: it captures the characters
            // after 'boundary=' up to a quote, semicolon, whitespace or '$', so both boundary=abc
            // and boundary="abc"; yield abc.
            Regex reg = new Regex("boundary=\"?([^$\\s;\"]*)");

            if (mimePart.Header.ContentType.ToLower() == "multipart")
            {
                string boundary = "";
                // The parsed content-type parameter is preferred; the regex is used only when that
                // field is missing.
                MimeHeaderField contentTypeField = mimePart.Header["content-type"];
                if (contentTypeField != null)
                {
                    boundary = contentTypeField["boundary"];
                }
                else
                {
                    System.Text.RegularExpressions.Match regMatch = reg.Match(mimePart.Header.Text);
                    boundary = regMatch.Groups[1].ToString();
                }

                if (notParent)
                {
                    // The nested part's own header text is not copied; only Content-Type is
                    // rebuilt from subtype and boundary, and WriteLine after the trailing CRLF
                    // adds the blank line that ends the part header. For subtype alternative and
                    // boundary b1 this writes 'Content-Type: multipart/alternative;' followed by a
                    // tab-folded boundary="b1".
                    sw.WriteLine(String.Format("Content-Type: multipart/{0};\r\n\tboundary=\"{1}\"\r\n", mimePart.Header.ContentSubtype, boundary));
                }
                // The preamble line is written for the top level and for each nested multipart.
                sw.WriteLine("This is a multi-part message in MIME format.\r\n");
                ArrayList parts = mimePart.Parts;
                foreach (MimePart part in parts)
                {
                    // Each child is preceded by CRLF, '--boundary' and CRLF, and after the last
                    // child the closing delimiter follows, giving '--b1', part, '--b1', part,
                    // '--b1--'.
                    sw.Write(String.Format("\r\n--{0}\r\n", boundary));
                    WriteParts(message, part, sw, true);
                }
                sw.Write(String.Format("\r\n--{0}--\r\n", boundary));
            }
            else if (mimePart.Header.ContentType.ToLower() == "text")
            {
                // adjust the text if need be
                if (mimePart != message.MainPart)
                {
                    // Nested text parts keep their original header text, including its
                    // Content-Transfer-Encoding, which is why the body below is re-encoded in that
                    // same encoding.
                    sw.Write(mimePart.Header.Text.ToString());
                }

                // The body is decoded, changed and re-encoded only when a list header or trailer
                // is enabled; otherwise the extracted body is written unchanged.
                if (list.settings.useHeader || list.settings.useTrailer)
                {
                    string text = message.ExtractPart(mimePart);
                    string encoding = "7bit";
                    try
                    {
                        // If this lookup throws, the 7bit default stays and the text is used as
                        // extracted, with no decoding.
                        encoding = mimePart.Header["Content-Transfer-Encoding"].PrimaryValue;
                    }
                    catch { }
                    text = message.ExtractPart(mimePart);
                    if (encoding.ToLower() == "quoted-printable")
                    {
                        // Soft line breaks '=CRLF' are removed before decoding, and each
                        // underscore is rewritten as its escaped form =5F so the decoder yields an
                        // underscore for it.
                        text = TextEncodingConverter.DecodeString(text.Replace("=\r\n", String.Empty).Replace("_", "=5F"), EncodingSubtype.QuotedPrintable, Charset.Unicode);
                    }
                    else if (encoding.ToLower() == "base64")
                    {
                        text = TextEncodingConverter.DecodeString(text, EncodingSubtype.Base64, Charset.Unicode);
                    }

                    // Header and trailer text is added only to plain and html parts; other text
                    // subtypes are decoded and re-encoded without change.
                    if (mimePart.Header.ContentSubtype.ToLower() == "plain" || mimePart.Header.ContentSubtype.ToLower() == "html")
                    {
                        // The header gets a CRLF after it and the trailer one before it, so each
                        // sits on its own line next to the body.
                        string header = list.GetFileText(ListFileType.Header) + "\r\n";
                        string trailer = "\r\n" + list.GetFileText(ListFileType.Trailer);

                        if (mimePart.Header.ContentSubtype.ToLower() == "html")
                        {
                            // For html parts these line breaks, including those inside the list's
                            // header and trailer files, become <br /> tags.
                            header = header.Replace("\r\n", "<br />");
                            trailer = trailer.Replace("\r\n", "<br />");
                        }

                        if (list.settings.useHeader)
                        {
                            // Header and trailer are controlled separately; either can be added
                            // without the other.
                            text = header + text;
                        }
                        if (list.settings.useTrailer)
                        {
                            text = text + trailer;
                        }
                    }


                    // The text is encoded back into the part's declared transfer encoding so it
                    // matches the header already written; 7bit and any other value are written as
                    // plain text.
                    if (encoding.ToLower() == "quoted-printable")
                    {
                        // A body that starts with a carriage return gets a leading space before
                        // quoted-printable encoding.
                        if (text[0] == '\r')
                        {
                            text = " " + text;
                        }
                        Abderaware.Net.Mime.QuotedPrintableEncoder charEncoder = new Abderaware.Net.Mime.QuotedPrintableEncoder(text);
                        byte[] buffer = new byte[charEncoder.Length];
                        // The encoder is read in one call for its full Length, and the bytes are
                        // turned back into a string as ASCII, the character set both encoded forms
                        // use.
                        charEncoder.Read(buffer, 0, (int)charEncoder.Length);
                        text = Encoding.ASCII.GetString(buffer);
                    }
                    else if (encoding.ToLower() == "base64")
                    {
                        Abderaware.Net.Mime.Base64Encoder charEncoder = new Abderaware.Net.Mime.Base64Encoder(text);
                        byte[] buffer = new byte[charEncoder.Length];
                        charEncoder.Read(buffer, 0, (int)charEncoder.Length);
                        text = Encoding.ASCII.GetString(buffer);
                    }

                    sw.Write(text);
                }
                else
                {
                    // With no header or trailer configured, the body is copied exactly as
                    // extracted, still in its transfer encoding.
                    sw.Write(message.ExtractPart(mimePart));
                }
            }
            else
            {
                // Any other content type, such as an attachment, is copied as extracted, with its
                // original header when it is not the top-level part.
                if (mimePart != message.MainPart)
                {
                    sw.Write(mimePart.Header.Text.ToString());
                }
                sw.Write(message.ExtractPart(mimePart));
            }
        }
        #region "Digest Stuff"
        /// <summary>
        /// Stores a copy of the posted message in the list's Digest mailbox. Access is requested
        /// under the message file name; if it is refused and no manager exists for the list, a new
        /// one is built in the list directory with Inbox and Digest mailboxes and saved. If a
        /// manager exists but access was refused, nothing is stored.
        /// </summary>
        private void CopyMessageToDigestBox()
        {
            MailboxManager mailboxManager = null;
            string messageFileName = Path.GetFileName(message.FilePath);
            try
            {
                if (mailman.RequestMailbox(listAddress, messageFileName, false, out mailboxManager) != MailboxAccessReplyType.AccessGranted)
                {
                    // create a mailboxManager for the list and allow access
                    if (!mailman.GetMailboxManager(listAddress, out mailboxManager))
                    {
                        mailboxManager = new MailboxManager(listAddress, list.directory);
                        // Rebuild runs before the two mailboxes are created, and Save runs after
                        // them, so the new manager is complete before the message is added.
                        mailboxManager.Rebuild();
                        mailboxManager.CreateMailbox("Inbox");
                        mailboxManager.CreateMailbox("Digest");
                        mailboxManager.Save();
                    }
                    else
                    {
                        // access at this time is not available.
                        return;
                    }
                }

                // the manager grants access
                mailboxManager.AddMessage(
                    message.FilePath,
                    "Digest",
                    new MessageFlags(false, false, false, false, false, true),
                    message.Size,
                    true // copies the file
                    );
            }
            finally
            {
                // Access is released under the same file name whenever a manager was obtained,
                // including the early return and a freshly created manager.
                if (mailboxManager != null)
                {
                    mailboxManager.ReleaseAccess(messageFileName);
                }
            }
        }
        #endregion

        #region "Utility"
        /// <summary>
        /// Returns the trimmed text between the first '[:' and the first ':]', e.g. '[: pw :] Hi'
        /// gives 'pw'. Only when the closing marker's index is greater than the opening index plus
        /// one is anything returned; otherwise the result is an empty string.
        /// </summary>
        private string ExtractPassword(string subjectLine)
        {
            int receiptID = subjectLine.IndexOf("[:");
            int endReceiptID = subjectLine.IndexOf(":]");

            // see if we got a password between the markers
            if (endReceiptID > receiptID + 1)
            {
                return subjectLine.Substring(receiptID + 2, endReceiptID - receiptID - 2).Trim();
            }
            return "";
        }

        /// <summary>
        /// Drops everything up to and including the first ':]' and trims, so 'Re: [:pw:] Hello'
        /// becomes 'Hello'; text before the markers, such as 'Re:', is dropped too. Subjects
        /// without ':]' are returned unchanged.
        /// </summary>
        private string StripPassword(string subjectLine)
        {
            int receiptID = subjectLine.IndexOf(":]");
            if (receiptID != -1)
            {
                return subjectLine.Substring(receiptID + 2).Trim();
            }
            return subjectLine;
        }
        #endregion

        #region "Command Processing"
        /// <summary>
        /// Handles a message sent to a command address. The domain part of that address must be a
        /// configured domain and the sender must have a From address; otherwise the message is
        /// dropped without reply. The first command line found in the text parts is split on single
        /// spaces and its first word picks the action, and every outcome, including errors and
        /// unknown commands, is answered by a spooled message to the sender.
        /// </summary>
        public static void ProcessCommand(MimeReader message, string commandAddress, string authenticatedUser)
        {
            // extract the command from the message
            string commandDomain = Parser.StripDomain(commandAddress);
            Domain domain = null;
            List list = null;
            string commandLine, from="", sendTo="", listName="";

            // determine if we process a command here
            if (mailman.GetDomain(commandDomain, out domain) == false)
            {
                // we are not configured for mailing lists on this domain
                return;
            }

            // determine the from address
            RFC2822AddressLine fromHeader = new RFC2822AddressLine(message.Header["from"]);
            if (fromHeader.Addresses.Length > 0)
            {
                from = String.Format("{0}@{1}", fromHeader.Addresses[0].localPart, fromHeader.Addresses[0].domain);
            }

            // make sure we have a from
            if (from.Length == 0)
            {
                // Without a sender there is nowhere to reply, so the command is ignored.
                return;
            }

            // it has been determined that we need to process this command 
      
            // get the command from the message
            commandLine = ExtractCommandLine(message);

            // make sure we have a command
            if (commandLine.Length == 0)
            {
                // we did not have a command, drop our message off for an administrator
                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", "System Administrator", new string[] { from }, String.Format("Commands for ZallaLio List Server"), new string[0], commandHelpText);
                // An empty command line has already been answered with the command help text.
                return;
            }

            // evaluate the command
            string[] parts = commandLine.Split(' ');
            // ExtractCommandLine returns the line lowercased with runs of spaces collapsed, so
            // 'Subscribe  News' arrives as 'subscribe news' and parts is {subscribe, news}; the
            // case labels match that lowercased form.
            switch (parts[0])
            {
                case ("subscribe"):
                    {
                        // The list name comes from the second word through Parser.StripUserName; a
                        // missing word or an unknown list falls through to the help reply.
                        listName = (parts.Length > 1) ? Parser.StripUserName(parts[1]) : "";
                        if (parts.Length > 1 && domain.GetList(listName, out list) == true)
                        {
                            sendTo = String.Format("{0}@{1}", list.name, domain.name);
                            // With subscriptions disabled, the sender gets a private-list notice
                            // and is not added.
                            if (list.settings.disableSubscriptions == false)
                            {
                                // add their email address to the list of subscribers
                                list.AddSubscribers(new string[] { from });
                                // The welcome text comes from the list's SubscribeEmail file.
                                if (list.settings.sendSubscribeEmail)
                                {
                                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, sendTo, new string[] { from }, String.Format("You have subscribed to {0}", sendTo), new string[0], list.GetFileText(ListFileType.SubscribeEmail));
                                }
                            }
                            else
                            {
                                // the list is not available to the public
                                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", sendTo, new string[] { from }, String.Format("The list {0} is a private list", sendTo), new string[0], String.Format("Sorry, the mailing list {0} does not allow subscriptions.", sendTo));

                            }
                        }
                        else
                        {
                            // the list was not found, send them the help for our list commands
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Commands for ZallaLio List Server"), new string[0], commandHelpText);
                        }
                        break;
                    }
                case ("unsubscribe"):
                    {
                        listName = (parts.Length > 1) ? Parser.StripUserName(parts[1]) : "";
                        // make sure that the command is complete and that the comand has a valid list name
                        if (parts.Length > 1 && domain.GetList(listName, out list) == true)
                        {
                            sendTo = String.Format("{0}@{1}", list.name, domain.name);
                            // check to see if the moderator, logged in as the moderator, is sending an unsubscribe command
                            // format is: unsubscribe listname email address to unsubscribe
                            if (list.moderator == from.Trim().ToLower() && list.moderator == authenticatedUser.Trim().ToLower() && parts.Length > 2)
                            {
                                // remove the target sender from the list
                                list.RemoveSubscribers(new string[] { parts[2] });
                                list.RemoveDigestSubscribers(new string[] { parts[2] });
                            }
                            // remove the sender from the list
                            else
                            {
                                // remove the their email address from the list of subscribers
                                list.RemoveSubscribers(new string[] { from });
                                // As with the subject unsubscribe, both the normal and the digest
                                // subscriptions are removed.
                                list.RemoveDigestSubscribers(new string[] { from });

                                // add a support for unsubscribe emails...
                                if (list.settings.sendUnsubscribeEmail)
                                {
                                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, sendTo, new string[] { from }, String.Format("You have unsubscribed from {0}", sendTo), new string[0], String.Format("You have unsubscribed from {0}\r\n", sendTo));
                                }
                            }
                        }
                        else
                        {
                            // the list was not found, send them the help for our list commands
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Commands for ZallaLio List Server"), new string[0], commandHelpText);
                        }
                        break;
                    }
                case ("list"):
                    {
                        // determine if we are asking for a particular list or just giving a directory
                        listName = (parts.Length > 1) ? Parser.StripUserName(parts[1]) : "";
                        if (parts.Length > 1 && domain.GetList(listName, out list))
                        {
                            sendTo = String.Format("{0}@{1}", list.name, domain.name);
                            StringBuilder sb = new StringBuilder();
                            // The subscriber addresses are sent only when the list command is not
                            // disabled for this list.
                            if (list.settings.disableListCommand == false)
                            {
                                // they are asking for the specifics of a list
                                string[] subscribers = list.GetSubscribers();
                                // The reply lists one subscriber address per line under a heading
                                // line and a blank line.
                                sb.AppendFormat("The following email addresses are subscribed to {0}:\r\n\r\n", sendTo);
                                foreach (string subscriber in subscribers)
                                {
                                    sb.AppendFormat("{0}\r\n", subscriber);
                                }
                                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, commandAddress, new string[] { from }, String.Format("Subscribers to {0}", sendTo), new string[0], sb.ToString());
                            }
                            else
                            {
                                // tell them the list does not give out subscribers
                                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", sendTo, new string[] { from }, String.Format("The list {0} will not give out subscribers", sendTo), new string[0], String.Format("Sorry, the mailing list {0} will not give out it's list of subscribers.", sendTo));
                            }
                        }
                        else
                        {
                            // return the directory directly :)
                            StringBuilder sb = new StringBuilder();
                            // Without a list name, or with an unknown one, the reply is a
                            // directory of every list name in the domain.
                            sb.AppendFormat("The following lists are available for {0}:\r\n\r\n", domain.name);
                            foreach (List currentList in domain.MailingListArr)
                            {
                                sb.AppendFormat("{0}\r\n", currentList.name);
                            }
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Mailing lists for {0}", domain.name), new string[0], sb.ToString());
                        }

                        break;
                    }
                case ("help"):
                    {
                        // determine if we are asking for a particular list or just giving the standard help
                        listName = (parts.Length > 1) ? Parser.StripUserName(parts[1]) : "";
                        if (parts.Length > 1 && domain.GetList(listName, out list))
                        {
                            // A known list answers with its own HelpEmail file; otherwise the
                            // generic command help is sent.
                            sendTo = String.Format("{0}@{1}", list.name, domain.name);
                            // send them the help for that list
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, sendTo, new string[] { from }, String.Format("Help response for {0}", sendTo), new string[0], list.GetFileText(ListFileType.HelpEmail));
                        }
                        else
                        {
                            // send them the help for our list commands
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Commands for ZallaLio List Server"), new string[0], commandHelpText);
                        }
                        break;
                    }

                // Only the exact four-word form 'set mode digest|standard listname' is accepted;
                // anything else gets the help text. An unknown list name in either mode sends no
                // reply.
                case ("set"):
                    {
                        // see if they are not sending the right thing
                        if (parts.Length == 4 && parts[1] == "mode")
                        {
                            // let's see which mode they are trying to set
                            if (parts[2] == "digest")
                            {
                                listName = Parser.StripUserName(parts[3]);
                                // we got the list in the last slot
                                if (domain.GetList(listName, out list))
                                {
                                    sendTo = String.Format("{0}@{1}", list.name, domain.name);
                                    // Digest mode needs the list to allow digests and the sender
                                    // to already be a subscriber; each refusal sends a reason and
                                    // ends the case with break.
                                    if (list.settings.enableDigest == false)
                                    {
                                        SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Failed to set digest mode for {0}", sendTo), new string[0], String.Format("Digest mode is not enabled for {0}\r\n", sendTo));
                                        break;
                                    }
                                    if (!list.IsSubscriber(from))
                                    {
                                        SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Failed to set digest mode for {0}", sendTo), new string[0], "You must first subscribe to the list before you can change your mode\r\n");
                                        break;
                                    }
                                    // Only the digest subscriptions are changed here.
                                    list.AddDigestSubscribers(new string[] { from });
                                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, sendTo, new string[] { from }, String.Format("Digest mode has been set for {0}", sendTo), new string[0], String.Format("Digest mode has been set for {0}", sendTo));

                                }
                            }
                            else if (parts[2] == "standard")
                            {
                                listName = Parser.StripUserName(parts[3]);
                                // we got the list in the last slot
                                if (domain.GetList(listName, out list))
                                {
                                    sendTo = String.Format("{0}@{1}", list.name, domain.name); ;
                                    if (!list.IsSubscriber(from))
                                    {
                                        SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Failed to set standard mode for {0}", sendTo), new string[0], "You must first subscribe to the list before you can change your mode\r\n");
                                        break;
                                    }
                                    // Standard mode adds the sender to the normal subscribers and
                                    // removes them from the digest subscribers; IsSubscriber is
                                    // checked first, so a sender it rejects is not added here.
                                    list.AddSubscribers(new string[] { from });
                                    list.RemoveDigestSubscribers(new string[] { from });
                                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, sendTo, new string[] { from }, String.Format("Standard mode has been set for {0}", sendTo), new string[0], String.Format("Standard mode has been set for {0}", sendTo));
                                }
                            }
                            else
                            {
                                // send them the standard for help commands
                                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Commands for ZallaLio List Server"), new string[0], commandHelpText);
                            }
                        }
                        else
                        {
                            // send them the standard for help commands
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Commands for ZallaLio List Server"), new string[0], commandHelpText);
                        }
                        break;
                    }
                // Any first word other than the five commands gets the command help text.
                default:
                    {
                        // send them the help for our list commands
                        SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[] { from }, String.Format("Commands for ZallaLio List Server"), new string[0], commandHelpText);
                        break;
                    }
            }
        }

        /// <summary>
        /// Collects text parts in document order, descending only into multipart/mixed and
        /// multipart/alternative; other multipart subtypes and non-text parts add nothing. For
        /// mixed{alternative{plain, html}, image} the result is plain, html.
        /// </summary>
        private static void GetTextParts(ArrayList partList, MimePart mimePart)
        {
            if (mimePart.Header.ContentType.ToLower() == "multipart")
            {
                if (mimePart.Header.ContentSubtype.ToLower() == "mixed" || mimePart.Header.ContentSubtype.ToLower() == "alternative")
                {
                    foreach (MimePart part in mimePart.Parts)
                    {
                        GetTextParts(partList, part);
                    }
                }
            }
            else if (mimePart.Header.ContentType.ToLower() == "text")
            {
                partList.Add(mimePart);
            }
        }

        /// <summary>
        /// Turns HTML into rough plain text so that commands typed in an HTML mail can be found.
        /// Specific tags become line breaks, a dashed rule, spaces or tabs first; head and style
        /// blocks are removed with their content before the generic pass strips every remaining
        /// tag, so their text does not leak in.
        /// </summary>
        private static string HTMLToPlainText(string html)
        {
            Regex breakRegex = new Regex(@"\<br\s*/?\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Matches only a bare <p> with no attributes; '<p class=x>' is left for the generic
            // tag pass and adds no break.
            Regex paragraphRegex = new Regex(@"\<p\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex hrRegex = new Regex(@"\<hr[^>]*\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex tableRegex = new Regex(@"\<\/?\s*table[^>]*\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex trRegex = new Regex(@"\<\/tr[^>]*\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex tdRegex = new Regex(@"\<\/td[^>]*\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex fontRegex = new Regex(@"\<\/font[^>]*\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex headRegex = new Regex(@"\<HEAD[^>]*\>[\s\S]*?\</HEAD[^>]*\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex styleRegex = new Regex(@"\<STYLE[^>]*\>[\s\S]*?\</STYLE[^>]*\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            Regex tagRegex = new Regex(@"\<[^>]*\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex doubleReturnsRegex = new Regex(@"\r\n\s+\r\n", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // For example 'a<br/>b<p>c' becomes 'a', CRLF, 'b', two CRLFs, 'c' after this and the
            // next replacement.
            html = breakRegex.Replace(html, "\r\n");
            html = paragraphRegex.Replace(html, "\r\n\r\n");
            html = hrRegex.Replace(html, "\r\n----------------------------------------\r\n");
            html = tableRegex.Replace(html, "\r\n");
            html = trRegex.Replace(html, "\r\n");
            html = fontRegex.Replace(html, " ");
            html = tdRegex.Replace(html, "\t ");
            html = headRegex.Replace(html, "");
            html = styleRegex.Replace(html, "");

            html = tagRegex.Replace(html, "");
            // A CRLF, whitespace, CRLF sequence becomes exactly two CRLFs; because \s also matches
            // CR and LF, three or more CRLFs in a row collapse the same way.
            html = doubleReturnsRegex.Replace(html, "\r\n\r\n");

            // Non-breaking spaces, char 160, become ordinary spaces so the later space handling
            // treats them alike.
            return html.Replace((char)160, ' ');
        }

        /// <summary>
        /// Searches the text parts found by GetTextParts in order and returns the first line that,
        /// trimmed and lowercased, starts with subscribe, unsubscribe, 'set ', help or list, or an
        /// empty string if none does. Each part is decoded from its transfer encoding and, for
        /// html, flattened by HTMLToPlainText before the line scan.
        /// </summary>
        private static string ExtractCommandLine(MimeReader message)
        {
            string commandLine = "";

            ArrayList textParts = new ArrayList();
            GetTextParts(textParts, message.MainPart);
            MimePart[] mimeParts = (MimePart[])textParts.ToArray(typeof(MimePart));
            foreach (MimePart mimePart in mimeParts)
            {
                string encoding = "7bit";
                try
                {
                    encoding = mimePart.Header["Content-Transfer-Encoding"].PrimaryValue;
                }
                catch { }
                // The shared static field is overwritten with each part in turn.
                textPart = message.ExtractPart(mimePart);
                if (encoding.ToLower() == "quoted-printable")
                {
                    // Soft line breaks '=CRLF' are removed before the quoted-printable decode.
                    textPart = TextEncodingConverter.DecodeString(textPart.Replace("=\r\n", String.Empty), EncodingSubtype.QuotedPrintable, Charset.Unicode);
                }
                else if (encoding.ToLower() == "base64")
                {
                    textPart = TextEncodingConverter.DecodeString(textPart, EncodingSubtype.Base64, Charset.Unicode);
                }

                if (mimePart.Header.ContentSubtype.ToLower() == "html")
                {
                    textPart = HTMLToPlainText(textPart);
                }

                // clean out spaces
                textPart = System.Text.RegularExpressions.Regex.Replace(textPart, @"\x20+", " ");
                // Runs of spaces were collapsed to one; CRs now become LFs and runs of LFs
                // collapse, so CRLF endings and blank lines all become single LFs: 'help\r\n\r\n
                // list' becomes 'help\n list'.
                textPart = System.Text.RegularExpressions.Regex.Replace(textPart, @"\r", "\n");
                textPart = System.Text.RegularExpressions.Regex.Replace(textPart, @"\n+", "\n");

                // evaluate the message text a line at a time
                string[] messageTextLines = textPart.Trim().Split("\r\n".ToCharArray());
                foreach (string line in messageTextLines)
                {
                    // Each line is trimmed and lowercased before the prefix test, so ' Help ' is
                    // found as 'help'. The test also accepts longer words that begin with a
                    // keyword, and 'set' needs a following space.
                    string trimLine = line.Trim().ToLower();
                    if (trimLine.StartsWith("subscribe") || trimLine.StartsWith("unsubscribe") || trimLine.StartsWith("set ") || trimLine.StartsWith("help") || trimLine.StartsWith("list"))
                    {
                        // The first match wins across all parts, so a command in a plain part is
                        // found before the same command in its html alternative.
                        commandLine = trimLine;
                        return commandLine;
                    }
                }
            }
            return commandLine;
        }
        #endregion
        /// <summary>
        /// Reply body for an empty or unknown command, for help, subscribe or unsubscribe without a
        /// known list name, and for a malformed set command; it is the same for every domain and
        /// list.
        /// </summary>
        private static string commandHelpText = @"Commands:

Any references to ""listname"" should be replaced with the list you are trying to use.

Help
Help listname
List
List listname
Subscribe listname
Unsubscribe listname
Set mode digest listname
Set mode standard listname

Command descriptions:

Using the ""Help"" command without a list name will reply with this email.

Using the ""Help listname"" command will reply with help associated to that list name

Using the ""List"" command without a list name will show all lists available.

Using the ""List listname"" command will return all subscribers for that list. This could be disabled by the moderator.

Using the ""Subscribe listname"" command will subscribe you to the list. This could be disabled if it is a private list.

Using the ""Unsubscribe listname"" command will unsubscribe you from the list you provided.

Using the ""Set mode digest listname"" command will send all messages from lists within one file based on an interval by the moderator.

Using the ""Set mode standard listname"" command will send all messages individually and is the standard option.
";
    }
}
