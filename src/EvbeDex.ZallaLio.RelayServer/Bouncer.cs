/*
 * Builds delivery-failure notices for spooled messages and writes each one back into the spool as
 * a new .eml/.hdr pair addressed to the original return path. Bounce lists every failed recipient
 * with a reason taken from its delivery result, while BounceVirus sends a fixed virus notice
 * quoted from the quarantined copy. Both quote the original header plus up to MaxMsgLines body
 * lines through GetHeaderAndLines and use the machine name worked out once in the static
 * constructor for the Message-ID. Both swallow exceptions, so a failed bounce never stops the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Principal;

using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// This class manages the bouncing of messages when necessary
    /// </summary>
    public class Bouncer
    {
        /// <summary>
        /// Header-file template; {0} is filled with the return path, and a messageType line is
        /// appended after it.
        /// </summary>
        private static string bounceHdr = "Written\r\n\r\n{0}\r\n";

        // bounce message parts
        private static string bouceMessage = "Message-ID: {0}\r\nFrom: \"System Administrator\"\r\nTo: {1}\r\nDate: {2}\r\nSubject: Delivery Failure\r\n\r\n\r\nCould not deliver message to the following recipient(s):\r\n\r\n{3}\r\n   -- The header and top {4} lines of the message follows --\r\n\r\n{5}\r\n";
        private static string virusMessage = "Message-ID: {0}\r\nFrom: \"System Administrator\"\r\nTo: {1}\r\nDate: {2}\r\nSubject: Delivery Failure\r\n\r\n\r\nCould not deliver your message because it contains a virus.\r\n\r\n   -- The header and top {3} lines of the message follows --\r\n\r\n{4}\r\n";

        // the current instance of the mailman (locator/manager class)
        private static Mailman mailman = Mailman.Get();

        // the current machine name
        private static string machineName = "";

        // max number of lines to include in the bounce message
        private static int MaxMsgLines = 20;

        /// <summary>
        /// Runs once before first use; it can read mailman because C# runs the static field
        /// initializers above before this body.
        /// </summary>
        static Bouncer()
        {
            string machineInfo = WindowsIdentity.GetCurrent().Name;
            if ( machineInfo.IndexOf( "\\" ) != -1)
            {
                machineInfo.Split( '\\' );
                machineName = mailman.settings.ServerSettings.hostName;
            }
            else
                machineName = machineInfo;
        }

        public static void Bounce(string spoolPath, SpoolMessage spoolMessage, List<RemoteDeliveryRecipientResult> resultList, Log log)
        {
            StringBuilder errList = new StringBuilder();
            // Message-ID takes the form <ticks@machineName>, so two bounces built in the same tick
            // on one host would share an ID.
            string messageID = String.Format("<{0}@{1}>", DateTime.Now.Ticks.ToString(), machineName);
            string date = EvbeDex.ZallaLio.Mime.RFC2822Formatter.FormatDate(DateTime.Now);

            string linesToInclude;
            // One unique base name is shared by the .hdr and .eml files so the two form a pair in
            // the spool.
            string newMessageFile = mailman.GetUniqueSpoolFileName();

            // use the return path (the received from address may differ from the from address)
            string returnPath = spoolMessage.HeaderFile.ReturnPath;
            try
            {
                string bounceHeaderFile = String.Format("{0}.hdr", Path.Combine(spoolPath, newMessageFile));
                string bounceMessageFile = String.Format("{0}.eml", Path.Combine(spoolPath, newMessageFile));

                // log what we are doing
                if (log != null) log.Add(String.Format("[{0}] Bounce email written to {1}.eml", spoolMessage.ID, newMessageFile));

                // The original is read before any file is written, so an unreadable original ends
                // in the catch with nothing written.
                GetHeaderAndLines(spoolMessage, out linesToInclude, MaxMsgLines);

                // build a message of who this failed for
                foreach (RemoteDeliveryRecipientResult resultItem in resultList)
                {
                    string reason = "";
                    // Reason choice, in order: block results use errorText as is; codes of 400 or
                    // more except 600 become, for example, "Remote host said: 550 User unknown";
                    // otherwise a non-blank errorText is used, and a blank one gives no Reason
                    // line.
                    if (resultItem.result.isOutgoingBlock || resultItem.result.isSmarthostBlock)
                        reason = resultItem.result.errorText;
                    else if (resultItem.result.errorCode >= 400 && resultItem.result.errorCode != 600)
                        reason = String.Format("Remote host said: {0} {1}", resultItem.result.errorCode.ToString(), resultItem.result.errorText);
                    else if (resultItem.result.errorText.Trim().Length > 0)
                        reason = resultItem.result.errorText;

                    // Every recipient gets a line even without a reason; an empty list leaves the
                    // recipient section of the notice empty.
                    errList.AppendFormat("Failed Recipient: {0}\r\n", resultItem.recipient.RecipientAddress);

                    if (reason.Length > 0)
                        errList.AppendFormat("Reason: {0}\r\n", reason);
                }

                StringBuilder sb = new StringBuilder();

                // Placeholders: {0} Message-ID, {1} return path as To, {2} date, {3} recipient
                // list, {4} line limit, {5} quoted text.
                sb.AppendFormat(bouceMessage, messageID, returnPath, date, errList.ToString(), MaxMsgLines, linesToInclude);

                // write the bounce message
                string bounceMessageText = sb.ToString();

                // The message body is written before its header file.
                SpoolMessage.WriteToSpool(bounceMessageFile, ref bounceMessageText);

                // write the bounce header
                bounceMessageText = String.Format(Bouncer.bounceHdr, returnPath);

                // add the message type to be delivered (bounce message)
                bounceMessageText += String.Format("messageType: {0}\r\n", 2);
                SpoolMessage.WriteToSpool(bounceHeaderFile, ref bounceMessageText);

            }
            catch
            {
                // we don't want to die if for some reason we can't bounce
            }
        }

        /// <summary>
        /// Takes no result list or log; the quoted text comes from the quarantine path instead of
        /// the spool message file.
        /// </summary>
        public static void BounceVirus(string spoolPath, SpoolMessage spoolMessage, string messageQuarentinePath)
        {
            string messageID = String.Format("<{0}@{1}>", DateTime.Now.Ticks.ToString(), machineName);
            string date = RFC2822Formatter.FormatDate(DateTime.Now);

            string linesToInclude;
            string newMessageFile = mailman.GetUniqueSpoolFileName();
            string returnPath = spoolMessage.HeaderFile.ReturnPath;
            try
            {
                string bounceHeaderFile = String.Format("{0}.hdr", Path.Combine(spoolPath, newMessageFile));
                string bounceMessageFile = String.Format("{0}.eml", Path.Combine(spoolPath, newMessageFile));

                GetHeaderAndLines(messageQuarentinePath, out linesToInclude, MaxMsgLines);

                // build the message
                StringBuilder sb = new StringBuilder();
                // This template has no recipient list, so the line limit and quoted text move to
                // {3} and {4}.
                sb.AppendFormat(Bouncer.virusMessage, messageID, returnPath, date, MaxMsgLines, linesToInclude);

                // write the bounce message
                string bounceMessageText = sb.ToString();
                SpoolMessage.WriteToSpool(bounceMessageFile, ref bounceMessageText);

                // write the bounce header
                bounceMessageText = String.Format(Bouncer.bounceHdr, returnPath);

                // add the message type to be delivered (bounce message)
                bounceMessageText += String.Format("messageType: {0}\r\n", 2);
                SpoolMessage.WriteToSpool(bounceHeaderFile, ref bounceMessageText);

            }
            catch (Exception)
            {
                // we don't want to die if we can't bounce
            }
        }

        /// <summary>
        /// Copies the header through its first blank line, then at most maxLines body lines.
        /// Leading lines containing "return-path" in any case, or starting with a space or tab, are
        /// dropped. An empty first line counts as the start and ends the header at once.
        /// </summary>
        private static void GetHeaderAndLines(string emailFilePath, out string text, int maxLines)
        {
            bool firstLineReceived = false;
            bool emptyLineReceived = false;
            int linesCount = 0;
            StringBuilder textSB = new StringBuilder();

            using (StreamReader sr = new StreamReader(emailFilePath, Encoding.Default))
            {
                string textLine = sr.ReadLine();
                while (textLine != null)
                {
                    // skip empty lines before the first line and skip return-paths
                    if (!firstLineReceived && textLine.ToLowerInvariant().IndexOf("return-path") == -1 && !textLine.StartsWith("\t") && !textLine.StartsWith(" "))
                        firstLineReceived = true;

                    if (firstLineReceived)
                    {
                        if (!emptyLineReceived)
                        {
                            textSB.AppendFormat("{0}\r\n", textLine);
                            if (textLine.Trim().Length == 0)
                                emptyLineReceived = true;
                        }
                        else if (++linesCount <= maxLines)
                        {
                            textSB.AppendFormat("{0}\r\n", textLine);
                        }
                    }
                    textLine = sr.ReadLine();
                }
            }

            text = textSB.ToString();
        }
        /// <summary>
        /// Quotes the message file that the spool message points to.
        /// </summary>
        private static void GetHeaderAndLines(SpoolMessage spoolMessage, out string text, int maxLines)
        {
            GetHeaderAndLines(spoolMessage.MessageFilePath, out text, maxLines);
        }
    }
}
