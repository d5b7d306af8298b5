/*
 * Moves new-user defaults between three shapes of settings. GetSystemNewUserDefaults makes one
 * remote fetch of the global mail settings and builds a UserSettings from their
 * userDefaultSettings. CopyDefaultUserSettings takes a UserSettings and writes it, in place, onto
 * a mailbox's UserMailSettingsData and MailboxForwardList. The two methods share no state, so a
 * caller can feed the first one's result to the second. The two methods read and write different
 * sets of fields, so some defaults are fetched but never copied, and some are copied but never
 * fetched.
 */
using RenbeRix.HelperClasses;
using ZallaLio.Config;
using EvbeDex.ZallaLio.Remoting;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Copies new-user defaults onto mailbox settings and reads system-wide defaults from the
	/// global mail settings.
	/// </summary>
	public class UserSettingsHelper
	{
		/// <summary>
		/// Both targets are changed in place; only the fields listed here are copied, so fields not
		/// named keep their current values.
		/// </summary>
		public static void CopyDefaultUserSettings(UserMailSettingsData settings, MailboxForwardList mfl, UserSettings DefaultSettings)
		{
			// Semicolons and commas both split addresses: "a@x;b@x" gives two entries. An empty
			// forwarding address gives one empty entry, not an empty array.
			mfl.ForwardList = DefaultSettings.forwardingAddress.Replace(';', ',').Split(',');
			// DeleteOnForward is copied apart from the address list, so it is set even when the
			// forwarding address is empty and the list holds one empty entry.
			mfl.DeleteOnForward = DefaultSettings.deleteMailOnForward;

			// GetSystemNewUserDefaults never fills showSUSC, enableAnimations or enableToasts.
			// When the defaults come from that method, these three take whatever values a new
			// UserSettings starts with.
			settings.showSUSC = DefaultSettings.showSUSC;
			settings.autoPopupReminders = DefaultSettings.autoPopupReminders;
			settings.autoRespondOnDirectMailOnly = DefaultSettings.autoRespondOnDirectMailOnly;
			settings.autoSaveDraftTime = DefaultSettings.autoSaveDraftTime;
			settings.blockImages = DefaultSettings.blockImages;
			settings.composeFont = DefaultSettings.composeFont;
			settings.composeFontSize = DefaultSettings.composeFontSize;
			settings.composeMethod = DefaultSettings.composeMethod;
			// The source property is DeleteOption while the target is deleteOption. A rename on
			// either type must keep this pairing.
			settings.deleteOption = DefaultSettings.DeleteOption;
			settings.dictionaryLanguage = DefaultSettings.dictionaryLanguage;
			settings.disableGreylisting = DefaultSettings.disableGreylisting;
			settings.disableReminders = DefaultSettings.disableReminders;
			settings.embedReplies = DefaultSettings.embedReplies;
			settings.enableAnimations = DefaultSettings.enableAnimations;
			settings.enableToasts = DefaultSettings.enableToasts;
			settings.enableDomainKeySigning = DefaultSettings.enableDomainKeySigning;
			settings.enableSounds = DefaultSettings.enableSounds;
			settings.forwardAs = DefaultSettings.forwardAs;
			settings.headerDisplay = DefaultSettings.headerDisplay;
			// The MailboxSize default feeds maxSize, and serviceAccessMap feeds serviceLevelMap
			// below; the names differ between the two types.
			settings.maxSize = DefaultSettings.MailboxSize;
			// ThrottleSettings is assigned as a whole rather than field by field, so the mailbox
			// takes the defaults' throttling settings in one step.
			settings.ThrottleSettings = DefaultSettings.ThrottleSettings;
			settings.previewAutoPreview = DefaultSettings.previewAutoPreview;
			settings.previewAutoMarkAsRead = DefaultSettings.previewAutoMarkAsRead;
			settings.previewUsePreview = DefaultSettings.previewUsePreview;
			settings.previewOnRight = DefaultSettings.previewOnRight;
			settings.replyMessageIndicator = DefaultSettings.replyMessageIndicator;
			settings.requestReceipts = DefaultSettings.requestReceipts;
			settings.autoTrustRecipients = DefaultSettings.autoTrustRecipients;
			settings.saveCopyAsSent = DefaultSettings.saveCopyAsSent;
			// serviceLevelMap is replaced as a whole, so any service access the mailbox had before
			// is not merged with the default map.
			settings.serviceLevelMap = DefaultSettings.serviceAccessMap;
			settings.sortBy = DefaultSettings.sortBy;
			settings.sortDescending = DefaultSettings.sortDescending;
			settings.startupPage = DefaultSettings.startupPage;
			settings.textEncoding = DefaultSettings.textEncoding;
			// timeZoneIndex is copied as the same index value with no conversion, so both types
			// must index time zones the same way.
			settings.timeZoneIndex = DefaultSettings.timeZoneIndex;
			settings.viewMessagesAs = DefaultSettings.viewMessagesAs;
		}

		/// <summary>
		/// Builds a UserSettings from the global defaults fetched for USER; each call makes one
		/// remote fetch.
		/// </summary>
		public static UserSettings GetSystemNewUserDefaults(ZallaLio.RemoteInterface.DataClasses.UserData USER)
		{
			// gs is read many times below but fetched only once. If the fetch returned null, or
			// its userDefaultSettings were null, the first property read would throw a
			// NullReferenceException.
			GlobalMailSettingsData gs = RemoteWrapper.GetGlobalMailSettings(USER);
			// Several source names differ from their targets: PlusAddressingEnable feeds
			// plusAddressingEnabled, and UserEnablePopRetrieval and UserEnableImapRetrieval feed
			// enablePopRetrieval and enableImapRetrieval. CopyDefaultUserSettings does not carry
			// AuthType, HideFromLdap, lockPassword, the plus addressing fields, syncPanels,
			// WindowsDomainName or the POP and IMAP flags onto a mailbox.
			return new UserSettings
			{
				AuthType = gs.userDefaultSettings.AuthType,
				autoPopupReminders = gs.userDefaultSettings.AutoPopupReminders,
				autoSaveDraftTime = gs.userDefaultSettings.AutoSaveDraftTime,
				blockImages = gs.userDefaultSettings.BlockImages,
				composeFont = gs.userDefaultSettings.ComposeFont,
				composeFontSize = gs.userDefaultSettings.ComposeFontSize,
				composeMethod = gs.userDefaultSettings.ComposeMethod,
				deleteMailOnForward = gs.userDefaultSettings.DeleteMailOnForward,
				DeleteOption = gs.userDefaultSettings.DeleteOption,
				dictionaryLanguage = gs.userDefaultSettings.DictionaryLanguage,
				disableGreylisting = gs.userDefaultSettings.DisableGreylisting,
				disableReminders = gs.userDefaultSettings.DisableReminders,
				embedReplies = gs.userDefaultSettings.EmbedReplies,
				enableDomainKeySigning = gs.userDefaultSettings.EnableDomainKeySigning,
				enablePopRetrieval = gs.userDefaultSettings.UserEnablePopRetrieval,
				enableImapRetrieval = gs.userDefaultSettings.UserEnableImapRetrieval,
				enableSounds = gs.userDefaultSettings.EnableSounds,
				forwardAs = gs.userDefaultSettings.ForwardAs,
				forwardingAddress = gs.userDefaultSettings.ForwardingAddress,
				headerDisplay = gs.userDefaultSettings.HeaderDisplay,
				HideFromLdap = gs.userDefaultSettings.HideFromLdap,
				lockPassword = gs.userDefaultSettings.LockPassword,
				MailboxSize = gs.userDefaultSettings.MailboxSize,
				ThrottleSettings = gs.userDefaultSettings.ThrottleSettings,
				plusAddressingEnabled = gs.userDefaultSettings.PlusAddressingEnable,
				plusAddressingFolder = gs.userDefaultSettings.PlusAddressingFolder,
				previewAutoPreview = gs.userDefaultSettings.PreviewAutoPreview,
				previewAutoMarkAsRead = gs.userDefaultSettings.PreviewAutoMarkAsRead,
				previewUsePreview = gs.userDefaultSettings.PreviewUsePreview,
				previewOnRight = gs.userDefaultSettings.PreviewOnRight,
				replyMessageIndicator = gs.userDefaultSettings.ReplyMessageIndicator,
				requestReceipts = gs.userDefaultSettings.RequestReceipts,
				autoTrustRecipients = gs.userDefaultSettings.AutoTrustRecipients,
				saveCopyAsSent = gs.userDefaultSettings.SaveCopyAsSent,
				sortBy = gs.userDefaultSettings.SortBy,
				sortDescending = gs.userDefaultSettings.SortDescending,
				startupPage = gs.userDefaultSettings.StartupPage,
				syncPanels = gs.userDefaultSettings.SyncPanels,
				textEncoding = gs.userDefaultSettings.TextEncoding,
				timeZoneIndex = gs.userDefaultSettings.TimeZoneIndex,
				viewMessagesAs = gs.userDefaultSettings.ViewMessagesAs,
				WindowsDomainName = gs.userDefaultSettings.WindowsDomainName,
				serviceAccessMap = gs.userDefaultSettings.ServiceAccessMap
			};
		}
	}
}
