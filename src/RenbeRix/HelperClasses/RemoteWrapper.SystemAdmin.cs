using System;
using System.Collections.Generic;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// The folder the service gives a new domain of this name when no path is chosen.
        /// </summary>
        public static string GetDefaultDomainPath(UserData usr, string domainName)
        {
            return SessionCall(usr, sessionStr => RemoteMail.GetDefaultDomainPath(sessionStr, domainName));
        }

        /// <summary>
        /// The denial-of-service blocking rule of one protocol (the first the service holds), or a
        /// new one with no limits when it holds none.
        /// </summary>
        public static TemporaryIPBlockingData GetTemporaryIPBlocking(UserData usr, ServerType serverType)
        {
            foreach (TemporaryIPBlockingData rule in GetTemporaryIPBlockingList(usr))
                if (rule.type == IntrusionDetectionType.DenialOfService && rule.service == serverType)
                    return rule;
            return new TemporaryIPBlockingData { type = IntrusionDetectionType.DenialOfService, service = serverType };
        }

        /// <summary>
        /// Stores the protocol's denial-of-service rule in the service's rule list, in place of the
        /// rule of the same id, or added.
        /// </summary>
        public static void SetTemporaryIPBlocking(UserData usr, ServerType serverType, TemporaryIPBlockingData block)
        {
            block.type = IntrusionDetectionType.DenialOfService;
            block.service = serverType;
            List<TemporaryIPBlockingData> rules = new List<TemporaryIPBlockingData>(GetTemporaryIPBlockingList(usr));
            int index = rules.FindIndex(rule => rule.guid == block.guid);
            if (index < 0)
                rules.Add(block);
            else
                rules[index] = block;
            SetTemporaryIPBlockingList(usr, rules.ToArray());
        }

        public static SenderBlockInfo[] GetCurrentlyBlockedSenders(UserData usr)
        {
            return SessionCall(usr, sessionStr => RemoteMail.GetCurrentlyBlockedSenders(sessionStr));
        }

        public static void UnblockSender(UserData usr, string sender)
        {
            SessionCall(usr, sessionStr => RemoteMail.UnblockSender(sessionStr, sender));
        }

        public static bool IsDecludeInstalled(UserData usr)
        {
            return SessionCall(usr, sessionStr => RemoteServers.IsDecludeInstalled(sessionStr));
        }

        public static SmtpKillItem[] GetSmtpKillItems(UserData usr)
        {
            return SessionCall(usr, sessionStr => RemoteMail.GetSmtpKillItems(sessionStr));
        }

        public static void SetSmtpKillItems(UserData usr, SmtpKillItem[] items)
        {
            SessionCall(usr, sessionStr => RemoteMail.SetSmtpKillItems(sessionStr, items));
        }

        public static TemporarySenderBlockingData GetTemporarySenderBlocking(UserData usr)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetTemporarySenderBlocking(sessionStr));
        }

        public static void SetTemporarySenderBlocking(UserData usr, TemporarySenderBlockingData blocking)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetTemporarySenderBlocking(sessionStr, blocking));
        }
    }
}
