/*
 * Keeps a process-wide cache of MessageArchive objects, keyed by trimmed, lower-cased domain name
 * and built from the mail settings. TryGetArchive checks the cache first. Only on a miss does it
 * add any missing entries from settings and look again. Entries are only ever added: one already
 * present is never replaced, even if settings change later. Every dictionary access goes through
 * the single archiveLockObj lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.MessageArchive;
using EvbeDex.ZallaLio.Common.Settings;

namespace EvbeDex.ZallaLio.MailStore.MessageArchive
{
    public class MessageArchiveManager
    {
        private static Dictionary<string, MessageArchive> messageArchiveDict = new Dictionary<string, MessageArchive>();
        private static object archiveLockObj = new object();

        /// <summary>
        /// Fetched on first use and reused afterwards.
        /// </summary>
        private static Mailman Mailman { get { if (_mailman == null) _mailman = EvbeDex.ZallaLio.MailStore.Mailman.Get(); return _mailman; } } private static Mailman _mailman = null;

        public static bool TryGetArchive(string domainName, out MessageArchive messageArchive)
        {
            messageArchive = null;

            string key = GetArchiveHashKey(domainName);

            lock (archiveLockObj)
                messageArchiveDict.TryGetValue(key, out messageArchive);

            if (messageArchive == null)
            {
                // A miss triggers a rebuild, so a domain with no rule costs a settings scan on
                // every call. The rebuild runs outside the lock, and only the dictionary reads and
                // writes are guarded.
                UpdateArchiveDictionary();
                lock (archiveLockObj)
                    messageArchiveDict.TryGetValue(key, out messageArchive);
            }

            return messageArchive != null;
        }

        private static void UpdateArchiveDictionary()
        {
            // The "all" entry is built from the global archive switches and path, not from
            // domainArchiveRules.
            string key = GetArchiveHashKey("all");
            lock (archiveLockObj)
                if (!messageArchiveDict.ContainsKey(key))
                {
                    MessageArchiveRule allArchiveRule = new MessageArchiveRule
                    {
                        archivePath = Mailman.settings.PathSettings.archivePath,
                        incoming = Mailman.settings.ArchiveSettings.archiveAllIncomingMessages,
                        outgoing = Mailman.settings.ArchiveSettings.archiveAllOutgoingMessages,
                        domain = "all"
                    };

                    messageArchiveDict[key] = new MessageArchive(allArchiveRule);
                }

            // Rules are copied to an array before locking. A rule whose key already exists is
            // skipped, so the first rule for a domain wins, and a rule for "all" never replaces
            // the entry above.
            MessageArchiveRule[] domainArchiveRules = Mailman.settings.ArchiveSettings.domainArchiveRules.ToArray();
            lock (archiveLockObj)
                foreach (MessageArchiveRule domainRule in domainArchiveRules)
                {
                    key = GetArchiveHashKey(domainRule.domain);
                    if (!messageArchiveDict.ContainsKey(key))
                        messageArchiveDict[key] = new MessageArchive(domainRule);
                }
        }

        private static string GetArchiveHashKey(string domainName)
        {
            // Makes " Example.COM " and "example.com" share one key; a null name throws here.
            return domainName.Trim().ToLowerInvariant();
        }
    }
}
