using System;
using System.Collections.Generic;
using ZallaLio.Config.SMTP;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// Settings of the SMTP listener: relaying, timeouts, limits, banner and the submission port.
    /// Timeouts are in seconds except smtpSessionTimeout, which is in minutes.
    /// </summary>
    [Serializable]
    public class SMTPSettings
    {
        public RelayOption relayOption = RelayOption.LocalUsers;
        public string relayGateway = "";
        public bool EnforceSMTPAuth = false;
        public bool smtpAuthBypassRelay = true;
        public List<SMTPAuthBypassItem> smtpAuthBypassList = new List<SMTPAuthBypassItem>();
        public bool smtpNoAuthLogin = false;
        public int maxSmtpThreads = 0;
        public bool smtpSessionTimeoutEnabled = false;
        public int smtpSessionTimeout = 15;
        /// <summary>
        /// 80 seconds, the SMTP session's own default.
        /// </summary>
        public int smtpCommandIdleTimeout = 80;
        public int smtpMaxBadCommands = 10;
        public int smtpMaxHopCount = 20;
        public int MaxBadConsecutiveRecipients = 20;
        public bool smtpEnableVrfy = false;
        public bool smtpEnableExpn = false;
        public string smtpBanner = "";
        public int smtpResponseCode_mailboxSizeExceeded = 552;
        public bool disableReceivedAppend = false;
        /// <summary>
        /// disableReceivedAppend as the newer pages name it. The service always stamps messages of
        /// senders that are not authenticated local users, so None is kept as NonAuthenticatedMessages.
        /// </summary>
        public AppendReceivedOption recievedAppendOption
        {
            get { return disableReceivedAppend ? AppendReceivedOption.NonAuthenticatedMessages : AppendReceivedOption.All; }
            set { disableReceivedAppend = value != AppendReceivedOption.All; }
        }
        public bool validateAllCerts = false;
        public bool SubEnabled = false;
        public string SubPortIP = "";
        public int SubPort = 587;

    	// Carried for the newer web pages; the mail store does not read it yet.
    	public bool AuthHeaderOnOut = false;
    	public int MaxMessagesPerSession = 0;
        /// <summary>
        /// The older SMTP page's automatic spam notification: a mail to the address when one sender
        /// sends more than the threshold of messages within the minutes (a spam monitor of the
        /// delivery, set up when it starts).
        /// </summary>
        public bool autoSpamNotificationEnabled = false;
        public string autoSpamNotificationAddress = "";
        public int autoSpamNotificationCountThreshold = 0;
        public int autoSpamNotificationMonitorTimeInMinutes = 0;
    }
}
