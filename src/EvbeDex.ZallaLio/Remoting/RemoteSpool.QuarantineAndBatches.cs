using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore.Mime;
using EvbeDex.ZallaLio.RelayServer;
using ZallaLio.Common.RemoteInterface.DataClasses;
using ZallaLio.Config.Messages;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Batches of spool messages by sender, recipient or domain, and the virus quarantine: the
    /// scanner moves an infected spool message file into the quarantine directory under the spool
    /// message file's name, "name.eml" (DeliveryManager.HandleVirus reads it from there).
    /// </summary>
    public partial class RemoteSpool
    {
        /// <summary>
        /// The quarantined copy, with only its header and structure, like GetSpoolMessage.
        /// </summary>
        public MessageData GetQuarantinedMessage(string sessionStr, string fileName, string spoolName)
        {
            Mail.CheckSession(sessionStr);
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
            Mail.CheckSession(sessionStr);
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
        /// Removes from the spool every message of the statistics row (type and search value).
        /// </summary>
        public void DeleteSpoolMessages(string sessionStr, string search, SpoolStatType type)
        {
            Mail.CheckSession(sessionStr);
            foreach (SpoolMessage sm in MatchingMessages(search, type))
                sm.Kill = true;
        }

        /// <summary>
        /// Copies the matching messages' files (.eml and .hdr) into moveLocation and removes the
        /// messages from the spool.
        /// </summary>
        public void MoveSpoolMessages(string sessionStr, string search, SpoolStatType type, string moveLocation)
        {
            Mail.CheckSession(sessionStr);
            Directory.CreateDirectory(moveLocation);
            foreach (SpoolMessage sm in MatchingMessages(search, type))
            {
                File.Copy(sm.MessageFilePath, Path.Combine(moveLocation, Path.GetFileName(sm.MessageFilePath)), true);
                File.Copy(sm.HeaderFilePath, Path.Combine(moveLocation, Path.GetFileName(sm.HeaderFilePath)), true);
                sm.Kill = true;
            }
        }

        /// <summary>
        /// The spool messages that the spool statistics count under the search value for the type
        /// (Servers.SpoolStatKeys: the same row of the statistics).
        /// </summary>
        private List<SpoolMessage> MatchingMessages(string search, SpoolStatType type)
        {
            List<SpoolMessage> found = new List<SpoolMessage>();
            foreach (SpoolMessage sm in deliveryManager.SpoolMessages)
            {
                if (!sm.Kill && Servers.SpoolStatKeys(sm, type).Contains(search, StringComparer.OrdinalIgnoreCase))
                    found.Add(sm);
            }
            return found;
        }

        private static string QuarantinePath(string fileName)
        {
            return Path.Combine(Mail.mailman.settings.VirusSettings.virusQuarentineDirectory, Path.ChangeExtension(Path.GetFileName(fileName), "eml"));
        }
    }
}
