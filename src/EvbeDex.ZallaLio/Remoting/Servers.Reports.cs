namespace EvbeDex.ZallaLio.Remoting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::ZallaLio.Common.RemoteInterface.DataClasses;
    using EvbeDex.ZallaLio.RelayServer;
    using global::ZallaLio.Config.Exceptions;

    public partial class Servers
    {
        /// <summary>
        /// Counts the spool's messages by one of their values (sender, recipient, domain) for each
        /// timeframe: a message counts in a timeframe when it entered the spool within it. The
        /// values with the most messages in the longest timeframe come first; at most amount of
        /// them. Inbound means messages with a local recipient, outbound with a remote one. The
        /// spool keeps no connection addresses, so the IP and reverse-DNS types count nothing.
        /// </summary>
        public Dictionary<string, List<SpoolStatInfo>> GetSpoolStats(string sessionStr, SpoolStatType type, TimeSpan[] timeframes, int amount)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            DateTime now = DateTime.Now;
            var counts = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
            foreach (SpoolMessage message in DeliveryManager.Get().SpoolMessages)
            {
                if (message.Kill)
                    continue;
                TimeSpan age = now - message.CreationDate;
                foreach (string key in SpoolStatKeys(message, type).Where(k => !string.IsNullOrEmpty(k)).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    int[] perFrame;
                    if (!counts.TryGetValue(key, out perFrame))
                        counts[key] = perFrame = new int[timeframes.Length];
                    for (int i = 0; i < timeframes.Length; i++)
                        if (age <= timeframes[i])
                            perFrame[i]++;
                }
            }

            int longest = timeframes.Length == 0 ? -1 : Array.IndexOf(timeframes, timeframes.Max());
            return counts
                .Where(c => longest < 0 || c.Value[longest] > 0)
                .OrderByDescending(c => longest < 0 ? 0 : c.Value[longest])
                .Take(amount)
                .ToDictionary(c => c.Key, c => c.Value.Select(n => new SpoolStatInfo { Amount = n }).ToList(), StringComparer.OrdinalIgnoreCase);
        }

        internal static IEnumerable<string> SpoolStatKeys(SpoolMessage message, SpoolStatType type)
        {
            bool inbound = message.LocalRecipients.Count > 0;
            bool outbound = message.RemoteRecipients.Count > 0;
            switch (type)
            {
                case SpoolStatType.SenderEmailAddress:
                    return new[] { message.HeaderFile.ReturnPath };
                case SpoolStatType.SenderDomain:
                    return new[] { message.HeaderFile.ReturnPathDomain };
                case SpoolStatType.RecipientEmailAddress:
                    return Addresses(message.LocalRecipients).Concat(Addresses(message.RemoteRecipients));
                case SpoolStatType.InboundSender:
                    return inbound ? new[] { message.HeaderFile.ReturnPath } : new string[0];
                case SpoolStatType.InboundDomain:
                    return inbound ? new[] { message.HeaderFile.ReturnPathDomain } : new string[0];
                case SpoolStatType.InboundRecipient:
                    return Addresses(message.LocalRecipients);
                case SpoolStatType.OutboundSender:
                case SpoolStatType.OutboundSenderEmailAddress:
                    return outbound ? new[] { message.HeaderFile.ReturnPath } : new string[0];
                case SpoolStatType.Outbound:
                    return message.RemoteRecipients.Cast<Recipient>().Select(r => r.Domain);
                default:
                    return new string[0];
            }
        }

        private static IEnumerable<string> Addresses(RecipientCollection recipients)
        {
            return recipients.Cast<Recipient>().Select(r => r.address);
        }
    }
}
