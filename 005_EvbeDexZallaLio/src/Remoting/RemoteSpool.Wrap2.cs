using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore.Mime;
using EvbeDex.ZallaLio.RelayServer;
using ZallaLio.Common.RemoteInterface.DataClasses;
using ZallaLio.Config.Messages;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Batches of spool messages by sender, recipient or domain, and the virus quarantine: the scanner moves an infected spool message file into the quarantine
    /// directory under the spool message file's name, "name.eml" (DeliveryManager.HandleVirus
    /// reads it from there).
    /// </summary>
    public partial class RemoteSpool
    {
        /// <summary>
        /// The quarantined copy, with only its header and structure, like GetSpoolMessage.
        /// </summary>
        public MessageData GetQuarantinedMessage(string sessionStr, string fileName, string spoolName)
        {
            string path = QuarantinePath(fileName);
            if (!File.Exists(path))
                throw new Exception("Quarantined message no longer exists.");

            MimeReader message = new MimeReader(path);
            MessageData messageData = new MessageData();
            messageData.internalDate = File.GetLastWriteTime(path);
            messageData.date = message.Header["date"];
            messageData.from = message.Header["from"];
            messageData.subject = message.Header["subject"];
            messageData.to = message.Header["to"];
            messageData.header = message.Header.ToString();
            MimeHelper.CopyMessagePartStructure(message, message.MainPart, messageData.mainPart);
            return messageData;
        }

        /// <summary>
        /// Puts the quarantined copy back as the spool message's file and delivers it now to the
        /// recipients its spool header still holds. An empty spoolName matches any spool.
        /// </summary>
        public void ResendQuarantineMessage(string sessionStr, string fileName, string spoolName)
        {
            string path = QuarantinePath(fileName);
            SpoolMessage spoolMessage = null;
            foreach (SpoolMessage sm in deliveryManager.SpoolMessages)
            {
                if (sm.FileName == fileName && (string.IsNullOrEmpty(spoolName) || sm.SpoolName == spoolName))
                    spoolMessage = sm;
            }
            if (spoolMessage == null || !File.Exists(path))
                throw new Exception("Quarantined message no longer exists.");

            File.Copy(path, spoolMessage.MessageFilePath, true);
            File.Delete(path);
            deliveryManager.PushDelivery(spoolMessage.FileName, spoolMessage.SpoolName);
        }

        /// <summary>
        /// Removes from the spool every message that the statistic type and search name.
        /// </summary>
        public void DeleteSpoolMessages(string sessionStr, string search, SpoolStatType type)
        {
            foreach (SpoolMessage sm in MatchingMessages(search, type))
                sm.Kill = true;
        }

        /// <summary>
        /// Copies the matching messages' files (.eml and .hdr) into moveLocation and removes the
        /// messages from the spool.
        /// </summary>
        public void MoveSpoolMessages(string sessionStr, string search, SpoolStatType type, string moveLocation)
        {
            Directory.CreateDirectory(moveLocation);
            foreach (SpoolMessage sm in MatchingMessages(search, type))
            {
                File.Copy(sm.MessageFilePath, Path.Combine(moveLocation, Path.GetFileName(sm.MessageFilePath)), true);
                File.Copy(sm.HeaderFilePath, Path.Combine(moveLocation, Path.GetFileName(sm.HeaderFilePath)), true);
                sm.Kill = true;
            }
        }

        /// <summary>
        /// The spool messages the search names under the type. A spool header holds the return
        /// path, the recipients and whether the sender authenticated (outbound) or not (inbound);
        /// it holds no client address, so the IP and reverse DNS types match nothing it keeps.
        /// </summary>
        private List<SpoolMessage> MatchingMessages(string search, SpoolStatType type)
        {
            List<SpoolMessage> found = new List<SpoolMessage>();
            foreach (SpoolMessage sm in deliveryManager.SpoolMessages)
            {
                if (sm.Kill)
                    continue;
                SpoolHeader header = sm.HeaderFile;
                bool match;
                switch (type)
                {
                    case SpoolStatType.SenderEmailAddress:
                        match = SameName(header.ReturnPath, search);
                        break;
                    case SpoolStatType.InboundSender:
                        match = !header.IsAuthenticated && SameName(header.ReturnPath, search);
                        break;
                    case SpoolStatType.OutboundSender:
                    case SpoolStatType.OutboundSenderEmailAddress:
                        match = header.IsAuthenticated && SameName(header.ReturnPath, search);
                        break;
                    case SpoolStatType.SenderDomain:
                        match = SameName(header.ReturnPathDomain, search);
                        break;
                    case SpoolStatType.InboundDomain:
                        match = !header.IsAuthenticated && SameName(header.ReturnPathDomain, search);
                        break;
                    case SpoolStatType.RecipientEmailAddress:
                        match = HasRecipient(header, search);
                        break;
                    case SpoolStatType.InboundRecipient:
                        match = !header.IsAuthenticated && HasRecipient(header, search);
                        break;
                    default:
                        throw new ArgumentException("The spool does not record the " + type + " of its messages.");
                }
                if (match)
                    found.Add(sm);
            }
            return found;
        }

        private static bool SameName(string value, string search)
        {
            return string.Equals(value, search, StringComparison.OrdinalIgnoreCase);
        }

        private static bool HasRecipient(SpoolHeader header, string search)
        {
            foreach (string recipient in header.Recipients)
            {
                if (SameName(recipient, search))
                    return true;
            }
            return false;
        }

        private static string QuarantinePath(string fileName)
        {
            return Path.Combine(Mail.mailman.settings.VirusSettings.virusQuarentineDirectory, Path.ChangeExtension(Path.GetFileName(fileName), "eml"));
        }
    }
}
