/*
 * A serializable bundle of per-user preferences: message list and preview behaviour, compose
 * defaults, and account settings such as sending limits, forwarding, retrieval, mailbox size and
 * service permissions. Each value is a public field with its default set inline, and most fields
 * also have a Pascal-case property that reads and writes the same field. The constructor adds one
 * default alert profile to the otherwise empty alertProfiles list. Some fields, such as
 * messagesPerPage, popupCalendars, MailboxSize and defaultCalendarAutoClean, have no property and
 * are reached only through the field.
 */
using System;
using System.Collections.Generic;
using EvbeDex.Events;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Summary description for UserSettings.
	/// </summary>
	[Serializable()]
	public class UserSettings
	{
		#region Contructors
		
		/// <summary>
		/// Field initializers run before this body, so alertProfiles is already a new empty list
		/// here and the default profile is added whenever AlertProfile.GetDefaultAlertProfile
		/// returns without throwing.
		/// </summary>
		public UserSettings()
		{
            // Any exception from getting or adding the default profile is caught and ignored, so
            // construction still succeeds but alertProfiles stays empty.
            try
            {
                if (alertProfiles.Count == 0)
                {
                    AlertProfile defaultAlertProfile = AlertProfile.GetDefaultAlertProfile();
                    alertProfiles.Add(defaultAlertProfile);
                }
            }
            catch 
            { }
		} 

		#endregion
		#region Members

        #region Main user interface settings

        public bool syncPanels = true;
		public bool previewAutoPreview = true;
        /// <summary>
        /// Unlike its neighbours this flag has no initializer, so it starts false.
        /// </summary>
        public bool previewAutoMarkAsRead;
		public bool previewOnRight = true;
		public bool previewUsePreview = true;
        public bool openMessageInWindow = true;
        public bool popupCalendars = true;
        public bool popupContacts = true;
        public bool popupNotes = true;
        public bool popupTasks = true;

        /// <summary>
        /// No property wraps messagesPerPage, upcomingEventsDuration or
        /// messageRefreshRateInSeconds; the last has no initializer and starts at 0.
        /// </summary>
        public int messagesPerPage = 20;
        public int upcomingEventsDuration = 3;
        public int messageRefreshRateInSeconds;
        /// <summary>
        /// The sort key is a plain string rather than an enum, so any value is accepted; with
        /// sortDescending true the default lists by InternalDate in descending order.
        /// </summary>
        public string sortBy = "InternalDate";
        public bool sortDescending = true;

        public string viewMessagesAs = "html";
        public bool autoPopupReminders = true;
        public bool enableSounds = true;

        /// <summary>
        /// Gets or sets the groups for which to show events calendar items from
        /// </summary>
        /// <value>The event groups.</value>
        public List<string> eventGroups = new List<string>();

        /// <summary>
        /// Gets or sets the alert profiles that the user is subscribed to
        /// </summary>
        public List<AlertProfile> alertProfiles = new List<AlertProfile>();

        /// <summary>
        /// Dictates whether an auto-reply will be sent to any sender (true) or just direct emails (false)
        /// True = emails sent from listserv, bounces, mailing lists, and other indirect senders will not recieve replies.
        /// False = all emails will receive replies
        /// </summary>
        /// <value>auto-reply option, either true or false</value>
        public bool autoRespondOnDirectMailOnly = true;
		
        #endregion

        #region Compose Area

        public string composeMethod = "html";
        public int textEncoding = 28591;
        public string composeFont = "Tahoma";
        public string composeFontSize = "10pt";
        public bool saveCopyAsSent = true;
		public bool popupNewMessage = true;
		public bool closeMessage = true;
        public bool enableDomainKeySigning = true;
        public string forwardAs = "normal";
        public int autoSaveDraftTime = 120000;
        public string headerDisplay = "basic";
        public string replyMessageIndicator = ">";
        public bool embedReplies = true;
		
        #endregion

        #region Administrative Settings

        public string plusAddressingFolder = "";
        /// <summary>
        /// The global:: prefix makes ZallaLio.Config resolve from the root namespace rather than
        /// relative to ZallaLio.RemoteInterface.
        /// </summary>
        public global::ZallaLio.Config.Reporting.ReportChartType reportChartType = global::ZallaLio.Config.Reporting.ReportChartType.Column;
        public bool enableSilverlightChartAnimation = true;
        /// <summary>
        /// These limits sit beside maxMessagesSentPerHourEnabled and
        /// maxSmtpOutBandwidthPerHourEnabled, which default to false; neither the limits nor the
        /// flags have a property wrapper.
        /// </summary>
        public int maxMessagesSentPerHour = 1000;
        public int maxSmtpOutBandwidthPerHour = 100;
        /// <summary>
        /// Defaults to -1, which lies below any zero-based index.
        /// </summary>
        public int timeZoneIndex = -1;
        public string startupPage = "today";
        public bool scrollMenu = true;
        public bool enableAnimations = true;
        public string dictionaryLanguage = "";
        /// <summary>
        /// Defaults to the enum's All value.
        /// </summary>
        public global::ZallaLio.Config.Security.UserServicePermissions serviceAccessMap = global::ZallaLio.Config.Security.UserServicePermissions.All;

        public bool blockImages = false;
        public bool disableReminders = false;
        public bool requestReceipts;
        public bool autoTrustRecipients;
        public bool plusAddressingEnabled;
        public bool maxMessagesSentPerHourEnabled;
        public bool maxSmtpOutBandwidthPerHourEnabled;
        public string forwardingAddress = "";
        /// <summary>
        /// Defaults to "none" here, whereas MailboxForwardList defaults its spam forward option to
        /// "medium"; code copying between the two should set it explicitly.
        /// </summary>
        public string spamForwardOption = "none";
        public bool disableGreylisting;
        public bool lockPassword;
        /// <summary>
        /// Starts false, while MailboxForwardList.DeleteOnForward starts true, so the two types
        /// differ on the default for deleting after forwarding.
        /// </summary>
        public bool deleteMailOnForward;
        /// <summary>
        /// These three Pascal-case fields have no property wrapper; the two enum fields have no
        /// initializer and start at their zero value.
        /// </summary>
        public bool HideFromLdap;
        public global::ZallaLio.Config.AuthenticationType AuthType;
        public global::ZallaLio.Config.DeleteOptionType DeleteOption;
        public bool enablePopRetrieval;
        public bool enableImapRetrieval;
        /// <summary>
        /// MailboxSize defaults to 100 and, like UserGroups below, has no property wrapper.
        /// </summary>
        public int MailboxSize = 100;
        public string WindowsDomainName = string.Empty;
        public string WindowsDomainOU = string.Empty;
        /// <summary>
        /// An empty array rather than null, so callers can loop over it without a check.
        /// </summary>
        public UserGroup[] UserGroups = new UserGroup[0];

        // Carried for the newer web pages; the domain's DefaultUserSettings has no place for them
        // yet, except the throttle limits (filled from the maxMessagesSentPerHour /
        // maxSmtpOutBandwidthPerHour fields by the service).
        public bool disableXOrig;
        public bool enableToasts = true;
        public bool markPOP3DownloadsAsRead;
        public bool showSUSC;
        public bool spellcheckOnSend;
        public bool warnIfCommonMistakes;
        public string xmppStatus = string.Empty;
        public bool enableSmtpAccounts = true;
        /// <summary>
        /// The one field in this group with no property wrapper; it starts at 0.
        /// </summary>
        public int defaultCalendarAutoClean;
        /// <summary>
        /// Each instance gets its own ThrottleSettings object, so changing one user's throttles
        /// does not affect another's; the property setter can still replace it, null included.
        /// </summary>
        public global::ZallaLio.Config.Throttling.ThrottleSettings throttleSettings = new global::ZallaLio.Config.Throttling.ThrottleSettings();

        #endregion
        #endregion

        /// <summary>
        /// Each property below reads and writes its field directly, so field and property always
        /// hold the same value.
        /// </summary>
        public bool AutoPopupReminders { get { return autoPopupReminders; } set { autoPopupReminders = value; } }
        public bool AutoRespondOnDirectMailOnly { get { return autoRespondOnDirectMailOnly; } set { autoRespondOnDirectMailOnly = value; } }
        public int AutoSaveDraftTime { get { return autoSaveDraftTime; } set { autoSaveDraftTime = value; } }
        public bool AutoTrustRecipients { get { return autoTrustRecipients; } set { autoTrustRecipients = value; } }
        public bool BlockImages { get { return blockImages; } set { blockImages = value; } }
        public string ComposeFont { get { return composeFont; } set { composeFont = value; } }
        public string ComposeFontSize { get { return composeFontSize; } set { composeFontSize = value; } }
        public string ComposeMethod { get { return composeMethod; } set { composeMethod = value; } }
        public string DictionaryLanguage { get { return dictionaryLanguage; } set { dictionaryLanguage = value; } }
        public bool DisableGreylisting { get { return disableGreylisting; } set { disableGreylisting = value; } }
        public bool DisableReminders { get { return disableReminders; } set { disableReminders = value; } }
        public bool EmbedReplies { get { return embedReplies; } set { embedReplies = value; } }
        public bool EnableDomainKeySigning { get { return enableDomainKeySigning; } set { enableDomainKeySigning = value; } }
        public bool EnableImapRetrieval { get { return enableImapRetrieval; } set { enableImapRetrieval = value; } }
        public bool EnablePopRetrieval { get { return enablePopRetrieval; } set { enablePopRetrieval = value; } }
        public bool EnableSounds { get { return enableSounds; } set { enableSounds = value; } }
        /// <summary>
        /// These getters hand out the live lists, so adding to EventGroups or AlertProfiles changes
        /// this object; the setters replace the list reference outright.
        /// </summary>
        public List<string> EventGroups { get { return eventGroups; } set { eventGroups = value; } }
        public List<AlertProfile> AlertProfiles { get { return alertProfiles; } set { alertProfiles = value; } }
        public string ForwardAs { get { return forwardAs; } set { forwardAs = value; } }
        public string HeaderDisplay { get { return headerDisplay; } set { headerDisplay = value; } }
        public bool LockPassword { get { return lockPassword; } set { lockPassword = value; } }
        public bool PlusAddressingEnabled { get { return plusAddressingEnabled; } set { plusAddressingEnabled = value; } }
        public string PlusAddressingFolder { get { return plusAddressingFolder; } set { plusAddressingFolder = value; } }
        public bool PreviewAutoMarkAsRead { get { return previewAutoMarkAsRead; } set { previewAutoMarkAsRead = value; } }
        public bool PreviewAutoPreview { get { return previewAutoPreview; } set { previewAutoPreview = value; } }
        public bool PreviewOnRight { get { return previewOnRight; } set { previewOnRight = value; } }
        public bool PreviewUsePreview { get { return previewUsePreview; } set { previewUsePreview = value; } }
        public string ReplyMessageIndicator { get { return replyMessageIndicator; } set { replyMessageIndicator = value; } }
        public bool RequestReceipts { get { return requestReceipts; } set { requestReceipts = value; } }
        public bool SaveCopyAsSent { get { return saveCopyAsSent; } set { saveCopyAsSent = value; } }
        public global::ZallaLio.Config.Security.UserServicePermissions ServiceAccessMap { get { return serviceAccessMap; } set { serviceAccessMap = value; } }
        public string SortBy { get { return sortBy; } set { sortBy = value; } }
        public bool SortDescending { get { return sortDescending; } set { sortDescending = value; } }
        public string StartupPage { get { return startupPage; } set { startupPage = value; } }
        public bool SyncPanels { get { return syncPanels; } set { syncPanels = value; } }
        public int TextEncoding { get { return textEncoding; } set { textEncoding = value; } }
        public int TimeZoneIndex { get { return timeZoneIndex; } set { timeZoneIndex = value; } }
        public string ViewMessagesAs { get { return viewMessagesAs; } set { viewMessagesAs = value; } }
        public bool DisableXOrig { get { return disableXOrig; } set { disableXOrig = value; } }
        public bool EnableToasts { get { return enableToasts; } set { enableToasts = value; } }
        public bool MarkPOP3DownloadsAsRead { get { return markPOP3DownloadsAsRead; } set { markPOP3DownloadsAsRead = value; } }
        /// <summary>
        /// The property is named ShowSusc while the field is showSUSC; anything matching by name
        /// must use the exact spelling.
        /// </summary>
        public bool ShowSusc { get { return showSUSC; } set { showSUSC = value; } }
        public bool SpellcheckOnSend { get { return spellcheckOnSend; } set { spellcheckOnSend = value; } }
        public bool WarnIfCommonMistakes { get { return warnIfCommonMistakes; } set { warnIfCommonMistakes = value; } }
        public string XMPPStatus { get { return xmppStatus; } set { xmppStatus = value; } }
        public bool EnableSmtpAccounts { get { return enableSmtpAccounts; } set { enableSmtpAccounts = value; } }
        public global::ZallaLio.Config.Throttling.ThrottleSettings ThrottleSettings { get { return throttleSettings; } set { throttleSettings = value; } }
    }
}
