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
		/// Every new instance starts with exactly one alert profile, the default one.
		/// Deserialization does not run this constructor, so a received instance keeps whatever
		/// list the sender had.
		/// </summary>
		public UserSettings()
		{
            // Any failure while fetching the default profile is swallowed, and the instance is
            // still created with an empty alertProfiles list.
            try
            {
                // The list is always empty at this point because the field initializer has just
                // run, so the default profile is always added.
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
        public bool previewAutoMarkAsRead;
		public bool previewOnRight = true;
		public bool previewUsePreview = true;
        public bool openMessageInWindow = true;
        public bool popupCalendars = true;
        public bool popupContacts = true;
        public bool popupNotes = true;
        public bool popupTasks = true;

        public int messagesPerPage = 20;
        public int upcomingEventsDuration = 3;
        public int messageRefreshRateInSeconds;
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
        /// <summary>
        /// A numeric code page identifier for outgoing text, as used by the platform's encoding
        /// lookup.
        /// </summary>
        public int textEncoding = 28591;
        public string composeFont = "Tahoma";
        public string composeFontSize = "10pt";
        public bool saveCopyAsSent = true;
		public bool popupNewMessage = true;
		public bool closeMessage = true;
        public bool enableDomainKeySigning = true;
        public string forwardAs = "normal";
        /// <summary>
        /// Given in milliseconds: 120000 is two minutes between draft saves.
        /// </summary>
        public int autoSaveDraftTime = 120000;
        public string headerDisplay = "basic";
        public string replyMessageIndicator = ">";
        public bool embedReplies = true;
		
        #endregion

        #region Administrative Settings

        public string plusAddressingFolder = "";
        public global::ZallaLio.Config.Reporting.ReportChartType reportChartType = global::ZallaLio.Config.Reporting.ReportChartType.Column;
        public bool enableSilverlightChartAnimation = true;
        /// <summary>
        /// Only enforced when maxMessagesSentPerHourEnabled is true. The number is kept even while
        /// the check is off.
        /// </summary>
        public int maxMessagesSentPerHour = 1000;
        /// <summary>
        /// Only applies when maxSmtpOutBandwidthPerHourEnabled is true.
        /// </summary>
        public int maxSmtpOutBandwidthPerHour = 100;
        /// <summary>
        /// -1 marks that no time zone has been chosen yet.
        /// </summary>
        public int timeZoneIndex = -1;
        public string startupPage = "today";
        public bool scrollMenu = true;
        public bool enableAnimations = true;
        public string dictionaryLanguage = "";
        public global::ZallaLio.Config.Security.UserServicePermissions serviceAccessMap = global::ZallaLio.Config.Security.UserServicePermissions.All;

        public bool blockImages = false;
        public bool disableReminders = false;
        public bool requestReceipts;
        public bool autoTrustRecipients;
        public bool plusAddressingEnabled;
        public bool maxMessagesSentPerHourEnabled;
        public bool maxSmtpOutBandwidthPerHourEnabled;
        public string forwardingAddress = "";
        public string spamForwardOption = "none";
        public bool disableGreylisting;
        public bool lockPassword;
        public bool deleteMailOnForward;
        public bool HideFromLdap;
        public global::ZallaLio.Config.AuthenticationType AuthType;
        public global::ZallaLio.Config.DeleteOptionType DeleteOption;
        public bool enablePopRetrieval;
        public bool enableImapRetrieval;
        /// <summary>
        /// Default mailbox size for the user. The unit is set by the server that reads it.
        /// </summary>
        public int MailboxSize = 100;
        public string WindowsDomainName = string.Empty;
        public string WindowsDomainOU = string.Empty;
        /// <summary>
        /// An empty array rather than null, so readers can loop without a null check.
        /// </summary>
        public UserGroup[] UserGroups = new UserGroup[0];

        #endregion
        #endregion
    }
}
