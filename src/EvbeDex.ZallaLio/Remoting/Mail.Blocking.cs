using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;
using ServerType = ZallaLio.RemoteInterface.DataClasses.ServerType;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The addresses the running servers block for now, from the access managers the SMTP, POP,
    /// IMAP and LDAP listeners consult, and the senders blocked for now.
    /// </summary>
    public partial class Mail
    {
        public IpBlockInfo[] GetCurrentlyBlockedIPs(string sessionStr, ServerType serverType)
        {
            CheckSession(sessionStr);
            List<IpBlockInfo> list = new List<IpBlockInfo>();
            AccessManager manager = BlockingManager(serverType);
            if (manager == null)
                return list.ToArray();
            foreach (KeyValuePair<string, TemporaryIPBlocking> block in manager.GetTemporaryBlocks())
            {
                IpBlockInfo info = new IpBlockInfo();
                info.IP = block.Key;
                info.RuleDescription = block.Value.description;
                info.Protocol = serverType;
                info.Count = block.Value.tempBlockConnectionThreshold + 1;
                switch (block.Value.type)
                {
                    case MailStore.IntrusionDetectionType.EmailHarvesting: info.BlockType = IpBlockInfo.BlockTypes.Harvesting; break;
                    case MailStore.IntrusionDetectionType.InternalSpammer: info.BlockType = IpBlockInfo.BlockTypes.InternalSpammer; break;
                    default: info.BlockType = IpBlockInfo.BlockTypes.DenialOfService; break;
                }
                list.Add(info);
            }
            return list.ToArray();
        }

        public void UnblockIP(string sessionStr, string IP, ServerType serverType)
        {
            CheckSession(sessionStr);
            AccessManager manager = BlockingManager(serverType);
            if (manager != null)
                manager.Unblock(IP);
        }

        /// <summary>
        /// The senders SMTP refuses for now, after too many bad sessions (temporary sender blocking).
        /// </summary>
        public SenderBlockInfo[] GetCurrentlyBlockedSenders(string sessionStr)
        {
            CheckSession(sessionStr);
            List<SenderBlockInfo> list = new List<SenderBlockInfo>();
            foreach (string sender in mailman.settings.AccessManagers_Sender.GetTemporaryBlocks().Keys)
                list.Add(new SenderBlockInfo(sender));
            return list.ToArray();
        }

        public void UnblockSender(string sessionStr, string sender)
        {
            CheckSession(sessionStr);
            mailman.settings.AccessManagers_Sender.Unblock(sender);
        }

        public TemporarySenderBlockingData GetTemporarySenderBlocking(string sessionStr)
        {
            CheckSession(sessionStr);
            TemporarySenderBlockingData data = new TemporarySenderBlockingData();
            data.badSenderMaxBadSessions = mailman.settings.badSenderMaxBadSessions;
            data.badSenderTempWatchPeriod = mailman.settings.badSenderTempWatchPeriod;
            data.badSenderTempBlockPeriod = mailman.settings.badSenderTempBlockPeriod;
            return data;
        }

        /// <summary>
        /// Stores the limits; the reload rebuilds the sender blocking over them, keeping the
        /// senders blocked now.
        /// </summary>
        public void SetTemporarySenderBlocking(string sessionStr, TemporarySenderBlockingData blocking)
        {
            CheckSession(sessionStr);
            mailman.settings.badSenderMaxBadSessions = blocking.badSenderMaxBadSessions;
            mailman.settings.badSenderTempWatchPeriod = blocking.badSenderTempWatchPeriod;
            mailman.settings.badSenderTempBlockPeriod = blocking.badSenderTempBlockPeriod;
            mailman.settings.Save();
            mailman.settings.Load();
        }

        /// <summary>
        /// The access manager the listener of that type consults; delivery and greylisting keep
        /// no IP blocks.
        /// </summary>
        private static AccessManager BlockingManager(ServerType serverType)
        {
            switch (serverType)
            {
                case ServerType.Smtp: return mailman.settings.AccessManagers_Smtp;
                case ServerType.Pop: return mailman.settings.AccessManagers_Pop;
                case ServerType.Imap: return mailman.settings.AccessManagers_Imap;
                case ServerType.LDAP: return mailman.settings.AccessManagers_Ldap;
                case ServerType.EmailHarvesting: return mailman.settings.AccessManagers_EmailHarvesting;
                default: return null;
            }
        }
    }
}
