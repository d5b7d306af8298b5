/*
 * Holds the defaults a new user account starts with: mailbox size, forwarding, reading and compose
 * preferences, popup and reminder switches, sending limits, retrieval options and service
 * permissions. All fields are public and get their values from initializers. The one computed
 * member, ThrottleSettings, packs the four flat hourly-limit fields into a ThrottleSettings
 * object.
 */
using System;
using EvbeDex.Common;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Config.Reporting;
using ZallaLio.Config.Security;

namespace ZallaLio.Config
{
    /// <summary>
    /// Default settings of a user.
    /// </summary>
    [Serializable]
    public sealed class UserDefaultSettings
    {
        /// <summary>
        /// The body is empty because every default comes from the field initializers, which run
        /// before it.
        /// </summary>
        public UserDefaultSettings()
        {
        }

        public int TimeZoneIndex = -1;
        public bool LockPassword = false;
        public bool HideFromLdap = false;
        public bool DeleteMailOnForward = false;
        public int MailboxSize = 100;
        public string WindowsDomainName = string.Empty;
        public string ForwardingAddress = string.Empty;
        public bool BlockImages = false;
        public bool PreviewAutoMarkAsRead = false;
        public bool PreviewAutoPreview = true;
        public bool PreviewUsePreview = true;
        public bool PreviewOnRight = true;
        public bool AutoPopupReminders = true;
        public bool EnableSounds = true;
        public bool DisableReminders = false;
        public bool SyncPanels = true;
        public string PlusAddressingFolder = string.Empty;
        public bool PlusAddressingEnable = false;

        public string SortBy = "InternalDate";
        public bool SortDescending = true;

        public int MessagesPerPage = 20;
        public int UpcomingEventsDuration = 3;

        public int MessageRefreshRateInSeconds = 0;
        public string ViewMessagesAs = "html";
        public string StartupPage = "today";
        public bool OpenMessageInWindow = true;
        public bool PopupCalendars = true;
        public bool PopupContacts = true;
        public bool PopupNotes = true;
        public bool PopupTasks = true;
        public bool ScrollMenu = true;
        public string DictionaryLanguage = string.Empty;

        public string ComposeMethod = "html";
        public int TextEncoding = 28591;
        public string ForwardAs = "normal";
        public int AutoSaveDraftTime = 120000;
        public string HeaderDisplay = "basic";
        public string ComposeFont = "Tahoma";
        public string ComposeFontSize = "10pt";
        public string ReplyMessageIndicator = ">";
        /// <summary>
        /// There is no initializer, so DeleteOption starts at its enum's zero value.
        /// </summary>
        public DeleteOptionType DeleteOption;
        public bool EnableSilverlightChartAnimation = true;
        public ReportChartType ReportChartType = ReportChartType.Silverlight;
        public bool EmbedReplies = true;

        public bool PopupNewMessage = true;
        public bool CloseMessage = true;
        public bool RequestReceipts = false;
        public bool SaveCopyAsSent = true;
        public bool AutoTrustRecipients = false;
        public bool DisableGreylisting = false;
        public bool EnableDomainKeySigning = true;

        /// <summary>
        /// These four flat fields feed the ThrottleSettings property: the Enabled flags choose the
        /// action, and the counts become the limits.
        /// </summary>
        public bool MaxMessagesPerHourEnabled = false;
        public int MaxMessagesPerHour = 5000;
        public bool MaxSmtpOutBandwidthPerHourEnabled = false;
        public int MaxSmtpOutBandwidthPerHour = 100;

        public bool UserEnablePopRetrieval = false;
        public bool UserEnableImapRetrieval = false;

        /// <summary>
        /// There is no initializer, so AuthType starts at its enum's zero value.
        /// </summary>
        public AuthenticationType AuthType;

        public UserServicePermissions ServiceAccessMap = UserServicePermissions.All;

    	// Carried for the newer web pages; new users do not take them from here yet.
    	public bool MarkPOP3DownloadsAsRead = false;
    	public bool UserEnableSmtpAccounts = true;
    	
    	/// <summary>
    	/// The hourly limits new users start with, as one object made from the flat fields.
    	/// </summary>
    	public global::ZallaLio.Config.Throttling.ThrottleSettings ThrottleSettings
    	{
    		// Builds a new object on every read, so changes made to the returned object do not
    		// write back to these fields.
    		get
    		{
    			global::ZallaLio.Config.Throttling.ThrottleSettings t = new global::ZallaLio.Config.Throttling.ThrottleSettings();
    			t.messagesPerHour = MaxMessagesPerHour;
    			// An enabled limit becomes Delay and a disabled one becomes Disabled. With the
    			// defaults, false and 5000, messagesAction is Disabled while messagesPerHour still
    			// carries 5000.
    			t.messagesAction = MaxMessagesPerHourEnabled ? global::ZallaLio.Config.Throttling.ThrottlingActions.Delay : global::ZallaLio.Config.Throttling.ThrottlingActions.Disabled;
    			t.bandwidthPerHour = MaxSmtpOutBandwidthPerHour;
    			// Bandwidth uses the same mapping: the defaults false and 100 give Disabled, with
    			// bandwidthPerHour still 100.
    			t.bandwidthAction = MaxSmtpOutBandwidthPerHourEnabled ? global::ZallaLio.Config.Throttling.ThrottlingActions.Delay : global::ZallaLio.Config.Throttling.ThrottlingActions.Disabled;
    			return t;
    		}
    	}
    }
}
