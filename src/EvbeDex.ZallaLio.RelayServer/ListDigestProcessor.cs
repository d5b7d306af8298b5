namespace EvbeDex.ZallaLio.RelayServer {
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Collections;

    using EvbeDex.ZallaLio.Mime;
    using EvbeDex.ZallaLio.MailStore;
    using EvbeDex.ZallaLio.GroupFileAccess;

    /// <summary>
    /// Processes messages in mailing lists and sends out list digests
    /// </summary>
    public class ListDigestProcessor {
        private Mailman mailman = Mailman.Get();
        private bool isRunning = false;
        public bool IsRunning {
            get {
                return this.isRunning;
            }
        }
        private Log log = null;

        /// <summary>
        /// Initializes a new instance of ListDigestProcessor
        /// </summary>
        /// <param name="log">Log object to use to log digest information</param>
        public ListDigestProcessor(Log log) {
            this.log = log;
        }

        /// <summary>
        /// Runs the digest processor for all mailing lists
        /// </summary>
        public void Run() {
            if (!isRunning) {
                ProcessLists();
            }
        }

        /// <summary>
        /// Stops processing mailing lists
        /// </summary>
        public void Stop() {
            isRunning = false;
        }

        /// <summary>
        /// Processes the mailman list and sends out digests to those lists
        /// </summary>
        private void ProcessLists() {
            // The flag is set for the whole pass. Stop clears it but does not break the loops, and
            // Run skips a new pass while it is set.
            isRunning = true;
            ArrayList domainArr = mailman.DomainsArr;
            foreach (Domain d in domainArr) {
                try {
                    ProcessDomain(d);
                } catch (Exception ex) {
                    // A failure in one domain is logged and the remaining domains are still
                    // processed.
                    if (log != null) log.Add(ex.Message + "\r\n" + ex.StackTrace, LogLevels.Critical);
                }
            }
            isRunning = false;
        }

        /// <summary>
        /// Processes the mailing lists of a domain and sends out digests to those lists
        /// </summary>
        /// <param name="domain">Domain that you want to process</param>
        private void ProcessDomain(Domain domain) {
            ArrayList listArr = domain.MailingListArr;
            string listAddress = "";

            foreach (List l in listArr) {
                try {
                    listAddress = l.name + "@" + domain.name;
                    ProcessListItem(listAddress, l);
                } catch (Exception ex) {
                    // A failure in one list is logged so the other lists of the domain are still
                    // processed.
                    if (log != null) log.Add(ex.Message + "\r\n" + ex.StackTrace, LogLevels.Critical);
                }
            }
        }

        /// <summary>
        /// Processes the digest for a specific mailing list
        /// </summary>
        /// <param name="listAddress">Mailing list that you want to process</param>
        /// <param name="list">List business object you want to process</param>
        private void ProcessListItem(string listAddress, List list) {
            long digestSize = GetDigestSize(listAddress);
            MailboxManager mm = null;
            string whoRequested = "automatic list digest processing";
            
            // Access to the list mailbox is requested only once the trigger fires, so lists that
            // are not due are never locked.
            if (list.CheckDigestTrigger(digestSize)) {
                try {
                    if (mailman.RequestMailbox(listAddress, whoRequested, false, out mm) == MailboxAccessReplyType.Processed) {
                        ProcessDigest(listAddress, list, mm);
                    }
                }
                finally {
                    // Access is released even if ProcessDigest throws; mm stays null when the
                    // request was refused before a manager was handed out.
                    if (mm != null) mm.ReleaseAccess(whoRequested);
                }                
            }
        }
        
        /// <summary>
        /// Sends out digests for a specific mailing list
        /// </summary>
        /// <param name="listAddress">Mailing list that you want to process</param>
        /// <param name="list">List business object that you want to process</param>
        /// <param name="mm">Mailbox manager for the list that you want to process</param>
        public void ProcessDigest(string listAddress, List list, MailboxManager mm) {
            Mailbox mb = mm.GetMailbox("digest");
            MailMessage temp = null;
            ArrayList tempArr;
            string messageFile;
            string tempFileName = "";
            int i;
            SpoolManager spoolMan = new SpoolManager();
            DigestBuilder dB = null;
            RFC2822Header header = null;
            tempFileName = mailman.GetUniqueSpoolFileName();
            messageFile = Path.Combine(spoolMan.NextPath, tempFileName + ".eml");
            // When the mailbox is missing it is created and the method returns without sending
            // anything. The spool file name reserved above goes unused.
            if (mb == null) {
                mm.CreateMailbox("Digest");
                mb = mm.GetMailbox("Digest");
                return;
            }

            // Expunge first so messages already flagged deleted are not counted or put into the
            // digest again.
            mb.Expunge();
            // An empty digest mailbox sends nothing and leaves the next send date as it was, so
            // the trigger is checked again on the next run.
            if (mb.MessageArr.Count == 0) return;
            try {
                bool fullMessageDigest = false;
                bool flattenTextDigest = false;
                if (list.digestSettings.sendType == DigestSendType.Full) fullMessageDigest = true;
                else if (list.digestSettings.sendType == DigestSendType.FlattenText) flattenTextDigest = true;
                dB = new DigestBuilder(
                    list.digestSettings.stripNonTextAttachments,
                    flattenTextDigest,
                    fullMessageDigest
                );
                if (list.digestSettings.useHeader) dB.HeaderText = list.GetFileText(ListFileType.Header);
                if (list.digestSettings.useTrailer) dB.FooterText = list.GetFileText(ListFileType.Trailer);
                if (list.digestSettings.useSeparator) dB.Separator = list.GetFileText(ListFileType.Separator);

                // Work on a clone so that flagging messages as deleted cannot change the
                // collection being walked.
                tempArr = (ArrayList) mb.MessageArr.Clone();
                for (i = 0; i < tempArr.Count; i++) {
                    temp = (MailMessage) tempArr[i];
                    dB.AddMessage((GroupFileAccess.MimeReader) temp);
                    // Messages are flagged deleted and expunged only after subscribers have been
                    // fed. If building or feeding fails, they stay in the mailbox unflagged and
                    // go into the digest on the next run.
                }

                header = new RFC2822Header("From: <" + listAddress + ">\r\nTo: <" + listAddress + ">\r\nSubject: " + string.Format("digest for {0}", listAddress) + "\r\n\r\n");
                dB.Write(messageFile, header);
            } catch (Exception ex) {
                // A failed build may leave a partial .eml file in the spool path, so delete it
                // before logging.
                try {
                    File.Delete(messageFile);
                } catch { }
                if (this.log != null) log.Add(ex.Message + "\r\n" + ex.StackTrace, LogLevels.Critical);
                return;
            }
            try {
                try {
                    MessageCopier msgCopier = new MessageCopier(new Mime.MimeReader(messageFile), listAddress);
                    // Each digest subscriber batch, of at most recipientsPerMessage addresses,
                    // gets its own spool copy of the one written digest file.
                    list.FeedDigestSubscribers(new ListSubcriberFeederDelegate(msgCopier.AddCopyToSpool), list.settings.recipientsPerMessage);
                    for (i = 0; i < tempArr.Count; i++) {
                        ((MailMessage) tempArr[i]).Flags.isDeleted = true;
                    }
                    mb.Expunge();
                    // The next send date is advanced and saved only after feeding has succeeded,
                    // so a failure keeps the digest due.
                    list.UpdateNextSendDate();
                    list.Save();
                } catch (Exception ex) {
                    if (this.log != null) log.Add(ex.Message + "\r\n" + ex.StackTrace, LogLevels.Critical);
                }
            }
            finally {
                // The written digest is only a source for the spool copies, so it is always
                // deleted, whether or not feeding succeeded.
                try {
                    File.Delete(messageFile);
                } catch { }
            }
        }

        private long GetDigestSize(string listAddress) {
            MailboxManager mm = null;
            Mailbox mb = null;
            
            // Sizes the "Digest" mailbox for the trigger check. When it is missing, it is created
            // and the size is reported as zero.
            if (mailman.GetMailboxManager(listAddress, out mm)) {
                mb = mm.GetMailbox("Digest");
                if (mb != null)
                    return mb.Size;
                else
                    mm.CreateMailbox("Digest");
            }
            return 0x00;
        }
    }
}
