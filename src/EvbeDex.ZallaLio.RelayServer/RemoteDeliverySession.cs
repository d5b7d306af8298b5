/*
 * Delivers one spooled message to its remote recipients and reports a result for each one. The
 * constructor configures a single MessageDelivery sender (encryption, local IP binding, event
 * hooks) and chooses which address and domain receive this message's statistics. Send first
 * computes any DomainKeys and DKIM signatures, caching them base64-encoded in the spool header
 * file. It then sorts each remote recipient into a blocked, one-by-one or batched list and sends
 * the batched and one-by-one groups. Results from every group collect in resultList, and
 * remoteDeliveryResultsEvent is raised once from Send's finally block. The sender object is shared
 * by every send in a session, so gateway and header settings from one call stay in place unless a
 * later call overwrites them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.SPF;
using MailSigning = EvbeDex.MailSigning;
using EvbeDex.Common.Text;
using EvbeDex.Events;
using EvbeDex.Spam;
using EvbeDex.ZallaLio.Utilities;
using ZallaLio.Config;
using Logging = ZallaLio.Config.Logging;

namespace EvbeDex.ZallaLio.RelayServer
{
    public class RemoteDeliverySession
    {
        /// <summary>
        /// Raised once at the end of Send with the spool message and every per-recipient result
        /// collected in resultList.
        /// </summary>
        public event RemoteDeliveryResultsDelegate remoteDeliveryResultsEvent;
        /// <summary>
        /// Raised by BlockForwardMessage with the recipient's forward domain and the recipient
        /// address.
        /// </summary>
        public event ForwardProhibitedDelegate forwardProhibitedEvent;
        /// <summary>
        /// Raised by BlockSpamMessage for each blocked recipient, with the authenticated user or,
        /// when that is blank, the return path.
        /// </summary>
        public event OutgoingSpamCheckDelegate outGoingSpamEvent;

        /// <summary>
        /// Each of these four stat events is raised by messageSender_statReportEvent for the
        /// matching client stat type, carrying the reported total and the spool message's priority.
        /// </summary>
        public event DeliverySessionStatDelegate reportBandwidthEvent;
        public event DeliverySessionStatDelegate reportNewConnectionsEvent;
        public event DeliverySessionStatDelegate reportFailedConnectionsEvent;
        public event DeliverySessionStatDelegate reportTerminatedConnectionEvent;

        /// <summary>
        /// Backing field for the lazy mailman property. It stays null until the first access fills
        /// it from Mailman.Get().
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.Mailman _mailman = null;
        private System.Collections.ArrayList successList = new System.Collections.ArrayList();
        private System.Collections.ArrayList rejectionList = new System.Collections.ArrayList();
        private System.Collections.ArrayList failureList = new System.Collections.ArrayList();
        /// <summary>
        /// Receives one RemoteDeliveryRecipientResult per batched, custom or blocked recipient, but
        /// only while remoteDeliveryResultsEvent has a subscriber. The finally block in Send hands
        /// it to that event.
        /// </summary>
        private System.Collections.ArrayList resultList = new System.Collections.ArrayList();
        /// <summary>
        /// The address and domain that domain and user stats are charged to. They stay empty unless
        /// SetStatReportingUser finds a list address, a local authenticated user or a local return
        /// path.
        /// </summary>
        private string reportStatSendersAddress = "";
        private string reportStatDomainName = "";
        private string outboundIpBinding = "";
        private SpoolMessage spoolMessage;
        private MessageDelivery messageSender;
        /// <summary>
        /// Marks that GetOutboundIPBinding has already run. A separate flag is needed because an
        /// empty string is a valid "no binding" result, so emptiness cannot serve as the cache
        /// marker.
        /// </summary>
        private bool outBoundIpBindingLoaded = false;
        /// <summary>
        /// Optional log. Every write in this class checks it for null first, so leaving it unset
        /// just silences logging.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.Log log;

        /// <summary>
        /// Gets or sets the MailStore log file
        /// </summary>
        public EvbeDex.ZallaLio.MailStore.Log Log
        {
            get { return log; }
            set { log = value; }
        }
        /// <summary>
        /// Set only by SetStatReportingUser. It gates the AddDomainStat, AddUserStat and throttle
        /// reporting in messageSender_statReportEvent.
        /// </summary>
        private bool reportDomainAndUserStats = false;

        /// <summary>
        /// Resolves the shared Mailman on first use and reuses it afterwards. The constructor
        /// already depends on it for settings, so it is first fetched there.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.Mailman mailman
        {
            get
            {
                if (this._mailman == null)
                {
                    _mailman = EvbeDex.ZallaLio.MailStore.Mailman.Get();
                }
                return _mailman;
            }
        }

        /// <summary>
        /// Gets the outbound IP binding to use for this message
        /// </summary>
        public string OutboundIpBinding
        {
            get
            {
                // GetOutboundIPBinding runs at most once per session. The constructor reads this
                // property twice, and both reads must see the same value.
                if (!outBoundIpBindingLoaded)
                {
                    outboundIpBinding = GetOutboundIPBinding();
                    outBoundIpBindingLoaded = true;
                }
                return outboundIpBinding;
            }
        }

        /// <summary>
        /// Constructor for the remote delivery session class.
        /// Sets up various events and instance variables for use throughout the delivery processes.
        /// </summary>
        /// <param name="spoolMessage">A spool file to send.</param>
        public RemoteDeliverySession(SpoolMessage spoolMessage)
        {
            // The spool message is stored before anything else because the OutboundIpBinding and
            // SetStatReportingUser steps below read it.
            this.spoolMessage = spoolMessage;

            //set data about the message sender class (used for sending the messages)
            messageSender = new MessageDelivery();

            // A per-message SMTP account picks the connection mode: Encrypted turns on SSL and Tls
            // turns on opportunistic TLS. Any other type leaves the sender's defaults alone.
            if (spoolMessage.UseSmtpAccount)
            {
                if (spoolMessage.SmtpAccount.encryptionType == global::ZallaLio.Config.SmtpAccount.SmtpConnectionEncryptionType.Encrypted)
                    messageSender.UseSsl = true;
                else if (spoolMessage.SmtpAccount.encryptionType == global::ZallaLio.Config.SmtpAccount.SmtpConnectionEncryptionType.Tls)
                    messageSender.UseTlsIfAvailable = true;
            }

            // The server-wide TLS setting is applied after the account setting, so it can turn TLS
            // on even when the account did not ask for it. It never turns TLS off. Certificate
            // validation is configured only on this path.
            if (mailman.settings.ServerSettings.enableTlsIfAvailable)
            {
                messageSender.UseTlsIfAvailable = true;
                messageSender.ValidateAllCerts = mailman.settings.SMTPSettings.validateAllCerts;
            }

            // The gateway failure, log, host-name lookup and stat hooks are wired before any send,
            // so every callback during SendFile reaches this session.
            messageSender.gatewayFailure += new ZallaLio.SmtpClient.GatewayFailed(messageSender_gatewayFailure);

            messageSender.logEvent += new LogDelegate(messageSender_logEvent);
            // The client session resolves host names through HostNameLookup, which asks the server
            // settings to map an IP to its configured host name.
            messageSender.clientSession.lookupDelegate += new LookupDelegate(HostNameLookup);
            messageSender.statReportEvent += new SmtpClientStatReportDelegate(messageSender_statReportEvent);

            // The name announced to the remote server comes from the bound IP. With no binding (an
            // empty string), clientDomainName stays empty and no lookup is made.
            string clientDomainName = "";
            if (OutboundIpBinding != "")
                clientDomainName = mailman.settings.GetHostName(OutboundIpBinding);

            // The binding, its host name and the fallbackToPrimary delivery setting are passed to
            // the sender together.
            messageSender.SetLocalIpBinding(OutboundIpBinding, clientDomainName, mailman.settings.DeliverySettings.fallbackToPrimary);
            
            // Setup the stat reporting
            SetStatReportingUser(spoolMessage);
        }

        /// <summary>
        /// Fires server event 10012 with the failed gateway's IP under the argument name
        /// "gatewayip". Any exception is swallowed so that event reporting cannot interrupt
        /// delivery, and the delegate's return value is always an empty string.
        /// </summary>
        private string messageSender_gatewayFailure(string str)
        {
            try
            {
                List<EventArgument> eventArgs = new List<EventArgument>();
                eventArgs.Add(new EventArgumentString("gatewayip", str));
                EvbeDex.ZallaLio.MailStore.Mailman.Get().eventManager.FireEvent(10012, eventArgs);
            }
            catch { }

            return "";
        }

        /// <summary>
        /// Sets the domain name and user to report the statistics to.
        /// </summary>
        private void SetStatReportingUser(SpoolMessage spoolMessage)
        {
            // tmpAddr holds the first candidate that qualifies, in this priority order: list
            // address, then local authenticated user, then local return path.
            string tmpAddr = "";

            // Stat reporting with the list options is a little different because 
            // when a message gets sent to a list there is no way to know which
            // RELAY_IDENT we received it on.
            if (spoolMessage.HeaderFile.ListAddress.Length > 0)
            {
                // A list message charges stats to the list address whether or not it is local.
                tmpAddr = spoolMessage.HeaderFile.ListAddress;
                reportDomainAndUserStats = true; // This is used in the stat report event to whether to
                				                 // record domain user stats
            }

            // If we didn't have a list address or it didn't have a domain attached send stats
            // to the authenticated user
            if (!reportDomainAndUserStats && spoolMessage.HeaderFile.IsAuthenticated &&
                spoolMessage.HeaderFile.AuthenticatedUser.Length > 0 &&
                mailman.IsLocalAddress(spoolMessage.HeaderFile.AuthenticatedUser))
            {
                tmpAddr = spoolMessage.HeaderFile.AuthenticatedUser;
                reportDomainAndUserStats = true;
            }

            // If we didn't have an authenticated user see if the return path is a local 
            // user and send the stats to that user instead.  Otherwise we won't send
            // domain user stats for this message
            if (!reportDomainAndUserStats && mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
            {
                // When reportDomainAndUserStats is still false here, none of the three sources
                // matched and the address fields stay empty.
                tmpAddr = spoolMessage.HeaderFile.ReturnPath;
                reportDomainAndUserStats = true;
            }

            if (reportDomainAndUserStats)
            {
                reportStatSendersAddress = tmpAddr;
                reportStatDomainName = StripDomain(tmpAddr);
            }
        }

        /// <summary>
        /// Handler for the client session's lookup delegate. It returns whatever the settings map
        /// the given string to.
        /// </summary>
        public string HostNameLookup(string str)
        {
            return mailman.settings.GetHostName(str);
        }

        /// <summary>
        /// Maps a client stat to its domain and user stat types, raises the matching session event,
        /// and bumps an enterprise performance counter. The bandwidth types are preset, so a type
        /// matching no case is still recorded as bandwidth when domain and user stats are on.
        /// </summary>
        void messageSender_statReportEvent(SmtpClientStatType type, long total)
        {
            DomainStatType domainStatType = DomainStatType.SmtpOut_Bandwidth;
            UserStatType userStatType = UserStatType.SmtpOut_Bandwidth;

            switch (type)
            {
                case SmtpClientStatType.Bandwidth:

                    domainStatType = DomainStatType.SmtpOut_Bandwidth;
                    userStatType = UserStatType.SmtpOut_Bandwidth;

                    if (reportBandwidthEvent != null)
                        reportBandwidthEvent(new DeliverySessionStatArgs(total, spoolMessage.Priority));

                    // Performance counters are updated only on enterprise installs. The long total
                    // is cast to int for them.
                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SMTP Out Bandwidth", (int)total);

                    break;

                case SmtpClientStatType.FailedConnection:

                    domainStatType = DomainStatType.SmtpOut_FailedConnections;
                    userStatType = UserStatType.SmtpOut_FailedConnections;

                    if (reportFailedConnectionsEvent != null)
                        reportFailedConnectionsEvent(new DeliverySessionStatArgs(total, spoolMessage.Priority));

                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SMTP Out Failed Connections", (int)total);

                    break;

                case SmtpClientStatType.NewConnection:

                    domainStatType = DomainStatType.SmtpOut_NewConnections;
                    userStatType = UserStatType.SmtpOut_NewConnections;

                    if (reportNewConnectionsEvent != null)
                        reportNewConnectionsEvent(new DeliverySessionStatArgs(total, spoolMessage.Priority));

                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SMTP Out New Connections", (int)total);

                    break;

                case SmtpClientStatType.Termination:

                    domainStatType = DomainStatType.SmtpOut_Terminations;
                    userStatType = UserStatType.SmtpOut_Terminations;

                    if (reportTerminatedConnectionEvent != null)
                        reportTerminatedConnectionEvent(new DeliverySessionStatArgs(total, spoolMessage.Priority));

                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SMTP Out Terminated Connections", (int)total);

                    break;
            }

            // Report the stats if it is an authenticated user sending the email or a list email address
            if (reportDomainAndUserStats)
            {
                // Domain and user stats are charged to the address chosen in SetStatReportingUser,
                // using the same int-cast total as the counters.
                mailman.AddDomainStat(reportStatDomainName, domainStatType, (int)total);
                mailman.AddUserStat(reportStatSendersAddress, userStatType, (int)total);

                // Report sent mail for throttling after it is delivered successfully.  Other cases
                // below took authenticated users into account by setting reportDomainAndUserStats above
                if (type == SmtpClientStatType.Bandwidth)
                    ThrottleHelper.ReportThrottleValue(spoolMessage, ThrottleType.Bandwidth, (int)total);
            }
        }

		/// <summary>
		/// This function will perform the actual sending of the spool files it has
		/// </summary>
		public void Send()
		{
            // Filled through ref by IsOutgoingSpam and passed to BlockSpamMessage, which logs it
            // and includes it in the event.
            int blockWeight = 0;
            // Shared through ref across every BlockSpamMessage call in this Send, so the spam log
            // line is written only for the first blocked recipient.
            bool loggedSpam = false;
            // Recipients with no custom header go out together in one SendFile call.
            List<Recipient> batchList = new List<Recipient>();
            // Recipients that need their own header text or target server are sent one at a time.
            List<Recipient> customSendList = new List<Recipient>();
            // Recipients refused before sending. Each one already carries a finished, failed
            // result with code 550.
            List<Recipient> blockedList = new List<Recipient>();

			// Initial Logging;			
            try
            {
                // Logging failures are swallowed so they cannot stop the send.
                if (log != null)
                    log.Add(string.Format("[{1}] Sending remote mail for {0}", spoolMessage.HeaderFile.ReturnPath, spoolMessage.ID), Logging.LogLevels.Detailed);
            }
            catch { }

            // userName is the envelope return path. Its domain decides below whether the forward
            // blacklist is bypassed.
            string userName = spoolMessage.HeaderFile.ReturnPath;
            string domName = StripDomain(userName);
            bool ignoreBlackList = false;
            Domain dom = null;

            //load DK sig for this spool file
            string dkSig = GetDkSignature();
            // Signatures are computed once per Send and set on the shared sender, so they apply to
            // every recipient. An empty result means no header is set.
            if (dkSig.Length > 0)
                messageSender.DkSignature = dkSig;

            //load DKIM sig for this spool file
            string dkimSig = GetDkimSignature();
            // DKIM is handled independently of DomainKeys, so a message can carry both signatures,
            // one of them, or neither.
            if (dkimSig.Length > 0)
                messageSender.DkimSignature = dkimSig;

            try
            {
                // Only a local return-path domain can set bypassForwardBlackList. Any failure
                // leaves ignoreBlackList false, so the blacklist still applies.
                if (mailman.GetDomain(StripDomain(userName), out dom))
                    ignoreBlackList = dom.settings.bypassForwardBlackList;
            }
            catch { }

            bool spamMsg = false;
            // The outgoing spam check runs once for the whole message, so its verdict is the same
            // for every recipient.
            if (mailman.settings.SpamCheckSettings.spamOutgoingSpamBlockingEnabled == true)
            {
                spamMsg = spoolMessage.IsOutgoingSpam(ref blockWeight);
            }

            // Checks run in a fixed order for each recipient: outgoing spam block, forward
            // blacklist, smart host actions, then the choice between batched and one-by-one
            // sending. A recipient that is blocked earlier skips every later step.
            for (int domIndex = 0; domIndex < spoolMessage.RemoteRecipients.Count; domIndex++)
            {
                RemoteRecipient remRecip = (RemoteRecipient)spoolMessage.RemoteRecipients[domIndex];
                bool addCustomHeaders = false;

                // Handle outgoing spam blocking
                if (mailman.settings.SpamCheckSettings.spamOutgoingSpamBlockingEnabled == true && spamMsg == true)
                {
                    BlockSpamMessage(blockedList, remRecip, blockWeight, ref loggedSpam);
                    continue;
                }

                // Only block forward if we want to block forwarding to a particular domain
                if (!ignoreBlackList && remRecip.irs.isForward && mailman.settings.forwardBlackList.IsBlackListed(remRecip.DomainName))
                {
                    BlockForwardMessage(blockedList, remRecip);
                    continue;
                }

                // A header already attached to the recipient forces a one-by-one send even if no
                // smart host action asks for one.
                if (remRecip.customHeader != null)
                    addCustomHeaders = true;

                // The forward flag is kept after the blacklist check. Every Recipient built
                // below carries it, and the SRS wrap in SendCustomEmails reads the flag from
                // the RemoteRecipient.

                if (PerformSmartHostActions(remRecip, blockedList, ref addCustomHeaders))
                    continue;

                // addCustomHeaders may also have been set through ref by PerformSmartHostActions,
                // for a DomainForward target or a header-changing spam action.
                if (addCustomHeaders)
                    customSendList.Add(new Recipient(remRecip.RecipientAddress, remRecip.irs.fwdDomain, remRecip.irs.isForward));
                else
                    batchList.Add(new Recipient(remRecip.RecipientAddress, remRecip.irs.fwdDomain, remRecip.irs.isForward));
            }

            try
            {
                // Batched recipients are sent first, then custom ones, and blocked results are
                // recorded last. The finally block ensures the results event fires even if one of
                // these throws.
                if (batchList.Count > 0)
                    SendBatchedEmails(batchList);

                if (customSendList.Count > 0)
                    SendCustomEmails(customSendList);

                if (blockedList.Count > 0)
                    HandleBlockedEmails(blockedList);
            }
            finally
            {
                // Raised after all three groups, whatever happened in them, with every result
                // gathered so far.
                if (remoteDeliveryResultsEvent != null)
                    remoteDeliveryResultsEvent(new RemoteDeliveryResultsEventArgs(this.spoolMessage, this.resultList));
            }
		} // End of Send() function


        /// <summary>
        /// Turns each pre-built blocked result into a delivery result. It returns early when nobody
        /// listens because resultList is only consumed by that event.
        /// </summary>
        private void HandleBlockedEmails(List<Recipient> blockedList)
        {
            if (remoteDeliveryResultsEvent == null)
                return;

            RemoteRecipient remRecip;
            foreach (Recipient blockedRecip in blockedList)
            {
                // The RemoteRecipient is looked up again by address because the Recipient built
                // for blocking holds only the address and forward data.
                remRecip = spoolMessage.GetRemoteRecipient(blockedRecip.address);
                resultList.Add(new RemoteDeliveryRecipientResult(remRecip, blockedRecip.result));
            }
        }

        /// <summary>
        /// Sends each recipient on its own, so that each can carry its own header text and gateway.
        /// The sender's header text is saved first so recipients without a header can be given it
        /// back.
        /// </summary>
        private void SendCustomEmails(List<Recipient> customSendList)
        {
            try
            {
                List<Recipient> sendList = new List<Recipient>();
                string defaultHeaderText = messageSender.CustomHeaderText;

                for (int i = 0; i < customSendList.Count; i++)
                {
                    // A failure for one recipient is swallowed so the loop goes on to the rest.
                    // That recipient's result is whatever SendFile had set before the failure.
                    try
                    {
                        Recipient recip = customSendList[i];
                        RemoteRecipient remRecip = spoolMessage.GetRemoteRecipient(recip.address);

                        // The one-item list is reused for each recipient, and clearing it ensures
                        // only the current recipient is sent.
                        sendList.Clear();
                        sendList.Add(recip);
						
                        // CustomHeaderText is set when a header exists. The sender object is
                        // shared across iterations, so otherwise it is put back to its original value.
                        if (remRecip.customHeader != null)
                        {
                            // so we're clear, the customHeader is just the text of the header.  it does not include the message body and does not need or desire any additional carriage returns or line feeds on it.
                            messageSender.CustomHeaderText = remRecip.customHeader.ToString();
                        }
                        else
                        {
                            messageSender.CustomHeaderText = defaultHeaderText;
                        }

                        // By default the envelope sender is the return path. An SMTP account or an
                        // SRS wrap can replace it below.
                        string UserName = spoolMessage.HeaderFile.ReturnPath;
                        bool usingSmtp = false;
                        if (spoolMessage.UseSmtpAccount == true)
                        {
                            // With an SMTP account, the account's address becomes the envelope
                            // sender and all mail goes through the account's server. The SRS and
                            // gateway steps below are then skipped.
                            global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAcctConfig = spoolMessage.SmtpAccount;
                            UserName = smtpAcctConfig.emailAddress;
                            messageSender.SetGatewayAddress(smtpAcctConfig.address, smtpAcctConfig.port,
                                smtpAcctConfig.useAuthentication, smtpAcctConfig.userName, smtpAcctConfig.password);

                            usingSmtp = true;
                        }

                        if (usingSmtp == false)
                        {
                            // Forwarded mail gets an SRS-wrapped sender for the forward domain. If
                            // wrapping throws, the unwrapped return path is used.
                            if (remRecip.irs.isForward && remRecip.irs.fwdDomain.Length > 0)
                            {
                                try
                                {
                                    UserName = SRS.WrapToForward(UserName, remRecip.irs.fwdDomain);
                                }
                                catch { }
                            }

                            // A target server set by a DomainForward smart host routes this
                            // recipient straight there without authentication.
                            if (remRecip.targetServer.Length > 0)
                            {
                                messageSender.SetGatewayAddress(remRecip.targetServer, false, String.Empty, String.Empty);
                            } 
                            else
                            {
                                // Otherwise the gateway for the message's priority is used. A null
                                // gateway leaves the sender's current gateway settings unchanged.
                                global::ZallaLio.Config.Gateway.GatewayConfig gw = GatewayManager.GetGateway(spoolMessage.Priority);
                                if (gw != null)
                                {
                                    messageSender.SetGatewayAddress(gw.address, gw.port, gw.shouldAuthenticate, gw.authUsername, gw.authPassword);
                                    // Encryption flags are only ever turned on here. A gateway
                                    // without encryption does not clear a flag that is already
                                    // set.
                                    if (gw.encryptionType == global::ZallaLio.Config.SmtpAccount.SmtpConnectionEncryptionType.Encrypted)
                                        messageSender.UseSsl = true;
                                    else if (gw.encryptionType == global::ZallaLio.Config.SmtpAccount.SmtpConnectionEncryptionType.Tls)
                                        messageSender.UseTlsIfAvailable = true;
                                }
                            }
                        }

                        // send the message
                        messageSender.SendFile(UserName, sendList, spoolMessage.MessageFilePath, (int)spoolMessage.Size);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions that escape the per-recipient try, such as reading the header
                // text or the loop itself, reach this log entry.
                if (log != null)
                    log.Add(String.Format("[{2}] {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), Logging.LogLevels.Exception);
            }
            finally
            {
                // A result is recorded for every recipient in customSendList, including ones whose
                // send threw.
                if (remoteDeliveryResultsEvent != null)
                {
                    RemoteRecipient remRecip;
                    foreach(Recipient recip in customSendList)
                    {
                        remRecip = spoolMessage.GetRemoteRecipient(recip.address);
                        resultList.Add(new RemoteDeliveryRecipientResult(remRecip, recip.result));
                    }
                }
            }
        }

        /// <summary>
        /// Sends every batched recipient in a single SendFile call, with the sender choice and
        /// gateway choice matching SendCustomEmails but without SRS wrapping or per-recipient
        /// target servers.
        /// </summary>
        private void SendBatchedEmails(List<Recipient> batchList)
        {
            try
            {
                string UserName = spoolMessage.HeaderFile.ReturnPath;
                bool usingSmtp = false;
                if (spoolMessage.UseSmtpAccount == true)
                {
                    global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAcctConfig = spoolMessage.SmtpAccount;
                    UserName = smtpAcctConfig.emailAddress;
                    messageSender.SetGatewayAddress(smtpAcctConfig.address, smtpAcctConfig.port,
                        smtpAcctConfig.useAuthentication, smtpAcctConfig.userName, smtpAcctConfig.password);

                    usingSmtp = true;
                }

                if (usingSmtp == false)
                {
                    // With no SMTP account, the gateway for the message's priority is used. A null
                    // gateway leaves the sender's settings as they are.
                    global::ZallaLio.Config.Gateway.GatewayConfig gw = GatewayManager.GetGateway(spoolMessage.Priority);
                    if (gw != null)
                    {
                        messageSender.SetGatewayAddress(gw.address, gw.port, gw.shouldAuthenticate, gw.authUsername, gw.authPassword);
                        if (gw.encryptionType == global::ZallaLio.Config.SmtpAccount.SmtpConnectionEncryptionType.Encrypted)
                            messageSender.UseSsl = true;
                        else if (gw.encryptionType == global::ZallaLio.Config.SmtpAccount.SmtpConnectionEncryptionType.Tls)
                            messageSender.UseTlsIfAvailable = true;
                    }
                }

                // send the message
                messageSender.SendFile(UserName, batchList, spoolMessage.MessageFilePath, (int)spoolMessage.Size);
            }
            catch (Exception ex)
            {
                // An exception is logged with the spool ID and stack trace. Each recipient's
                // result stays as SendFile left it.
                if (log != null)
                    log.Add(String.Format("[{2}] {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), Logging.LogLevels.Exception);
            }
            finally
            {
                // One result is added per batched recipient, even when the send threw.
                if (remoteDeliveryResultsEvent != null)
                {
                    RemoteRecipient remRecip;
                    foreach (Recipient recip in batchList)
                    {
                        remRecip = spoolMessage.GetRemoteRecipient(recip.address);
                        resultList.Add(new RemoteDeliveryRecipientResult(remRecip, recip.result));
                    }
                }
            }
        }

        /// <summary>
        /// Applies smart host routing and spam actions to one recipient. It returns true only when
        /// the recipient was blocked by the Delete or Reroute actions, and the caller then skips
        /// it. Exceptions are swallowed and give false, so the recipient continues to normal
        /// sending.
        /// </summary>
        private bool PerformSmartHostActions(RemoteRecipient remoteRecipient, List<Recipient> blockList, ref bool customSend)
        {
            try
            {
                global::ZallaLio.Config.Smarthost.SmartHost smartHost = null;
                // A smart host recorded in the header file for this recipient takes priority. Only
                // when there is none does the smart host manager look one up by address and
                // domain.
                this.spoolMessage.HeaderFile.GetSmartHostForRecipient(remoteRecipient.RecipientAddress, out smartHost);
                if (smartHost == null)
                    this.mailman.settings.smartHostManager.AcceptMailFor(remoteRecipient.RecipientAddress, EvbeDex.Common.Parser.StripDomain(remoteRecipient.RecipientAddress), out smartHost);

                if (smartHost != null)
                {
                    // Only the DomainForward type changes routing. Other types fall through to the
                    // spam checks.
                    switch (smartHost.Type)
                    {
                        // A DomainForward gateway routes the recipient straight to its address, which
                        // forces a one-by-one send.
                        case global::ZallaLio.Config.Smarthost.SmartHostType.DomainForward:
                            // The recipient's target server becomes the smart host address, which
                            // SendCustomEmails then uses as the gateway.
                            remoteRecipient.targetServer = smartHost.Address;
                            customSend = true;
                            break;
                    }

                    // Spam checks run only when the smart host enables them. They score the whole
                    // spool message, so the weight is the same for every recipient on that host.
                    if (smartHost.SpamChecksEnabled)
                    {
                        bool smarthostsDefinedInConfigFile = false;
                        string smarthostsFound = "";
                        // GetSpamLevel turns the weight into the recipient's spamLevel through
                        // ref. The smart host then maps that level to an action, and
                        // customSpamHeader receives the action's text.
                        int spamWeight = SpamAnalyzer.GetSpamWeight(this.spoolMessage, true, out smarthostsDefinedInConfigFile, out smarthostsFound);
                        EvbeDex.ZallaLio.MailStore.Spam.GetSpamLevel(spamWeight, ref remoteRecipient.spamLevel);
                        string customSpamHeader = string.Empty;
                        switch (smartHost.GetSpamAction(remoteRecipient.spamLevel, ref customSpamHeader))
                        {
                            case global::ZallaLio.Config.Smarthost.SmartHostSpamActionType.Delete:
                                this.BlockSmartHostedMessage(remoteRecipient, blockList, spamWeight);
                                return true;
                            case global::ZallaLio.Config.Smarthost.SmartHostSpamActionType.Subject:
                                // Subject: the message header is copied into the recipient's
                                // custom header on first need, and an existing copy is reused. For
                                // example, with "[SPAM]" and subject "Hello", the new subject is
                                // "[SPAM] Hello".
                                if (remoteRecipient.customHeader == null)
                                    remoteRecipient.customHeader = new RFC2822Header(this.spoolMessage.Message.Header.ToString());
                                remoteRecipient.customHeader["subject"] = string.Format("{0} {1}", customSpamHeader, remoteRecipient.customHeader["subject"]);
                                customSend = true;
                                break;
                            case global::ZallaLio.Config.Smarthost.SmartHostSpamActionType.Reroute:

                                // Reroute: customSpamHeader holds the target address. When the
                                // recipient already is that address, nothing is rerouted and
                                // delivery goes on normally, so mail does not bounce back to the
                                // same mailbox.
                                if (remoteRecipient.RecipientAddress.EqualsInvariant(customSpamHeader))
                                    break;					

                                this.BlockSmartHostedMessage(remoteRecipient, blockList, spamWeight);
                                if (this.log != null)
                                    this.log.Add(String.Format("[{0}] {1}", spoolMessage.ID, "This message is being rerouted from " + remoteRecipient.RecipientAddress + " to " + customSpamHeader + " due to incoming gateway spam settings. Weight: " + spamWeight.ToString()), Logging.LogLevels.Detailed);
                                // The original recipient is blocked, and the target is added to
                                // the spool message with the return path as the sender.
                                this.spoolMessage.AddRecipient(this.spoolMessage.HeaderFile.ReturnPath, customSpamHeader, "");
                                return true;
                            case global::ZallaLio.Config.Smarthost.SmartHostSpamActionType.Header:
                                if (remoteRecipient.customHeader == null)
                                    remoteRecipient.customHeader = new RFC2822Header(this.spoolMessage.Message.Header.ToString());
                                // Header: the action text goes into a fixed custom header, with an
                                // empty value when the text is null.
                                remoteRecipient.customHeader["X-ZallaLio-CustomSpamHeader"] = customSpamHeader ?? string.Empty;
                                customSend = true;
                                break;
                            case global::ZallaLio.Config.Smarthost.SmartHostSpamActionType.PassScore:
                                if (remoteRecipient.customHeader == null)
                                    remoteRecipient.customHeader = new RFC2822Header(this.spoolMessage.Message.Header.ToString());
                                // PassScore adds the spam value and weight plus two derived hash
                                // headers. The salt is the hash of the value, and the key is the
                                // hash of the salt text followed by the weight text. For example,
                                // with salt "S" and weight 7, the key is the hash of "S7".
                                string spamHeaderValue = this.spoolMessage.SpamHeaderValue;
                                remoteRecipient.customHeader["X-ZallaLio-SmartHostSpam"] = spamHeaderValue;
                                remoteRecipient.customHeader["X-ZallaLio-SmartHostSpamWeight"] = spamWeight.ToString();
                                remoteRecipient.customHeader["X-ZallaLio-SmartHostSpamSalt"] = EvbeDex.Common.TextHelper.HashStringSafe(spamHeaderValue).ToString();
                                remoteRecipient.customHeader["X-ZallaLio-SmartHostSpamKey"] = EvbeDex.Common.TextHelper.HashStringSafe(EvbeDex.Common.TextHelper.HashStringSafe(spamHeaderValue).ToString() + spamWeight.ToString()).ToString();
                                customSend = true;
                                break;
                        }
                    }
                }
            }
            catch { }

            // Every non-blocking path ends here, including smart-host-less recipients and
            // swallowed exceptions.
            return false;
        }

        /// <summary>
        /// Builds a finished, failed 550 result flagged as a smart host block, adds it to the
        /// blocked list, and logs the weight.
        /// </summary>
        private void BlockSmartHostedMessage(RemoteRecipient remoteRecipient, List<Recipient> blockList, int spamWeight)
        {
            Recipient recip = new Recipient(remoteRecipient.RecipientAddress, remoteRecipient.irs.fwdDomain, remoteRecipient.irs.isForward);
            recip.result.errorCode = 550;
            recip.result.isSmarthostBlock = true;
            recip.result.finished = true;
            recip.result.succeeded = false;
            recip.result.errorText = "This message cannot be delivered as it was marked as spam.";
            blockList.Add(recip);

            if (this.log != null)
                this.log.Add(String.Format("[{0}] {1}", spoolMessage.ID, "This message is not being delivered to " + remoteRecipient.RecipientAddress + " due to an incoming gateway's spam settings. Weight: " + spamWeight.ToString()), Logging.LogLevels.Detailed);
        }

        /// <summary>
        /// Builds a finished, failed 550 result naming the blacklisted domain, logs it under the
        /// spool ID, and raises forwardProhibitedEvent.
        /// </summary>
        private void BlockForwardMessage(List<Recipient> blockedList, RemoteRecipient remoteRecipient)
        {
            Recipient recip;
            recip = new Recipient(remoteRecipient.RecipientAddress, remoteRecipient.irs.fwdDomain, remoteRecipient.irs.isForward);
            recip.result.errorCode = 550;
            recip.result.finished = true;
            recip.result.succeeded = false;
            // The text shows the recipient's domain only. The spool ID is left out of this string
            // and added when it is logged.
            recip.result.errorText = String.Format("Forwarding to {1} is not allowed", spoolMessage.ID, remoteRecipient.DomainName);
            blockedList.Add(recip);

            if (log != null)
                log.Add(String.Format("[{0}] {1}", spoolMessage.ID, recip.result.errorText), Logging.LogLevels.Detailed);

            if (this.forwardProhibitedEvent != null)
                this.forwardProhibitedEvent(remoteRecipient.irs.fwdDomain, remoteRecipient.RecipientAddress);
        }

        /// <summary>
        /// Blocks one recipient of a message judged as outgoing spam. The callback and server event
        /// 10017 fire once per blocked recipient, while the log line depends on the shared
        /// loggedSpam flag.
        /// </summary>
        private void BlockSpamMessage(List<Recipient> blockedList, RemoteRecipient remoteRecipient, int spamWeight, ref bool loggedSpam)
        {
            if (this.outGoingSpamEvent != null)
            {
                string userName = this.spoolMessage.HeaderFile.AuthenticatedUser;
                // An authenticated user made only of whitespace counts as absent, so the return
                // path is reported instead.
                if (userName.Trim().Length == 0)
                    userName = this.spoolMessage.HeaderFile.ReturnPath;
                this.outGoingSpamEvent(userName);
            }

            try
            {
                // Fire outbound spam event
                List<EventArgument> eventArgs = new List<EventArgument>();
                eventArgs.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                eventArgs.Add(new EventArgumentString("toaddress", remoteRecipient.RecipientAddress));
                eventArgs.Add(new EventArgumentString("filename", spoolMessage.FileName));
                eventArgs.Add(new EventArgumentInt("weight", spamWeight));
                // Gathering the subject is inside the try, so a failure there only skips the
                // event.
                eventArgs.Add(new EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
                EvbeDex.ZallaLio.MailStore.Mailman.Get().eventManager.FireEvent(10017, eventArgs);
            }
            catch { }

            // The result is finished, failed with code 550, and flagged as an outgoing block.
            Recipient recip = new Recipient(remoteRecipient.RecipientAddress, remoteRecipient.irs.fwdDomain, remoteRecipient.irs.isForward);
            recip.result.errorCode = 550;
            recip.result.isOutgoingBlock = true;
            recip.result.finished = true;
            recip.result.succeeded = false;
            recip.result.errorText = "This message cannot be delivered as it was marked as spam.";
            blockedList.Add(recip);

            if (log != null && !loggedSpam)
            {
                log.Add(String.Format("[{0}] {1}", spoolMessage.ID, recip.result.errorText + " Weight: " + spamWeight.ToString()), Logging.LogLevels.Detailed);
                loggedSpam = true;
            }
        }

        /// <summary>
        /// Gets the DomainKey signature for the specified spool file
        /// if dk signing is enabled 
        /// </summary>
        /// <returns>The DomainKey signature</returns>
        private string GetDkSignature()
        {
            // Returns the DomainKeys header line, or an empty string when signing does not apply
            // or any step throws.
            string hex = "";
            try
            {                
                // Only authenticated messages are signed. Anything else falls through and returns
                // the empty hex.
                if (spoolMessage.HeaderFile.IsAuthenticated == true)
                {
                    // A signature cached base64-encoded in the header file is decoded and reused,
                    // so later attempts for the same spool file do not sign again.
                    if (spoolMessage.HeaderFile.DkSignature.Length > 0)
                    {
                        return CommonTextConverter.base64Decode(spoolMessage.HeaderFile.DkSignature);
                    }

                    string fromAddr = spoolMessage.HeaderFile.AuthenticatedUser;
                    // The signer is the authenticated user when it is local, otherwise the return
                    // path when that is local. If neither is local, nothing is signed.
                    if (!mailman.IsLocalAddress(fromAddr))
                    {
                        fromAddr = spoolMessage.HeaderFile.ReturnPath;
                        if (!mailman.IsLocalAddress(fromAddr))
                        {
                            return "";
                        }
                    }

                    Domain dom = null;
                    string fromDomain = EvbeDex.Common.Parser.StripDomain(fromAddr);
                    string signingDomain = string.Empty;
                    try
                    {
                        // The Sender header is preferred over From when choosing the domain that
                        // appears in the signature.
                        string sender = spoolMessage.Message.Header["sender"];
                        if (string.IsNullOrEmpty(sender))
                            sender = spoolMessage.Message.Header["from"];

                        sender = EmailParser.GetEmailAddress(sender);
                        if (string.IsNullOrEmpty(sender))
                        {
                            signingDomain = fromDomain;
                        }
                        else
                        {
                            signingDomain = EvbeDex.Common.Parser.StripDomain(sender);
                        }
                    }
                    catch
                    {
                        signingDomain = fromDomain;
                    }

                    // A header domain that differs from the signer's domain is replaced by it, so
                    // only the letter case of the header's domain can differ from fromDomain.
                    if (!string.Equals(signingDomain, fromDomain, StringComparison.OrdinalIgnoreCase))
                        signingDomain = fromDomain;

                    // The signing domain must be local and have both mail signing and DomainKeys
                    // signing enabled.
                    if (!mailman.GetDomain(signingDomain, out dom))
                        return "";

                    if (!dom.settings.enableMailSigning || !dom.settings.enableDomainKeySigning_DA)
                        return "";

                    User usr = null;
                    // A user found for the signer can opt out. An address with no user record is
                    // still signed.
                    if (mailman.GetUser(fromAddr, out usr))
                    {
                        if (usr.Settings.enableDomainKeySigning == false)
                            return "";
                    }

                    // If this email is too large don't sign it
                    int dkSignSizeLimit = mailman.settings.dkSettings.MaxMessageSign;
                    // The size is in whole megabytes plus one. For example, 500 KB gives 0 + 1 =
                    // 1, and 2,097,152 bytes gives 2 + 1 = 3. A limit of 0 or less disables the
                    // check.
                    int spoolMsgSize = (int)(spoolMessage.Size / 1024 / 1024) + 1;
                    if (dkSignSizeLimit > 0 && spoolMsgSize > dkSignSizeLimit)
                        return "";

                    // With no RSA key for the domain, no signature is made.
                    System.Security.Cryptography.RSACryptoServiceProvider rsa = dom.RsaKey;
                    if (rsa == null)
                        return "";

                    string msgText = "";
                    spoolMessage.Message.GetText(ref msgText);

                    MailSigning.CanonicalizationAlgorithm canAlg = MailSigning.CanonicalizationAlgorithm.SimplePolicies;
#pragma warning disable 168
                    // Only "simple" selects the simple policy. "nofws" and any other value select
                    // no-whitespace canonicalization.
                    switch (dom.settings.domainKeysSettings.canonicalizationAlgorithm.Trim().ToLowerInvariant())
                    {
                        case "simple":
                            canAlg = MailSigning.CanonicalizationAlgorithm.SimplePolicies;
                            break;
                        case "nofws":
                        default:
                            canAlg = MailSigning.CanonicalizationAlgorithm.NoWhiteSpacePolicies;
                            break;
                    }
#pragma warning restore 168
					
                    // The header uses an RSA key, SHA-1 and DNS key lookup, with the domain's
                    // configured selector.
                    MailSigning.DomainKeys.DomainKeySignatureField sig = new MailSigning.DomainKeys.DomainKeySignatureField()
                    {
                        domain = signingDomain,
                        selector = dom.settings.domainKeysSettings.selector,
                        keyType = MailSigning.KeyType.TypeRsa,
                        canonicalizationAlgorithm = canAlg,
                        hashAlgorithm = MailSigning.HashAlgorithm.Sha1,
                        queryMethod = MailSigning.PublicKeyQueryMethod.Dns
                    };
#pragma warning disable 168
                    if (!MailSigning.DomainKeys.DomainKeys.TryGetSignature(ref msgText, sig, rsa))
                        return "";
#pragma warning restore 168

                    // The header string is cached base64-encoded in the header file, and the plain
                    // text is returned for the sender.
                    hex = sig.GetHeaderString();
                    spoolMessage.HeaderFile.DkSignature = CommonTextConverter.base64Encode(hex);
                    return hex;
                }
            }
            catch { }

            return hex;
        }

        /// <summary>
        /// Gets the DKIM signature for the current spoolfile in string format if DKIM signing is enabled
        /// </summary>
        /// <returns>The DKIM signature</returns>
        private string GetDkimSignature()
        {
            // Applies the same signer, domain, size and key gating as GetDkSignature, but checks
            // the DKIM domain flag and the DKIM size limit. It also maps configurable
            // canonicalization, hash and header-selection options.
            string hex = "";
            try
            {
                if (spoolMessage.HeaderFile.IsAuthenticated == false)
                    return "";

                // A previously cached DKIM signature is decoded and reused without signing again.
                if (spoolMessage.HeaderFile.DkimSignature.Length > 0)
                    return CommonTextConverter.base64Decode(spoolMessage.HeaderFile.DkimSignature);

                string fromAddr = spoolMessage.HeaderFile.AuthenticatedUser;
                if (!mailman.IsLocalAddress(fromAddr))
                {
                    fromAddr = spoolMessage.HeaderFile.ReturnPath;
                    if (!mailman.IsLocalAddress(fromAddr))
                        return "";
                }

                Domain dom = null;
                string fromDomain = EvbeDex.Common.Parser.StripDomain(fromAddr);
                string signingDomain = string.Empty;
                try
                {
                    string sender = spoolMessage.Message.Header["sender"];
                    if (string.IsNullOrEmpty(sender))
                        sender = spoolMessage.Message.Header["from"];

                    sender = EmailParser.GetEmailAddress(sender);
                    if (string.IsNullOrEmpty(sender))
                    {
                        signingDomain = fromDomain;
                    }
                    else
                    {
                        signingDomain = EvbeDex.Common.Parser.StripDomain(sender);
                    }
                }
                catch
                {
                    signingDomain = fromDomain;
                }

                // As with DomainKeys, a header domain that differs from the signer's domain falls
                // back to it.
                if (!string.Equals(signingDomain, fromDomain, StringComparison.OrdinalIgnoreCase))
                    signingDomain = fromDomain;

                if (!mailman.GetDomain(signingDomain, out dom))
                    return "";

                if (!dom.settings.enableMailSigning || !dom.settings.enableDkimSigning_DA)
                    return "";

                User usr = null;
                // The user-level opt-out checked here is the same DomainKeys flag that
                // GetDkSignature uses.
                if (mailman.GetUser(fromAddr, out usr))
                {
                    if (usr.Settings.enableDomainKeySigning == false)
                        return "";
                }

                // If this email is too large don't sign it
                int dkimSignSizeLimit = mailman.settings.dkimSettings.MaxMessageSign;
                // The same whole-megabytes-plus-one rounding as DomainKeys, compared with the DKIM
                // limit. A limit of 0 or less disables it.
                int spoolMsgSize = (int)(spoolMessage.Size / 1024 / 1024) + 1;
                if (dkimSignSizeLimit > 0 && spoolMsgSize > dkimSignSizeLimit)
                    return "";

                System.Security.Cryptography.RSACryptoServiceProvider rsa = dom.RsaKey;
                if (rsa == null)
                    return "";

                string msgText = "";
                spoolMessage.Message.GetText(ref msgText);

                // Body and header canonicalization are chosen separately, and each falls back to
                // relaxed.
                MailSigning.CanonicalizationAlgorithm bodyCanAlg = this.GetDkimCanonicalizationAlgorithm(dom.settings.domainKeysSettings.dkimCanonicalizationAlgorithm_Body);
                MailSigning.CanonicalizationAlgorithm headerCanAlg = this.GetDkimCanonicalizationAlgorithm(dom.settings.domainKeysSettings.dkimCanonicalizationAlgorithm_Header);
                MailSigning.HashAlgorithm hashAlg = this.GetDkimHashAlgorithm(dom.settings.domainKeysSettings.dkimHashAlgorithm);

                MailSigning.DKIM.DkimSignatureField sigField = new MailSigning.DKIM.DkimSignatureField()
                {
                    domain = signingDomain,
                    selector = dom.settings.domainKeysSettings.selector,
                    keyType = MailSigning.KeyType.TypeRsa,
                    canonicalizationAlgorithm_Header = headerCanAlg,
                    canonicalizationAlgorithm_Body = bodyCanAlg,
                    hashAlgorithm = hashAlg,
                    queryMethod = MailSigning.PublicKeyQueryMethod.Dns
                };

                // The header option picks which headers are signed. The configured field list is
                // used by the options that name fields.
                MailSigning.MessageSigningArgs messageSigningArgs = new MailSigning.MessageSigningArgs()
                {
                    headerOption = this.GetMessageSigningHeaderOption(dom.settings.domainKeysSettings.dkimHeaderFieldOption),
                    specifiedHeaders = dom.settings.domainKeysSettings.dkimHeaderFields
                };

#pragma warning disable 168
                if (!MailSigning.DKIM.DKIM.TryGetSignature(ref msgText, sigField, rsa, messageSigningArgs))
                    return "";
#pragma warning  restore 168

                hex = sigField.GetHeaderString();
                // The result is cached base64-encoded so that retries reuse it.
                spoolMessage.HeaderFile.DkimSignature = CommonTextConverter.base64Encode(hex);
                return hex;
            }
            catch { }

            return hex;
        }

        /// <summary>
        /// Maps the configured text, ignoring case and surrounding spaces, to a header option.
        /// Unknown values fall back to AllNonRepeatable.
        /// </summary>
        private MailSigning.MessageSigningHeaderOptions GetMessageSigningHeaderOption(string headerOptionStr)
        {
            switch (headerOptionStr.Trim().ToLowerInvariant())
            {
                case "all":
                    return MailSigning.MessageSigningHeaderOptions.All;
                case "allnonrepeatable":
                    return MailSigning.MessageSigningHeaderOptions.AllNonRepeatable;
                case "specified":
                    return MailSigning.MessageSigningHeaderOptions.Specified;
                case "allnotspecified":
                    return MailSigning.MessageSigningHeaderOptions.AllNotSpecified;
                default:
                    return MailSigning.MessageSigningHeaderOptions.AllNonRepeatable;
            }
        }

        /// <summary>
        /// "sha1" selects SHA-1. Every other value, including an empty one, selects SHA-256.
        /// </summary>
        private MailSigning.HashAlgorithm GetDkimHashAlgorithm(string hashAlg)
        {
            switch (hashAlg.Trim().ToLowerInvariant())
            {
                case "sha1":
                    return MailSigning.HashAlgorithm.Sha1;
                case "sha256":
                    return MailSigning.HashAlgorithm.Sha256;
                default:
                    return MailSigning.HashAlgorithm.Sha256;
            }
        }

        /// <summary>
        /// "simple" selects simple canonicalization. Every other value selects relaxed.
        /// </summary>
        private MailSigning.CanonicalizationAlgorithm GetDkimCanonicalizationAlgorithm(string canAlg)
        {
            switch (canAlg.Trim().ToLowerInvariant())
            {
                case "relaxed":
                    return MailSigning.CanonicalizationAlgorithm.RelaxedPolicies;
                case "simple":
                    return MailSigning.CanonicalizationAlgorithm.SimplePolicies;
                default:
                    return MailSigning.CanonicalizationAlgorithm.RelaxedPolicies;
            }
        }

        /// <summary>
        /// Picks the local IP for outbound delivery from the delivery settings. An empty string
        /// means no binding, and every exception in the DomainsIP case also gives an empty string.
        /// </summary>
        private string GetOutboundIPBinding()
        {
            Domain dom = null;

            string dmn;
            switch (mailman.settings.DeliverySettings.outboundDeliveryBinding)
            {
                case global::ZallaLio.Config.Delivery.OutboundDeliveryBindingOption.DomainsIP:

                    try
                    {
                        // The return-path domain is tried first and the authenticated user's
                        // domain second. Only a local domain's configured server IP is used,
                        // trimmed, and it may itself be empty.
                        dmn = StripDomain(spoolMessage.HeaderFile.ReturnPath);
                        if ((dmn.Length > 0) && mailman.GetDomain(dmn, out dom))
                        {
                            return dom.settings.serverIP.Trim();
                        }

                        dmn = StripDomain(spoolMessage.HeaderFile.AuthenticatedUser);
                        if ((dmn.Length > 0) && mailman.GetDomain(dmn, out dom))
                        {
                            return dom.settings.serverIP.Trim();
                        }

                        return ""; // checks complete, no domain found matching what is in the headers
                    }
                    catch { }

                    return "";

                case global::ZallaLio.Config.Delivery.OutboundDeliveryBindingOption.SpecifiedIP:
                    // The configured default binding is used for every message, trimmed.
                    return mailman.settings.DeliverySettings.DefaultOutboundDeliveryBinding.Trim();

                default:
                    return "";
            }
        }

        /// <summary>
        /// Prefixes each client log line with the spool ID and writes it at the Detailed level.
        /// </summary>
        private void messageSender_logEvent(string logLine)
        {
            if (log != null)
                log.Add(String.Format("[{0}] {1}", spoolMessage.ID, logLine), Logging.LogLevels.Detailed);
        }

        /// <summary>
        /// Returns the domain portion of and email address.  If one cannot be found
        /// the email address is returned instead.
        /// </summary>
        /// <param name="email">the email address to strip</param>
        /// <returns>the domain portion of the address</returns>
        private string StripDomain(string email)
        {
            int atLoc = email.LastIndexOf('@');
            if (atLoc != -1)
            {
                return email.Substring(atLoc + 1);
            }
            else
            {
                return email;
            }
        }
    }
}
