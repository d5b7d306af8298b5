namespace EvbeDex.ZallaLio.RelayServer
{
    #region Using Directives
    using System;
    using System.IO;
    using System.Collections;
    using System.Threading;
    using System.Collections.Generic;
    using System.Text;

    using EvbeDex.Common;
    using EvbeDex.Common.MIME;
    using MimePart = EvbeDex.Common.MIME.MimePart;
    using EvbeDex.ZallaLio.Mime;
    using EvbeDex.ZallaLio.MailStore;
    using EvbeDex.ZallaLio.MailStore.Stats;
    using EvbeDex.ZallaLio.MailStore.Spam1;
    using global::ZallaLio.Config.SmtpAccount;


    #endregion

    /// <summary>
    /// An incoming email message
    /// </summary>
    public class SpoolMessage
    {
        /// <summary>
        /// Static reference to the mailman
        /// </summary>
        private static Mailman mailman = Mailman.Get();

        #region Members
        /// <summary>
        /// A list of local recipients for this message
        /// </summary>
        RecipientCollection localRecipients = new RecipientCollection();

        /// <summary>
        /// A list of remote recipients for this message
        /// </summary>
        RecipientCollection remoteRecipients = new RecipientCollection();

        /// <summary>
        /// A list of recipients we have completed delivery for
        /// </summary>
        RecipientCollection completedRecipients = new RecipientCollection();

        /// <summary>
        /// The header file that holds recipients and other information
        /// </summary>
        SpoolHeader headerFile;

        /// <summary>
        /// The mime message that represents this email
        /// </summary>
        MimeReader message;

        /// <summary>
        /// The name of the message on disk
        /// </summary>
        string fileName = "";

        /// <summary>
        /// The path to the header file on disk
        /// </summary>
        string headerFilePath = "";

        /// <summary>
        /// The path to the mime message on disk
        /// </summary>
        string messagePath = "";

        /// <summary>
        /// Status of the message
        /// </summary>
        DeliveryStatus deliveryStatus;

        /// <summary>
        /// List of recipients to be delivered upon none remote addresses
        /// </summary>
        ArrayList postMasterList = new ArrayList();

        /// <summary>
        /// The date the spool message was created
        /// </summary>
        DateTime creationDate = DateTime.Now;

        /// <summary>
        /// The next date this spool message should be processed for delivery
        /// </summary>
        DateTime nextRelayAttempt;

        /// <summary>
        /// Number of times this spool message has been processed for delivery
        /// </summary>
        int relayAttempts;

        /// <summary>
        /// List of recipient names stored for reporting sent stats
        /// </summary>
        ArrayList namesList = new ArrayList();

        /// <summary>
        /// Whether or not to stop processing this spool message
        /// </summary>
        bool kill;

        /// <summary>
        /// Whether to report thread messages for this spool message
        /// </summary>
        bool reportThread = true;

        /// <summary>
        /// The number of milliseconds to delay processing for this spool item - typically from throttling
        /// </summary>
        long delay;

        /// <summary>
        /// Number of times this message has been processed in a processing loop - used to prevent infinite loops
        /// </summary>
        int processLoops;

        /// <summary>
        /// The archives that this message has already been archived into
        /// </summary>
        public string[] archives = new string[10];

        /// <summary>
        /// The thread that is currently processing this message
        /// </summary>
        Thread processingThread;

        /// <summary>
        /// Determines whether recipients have been loaded
        /// </summary>
        private bool recipientsLoaded;

        /// <summary>
        /// The next date this message should be retried for delivery due to being throttled
        /// </summary>
        private DateTime nextThrottleRetryDate = DateTime.MinValue;

        /// <summary>
        /// The senders domain - used figure out if outgoing messages need to be throttled
        /// </summary>
        private Domain sendersDomain;

        /// <summary>
        /// Whether this spoolmessage attempted to get the senders domain
        /// </summary>
        private bool triedToGetSendersDomain;

        /// <summary>
        /// The index to add the next archive into
        /// </summary>
        private int archiveAddIndex;

        /// <summary>
        /// The smtp account used to send this message, if any
        /// </summary>
        private SmtpAccountConfig _smtpAccount;

        /// <summary>
        /// Whether or not throttle data has been reported, used for retries of messages
        /// </summary>
        private bool throttleStatsReported;

        /// <summary>
        /// the unique id for this message, independent of relays 
        /// </summary>
        private String id = "";

        /// <summary>
        /// the hash key for the spam details
        /// </summary>
        private string spamHeaderValue = "";

        /// <summary>
        /// Whether the spam header value has been populated and is ready for reading
        /// </summary>
        private bool spamHeaderValueLoaded;
        #endregion

        /// <summary>
        /// The spool subfolder that this message is spooled in
        /// </summary>
        public string SpoolName
        {
            get
            {
                return Path.GetDirectoryName(headerFilePath);
            }
        }

        /// <summary>
        /// The email message that represents this spool message
        /// </summary>
        public MimeReader Message
        {
            get
            {
                // The parsed message is cached, but it is built again if the file size on disk no
                // longer matches, for example after the .eml is rewritten.
                if (message == null)
                {
                    //create mime message
                    message = new MimeReader(MessageFilePath);
                }
                else
                {
                    FileInfo fi = new FileInfo(MessageFilePath);
                    if (fi.Length != message.Size)
                        message = new MimeReader(MessageFilePath);
                }

                return message;
            }
        }

        /// <summary>
        /// Returns domain information from the return path of the message
        /// </summary>
        public Domain SendersDomain
        {
            get
            {
                // The lookup runs once and its result is cached, even when no domain is found. A
                // return path without exactly one '@' returns null and does not set the flag, so
                // it is checked again on the next access.
                if (!triedToGetSendersDomain)
                {
                    /* Get senders domain, need to have return path, have to have a domain,
                     * have to have a valid domain on the server, and can not be the local domain */
                    string[] addressParts = HeaderFile.ReturnPath.Split('@');
                    if (addressParts.Length != 2)
                        return null;

					string domainName = addressParts[1].Trim();
					mailman.GetDomain(domainName, out sendersDomain);

                    triedToGetSendersDomain = true;
                }
                
                return sendersDomain;
            }
        }
        
        /// <summary>
        /// Whether or not this message has an associated SMTP Account. Means credentials will be used to authenticate and the From address changed if appropriate
        /// </summary>
        public bool UseSmtpAccount
        {
            get
            {
                return SmtpAccount != null;
            }
        }

        /// <summary>
        /// The SMTP Account that this message will be sent from. Might be null if the account is no longer defined
        /// </summary>
        public SmtpAccountConfig SmtpAccount
        {
            get
            {
                // A missing account is looked up again on every access, since null is never
                // cached.
                if (_smtpAccount == null)
                {
                    // Both the owning user address and the account GUID are needed to find the
                    // account.
                    if (!HeaderFile.SmtpAccountUserAddress.HasValue() || !HeaderFile.SmtpAccountGuid.HasValue())
                        return null;

					User user = null;
					if (mailman.GetUser(HeaderFile.SmtpAccountUserAddress, out user))
						_smtpAccount = user.smtpAccountCollection.GetSmtpAccount(HeaderFile.SmtpAccountGuid);
                }

                return _smtpAccount;
            }
        }

        /// <summary>
        /// Gets or sets the priority of the spool message
        /// </summary>
        public int Priority
        {
            get { return HeaderFile.Priority; }
            set { HeaderFile.Priority = value; }
        }

        /// <summary>
        /// Whether relayserver had determined the priority
        /// </summary>
        public bool PriorityDetermined
        {
            get { return HeaderFile.PriorityDetermined; }
        }

        /// <summary>
        /// Number of times this message has been processed in a processing loop - used to prevent infinite loops
        /// </summary>
        public int ProcessLoops
        {
            get { return processLoops; }
            set { processLoops = value; }
        }

        /// <summary>
        /// The thread that is currently processing this message
        /// </summary>
        public Thread ProcessingThread
        {
            get { return processingThread; }
            set { processingThread = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the spool message is currently being processed in a separate thread
        /// </summary>
        public bool IsProcessing
        {
            get 
            { 
                try
                {
                    if (processingThread != null && processingThread.IsAlive)
                    {
                        // Threads whose name starts with "spamCheck" do not count as processing,
                        // so a message held only by a spam check is reported by IsProcessingSpam
                        // instead.
                        if (processingThread.Name == null || !processingThread.Name.StartsWith("spamCheck"))
                            return true;
                    }
                    return false;
                }
                catch
                {
                    // If the thread state cannot be read, the message is treated as busy so it is
                    // not picked up twice.
                    return true;
                }
            }
        }

        /// <summary>
        /// Whether or not this message is processing spam
        /// </summary>
        public bool IsProcessingSpam
        {
            get
            {
                try
                {
                    if (processingThread != null && processingThread.IsAlive && processingThread.Name != null && processingThread.Name.StartsWith("spamCheck"))
                        return true;
                    return false;
                }
                catch
                {
                    // Same rule as IsProcessing: if the state cannot be read, the message is
                    // treated as busy.
                    return true;
                }
            }
        }

        /// <summary>
        /// Forces the delivery of this message which typically is still being retried through lapsed deliveries
        /// </summary>
        public void ForceDelivery()
        {
            // Moving both retry dates five minutes into the past makes the message due at once on
            // the next pass, both for throttling and for relay.
            HeaderFile.BypassThrottling = true;
            Priority = 10;
            nextThrottleRetryDate = DateTime.Now.AddMinutes(-5);
            nextRelayAttempt = DateTime.Now.AddMinutes(-5);
        }

        /// <summary>
        /// Whether or not this spool should bypass being throttled
        /// </summary>
        public bool BypassThrottling
        {
            get { return HeaderFile.BypassThrottling; }
            set 
            { 
                HeaderFile.BypassThrottling = value;
                // Written straight away so the bypass flag survives a restart. This goes through
                // the field, so the header must already be loaded, which the constructor always
                // does.
                headerFile.Write();
            }
        }

        /// <summary>
        /// The next date this message should be retried for delivery due to being throttled
        /// </summary>
        public DateTime NextThrottleRetryDate
        {
            get { return nextThrottleRetryDate; }
        }

        /// <summary>
        /// Whether or not throttle data has been reported, used for retries of messages
        /// </summary>
        public bool ThrottleStatsReported
        {
            get { return throttleStatsReported; }
            set { throttleStatsReported = value; }
        }

        /// <summary>
        /// Whether or not the Throttler is limiting the processing of this spool message
        /// </summary>
        public bool IsThrottled
        {
            get
            {
                // Only remote delivery is throttled. Local delivery and messages forced past
                // throttling are never held.
                if (HeaderFile.BypassThrottling)
                    return false;

                if (deliveryStatus != DeliveryStatus.RemoteDelivery && deliveryStatus != DeliveryStatus.RemoteDeliveryProcessing)
                    return false;

                // Until the stored retry date passes, the message counts as throttled without
                // calling the throttler again.
                if (DateTime.Now < nextThrottleRetryDate)
                    return true;
                else if (ThrottleHelper.CheckIsThrottled(this, out nextThrottleRetryDate))
                {
                    // Pushes the relay date forward to the throttle date, so the message is not
                    // picked for relay before the throttle lifts.
                    if (nextRelayAttempt < nextThrottleRetryDate)
                        nextRelayAttempt = nextThrottleRetryDate;

                    return true;
                }
                else
                    return false;

            }
        }

        #region Reporting

        /// <summary>
        /// Whether to report thread messages for this spool message
        /// </summary>
        public bool ReportThread
        {
            get { return reportThread; }
            set { reportThread = value; }
        }
        #endregion

        /// <summary>
        /// Gets a bool value indicating whether this is considered a small message - this determines whether multiple copies of the message stream is held in memory
        /// </summary>
        public bool IsSmallMessage
        {
            // Both limits must hold: fewer than 5 remote recipients and under 50000 bytes on disk.
            get { return RemoteRecipients.Count < 5 && Size < 50000; }
        }
        /// <summary>
        /// Gets the path to the header file
        /// </summary>
        public string HeaderFilePath
        {
            get { return headerFilePath; }
        }

        /// <summary>
        /// Gets the path to the mime message
        /// </summary>
        public string MessageFilePath
        {
            get { return messagePath; }
        }

        /// <summary>
        /// Gets the filename of the spool message
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// The unique id for this message, independent of relays
        /// </summary>
        public string ID
        {
            get
            {
                // The ID is the last five characters of the file name, worked out once. For
                // example "ABCDEF1234" gives "F1234". Shorter names are used whole.
                if (id.Length == 0)
                {
                    if(fileName.Length > 5)
                        id = fileName.Substring(fileName.Length - 5);
                    else
                        id = fileName;
                }

                return id;
            }
        }

        /// <summary>
        /// Gets the size of the spool message<br />
        /// Size is the length of the mime message after it is encoded
        /// </summary>
        public long Size
        {
            get 
            {
                // A missing or unreadable .eml gives size 0 instead of an exception.
                try
                {
                    FileInfo fi = new FileInfo(messagePath);
                    return fi.Length;
                }
                catch
                {
                    //the message no longer exists
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of milliseconds to delay processing for this spool item - typically from throttling
        /// </summary>
        public long Delay
        {
            get { return delay; }
            set { delay = value; }
        }

        /// <summary>
        /// Gets the headerfile for this spool message
        /// </summary>
        public SpoolHeader HeaderFile
        {
            get { return headerFile; }
        }

        /// <summary>
        /// Gets or sets the number of times this spool message has been processed for delivery
        /// </summary>
        public int RelayAttempts
        {
            get { return relayAttempts; }
            set { relayAttempts = value; }
        }

        /// <summary>
        /// Gets or sets the next date this spool message should be processed for delivery
        /// </summary>
        public DateTime NextRelayAttempt
        {
            get { return nextRelayAttempt; }
            set { nextRelayAttempt = value; }
        }

        /// <summary>
        /// Gets a bool value indicating whether this spool message is finished
        /// </summary>
        public bool IsFinished
        {
            get 
            {
                // is header file still being written
                if (headerFile.IsWriting) return false;

                // have recipients been loaded
                if (!recipientsLoaded) LoadRecipients();

                // Finished means no local, remote or postmaster recipients remain.
                return (localRecipients.Count + remoteRecipients.Count +  postMasterList.Count == 0);
            }
        }

        /// <summary>
        /// Gets or sets the value of wheter to stop processing this spool message
        /// </summary>
        public bool Kill
        {
            get { return kill; }
            set { kill = value; }
        }

        /// <summary>
        /// Gets or sets the delivery status of the spool message
        /// </summary>
        public DeliveryStatus DeliveryStatus
        {
            get { return deliveryStatus; }
            set { deliveryStatus = value; }
        }

        /// <summary>
        /// Gets a bool value indicating whether the header file is still being written
        /// </summary>
        public bool IsWriting
        {
            get { return headerFile.IsWriting; }
        }

        /// <summary>
        /// Gets a bool value indicating whether the spool message has failed for any reason
        /// </summary>
        public bool Failed
        {
            get { return headerFile.Failed; }
        }

        /// <summary>
        /// Gets a bool value indicating whether this spool message needs to be delivered to postmaster recipients
        /// </summary>
        public bool DeliverToPostmaster
        {
            get 
            {
                // have recipients been loaded?
                if (!recipientsLoaded) LoadRecipients();

                return postMasterList.Count > 0;
            }
        }

        /// <summary>
        /// Gets the collection of local recipients for this spool message
        /// </summary>
        public RecipientCollection LocalRecipients
        {
            get
            {
                if (!recipientsLoaded)
                    LoadRecipients();

                return localRecipients;
            }
        }

        /// <summary>
        /// Gets the collection of remote recipients for this spool message
        /// </summary>
        public RecipientCollection RemoteRecipients
        {
            get
            {
                if (!recipientsLoaded)
                    LoadRecipients();

                return remoteRecipients;
            }
        }

        /// <summary>
        /// Gets a collection of Completed Recipients for this Spool Message
        /// </summary>
        public RecipientCollection CompletedRecipients
        {
            get { return completedRecipients; }
        }

        /// <summary>
        /// Gets the time the spool message was created in the spool
        /// </summary>
        public DateTime CreationDate
        {
            get { return creationDate; }
        }

        /// <summary>
        /// Copies the message file to a new file path for the forward process
        /// </summary>
        /// <param name="newPath">The path to copy the forwarded message to</param>
        public void CopyForForward(string newPath)
        {
            // Tries up to 10 times, 10 ms apart, to get past a file that is briefly locked. After
            // the last failure it returns quietly with no copy made.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    File.Copy(MessageFilePath, newPath);
                    break;
                }
                catch
                {
                    Thread.Sleep(10);
                    continue;
                }
            }
        }

		/// <summary>
		/// Returns the detailed spam header values
		/// </summary>
		public List<string> SpamDetailHeaderValue { get { return headerFile.SpamDetails; } }

		/// <summary>
		/// Returns the dictionary with the custom headers in it
		/// </summary>
		public Dictionary<string, string> CustomHeaders { get { return headerFile.CustomHeaders; } }

		/// <summary>
		/// Returns the spam header value
		/// </summary>
		public string SpamHeaderValue
		{
			get
			{
				// Built once and cached. Later changes to the spam results in the header are not
				// picked up.
				if (spamHeaderValueLoaded)
					return spamHeaderValue;

				SpoolHeaderKeyValuePair[] spamCheckResults = HeaderFile.SpamCheckResults;
				bool firstVal = true;
				foreach (SpoolHeaderKeyValuePair headerValuePair in spamCheckResults)
				{
					// Only checks that did not pass are listed, separated by ", ".
					if (headerValuePair.val != "passed")
					{
						if (!firstVal)
							spamHeaderValue += ", ";

						switch (headerValuePair.name.Trim().ToLowerInvariant())
						{
							case "_internalspamassassin":
								// Expects "raw:score". A value with no ':' throws here, unlike the
								// _spamassassin case, which checks the count.
								string[] iSpam = headerValuePair.val.Split(':');
								spamHeaderValue += string.Format("ISpamAssassin {0} [raw: {1}]", iSpam[1], iSpam[0]);
								break;
							case "_spamassassin":
								string[] spam = headerValuePair.val.Split(':');
								// A malformed value adds nothing, but a ", " separator may already
								// have been added for it.
								if (spam.Length != 2)
									break;

								spamHeaderValue += string.Format("SpamAssassin {0} [raw: {1}]", spam[1], spam[0]);
								break;
							case "_commtouch":
								// Expects a value with a comma, "label,value". Without a comma
								// this throws.
								string[] commtouch = headerValuePair.val.Split(',');
								spamHeaderValue += string.Format("Commtouch {0} [value: {1}]", commtouch[0], commtouch[1]);
								break;
							case "_customrules":
								spamHeaderValue += string.Format("Custom Rules [{0}]", headerValuePair.val.TrimEnd(';'));
								break;
							case "_reversednslookup":
								spamHeaderValue += "Reverse DNS Lookup";
								break;
							case "_verifysender":
								spamHeaderValue += "Verify Sender";
								break;
							case "_bayesianfiltering":
								spamHeaderValue += "Bayesian Filtering";
								break;
							case "_spf":
								spamHeaderValue += string.Format("SPF_{0}", headerValuePair.val);
								break;
							case "_dk":
								spamHeaderValue += string.Format("DK_{0}", headerValuePair.val);
								break;
							case "_dkim":
								spamHeaderValue += string.Format("DKIM_{0}", headerValuePair.val);
								break;
							default:
								// IP List and Other.
								spamHeaderValue += headerValuePair.name;
								break;
						}

						firstVal = false;
					}
				}

				// -1 means no Declude weight was recorded.
				if (headerFile.DecludeWeight != -1)
				{
					if (spamHeaderValue.Length > 0)
						spamHeaderValue += ", ";

					spamHeaderValue += "Declude: " + headerFile.DecludeWeight ;
				}

				spamHeaderValueLoaded = true;
				return spamHeaderValue;
			}
		}
        #region Constructor

        /// <summary>
        /// Constructor taking path of spool message
        /// </summary>
        /// <param name="filePath"></param>
        public SpoolMessage(string filePath)
        {
            // The .hdr and .eml paths come from the same base name, so either file's path gives
            // the same spool message.
            headerFilePath = Path.ChangeExtension(filePath, "hdr");
            messagePath = Path.ChangeExtension(filePath, "eml");
            headerFile = new SpoolHeader(headerFilePath);

            fileName = Path.GetFileNameWithoutExtension(filePath);

            // This first value is overwritten at once by the retry date stored in the header.
            nextRelayAttempt = DateTime.Now;
            relayAttempts = headerFile.Retrys;
            nextRelayAttempt = headerFile.NextRetry;
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Determines whether message is outgoing spam
        /// </summary>
        /// <returns>True if the total weight of the message reaches the outgoing block threshold</returns>
        public bool IsOutgoingSpam(ref int TotalWeight)
        {
            //if the function throws then we continue with current behavior, don't reject the message
            try
            {
                SpamCheckResult[] scResults = new SpamCheckResult[0];

                ArrayList runners = new ArrayList();

                // Only checks turned on for outgoing mail run. Each is named by the identifier
                // that RunChecks expects.
                if (mailman.settings.SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForOut)
                    runners.Add("CUSTOM RULES");

                if (mailman.settings.spamCheckSpamAssassin.EnabledOut)
                    runners.Add("SPAMASSASSIN");

                if (mailman.settings.spamCheckInternalSpamAssassin.EnabledOut)
                    runners.Add("INTERNALSPAMASSASSIN");

                if (mailman.settings.spamCheckCommtouch.AntiSpamEnabledOut)
                    runners.Add("COMMTOUCH");

                if (mailman.settings.spamCheckBayesian.OutFilteringEnabled)
                    runners.Add("BAYESIAN FILTERING");

                if (mailman.settings.spamCheckReverseDns.OutgoingSmtpEnabled)
                    runners.Add("REVERSE DNS LOOKUP");

                if (mailman.settings.spfSettings.smtpOutEnabled)
                    runners.Add("_SPF");

                foreach (global::ZallaLio.Config.Spam.Ip4rLookup i4 in mailman.settings.SpamCheckSettings.spamIp4rLookups)
                {
                    if (i4.smtpEnabledOut)
                        runners.Add(i4.name);
                }

                string[] ids = (string[])runners.ToArray(typeof(string));

                SpamCheckArgs args = new SpamCheckArgs();
                args.messageID = this.ID;
                args.sender = this.HeaderFile.ReturnPath;
                args.sendersIp = this.Message.Header.SendersIP;
                args.messagePath = this.MessageFilePath;
                // Reads the field directly, so it relies on recipients already being loaded.
                // Otherwise the list is empty.
                string[] recips = new string[this.remoteRecipients.Count];
                for (int i = 0; i < recips.Length; i++)
                {
                    recips[i] = remoteRecipients[i].RecipientAddress;
                }
                args.remoteRecipients = recips;

                // run all of the spam checks
                scResults = EvbeDex.ZallaLio.MailStore.Spam1.SpamChecks.RunChecks(ids, args);

                // compute the spam weight of the message
                int gsw = SpamChecks.GetGlobalSpamWeight(scResults);

                if (mailman.settings.spamCheckDeclude.EnabledOut)
                {
                    int val = this.HeaderFile.DecludeWeight;
                    // As above, -1 in the header means no weight, so it adds nothing.
                    if (val != -1)
                        gsw += val;
                }

                int sasw = this.HeaderFile.AddSpamWeight;
                if (sasw != -1)
                    gsw += sasw;

                TotalWeight = gsw;

                // Reaching the threshold exactly also blocks the message.
                if (gsw >= mailman.settings.SpamCheckSettings.spamOutgoingBlockThreshold)
                    return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Copies the internal ArrayList of completed recipients to a new one to prevent being modified while iterating
        /// </summary>
        /// <returns>A ArrayList object that is an exact copy of the completedRecipients internal ArrayList</returns>
        public ArrayList GetCompletedRecipientsCopy()
        {
            ArrayList list = new ArrayList();
            // Copied under the lock so callers can iterate while deliveries keep adding to the
            // list.
            lock (completedRecipients)
            {
                for (int i = 0; i < completedRecipients.Count; i++)
                {
                    list.Add(completedRecipients[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// Copies the internal ArrayLists of remote and local recipients into a new one for modification while iterating
        /// </summary>
        /// <returns>A ArrayList object that has added all local and remote recipients from internal ArrayLists</returns>
        public ArrayList GetPendingRecipientsCopy()
        {
            ArrayList list = new ArrayList();
            // Only the remote list is locked, while the local list is read inside the same block.
            lock (remoteRecipients)
            {
                for (int i = 0; i < localRecipients.Count; i++)
                    list.Add(localRecipients[i]);

                for (int i = 0; i < remoteRecipients.Count; i++)
                    list.Add(remoteRecipients[i]);
            }
            return list;
        }

        /// <summary>
        /// Reports the delivered addresses of this message into the appropriate statNames
        /// </summary>
        public void ReportDeliveries()
        {
            Domain domain = null;
            lock (namesList.SyncRoot)
            {
                foreach (MessageTrackItem item in namesList)
                {
                    // Each delivered item is counted once. writtenToStats stops a second count
                    // when this runs again after retries.
                    if (item.sent && !item.writtenToStats)
                    {
                        // report sent stats
                        string sender = item.endPoint.from;
                        // List messages are left out of sender stats.
                        if (HeaderFile.ListAddress.Length == 0 && mailman.GetDomain(StripDomain(sender), out domain))
                        {
							mailman.AddDomainStat(domain.name, DomainStatType.MessagesOut, 1);
							mailman.AddUserStat(sender, UserStatType.MessagesOut, 1);
                        }

                        // report recieved stats
                        if (mailman.GetDomain(StripDomain(item.endPoint.to), out domain))
                        {
                            string userName = EvbeDex.Common.Parser.StripUserName(item.endPoint.to);
                            bool isList = domain.IsMailingList(userName);

                            // Delivery to a mailing list address is not counted as received by
                            // that list.
                            if (!isList)
                            {
                                mailman.AddDomainStat(domain.name, DomainStatType.MessagesIn, 1);
                                mailman.AddUserStat(item.endPoint.to, UserStatType.MessagesIn, 1);
								// The size is cast to int, so a message over int.MaxValue bytes
								// wraps when recorded.
								mailman.AddDomainStat(domain.name, DomainStatType.MessageDataReceived, (int)Size);
								mailman.AddUserStat(item.endPoint.to, UserStatType.MessageDataReceived, (int)Size);

								mailman.AddMessageDataReceivedStat(Size);
                            }
                        }

                        item.writtenToStats = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the unique hash key, which is the filename of the .eml (without the extension) in uppercase
        /// </summary>
        /// <returns>A string which is the hash key</returns>
        public string GetHashKey()
        {
            return fileName.ToUpperInvariant();
        }

        /// <summary>
        /// Provides a way to sort spool messages by their next relay attempt
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Never returns 0. Equal dates sort as greater, so the order of messages with equal
            // dates is not stable.
            DateTime nextAttempt = ((SpoolMessage)obj).NextRelayAttempt;
            if (nextRelayAttempt < nextAttempt)
                return -1;
            else
                return 1;
        }

        /// <summary>
        /// Removes recipients from the header file after being delivered to postmaster 
        /// </summary>
        public void PostmasterDeliveryCompleted()
        {
            // The header is written once after all removals instead of once per recipient.
            lock (postMasterList.SyncRoot)
            {
                for (int i = 0; i < postMasterList.Count; i++)
                {
                    headerFile.RemoveRecipient((string)postMasterList[i], false, false);
                }
                headerFile.Write();

                // clear the postmaster recipients
                postMasterList.Clear();
            }
        }

        /// <summary>
        /// Removes a completed recipient from the header file and the related local or remote recipients
        /// </summary>
        /// <param name="recipient">The recipient that has just been delivered</param>
        public void RecipientCompleted(Recipient recipient)
        {
            lock (completedRecipients)
            {
                // Recorded as completed before the header removal, so a copy taken concurrently
                // may show it while the header still lists it.
                completedRecipients.Add(new CompletedRecipient(recipient.RecipientAddress));
            }

            headerFile.RemoveRecipient(recipient.RecipientAddress, true, recipient.irs.isForward);

            NamesListSent(recipient.RecipientAddress);
            
            // A recipient sits in only one list, so finding it in the local list ends the search.
            lock (localRecipients)
            {
                if (localRecipients.Contains(recipient))
                {
                    localRecipients.Remove(recipient);
                    return;
                }
            }

            lock (remoteRecipients)
            {
                if (remoteRecipients.Contains(recipient))
                    remoteRecipients.Remove(recipient);
            }
        }

        #endregion

        #region Header Functions
        /// <summary>
        /// Loads recipients from the header file into the appropriate recipient collection
        /// </summary>
        private void LoadRecipients()
        {
            // Works on a clone because AddRecipient adds to and removes from the header's
            // recipient list while this loop runs.
            ArrayList recipients = (ArrayList)headerFile.Recipients.Clone();

            // a copy so the message's from does not get mangled
            string from = HeaderFile.ReturnPath;
            // Stats and the alias sender use the authenticated local user instead of the return
            // path when there is one.
            if (HeaderFile.IsAuthenticated && headerFile.AuthenticatedUser.Length > 0 && mailman.IsLocalAddress(headerFile.AuthenticatedUser))
                from = headerFile.AuthenticatedUser;

            InheritedRecipientSettings irs = new InheritedRecipientSettings();
            string actualAddress = "";
            irs.isForward = false;
            foreach (string recipient in recipients)
            {
                // Recipients stored with a "<fwd>" prefix are forwards. The five-character prefix
                // is cut off before the address is classified.
                irs.isForward = recipient.ToLowerInvariant().StartsWith("<fwd>");
                actualAddress = irs.isForward ? recipient.Substring(5) : recipient;
                AddRecipient(from, actualAddress, actualAddress, irs);
            }
            // Set only after every recipient is added. If something throws partway, the next
            // access to a recipient list tries the load again.
            recipientsLoaded = true;
        }

        /// <summary>
        /// Returns whether or not a recipient has already been added for reporting purposes
        /// </summary>
        /// <param name="recipientAddress">The recipient's email address</param>
        /// <returns>True if the recipient has already been added for reporting purposes</returns>
        private bool NamesListContains(string recipientAddress)
        {
            string addressLower = recipientAddress.ToLowerInvariant();
            lock (namesList.SyncRoot)
            {
                for (int i = 0; i < namesList.Count; i++)
                {
                    MessageTrackItem item = (MessageTrackItem)namesList[i];
                    // Compares lower-case addresses, so the check ignores case.
                    if (item.endPoint.toLow == addressLower)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a recipient to the report list used for reporting mail stats when they are delivered
        /// </summary>
        /// <param name="recipientAddress">The email recipients address</param>
        private void NamesListAdd(string fromAddress, string recipientAddress)
        {
            NamesListAdd(new MessageTrackItem(fromAddress, recipientAddress));
        }

        /// <summary>
        /// Adds a recipient to the report list used for reporting mail stats when they are delivered
        /// </summary>
        /// <param name="trackItem">The email recipients track item</param>
        private void NamesListAdd(MessageTrackItem trackItem)
        {
            lock (namesList.SyncRoot)
            {
                namesList.Add(trackItem);
            }
        }

        /// <summary>
        /// Marks an item in the report list as sent for reporting mail stats when all reports are being saved
        /// </summary>
        /// <param name="recipientAddress">The recipient to mark as sent</param>
        private void NamesListSent(string recipientAddress)
        {
            string addressLower = recipientAddress.ToLowerInvariant();
            lock (namesList.SyncRoot)
            {
                for (int i = 0; i < namesList.Count; i++)
                {
                    MessageTrackItem item = (MessageTrackItem)namesList[i];
                    // Only the first matching item is marked, which is enough because AddRecipient
                    // never adds the same address twice.
                    if (item.endPoint.toLow == addressLower)
                    {
                        item.sent = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a recipient from the header file to the proper recipient collection
        /// </summary>
        /// <param name="fromAddress">The sender of the message</param>
        /// <param name="recipientAddress">The recipient to add the recipient collections</param>
        /// <param name="rootAddress"></param>
        public void AddRecipient(string fromAddress, string recipientAddress, string rootRecipient)
        {
            // Create a default InheritedRecipientSettings object
            InheritedRecipientSettings irs = new InheritedRecipientSettings();
            irs.isForward = false;
            irs.fwdDomain = "";

            AddRecipient(fromAddress, recipientAddress, rootRecipient, irs);
        }

        /// <summary>
        /// Overloaded. Adds a recipient from the header file to the proper recipient collection
        /// </summary>
        /// <param name="fromAddress">The sender of the message</param>
        /// <param name="recipientAddress">The recipient to add the recipient collections</param>
        /// <param name="rootAddress"></param>
        /// <param name="irs">An InheritedRecipientSettings object for this recipient delivery</param>
        public void AddRecipient(string fromAddress, string recipientAddress, string rootRecipient, InheritedRecipientSettings irs)
        {
            Alias fwdalias = null;
            string recipientLower = recipientAddress.ToLowerInvariant();

            // create endpoint for tracking reporting and checking if target is from the same user
            MessageTrackItem item = new MessageTrackItem(fromAddress, recipientAddress);
            
            // To give us a InheritedRecipientSettings object with the property values set
            InheritedRecipientSettings childIrs;

            // Check address for plus addressing, establish server recipient
            string serverRecipient = recipientAddress;
            string mailboxName = "";

            // Check of plus-addressing (+ and _) //
            User tempUser = null;
            string serverDomain = StripDomain(recipientAddress);
            bool foundPlus = false;

            // Strips plus-address suffixes only while the address is local and does not already
            // resolve to a user. Each pass tries the longest prefix first: "a+b+c@d" tries "a+b@d"
            // with mailbox "c", then "a@d" with mailbox "b c".
            while (mailman.IsLocalAddress(serverRecipient) && !mailman.GetUser(serverRecipient, out tempUser))
            {
                // Stops when no '+' is left, so an address with no plus part exits after one check
                // and stays as it was passed in.
                if (serverRecipient.IndexOf("+") <= -1)
                    break;

                string[] atParts = serverRecipient.Split('@');
                if (atParts.Length < 1)
                    break;

                string localPart = atParts[0];
                string[] plusParts = localPart.Split('+');
                // Walks from the last '+' back toward the first and stops at i = 1, so the user
                // part is never empty.
                for (int i = plusParts.Length - 1; i > 0; i--)
                {
                    // Turn rejoined part back to JUNK@serverDomain
                    string rejoinPart = string.Join("+", plusParts, 0, i);
                    // Turn MYSTUFF_MORESTUFF back into "MYSTUFF MORESTUFF"
                    // This will fail later if they are using it as a mailbox name
                    mailboxName = string.Join("+", plusParts, i, plusParts.Length - i).Replace("_", " ").Trim();
                    
                    serverRecipient = rejoinPart + "@" + serverDomain;

                    // A shorter address only counts when that user has plus addressing turned on.
                    // Otherwise the search goes on with a shorter prefix.
                    if (mailman.GetUser(serverRecipient, out tempUser) && tempUser.Settings.plusAddressingEnabled)
                    {
                        foundPlus = true;
                        break;
                    }             
                }
            }
			
            // Reset to the actual address
            if (!foundPlus)
            {
                mailboxName = "";
                serverRecipient = recipientAddress;
            }

            // Have we already created a tracking item for a recipient as it was passed in?
            // This happens when an internee is passed in once and it resolves to multiple forwards
            // We must test the ACTUAL passed in recipient though, not the resolved recipient
            if (NamesListContains(recipientAddress))
                return; //if its already in the list just return and move on
            // The track item is added before alias expansion. This lets a recursive call for the
            // same address return early instead of looping.
            NamesListAdd(item);

            // Postmaster addresses are marked as sent at once and held in a separate list.
            // PostmasterDeliveryCompleted later removes them from the header file.
            if (mailman.IsLocalPostmasterAddress(recipientLower))
            {
                item.sent = true;
                lock (postMasterList.SyncRoot)
                {
                    postMasterList.Add(recipientAddress);
                }
            }
            else
            {
                // The local check uses the resolved address, while the remote branch below keeps
                // the address as passed in.
                if (mailman.IsLocalAddress(serverRecipient))
                {
                    childIrs = new InheritedRecipientSettings();
                    
                    // Each branch gets its own copy of the inherited settings, so forward flags
                    // set for one alias's targets do not leak back to the caller's settings.
                    InheritedRecipientSettings.CopyInheritedRecipientSettings(irs, childIrs);

                    if (mailman.GetAlias(serverRecipient, out fwdalias))
                    {
                        string[] forwardees = fwdalias.AliasTargetList;
                        childIrs.isForward = true;
                        childIrs.fwdDomain = "";
                        try
                        {
                            childIrs.fwdDomain = EvbeDex.Common.Parser.StripDomain(serverRecipient).Trim().ToLowerInvariant();
                        }
                        catch { }
                        
                        // Each target is added with the alias as its sender, so a target that is
                        // itself an alias expands in turn.
                        foreach (string fwdee in forwardees)
                            AddRecipient(serverRecipient, fwdee, rootRecipient, childIrs);

                        // The alias address itself is taken out of the header file once its
                        // targets are queued, so it is not delivered as a recipient on a retry.
                        headerFile.RemoveRecipient(recipientAddress, true, false);

                        // An expanded alias counts as sent for tracking. Its stats are reported
                        // through ReportAliasData instead.
                        item.sent = true;
                        
                        ReportAliasData(serverRecipient, forwardees);
                    }
                    else
                    {
                        lock (localRecipients)
                        {
                            LocalRecipient r = new LocalRecipient(serverRecipient, rootRecipient, childIrs);
                            // Plus-address folder paths written with '/' become '\' to match the
                            // server's directory separator.
                            r.mailboxName = mailboxName.Replace('/','\\'); // Convert to server directory char
                            localRecipients.Add(r);
                        }
                        headerFile.AddRecipient(serverRecipient, true, irs.isForward);
                    }
                }
                else
                {
                    childIrs = new InheritedRecipientSettings();
                    
                    InheritedRecipientSettings.CopyInheritedRecipientSettings(irs, childIrs);

                    lock (remoteRecipients)
                    {
                        remoteRecipients.Add(new RemoteRecipient(recipientAddress, rootRecipient, childIrs));
                    }
                    headerFile.AddRecipient(recipientAddress, true, irs.isForward);
                }
            }
        }

        /// <summary>
        /// Reports data for alias delivery/forwarding - had a large if block making this necessary to not overload usual AddRecipient method
        /// </summary>
        /// <param name="aliasAddress">The alias address that forward/delivery is reporting for</param>
        /// <param name="recipients">The recipients of this aliases target list</param>
        private void ReportAliasData(string aliasAddress, string[] recipients)
        {
            try
            {
                string aliasDomainName = EvbeDex.Common.Parser.StripDomain(aliasAddress);

                // add message data sent for alias being hit
                int totalSize = (int)Size * recipients.Length;
                mailman.AddMessageDataSentStat(totalSize);
                mailman.AddDomainStat(aliasDomainName, DomainStatType.MessageDataSent, totalSize);
                mailman.AddUserStat(aliasAddress, UserStatType.MessageDataSent, totalSize);

                // add sent stats for authenticated user sending to this alias
                if (HeaderFile.ListAddress.Length > 0)
                    return; //if it's a list message, don't report sent stats
                string senderAddress = HeaderFile.ReturnPath;

                //determine who sent the message
                if (HeaderFile.IsAuthenticated && HeaderFile.AuthenticatedUser.Length > 0 && mailman.IsLocalAddress(HeaderFile.AuthenticatedUser))
                    senderAddress = HeaderFile.AuthenticatedUser;
                else if (mailman.IsLocalAddress(HeaderFile.ReturnPath))
                    senderAddress = HeaderFile.ReturnPath;

                if (senderAddress.Trim().Length > 0)
                {
                    string senderDomain = EvbeDex.Common.Parser.StripDomain(senderAddress);

					//determine whether the target list had any remote recipients
					long remoteDataSize = 0;
					int remoteMsgs = 0;
					foreach (string recipient in recipients)
					{
						// Only remote targets count as sent. For example 2 remote targets of a
						// 1000-byte message add 2 messages and 2000 bytes.
						if (!mailman.IsLocalAddress(recipient))
						{
							remoteMsgs++;
							remoteDataSize += Size;
						}
					}

					// Capped at int.MaxValue because the stat calls take an int.
					int remoteDataFinalSize = remoteDataSize > int.MaxValue ? int.MaxValue : (int)remoteDataSize;

					mailman.AddDomainStat(senderDomain, DomainStatType.MessagesOut, remoteMsgs);
					mailman.AddDomainStat(senderDomain, DomainStatType.MessageDataSent, remoteDataFinalSize);
					mailman.AddUserStat(senderAddress, UserStatType.MessagesOut, remoteMsgs);
					mailman.AddUserStat(senderAddress, UserStatType.MessageDataSent, remoteDataFinalSize);

					//add throttle stats too if it exists
					if (!mailman.IsLocalAddress(senderAddress))
					{
						Domain dom = null;
						mailman.GetDomain(aliasDomainName, out dom);
						if (dom != null)
						{
							dom.throttleWatcher_MessagesOut.ReportValue(remoteMsgs);
							dom.throttleWatcher_BandwidthOut.ReportValue(remoteDataFinalSize);
						}
					}
                }
            }
            catch { }
        }

        /// <summary>
        /// Finds either a local or remote recipient object that is hold the specified address
        /// </summary>
        /// <param name="recipientAddress"></param>
        /// <returns></returns>
        public Recipient GetRecipient(string recipientAddress)
        {
            Recipient recipient;
            recipient = GetLocalRecipient(recipientAddress);
            if (recipient == null)
                recipient = GetRemoteRecipient(recipientAddress);

            return recipient;
        }

        /// <summary>
        /// Gets a copy of the LocalRecipient being held by this SpoolMessage
        /// </summary>
        /// <param name="recipientAddress">The recipient to return, if held</param>
        /// <returns>A copy of the LocalRecipient object, or null</returns>
        public LocalRecipient GetLocalRecipient(string recipientAddress)
        {
            lock (localRecipients)
            {
                for (int i = 0; i < localRecipients.Count; i++)
                {
                    // The match ignores case. It returns the object held in the list, not a copy.
                    if (localRecipients[i].RecipientAddress.ToUpperInvariant() == recipientAddress.ToUpperInvariant())
						return (LocalRecipient)localRecipients[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a copy of the RemoteRecipient being held by this SpoolMessage
        /// </summary>
        /// <param name="recipientAddress">The recipient to return, if held</param>
        /// <returns>A copy of the RemoteRecipient object, or null</returns>
        public RemoteRecipient GetRemoteRecipient(string recipientAddress)
        {
            lock (remoteRecipients)
            {
                for (int i = 0; i < remoteRecipients.Count; i++)
                {
                    if (remoteRecipients[i].RecipientAddress.ToUpperInvariant() == recipientAddress.ToUpperInvariant())
						return (RemoteRecipient)remoteRecipients[i];
                }
            }
            return null;
        }
        #endregion

        #region Archives
        /// <summary>
        /// Determines whether this message has already been archived to this archive name
        /// </summary>
        /// <param name="archiveName">The archive name to check</param>
        /// <returns>True if already archived</returns>
        public bool IsArchived(string archiveName)
        {
            archiveName = archiveName.Trim().ToLowerInvariant();

            for (int i = 0; i < archives.Length; i++)
            {
                // The array fills from the front, so the first null ends the search.
                if (archives[i] == null)
                    return false;

                if (archives[i] == archiveName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Adds an archive name to the list of archives that this message has already been archived to
        /// </summary>
        /// <param name="archiveName">The archive name to add</param>
        public void AddArchive(string archiveName)
        {
            // Grows by 10 slots each time. archiveAddIndex always points to the first empty slot.
            if (archiveAddIndex >= archives.Length)
            {
                // Resize the archives array to allow for more archive adds
                string[] newArchives = new string[archives.Length + 10];
                for (int i = 0; i < archives.Length; i++)
                {
                    if (archives[i] == null)
                        break;
                    newArchives[i] = archives[i];
                }
                archives = newArchives;
            }

            // Names are stored trimmed and in lower case to match the form IsArchived compares
            // against.
            archives[archiveAddIndex] = archiveName.Trim().ToLowerInvariant();
            archiveAddIndex++;
        }
        #endregion

        /// <summary>
        /// helper to strip the domain from an email address
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        private string StripDomain(string email)
        {
            // Uses the last '@', so "a@b@c" gives "c". Input with no '@' is returned unchanged.
            int index = email.LastIndexOf('@');
            if (index != -1)
            {
                return email.Substring(index + 1);
            }
            else
                return email;
        }

        public static string GetHashKey(string filePath)
        {
            // Gives the same key as the instance GetHashKey, so a path can be matched to a loaded
            // message.
            return Path.GetFileNameWithoutExtension(filePath).ToUpperInvariant();
        }

        /// <summary>
        /// Creates and adds a session type message to the spool, that uses the out logger
        /// </summary>
        public static void AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string subject, string[] addtlHeaderLines, string messageText)
        {
            AddMessageToSpool(spoolPath, returnPath, returnPath, recipients, subject, addtlHeaderLines, messageText);
        }

        public static void AddHtmlMessageToSpool(string spoolPath, string returnPath, string from, string[] recipients, string subject, string[] addtlHeaderLines, string messageText)
        {
            string spoolName = mailman.GetUniqueSpoolFileName();
            string spoolHeaderFilePath = Path.Combine(spoolPath, string.Format("{0}.hdr", spoolName));
            string date = RFC2822Formatter.FormatDate(DateTime.Now);
            string spoolMessagePath = Path.Combine(spoolPath, string.Format("{0}.eml", spoolName));
            // The tick count plus the unique spool name makes the Message-ID unique on this host.
            string messageID = string.Format("<{0}_{1}@{2}>", Environment.TickCount, spoolName, mailman.settings.ServerSettings.hostName);

            string listRecipient = "";
            string toSimple = "";
            StringBuilder completeMessage = new StringBuilder();

            // With no recipients nothing is written, since the header needs at least one.
            if (recipients.Length > 0)
            {
                listRecipient += String.Format("<{0}>", recipients[0]);
                toSimple += recipients[0];
                for (int i = 1; i < recipients.Length; i++)
                {
                    listRecipient += String.Format(", <{0}>", recipients[i]);
                    toSimple += "," + recipients[i];
                }
            }
            else
            {
                return;
            }

            //make sure we have crlf at end of message so things don't get cut off
            if (!messageText.EndsWith("\r\n"))
                messageText += "\r\n";

            completeMessage.AppendFormat(messageHeaderHtmlFormatStr, from, listRecipient, date, subject, messageID);

            for (int i = 0; i < addtlHeaderLines.Length; i++)
            {
                // Blank extra header lines are skipped, because an empty line would end the header
                // block early.
                if (addtlHeaderLines[i].Trim().Length > 0)
                    completeMessage.AppendFormat("{0}\r\n", addtlHeaderLines[i].Trim());
            }

            completeMessage.AppendFormat("\r\n{0}", messageText);

            string tempMessage = completeMessage.ToString();
            string tempHeader = String.Format(headerFormatStr, returnPath, toSimple);

            // The .eml is written before the .hdr, so when the header appears its message file
            // already exists.
            WriteToSpool(spoolMessagePath, ref tempMessage);
            WriteToSpool(spoolHeaderFilePath, ref tempHeader);
        }

        /// <summary>
        /// Creates and adds a session type message to the spool, that uses the out logger
        /// </summary>
        public static void AddMultipartMessageToSpool(string spoolPath, string returnPath, string from, string[] recipients, string subject, string[] addtlHeaderLines, string messageText)
        {
            string spoolName = mailman.GetUniqueSpoolFileName();
            string spoolHeaderFilePath = Path.Combine(spoolPath, string.Format("{0}.hdr", spoolName));
            string spoolMessagePath = Path.Combine(spoolPath, string.Format("{0}.eml", spoolName));

            MimeMessageCreator msg = new MimeMessageCreator("multipart", "alternative");
            
            if (recipients.Length > 0)
            {
                msg.To += String.Format("<{0}>", recipients[0]);
                for (int i = 1; i < recipients.Length; i++)
                {
                    msg.To += String.Format(", <{0}>", recipients[i]);
                }
            }
            else
            {
                return;
            }

            MimePart htmlpart = new MimePart("text", "html", Encoding.UTF8.CodePage, MIMETransferEncoding.QuotedPrintable);
            htmlpart.Data = messageText;
            msg.Parts.Add(htmlpart);

            string plainPartString;
            MIMETransferEncoding plainPartEncoding;
            //if we can't convert to plain text, we don't need to worry about adding plain text alternative
            try
            {
                plainPartString = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(messageText);
                plainPartEncoding = MimeEncoder.GetBestEncoding(plainPartString);
                MimePart plainpart = new MimePart("text", "plain", Encoding.UTF8.CodePage, plainPartEncoding);
                plainpart.Data = plainPartString;
                msg.Parts.Add(plainpart);
            }
            catch { ; }

            msg.Subject = subject;
            msg.From = from;
            msg.SetHeader("Date",RFC2822Formatter.FormatDate(DateTime.Now));

            string[] splitHeader;
            foreach(string header in addtlHeaderLines) {
                    // Each extra header must contain ':'. Only the text before the second ':' is
                    // kept as the value.
                    splitHeader=header.Split(':');
                    msg.SetHeader(splitHeader[0],splitHeader[1]);
            }

            string theMessageText = msg.ToString();
            string theHeaderText = String.Format(headerFormatStr, returnPath, String.Join(",",recipients));
            // Message first, then header, the same order as the other spool writers.
            WriteToSpool(spoolMessagePath, ref theMessageText);
            WriteToSpool(spoolHeaderFilePath, ref theHeaderText);
        }

        public static void AddMultipartMessageToSpool(string spoolPath, string returnPath, string[] recipients, string subject, string[] addtlHeaderLines, string messageText)
        {
            AddMultipartMessageToSpool(spoolPath, returnPath, returnPath, recipients, subject, addtlHeaderLines, messageText);
        }

        /// <summary>
        /// Creates and adds a session type message to the spool, that uses the out logger
        /// </summary>
        public static void AddMessageToSpool(string spoolPath, string returnPath, string from, string[] recipients, string subject, string[] addtlHeaderLines, string messageText)
        {
            string spoolName = mailman.GetUniqueSpoolFileName();
            string spoolHeaderFilePath = Path.Combine(spoolPath, string.Format("{0}.hdr", spoolName));
            string date = RFC2822Formatter.FormatDate(DateTime.Now);
            string spoolMessagePath = Path.Combine(spoolPath, string.Format("{0}.eml", spoolName));
            string messageID = string.Format("<{0}_{1}@{2}>", Environment.TickCount, spoolName, mailman.settings.ServerSettings.hostName);

            string listRecipient = "";
            string toSimple = "";
            StringBuilder completeMessage = new StringBuilder();

            if (recipients.Length > 0)
            {
                listRecipient += String.Format("<{0}>", recipients[0]);
                toSimple += recipients[0];
                for (int i = 1; i < recipients.Length; i++)
                {
                    listRecipient += String.Format(", <{0}>", recipients[i]);
                    toSimple += "," + recipients[i];
                }
            }
            else
            {
                return;
            }

            //make sure we have crlf at end of message so things don't get cut off
            if (!messageText.EndsWith("\r\n"))
                messageText += "\r\n";

            completeMessage.AppendFormat(messageHeaderFormatStr, from, listRecipient, date, subject, messageID);

            for (int i = 0; i < addtlHeaderLines.Length; i++)
            {
                if (addtlHeaderLines[i].Trim().Length > 0)
                    completeMessage.AppendFormat("{0}\r\n", addtlHeaderLines[i].Trim());
            }

            completeMessage.AppendFormat("\r\n{0}", messageText);

            string tempMessage = completeMessage.ToString();
            string tempHeader = String.Format(headerFormatStr, returnPath, toSimple);

            WriteToSpool(spoolMessagePath, ref tempMessage);
            WriteToSpool(spoolHeaderFilePath, ref tempHeader);


        }

        /// <summary>
        /// Adds a message to the spool
        /// </summary>
        public static void AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string messageText)
        {
            AddMessageToSpool(spoolPath, returnPath, recipients, messageText, "", SpoolMessageType.Normal);
        }
        
        /// <summary>
        /// Adds a message to the spool
        /// </summary>
        /// <returns>The spool message name</returns>
        public static string AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string messageText, SpoolMessageType messageType)
        {
            return AddMessageToSpool(spoolPath, returnPath, recipients, messageText, "", messageType);
        }

        /// <summary>
        /// Adds a message to the spool
        /// </summary>
        /// <returns>The spool message name</returns>
        public static string AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string messageText, string authenticatedUser, SpoolMessageType messageType)
        {
            string spoolName = mailman.GetUniqueSpoolFileName();
            string spoolHeaderFilePath = Path.Combine(spoolPath, string.Format("{0}.hdr", spoolName));
            string spoolMessagePath = Path.Combine(spoolPath, string.Format("{0}.eml", spoolName));

            string listRecipient = "";
            if (recipients.Length > 0)
            {
                listRecipient += recipients[0];
                for (int i = 1; i < recipients.Length; i++)
                {
                    listRecipient += "," + recipients[i];
                }
            }
            else
            {
                return string.Empty;
            }

            string tempMessage = messageText;
            
            string tempHeader = String.Format(headerFormatStr, returnPath, listRecipient);
            // The message type is written as its number, after the standard header lines.
            tempHeader += string.Format("messageType: {0}\r\n", (int)messageType);
            if(!string.IsNullOrEmpty(authenticatedUser))
                tempHeader += string.Format("auth: {0}\r\n", authenticatedUser);

            WriteToSpool(spoolMessagePath, ref tempMessage);
            WriteToSpool(spoolHeaderFilePath, ref tempHeader);

            return spoolName;
        }

        /// <summary>
        /// Creates and adds a message to the spool, with a forwarder log
        /// </summary>
        public static void AddFilePathToSpool(string spoolPath, string returnPath, string[] recipients, string messagePath, string folder, SpoolMessageType messageType)
        {
            string spoolName = mailman.GetUniqueSpoolFileName();
            string spoolHeaderFilePath = Path.Combine(spoolPath, string.Format("{0}.hdr", spoolName));
            string spoolMessagePath = Path.Combine(spoolPath, string.Format("{0}.eml", spoolName));

            string listRecipient = "";
            if (recipients.Length > 0)
            {
                listRecipient += recipients[0];
                for (int i = 1; i < recipients.Length; i++)
                {
                    listRecipient += "," + recipients[i];
                }
            }
            else
            {
                return;
            }
            
            // This header leaves out the "auth: bypass" line that the other writers add.
            string tempHeader = String.Format(headerNoAuthFormatStr, returnPath, listRecipient);
            tempHeader += string.Format("messageType: {0}\r\n", (int)messageType);
            if(!string.IsNullOrEmpty(folder))
                tempHeader += string.Format("deliverToFolder: {0}\r\n", folder);

            // Throws if the target file already exists. In that case no header file is written.
            File.Copy(messagePath, spoolMessagePath);
            WriteToSpool(spoolHeaderFilePath, ref tempHeader);
        }

        #region Helper Functions
        /// <summary>
        /// Writes a string or stream of information to the spool called from multiple functions
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="text"></param>
        public static void WriteToSpool(string filePath, ref string text)
        {
            StreamWriter sw = null;

            try
            {
                // FileMode.Create replaces any file already at the path.
                Stream stream = new BufferedStream(new FileStream(filePath, FileMode.Create, FileAccess.Write));
                // Uses the system's default ANSI code page, not UTF-8.
                sw = new StreamWriter(stream, Encoding.Default);
                sw.Write(text);
            }
            finally
            {
                if (sw != null)
                {
                    // Closing the writer also closes the buffered stream and the file under it.
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Helper to put the user and from in the sender String and remainder in the recipients setup - lets us save space and redundant incoming / outgoing text files
        /// </summary>
        public static string headerFormatStr = "Written\r\n{0}\r\n{1}\r\nauth: bypass\r\n";
        public static string headerNoAuthFormatStr = "Written\r\n{0}\r\n{1}\r\n";

        /// <summary>
        /// {0} is the sender, {1} the recipient list, {2} the date, {3} the subject and {4} the
        /// message-id.
        /// </summary>
        public static string messageHeaderFormatStr = "Mime-Version: 1.0\r\n" +
                                                                "Content-Type: text/plain; \r\n\tcharset=iso-8859-1\r\n" +
                                                                "Date: {2}\r\n" +
                                                                "Subject: {3}\r\n" +
                                                                "From: \"{0}\" <{0}>\r\n" +
                                                                "Reply-To: {0}\r\n" +
                                                                "To: {1}\r\n" +
                                                                "message-id: {4}\r\n" +
                                                                "Content-Transfer-Encoding: 7bit\r\n";
        public static string messageHeaderHtmlFormatStr = "Mime-Version: 1.0\r\n" +
                                                                "Content-Type: text/html; \r\n\tcharset=iso-8859-1\r\n" +
                                                                "Date: {2}\r\n" +
                                                                "Subject: {3}\r\n" +
                                                                "From: \"{0}\" <{0}>\r\n" +
                                                                "Reply-To: {0}\r\n" +
                                                                "To: {1}\r\n" +
                                                                "message-id: {4}\r\n" +
                                                                "Content-Transfer-Encoding: 7bit\r\n";
        #endregion
    }
}
