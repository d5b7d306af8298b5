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
        /// No part of the service blocks senders for a time (the kill list is a standing list of
        /// its own), so none is blocked now.
        /// </summary>
        public SenderBlockInfo[] GetCurrentlyBlockedSenders(string sessionStr)
        {
            CheckSession(sessionStr);
            return new SenderBlockInfo[0];
        }

        /// <summary>
        /// Nothing to lift: no sender is blocked for a time (see GetCurrentlyBlockedSenders).
        /// </summary>
        public void UnblockSender(string sessionStr, string sender)
        {
            CheckSession(sessionStr);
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
