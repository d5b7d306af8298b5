/*
 * Holds one user's mail, display, reminder, compose and service settings as public fields with
 * matching property wrappers, so reading or writing either form reaches the same storage. Field
 * initializers supply every default; a fresh instance and Empty start out identical. The two
 * trusted-sender lists are built lazily from the whitelistAddresses and whitelistDomains arrays on
 * first read and kept from then on. Equals and operator == compare the same thirteen compose and
 * display fields. GetHashCode hashes twelve of them, leaving out maxSize. Two small helpers join a
 * sort field and its direction into one sort string.
 */
using System;
using ZallaLio.Config;
using ZallaLio.Config.AutoClean;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.GridColumn;
using ZallaLio.Config.Reporting;
using ZallaLio.Config.Security;
using ZallaLio.Config.Signatures;
using EvbeDex.Events;
using DeleteOptionType = ZallaLio.Config.DeleteOptionType;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Serializable covers every field, public or private, so the lazily built whitelist lists
    /// travel with an instance once they have been read.
    /// </summary>
    [Serializable]
	public class UserMailSettingsData
	{
		/// <summary>
		/// One shared instance with the default values; its fields are writable, so a change made
		/// through Empty is seen by every later reader of Empty.
		/// </summary>
		public static UserMailSettingsData Empty = new UserMailSettingsData();

		#region Mail Setup
		public bool autoCleanOverrideActive = false;
		public AutoCleanSetting[] autoCleanUserSettings = new AutoCleanSetting[0];
		public bool blockImages = false;
		/// <summary>
		/// No initializer, so this is 0 until something sets it.
		/// </summary>
		public int messageRefreshRateInSeconds;
        public bool disableReminders = false;
		public bool autoRespondOnDirectMailOnly = false;
        public bool requestReceipts = false;
        public bool autoTrustRecipients = false;
		public bool plusAddressingEnabled = false;
		public bool disableGreylisting = false;
		public bool lockPassword;
		public bool seenWelcome = false;
		public int welcomeWizardProgress = 0;
		/// <summary>
		/// Starts at DeleteOptionType.None, the one enum-typed default in this region.
		/// </summary>
		public DeleteOptionType deleteOption = DeleteOptionType.None;
		public bool maxMessagesSentPerHourEnabled = false;
		public bool maxSmtpOutBandwidthPerHourEnabled = false;
		public bool spamCheckOverrideActive = false;
		#endregion

		#region Columns
		/// <summary>
		/// Each column list starts empty rather than null, so callers can add to it without a null
		/// check.
		/// </summary>
		public System.Collections.Generic.List<GridColumnConfig> contactColumns = new System.Collections.Generic.List<GridColumnConfig>();
		public System.Collections.Generic.List<GridColumnConfig> calendarColumns = new System.Collections.Generic.List<GridColumnConfig>();
		public System.Collections.Generic.List<GridColumnConfig> taskColumns = new System.Collections.Generic.List<GridColumnConfig>();
		public System.Collections.Generic.List<GridColumnConfig> noteColumns = new System.Collections.Generic.List<GridColumnConfig>();
		public System.Collections.Generic.List<GridColumnConfig> domainColumns = new System.Collections.Generic.List<GridColumnConfig>();
		#endregion

		#region GUI options
		public bool syncPanels = true;
		/// <summary>
		/// Part of equality and of the hash, unlike most display options here.
		/// </summary>
		public int messagesPerPage = 20;
		public int upcomingEventsDuration = 3;
		public bool openMessageInWindow = true;
		public bool popupCalendars = true;
		public bool popupContacts = true;
		public bool popupNotes = true;
		public bool popupTasks = true;
		public bool previewAutoPreview = true;
		public bool previewAutoMarkAsRead = true;
		public bool previewOnRight = true;
		public bool previewUsePreview = true;
		/// <summary>
		/// Joined with sortDescending by GetMessageSortString; with both defaults the result is
		/// "INTERNALDATE desc".
		/// </summary>
		public string sortBy = "INTERNALDATE";  
		public bool sortDescending = true;
		public string viewMessagesAs = "html";
		#endregion

		#region Reminders
		public bool autoPopupReminders = true;
		public bool enableSounds = true;
		public System.Collections.Generic.List<string> eventGroups = new System.Collections.Generic.List<string>();
		public System.Collections.Generic.List<AlertProfile> alertProfiles = new System.Collections.Generic.List<AlertProfile>();
		#endregion

		#region Settings
		/// <summary>
		/// 1000 * 60 * 2 = 120000, which is two minutes when read as milliseconds.
		/// </summary>
		public int autoSaveDraftTime = (1000 * 60 * 2);
		public string composeFont = "Tahoma";
		public string composeFontSize = "10pt";
		public string composeMethod = "html";
		public bool embedReplies = true;
		public string forwardAs = "normal";
		public string headerDisplay = "BASIC";
		public bool popupNewMessage = true;
		public bool closeMessage = true;
		public bool enableDomainKeySigning = true;
		public string replyMessageIndicator = ">";
		public string replyToAddress = string.Empty;
		public bool saveCopyAsSent = true;
		public string signature = "";
		/// <summary>
		/// Compared by Equals and operator == and mixed into GetHashCode, so changing it makes two
		/// otherwise equal settings unequal.
		/// </summary>
		public int textEncoding = 28591;
		public string signatureGuid = "";
		public SignatureMapOption signatureMapOption = SignatureMapOption.MapWhoCanSend;
		public string plusAddressingFolder = "";
		// Last CalDAV / CardDAV access as "ip|binary date" (the DAV sync page); copied from the store's MailSettings by name.
		public string LastCalDAVAccess = string.Empty;
		/// <summary>
		/// Kept apart from lastCardDAVAccess further down; C# names are case sensitive, so these
		/// are two separate fields.
		/// </summary>
		public string LastCardDAVAccess = string.Empty;
		// Older settings the web services read and set; the store keeps them under the same names.
		public bool allowForeignCharacterSets = false;
		public bool autoPurgeOnDelete = false;
		public int composeRows = 20;
		/// <summary>
		/// Used with folderSortDescending by GetFolderSortString; with the defaults the result is
		/// plain "name" with no direction suffix.
		/// </summary>
		public string folderSortBy = "name";
		public bool folderSortDescending = false;
		public bool hideDeletedItems = false;
		#endregion

		#region UserGUI
		public string defaultSkin = "Use Domain Default";
		public string dictionaryLanguage = "";
		public bool enableAnimations = true;
		public bool isEnabled = true;
		public bool scrollMenu = true;
		public string startupPage = "today";
		public int timeZoneIndex = -1;
		public bool enableSilverlightChartAnimation = true;
		public ReportChartType reportChartType = ReportChartType.Column;
		#endregion
		#region User Services

		/// <summary>
		/// Same default permission set that UserData gives its permissions field.
		/// </summary>
		public UserServicePermissions serviceLevelMap = UserServicePermissions.All |
														UserServicePermissions.ActiveSync;
		/// <summary>
		/// Counted in Equals and operator == but not in GetHashCode.
		/// </summary>
		public int maxSize = 100;
		public int maxMessagesSentPerHour = 1000;
		public int maxSmtpOutBandwidthPerHour = 100;

		public ContactData UserContactInfo = new ContactData();

		/// <summary>
		/// Each level gets its own ContentFilterAction2 instance, so editing the low action does
		/// not change the medium or high one.
		/// </summary>
		public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2("None", "");
		public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2("None", "");
		public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2("None", "");

		/// <summary>
		/// Empty arrays rather than null; WhitelistAddresses and WhitelistDomains read these only
		/// once, when their lists are first built.
		/// </summary>
		public string[] whitelistAddresses = new string[0];
		public string[] whitelistDomains = new string[0];
		/// <summary>
		/// Null until the matching property is first read; the ?? assignment in that getter fills
		/// it exactly once.
		/// </summary>
		private System.Collections.Generic.List<global::ZallaLio.Config.EmailWhiteListEntry> whitelistAddressEntries;
		private System.Collections.Generic.List<global::ZallaLio.Config.EmailWhiteListEntry> whitelistDomainEntries;
		/// <summary>
		/// The trusted senders as entries the pages edit in place (made from whitelistAddresses and
		/// whitelistDomains at first use); the service stores what they hold.
		/// </summary>
		public System.Collections.Generic.List<global::ZallaLio.Config.EmailWhiteListEntry> WhitelistAddresses { get { return whitelistAddressEntries ?? (whitelistAddressEntries = global::ZallaLio.Config.EmailWhiteListEntry.FromValues(whitelistAddresses, global::ZallaLio.Config.AddressOrDomain.Address)); } }
		/// <summary>
		/// After the first read this returns the same cached list, so assigning a new
		/// whitelistDomains array later does not change it, and edits made to the list are not
		/// copied back into the array.
		/// </summary>
		public System.Collections.Generic.List<global::ZallaLio.Config.EmailWhiteListEntry> WhitelistDomains { get { return whitelistDomainEntries ?? (whitelistDomainEntries = global::ZallaLio.Config.EmailWhiteListEntry.FromValues(whitelistDomains, global::ZallaLio.Config.AddressOrDomain.Domain)); } }
		/// <summary>
		/// Starts as an empty array, not null.
		/// </summary>
		public UserGroup[] UserGroups = new UserGroup[0];
		/// <summary>Set by the user page while it saves the settings of a user it has just added.</summary>
		public bool IsNew;

		// Carried for the newer web pages; the mail store's MailSettings has no place for them yet,
		// except showSUSC.
		public string backupEmailAddress = string.Empty;
		/// <summary>
		/// Defaults to true, while the neighbouring flags without an initializer start false.
		/// </summary>
		public bool canReceiveMail = true;
		public bool disableXOrig;
		public bool enableToasts = true;
		public bool markPOP3DownloadsAsRead;
		public bool showLinksWhenPrinting;
		public bool showSUSC;
		/// <summary>
		/// Starts at DateTime.MinValue until something stores a real time.
		/// </summary>
		public DateTime lastViewedSUSC = DateTime.MinValue;
		/// <summary>
		/// A different field from LastCalDAVAccess in the Settings region; a value written to one
		/// is not seen through the other.
		/// </summary>
		public string lastCalDAVAccess = string.Empty;
		public string lastCardDAVAccess = string.Empty;
		public bool spellcheckOnSend;
		public bool warnIfComposeMistakes;
		public string xmppStatus = string.Empty;
		/// <summary>
		/// The hourly limits as one object; the service fills it from, and writes it back to,
		/// the maxMessagesSentPerHour / maxSmtpOutBandwidthPerHour fields.
		/// </summary>
		public global::ZallaLio.Config.Throttling.ThrottleSettings throttleSettings = new global::ZallaLio.Config.Throttling.ThrottleSettings();

		/// <summary>
		/// Each wrapper below only reads or writes its field without checks, so null or
		/// out-of-range values pass straight through.
		/// </summary>
		public bool AutoCleanOverrideActive { get { return autoCleanOverrideActive; } set { autoCleanOverrideActive = value; } }
		public AutoCleanSetting[] AutoCleanUserSettings { get { return autoCleanUserSettings; } set { autoCleanUserSettings = value; } }
		public bool BlockImages { get { return blockImages; } set { blockImages = value; } }
		public bool DisableReminders { get { return disableReminders; } set { disableReminders = value; } }
		public bool AutoRespondOnDirectMailOnly { get { return autoRespondOnDirectMailOnly; } set { autoRespondOnDirectMailOnly = value; } }
		public bool RequestReceipts { get { return requestReceipts; } set { requestReceipts = value; } }
		public bool AutoTrustRecipients { get { return autoTrustRecipients; } set { autoTrustRecipients = value; } }
		public bool PlusAddressingEnabled { get { return plusAddressingEnabled; } set { plusAddressingEnabled = value; } }
		public string PlusAddressingFolder { get { return plusAddressingFolder; } set { plusAddressingFolder = value; } }
		public bool DisableGreylisting { get { return disableGreylisting; } set { disableGreylisting = value; } }
		public bool LockPassword { get { return lockPassword; } set { lockPassword = value; } }
		public bool SeenWelcome { get { return seenWelcome; } set { seenWelcome = value; } }
		public int WelcomeWizardProgress { get { return welcomeWizardProgress; } set { welcomeWizardProgress = value; } }
		public DeleteOptionType DeleteOption { get { return deleteOption; } set { deleteOption = value; } }
		public bool SpamCheckOverrideActive { get { return spamCheckOverrideActive; } set { spamCheckOverrideActive = value; } }
		public bool SyncPanels { get { return syncPanels; } set { syncPanels = value; } }
		public bool PreviewAutoPreview { get { return previewAutoPreview; } set { previewAutoPreview = value; } }
		public bool PreviewAutoMarkAsRead { get { return previewAutoMarkAsRead; } set { previewAutoMarkAsRead = value; } }
		public bool PreviewOnRight { get { return previewOnRight; } set { previewOnRight = value; } }
		public bool PreviewUsePreview { get { return previewUsePreview; } set { previewUsePreview = value; } }
		public string SortBy { get { return sortBy; } set { sortBy = value; } }
		public bool SortDescending { get { return sortDescending; } set { sortDescending = value; } }
		public string ViewMessagesAs { get { return viewMessagesAs; } set { viewMessagesAs = value; } }
		public bool AutoPopupReminders { get { return autoPopupReminders; } set { autoPopupReminders = value; } }
		public bool EnableSounds { get { return enableSounds; } set { enableSounds = value; } }
		/// <summary>
		/// The setter replaces the list reference and accepts null, which the getter then returns
		/// as is.
		/// </summary>
		public System.Collections.Generic.List<string> EventGroups { get { return eventGroups; } set { eventGroups = value; } }
		public System.Collections.Generic.List<AlertProfile> AlertProfiles { get { return alertProfiles; } set { alertProfiles = value; } }
		public int AutoSaveDraftTime { get { return autoSaveDraftTime; } set { autoSaveDraftTime = value; } }
		public string ComposeFont { get { return composeFont; } set { composeFont = value; } }
		public string ComposeFontSize { get { return composeFontSize; } set { composeFontSize = value; } }
		public string ComposeMethod { get { return composeMethod; } set { composeMethod = value; } }
		public bool EmbedReplies { get { return embedReplies; } set { embedReplies = value; } }
		public string ForwardAs { get { return forwardAs; } set { forwardAs = value; } }
		public string HeaderDisplay { get { return headerDisplay; } set { headerDisplay = value; } }
		public bool EnableDomainKeySigning { get { return enableDomainKeySigning; } set { enableDomainKeySigning = value; } }
		public string ReplyMessageIndicator { get { return replyMessageIndicator; } set { replyMessageIndicator = value; } }
		public string ReplyToAddress { get { return replyToAddress; } set { replyToAddress = value; } }
		public bool SaveCopyAsSent { get { return saveCopyAsSent; } set { saveCopyAsSent = value; } }
		public string Signature { get { return signature; } set { signature = value; } }
		public int TextEncoding { get { return textEncoding; } set { textEncoding = value; } }
		public string DefaultSkin { get { return defaultSkin; } set { defaultSkin = value; } }
		public string DictionaryLanguage { get { return dictionaryLanguage; } set { dictionaryLanguage = value; } }
		public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
		public string StartupPage { get { return startupPage; } set { startupPage = value; } }
		public int TimeZoneIndex { get { return timeZoneIndex; } set { timeZoneIndex = value; } }
		public UserServicePermissions ServiceLevelMap { get { return serviceLevelMap; } set { serviceLevelMap = value; } }
		/// <summary>Megabytes.</summary>
		public int MaxSize { get { return maxSize; } set { maxSize = value; } }
		public global::ZallaLio.Config.Throttling.ThrottleSettings ThrottleSettings { get { return throttleSettings; } set { throttleSettings = value; } }
		public string BackupEmailAddress { get { return backupEmailAddress; } set { backupEmailAddress = value; } }
		public bool CanReceiveMail { get { return canReceiveMail; } set { canReceiveMail = value; } }
		public bool DisableXOrig { get { return disableXOrig; } set { disableXOrig = value; } }
		public bool EnableToasts { get { return enableToasts; } set { enableToasts = value; } }
		public bool MarkPOP3DownloadsAsRead { get { return markPOP3DownloadsAsRead; } set { markPOP3DownloadsAsRead = value; } }
		public bool ShowLinksWhenPrinting { get { return showLinksWhenPrinting; } set { showLinksWhenPrinting = value; } }
		/// <summary>
		/// Property name ShowSusc wraps the field showSUSC; the casing differs only in the name.
		/// </summary>
		public bool ShowSusc { get { return showSUSC; } set { showSUSC = value; } }
		public bool SpellcheckOnSend { get { return spellcheckOnSend; } set { spellcheckOnSend = value; } }
		public bool WarnIfComposeMistakes { get { return warnIfComposeMistakes; } set { warnIfComposeMistakes = value; } }
		public string XMPPStatus { get { return xmppStatus; } set { xmppStatus = value; } }
		/// <summary>The skin overrides; the mail store does not keep them yet.</summary>
		public ThemeSettings theme = new ThemeSettings();
		/// <summary>
		/// The setter can swap in a different ThemeSettings object or null; nothing here replaces a
		/// null with a default.
		/// </summary>
		public ThemeSettings Theme { get { return theme; } set { theme = value; } }
		/// <summary>The calendar options; the mail store does not keep them yet.</summary>
		public global::ZallaLio.Config.Calendaring.CalendarSettings calendarSettings = new global::ZallaLio.Config.Calendaring.CalendarSettings();
		public global::ZallaLio.Config.Calendaring.CalendarSettings CalendarSettings { get { return calendarSettings; } set { calendarSettings = value; } }
		#endregion

		/// <summary>
		/// Returns the formatted string for message sorting (Example:  "ARRIVAL desc")
		/// </summary>
		public string GetMessageSortString()
		{
			// Appends " desc" only when sortDescending is true; for example sortBy "ARRIVAL" gives
			// "ARRIVAL desc", or just "ARRIVAL" when ascending, and a null sortBy concatenates as
			// empty text.
			return sortBy + (sortDescending ? " desc" : "");
		}

		/// <summary>
		/// The folder list's sort, the same way (Example:  "name desc")
		/// </summary>
		public string GetFolderSortString()
		{
			// Same rule as the message sort; folderSortBy "name" with folderSortDescending true
			// gives "name desc".
			return folderSortBy + (folderSortDescending ? " desc" : "");
		}

		#region virtual equals and GetHashCode overrides

		/// <summary>
		/// Equal means only that the thirteen fields listed below match; two settings that differ
		/// only in, say, blockImages or viewMessagesAs compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
            UserMailSettingsData data;

            data = obj as UserMailSettingsData;
			// This goes through the overloaded == below, whose reference test returns true when
			// both sides are null, so a null obj or one of another type returns false here.
			if (data == (UserMailSettingsData) null)
				return false;

			// Strings are compared by value with string ==, so a null and an empty signature are
			// unequal.
			if (data.replyMessageIndicator == replyMessageIndicator &&
				data.headerDisplay == headerDisplay &&
				data.sortBy == sortBy &&
				data.messagesPerPage == messagesPerPage &&
				data.embedReplies == embedReplies &&
				data.saveCopyAsSent == saveCopyAsSent &&
                data.popupNewMessage == popupNewMessage &&
                data.requestReceipts == requestReceipts &&
				data.autoTrustRecipients == autoTrustRecipients &&
				data.enableDomainKeySigning == enableDomainKeySigning &&
                data.signature == signature && 
				data.maxSize == maxSize &&
				data.textEncoding == textEncoding)
					return true;

			return false;
		}

		/// <summary>
		/// Bools become "True" or "False" and ints their decimal text, so the defaults give
		/// "&gt;BASICINTERNALDATE20TrueTrueTrueFalseFalse28591True"; every hashed field is also
		/// compared by Equals, so equal settings always get equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			string tempHashString = replyMessageIndicator + headerDisplay + sortBy + 
									signature + messagesPerPage + embedReplies + 
									saveCopyAsSent  + popupNewMessage  + requestReceipts + 
                                    autoTrustRecipients + textEncoding + enableDomainKeySigning;

			return tempHashString.GetHashCode();
		}

		/// <summary>
		/// Applies the same thirteen-field test as Equals, so any field added to or removed from
		/// one comparison has to change in the other and, if hashed, in GetHashCode too.
		/// </summary>
		public static bool operator ==(UserMailSettingsData lhs, UserMailSettingsData rhs)
		{
			// Catches the same instance on both sides and the case where both are null.
			if ((object) rhs == (object) lhs)
				return true;

			// Returns before any field is read, so a single null side never throws.
			if ((object) rhs == null || (object) lhs == null)
				return false;
			
			// Same fields as Equals listed in a different order; order does not affect the result.
			if (lhs.replyMessageIndicator == rhs.replyMessageIndicator &&
				lhs.headerDisplay == rhs.headerDisplay &&
				lhs.sortBy == rhs.sortBy &&
				lhs.messagesPerPage == rhs.messagesPerPage &&
				lhs.embedReplies == rhs.embedReplies &&
				lhs.saveCopyAsSent == rhs.saveCopyAsSent &&
				lhs.signature == rhs.signature && 
				lhs.popupNewMessage == rhs.popupNewMessage &&
                lhs.requestReceipts == rhs.requestReceipts &&
				lhs.autoTrustRecipients == rhs.autoTrustRecipients &&
				lhs.enableDomainKeySigning == rhs.enableDomainKeySigning &&
				lhs.maxSize == rhs.maxSize &&
				lhs.textEncoding == rhs.textEncoding)
					return true;

			return false;
		}

		public static bool operator !=(UserMailSettingsData lhs, UserMailSettingsData rhs)
		{
            // Defined as the negation of == so the two operators cannot disagree.
            return !(lhs ==  rhs);
		}

		#endregion

		/// <summary>
		/// Wraps signatureGuid from the Settings region; it sits outside that region but uses the
		/// same field.
		/// </summary>
		public string SignatureGuid { get { return signatureGuid; } set { signatureGuid = value; } }
		public SignatureMapOption SignatureMapOption { get { return signatureMapOption; } set { signatureMapOption = value; } }
	}
}
