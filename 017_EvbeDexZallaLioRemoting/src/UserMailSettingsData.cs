using System;
using ZallaLio.Config;
using ZallaLio.Config.AutoClean;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.GridColumn;
using ZallaLio.Config.Reporting;
using ZallaLio.Config.Security;
using ZallaLio.Config.Signatures;
using EvbeDex.Events;
using DeleteOptionType = ZallaLio.RemoteInterface.DataClasses.DeleteOptionType;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable]
	public class UserMailSettingsData
	{
		/// <summary>
		/// A single shared instance. Its fields are public, so anything written through Empty is
		/// seen by every other caller that uses it.
		/// </summary>
		public static UserMailSettingsData Empty = new UserMailSettingsData();

		#region Mail Setup
		public bool autoCleanOverrideActive = false;
		/// <summary>
		/// A new instance starts with empty arrays and lists rather than null, so its collections
		/// can be enumerated without a null check.
		/// </summary>
		public AutoCleanSetting[] autoCleanUserSettings = new AutoCleanSetting[0];
		public bool blockImages = false;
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
		public DeleteOptionType deleteOption = DeleteOptionType.None;
		public bool maxMessagesSentPerHourEnabled = false;
		public bool maxSmtpOutBandwidthPerHourEnabled = false;
		public bool spamCheckOverrideActive = false;
		#endregion

		#region Columns
		public System.Collections.Generic.List<GridColumnConfig> contactColumns = new System.Collections.Generic.List<GridColumnConfig>();
		public System.Collections.Generic.List<GridColumnConfig> calendarColumns = new System.Collections.Generic.List<GridColumnConfig>();
		public System.Collections.Generic.List<GridColumnConfig> taskColumns = new System.Collections.Generic.List<GridColumnConfig>();
		#endregion

		#region GUI options
		public bool syncPanels = true;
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
		/// 1000 * 60 * 2 = 120000, which is two minutes when the unit is milliseconds.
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
		public int textEncoding = 28591;
		public string signatureGuid = "";
		public SignatureMapOption signatureMapOption = SignatureMapOption.MapWhoCanSend;
		public string plusAddressingFolder = "";
		// Older settings the web services read and set; the store keeps them under the same names.
		public bool allowForeignCharacterSets = false;
		public bool autoPurgeOnDelete = false;
		public int composeRows = 20;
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
		/// The same default service set that UserData.permissions starts with.
		/// </summary>
		public UserServicePermissions serviceLevelMap = UserServicePermissions.All |
														UserServicePermissions.ActiveSync;
		public int maxSize = 100;
		public int maxMessagesSentPerHour = 1000;
		public int maxSmtpOutBandwidthPerHour = 100;

		public ContactData UserContactInfo = new ContactData();

		/// <summary>
		/// Each spam level gets its own action object, so changing one level's action leaves the
		/// others untouched.
		/// </summary>
		public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2("None", "");
		public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2("None", "");
		public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2("None", "");

		public string[] whitelistAddresses = new string[0];
		public string[] whitelistDomains = new string[0];
		public UserGroup[] UserGroups = new UserGroup[0];
		#endregion

		/// <summary>
		/// Returns the formatted string for message sorting (Example:  "ARRIVAL desc")
		/// </summary>
		public string GetMessageSortString()
		{
			// The defaults give "INTERNALDATE desc". Ascending order appends nothing, so the
			// result is then sortBy alone.
			return sortBy + (sortDescending ? " desc" : "");
		}

		#region virtual equals and GetHashCode overrides

		public override bool Equals(object obj)
		{
            UserMailSettingsData data;

            data = obj as UserMailSettingsData;
			// This goes through the overloaded == operator. Its reference checks return true here
			// only when data is null, so no field is read on a null.
			if (data == (UserMailSettingsData) null)
				return false;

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
		/// The hash uses every field Equals compares except maxSize, so equal objects always hash
		/// alike. A field added here must also be compared in Equals and in ==.
		/// </summary>
		public override int GetHashCode()
		{
			// Ints and bools are appended as text with no separators. The defaults give
			// ">BASICINTERNALDATE20TrueTrueTrueFalse...". Different field values can therefore
			// produce the same string, which only costs hash spread.
			string tempHashString = replyMessageIndicator + headerDisplay + sortBy + 
									signature + messagesPerPage + embedReplies + 
									saveCopyAsSent  + popupNewMessage  + requestReceipts + 
                                    autoTrustRecipients + textEncoding + enableDomainKeySigning;

			return tempHashString.GetHashCode();
		}

		public static bool operator ==(UserMailSettingsData lhs, UserMailSettingsData rhs)
		{
			// The same reference, including both sides null, counts as equal without reading any
			// field.
			if ((object) rhs == (object) lhs)
				return true;

			if ((object) rhs == null || (object) lhs == null)
				return false;
			
			// Keep this field list the same as the one in Equals so that Equals and == always give
			// the same answer.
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
            return !(lhs ==  rhs);
		}

		#endregion
	}
}
