using System;
using System.Collections.Generic;
using System.IO;
using ZallaLio.Config;
using Logging = ZallaLio.Config.Logging;
using EvbeDex.Common;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.Mime;
using RFC2822Header = EvbeDex.ZallaLio.Mime.RFC2822Header;

namespace EvbeDex.ZallaLio.RelayServer.MailingList
{
    public class MailingListDigestProcessor
    {
        private readonly Log log;
        private readonly Mailman mailman = Mailman.Get();

        public MailingListDigestProcessor(Log log)
        {
            this.log = log;
        }

        public bool IsRunning { get; set; }

        /// <summary>
        /// Searches for Mailing Lists that are ready to generate a Digest message and sends th out to each subscriber that is enabled to receive one
        /// </summary>
        public void Run()
        {
            // This skips the run if a previous pass has not finished.
            if (!IsRunning) ProcessLists();
        }

        /// <summary>
        /// Starts processing of the available <see cref="MailingList"/>s
        /// </summary>
        private void ProcessLists()
        {
            IsRunning = true;
      
            //Process for each domain
            List<Domain> domains = mailman.DomainsArr;
            // Each domain has its own try, so one failing domain does not stop the rest.
            foreach (Domain domain in domains)
            {
                try
                {
                    ProcessDomain(domain);
                }
                catch (Exception ex)
                {
                    if (log != null) log.Add(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), Logging.LogLevels.Exception);                    
                }
            } //foreach domain

            // Domain failures are caught inside the loop, so the flag is cleared after a normal
            // pass.
            IsRunning = false;
        }

        /// <summary>
        /// Processes the available <see cref="MailingList"/>s for a domain
        /// </summary>
        /// <param name="domain">The domain to process for</param>
        private void ProcessDomain(Domain domain)
        {
            //Get List objects
            Dictionary<string, MailingListManager> listManagerDict = domain.ListDict;
            // Each list has its own try, so one failing list does not stop the rest of the domain.
            foreach (var kvp in listManagerDict)
            {
                try
                {
                    if (kvp.Value == null) continue;

                    // The key is not used; the address is the list's configured name joined to the
                    // domain name.
                    string listAddress = String.Format("{0}@{1}", kvp.Value.List.ListAddress, domain.name);
                    ProcessListItem(listAddress, kvp.Value);
                }
                catch (Exception ex)
                {
                    if (log != null) log.Add(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), Logging.LogLevels.Exception);                    
                }

            } // foreach List manager
        }

        /// <summary>
        /// Determines if a particular <see cref="MailingList"/> is ready to generate a Digest message, and if so sends out the Digest
        /// </summary>
        private void ProcessListItem(string address, MailingListManager manager)
        {
            long listDigestSize = GetDigestSize(address);
                   
            // Check if digest threshold is met
            if (manager.CheckDigestTrigger(listDigestSize))
            {
                // We have to open the mailbox to prevent the delivery process from creating it in the middle of the digest process
                MailboxManager mm = null;  
                try
                {                  
                    // ProcessDigest runs only when access is granted. The finally block releases
                    // access whenever a manager was handed back, even if processing throws.
                    MailboxAccessReplyType replyType = mailman.RequestMailbox(address, "automatic list digest processing", false, out mm);
                    // Access we need
                    if(replyType == MailboxAccessReplyType.OK)
                    {
                        ProcessDigest(address, manager, mm);
                    }
                }
                finally
                {
                    if (mm != null)
                        mm.ReleaseAccess("automatic list digest processing");
                }
            }              
        }

        /// <summary>
        /// Gets the size of the digest mailbox for a list
        /// </summary>
        /// <param name="listAddress">The list address of the Digests to check</param>
        /// <returns>The size of the digest mailbox</returns>
        private long GetDigestSize(string listAddress)
        {
            MailboxManager mm;
            // Get mailbox manager for current mailbox
            if (mailman.GetMailboxManager(listAddress, out mm))
            {
                Mailbox digestMailbox = mm.GetMailbox("Digest");
                // Digest mailbox doesn't exist, we will attempt to create it
                if (digestMailbox == null)
                {
                    mm.CreateMailbox("Digest");
                }
                else
                    return digestMailbox.Size;
            }

            // This returns 0 when there is no mailbox manager, or when the Digest mailbox was just
            // created.
            return 0;
        }

        /// <summary>
        /// Builds and sends the Digest message to the list
        /// </summary>
        /// <param name="listAddress">The list to send the message for</param>
        public void ProcessDigest(string listAddress, MailingListManager list, MailboxManager mm)
        {
            // get messages in digest
            Mailbox digestBox = mm.GetMailbox("digest");
            string uniqueSpoolFileName = mailman.GetUniqueSpoolFileName();
            SpoolManager spoolManager = new SpoolManager();
            // This path is only reserved here; the file is created by builder.Write.
            string tempDigestMessagePath = Path.Combine(spoolManager.NextPath, uniqueSpoolFileName + ".eml");

            // A missing digest mailbox is created and nothing is sent on this run.
            if (digestBox == null)
            {
                mm.CreateMailbox("Digest");
                return;
            }

            // Make sure we are getting everything that can be expunged
            digestBox.Expunge();

            // merge messages together and create digest file
            if (digestBox.MessageArr.Count == 0)
            {
                // When there are no messages, nothing is sent and the next send date is not
                // updated.
                return;
            }

            try
            {
                bool sendAsZIP = false;
                bool sendAsIndex = false;

                // Any send type other than AsZip or AsIndex leaves both flags false, which gives
                // an inline digest.
                if (list.List.DigestSendType == global::ZallaLio.Config.MailingLists.MailingListDigestSendType.AsZip)
                {
                    sendAsZIP = true;
                }
                else if (list.List.DigestSendType == global::ZallaLio.Config.MailingLists.MailingListDigestSendType.AsIndex)
                {
                    sendAsIndex = true;
                }

                DigestBuilder builder = new DigestBuilder(list.List.DigestStripNonTextAttachments, sendAsIndex, sendAsZIP);
                if (list.List.DigestUseHeader)
                {
                    builder.HeaderText = list.GetFileText(global::ZallaLio.Config.MailingLists.SystemMessageType.DigestHeader).Value;
                }

                if (list.List.DigestUseTrailer)
                {
                    builder.FooterText = list.GetFileText(global::ZallaLio.Config.MailingLists.SystemMessageType.DigestFooter).Value;
                }

                if (list.List.DigestUseSeparator)
                {
                    builder.Separator = list.GetFileText(global::ZallaLio.Config.MailingLists.SystemMessageType.DigestSeparator).Value;
                }
                
                //Add the message and then delete the message to conserve space
                List<MailMessage> messagesToAdd = new List<MailMessage>(digestBox.MessageArr);
                // This iterates a snapshot of MessageArr. Messages are only flagged here; they are
                // removed by the Expunge that runs after subscribers have been fed.
                foreach (MailMessage message in messagesToAdd)
                {
                    builder.AddMessage(message);
                    message.Flags.isDeleted = true;
                }

                // DigestSubject is used as a format string with the list address as {0}. The blank
                // line ends the header block.
                RFC2822Header hdr = new RFC2822Header(String.Format("From: <{0}>\r\n" +
                                                                    "To: <{0}>\r\n" +
                                                                    "Subject: {1}\r\n\r\n"
                                                                    , listAddress
                                                                    , String.Format(list.List.DigestSubject, listAddress)));
                builder.Write(tempDigestMessagePath, hdr);   
            }
            catch (Exception ex)
            {                
                try
                {
                    // A partly written file is removed, and any failure during removal is ignored.
                    File.Delete(tempDigestMessagePath);
                }
                catch{}

                foreach (MailMessage message in digestBox.MessageArr)
                {
                    message.Flags.isDeleted = false;
                }
                
                if (log != null) log.Add(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), Logging.LogLevels.Exception);
                return;
            }

            try
            {                    
                // The copier reads the temp file, so the file must stay on disk until every
                // subscriber has been fed. It is deleted in the finally block below.
                MessageCopier copyFromEml = new MessageCopier(new EvbeDex.ZallaLio.Mime.MimeReader(tempDigestMessagePath), listAddress) 
                                            {  isList = true,
                                               listAddress = listAddress};
                // Delivery digest to each user
                var userName = Parser.StripDomain(listAddress);
                // The returned count is used both for the byte total and for the recipient stats.
                int numberOfSubscribersProcessed = list.FeedDigestSubscribers(copyFromEml.AddCopyToSpool, userName );

                // empty digest 
                digestBox.Expunge();

                // update digest sent time
                list.List.DigestLastSendDate = DateTime.Now;
                // The send dates change only after delivery has been attempted. A failed build
                // returns earlier and leaves the schedule untouched.
                list.UpdateDigestNextSendDate();

                // Determine the number of bytes we sent along with the amount of recipients
                FileInfo digestFile = new FileInfo(tempDigestMessagePath);

                // Bytes reported are the digest file size times the subscribers fed. For example,
                // a 40,000-byte digest sent to 25 subscribers reports 1,000,000 bytes.
                long amountOfMessageDataToReport = digestFile.Length*numberOfSubscribersProcessed;
                ReportMessageDataSent(listAddress, amountOfMessageDataToReport, numberOfSubscribersProcessed);
            }
            catch (Exception ex)
            {
                if (log != null) log.Add(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), Logging.LogLevels.Exception);            
            }
            finally
            {
                // Deletion failures are ignored so they cannot replace an earlier logged error.
                try
                {
                    File.Delete(tempDigestMessagePath);
                }
                catch
                {
                    // cannot delete digest file
                }
            }
        }

        /// <summary>
        /// Updates the Usage and Error Stats to reflect the amount of Message Data sent and number of recipients reached
        /// </summary>
        /// <param name="listAddress">The complete List Address (username@domainname)</param>
        /// <param name="messageDataToReport">The amount of message data that was sent out</param>
        /// <param name="numberOfProcessedRecipients">The amount of addresses that were reached</param>
        private void ReportMessageDataSent(string listAddress, long messageDataToReport, int numberOfProcessedRecipients)
        {   
            // Stat failures are swallowed so they cannot undo or interrupt a completed send.
            try
            {
                var domainName = Parser.StripDomain(listAddress);
                // System Stats
                mailman.AddMessageDataSentStat(messageDataToReport);

                // See if we can convert the amount of data sent into an integer, if we can't, report int.MaxValue
                int messageDataToReportInt = messageDataToReport > int.MaxValue ? int.MaxValue : (int) messageDataToReport;
     
                // Domain Stats
                mailman.AddDomainStat(domainName, DomainStatType.MessageDataSent, messageDataToReportInt);
                mailman.AddDomainStat(domainName, DomainStatType.MessagesOut, numberOfProcessedRecipients);

                // User Stats
                mailman.AddUserStat(listAddress, UserStatType.MessageDataSent, messageDataToReportInt);
                mailman.AddUserStat(listAddress, UserStatType.MessagesOut, numberOfProcessedRecipients);
            }
            catch
            {
            }
        }
    }
}
