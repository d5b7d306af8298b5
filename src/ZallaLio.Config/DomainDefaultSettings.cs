/*
 * Holds default settings for domains as public fields: priorities, service ports, size and count
 * limits, hourly rate limits, feature switches and delivery options. The ThrottleSettings property
 * gives one combined view of the three hourly limits. It builds that view from the flat fields on
 * first read and caches it. ApplyThrottleSettings copies the cached object back into the flat
 * fields and then clears the cache, so the next read rebuilds the view from the fields. Any change
 * made through ThrottleSettings reaches the flat fields only after ApplyThrottleSettings runs.
 */
using System;
using System.Collections.Generic;
using ZallaLio.Config.Delivery;

namespace ZallaLio.Config
{
	[Serializable]
	public class DomainDefaultSettings
	{
        // Priority Defaults
		public bool MailingListPriorityEnabled = false;
		public int MailingListPriority = 5;

		public bool SizeThresholdEnabled = false;
		public int SizeThreshold = 2;
		public int SizeThresholdPriority = 5;

		public bool AutoResponderPriorityEnabled = false;
		public int AutoResponderPriority = 5;

		public bool BouncePriorityEnabled = false;
		public int BouncePriority = 5;

		public bool EmailReportPriorityEnabled = false;
		public int EmailReportPriority = 5;

		public bool EventEmailPriorityEnabled = false;
		public int EventEmailPriority = 5;

		public bool CustomRetry1PriorityEnabled = false;
		public int CustomRetry1Priority = 5;
		public int CustomRetry1Number = 2;

		public bool CustomRetry2PriorityEnabled = false;
		public int CustomRetry2Priority = 5;
		public int CustomRetry2Number = 3;

        // Other Svc Settings
		public bool BypassForwardBlackList = false;
		public bool BypassGreyListing = false;
		public bool SmtpAuthenticationRequired = false;
		public bool AllowUnlimitedAutoResponders = true;
		
		public int ImapPort = 143;
        public int SmtpPort = 25;
        public bool AltSmtpPortEnabled = true;
        public int AltSmtpPort = 8889;

		public int PopPort = 110;
		
		// Default Max Settings
		public int MaxRecipients = 200;
		public int MaxMessageSize = 10000;
		public int MaxMailboxSize = 102400;
		public int MaxUsers = 100;
		public int MaxLists = 0;
		public int MaxDomainSize = 512000;
		public int MaxDomainAliases = 2;
		public int MaxAliases = 1000;
        public int MaxPopRetrievalAccounts = 10;
        public int MaxImapRetrievalAccounts = 10;

        // Rate limit stuff
		public bool MaxMessagesPerHourEnabled = false;
		/// <summary>
		/// One of the three hourly limits that the ThrottleSettings getter reads; the bandwidth
		/// pair and the bounce pair below are the other two. Each value keeps its number even while
		/// its Enabled flag is false.
		/// </summary>
		public int MaxMessagesPerHour = 5000;

		public bool MaxSmtpOutBandwidthPerHourEnabled = false;
		public int MaxSmtpOutBandwidthPerHour = 100;

		public bool MaxBouncesReceivedPerHourEnabled = false;
		public int MaxBouncesReceivedPerHour = 1000;
		
        // Priorities
        public bool MessagePriorityEnabled = false;
		public int MessagePriority = 5;

		// Default Capabilities Array
		public bool ShowSpamMenu = true;
		public bool ShowCalendar = true;
		public bool ShowContacts = true;
		public bool ShowNotes = true;
		public bool SyncML = true;
		public bool ShowTasks = true;
		public bool ShowContentFilteringMenu = true;
		public bool ShowUserReports = true;
		public bool ShowDomainReports = true;
		public bool ShowDomainAliasMenu = true;
		public int MaxIMUsers = 0;
		public bool ShowListMenu = false;
		public bool ShowIMMenu = false;
		public bool SharedCal = true;
		public bool SharedContact = true;
		public bool SharedFolder = true;
		public bool SharedTasks = true;
		public bool SharedGAL = true;
		public bool SharedNotes = true;
		
		public bool EnablePopRetrieval = false;
		public bool EnableImapRetrieval = false;
		public bool EnableEmailReports = true;

		public bool EnableMailSigning = true;
		public bool EnableDomainUserServiceControl = true;
		
		// Which Notification Events (if any) should be disabled.
		public List<int> RestrictedEvents = new List<int>();

        public CatchAllRestrictionLevel defaultCaRestrictionLevel = CatchAllRestrictionLevel.Disabled;
        public RelayForwardSpamType defaultSpamForwardOption = RelayForwardSpamType.Medium;
        public RelayForwardSpamType defaultSpamRelayOption = RelayForwardSpamType.Low;

		// Carried for the newer web pages; the mail store does not apply them to new domains yet.
		public global::ZallaLio.Config.Delivery.SettingsOptionType defaultTlsOption = global::ZallaLio.Config.Delivery.SettingsOptionType.ServerDefault;
		public global::ZallaLio.Config.Delivery.SettingsOptionType defaultSrsOption = global::ZallaLio.Config.Delivery.SettingsOptionType.ServerDefault;
		public bool AllowSkinSettingForUsers = true;
		public bool EnableDisposableAddresses = false;
		public bool AllowDomainToOverrideMaximumMessageSize = false;
		public bool CustomLoginDisplay = false;
		public bool DeliverLocallyForExternalDomain = false;
		public bool DeliverPostmasterToDomainAdmin = false;
		public global::ZallaLio.Common.Config.Delivery.DomainLocationType DomainLocation = global::ZallaLio.Common.Config.Delivery.DomainLocationType.Local;
		public bool EnableActiveSyncAccountManagement = false;
		public bool EnableDomainHistory = false;
		public bool EnableEWS = false;
		public bool EnableFileStorage = false;
		public bool EnableGoogleDriveIntegration = false;
		public bool EnableRemoteWipe = false;
		public bool EnableSmtpAccounts = true;
		public bool EnableXmpp = false;
		public bool ExcludeIPFromReceivedLine = false;
		public int MailingListMaxMessageSize = 0;
		public int MaxActiveSyncAccounts = 0;
		public int defaultCalendarAutoCleanMonths = 0;

		/// <summary>
		/// The hourly limits as one object, made from the MaxMessagesPerHour, MaxSmtpOutBandwidthPerHour
		/// and MaxBouncesReceivedPerHour fields when first read; the service writes a changed one
		/// back to those fields (ApplyThrottleSettings) before saving.
		/// </summary>
		public global::ZallaLio.Config.Throttling.ThrottleSettings ThrottleSettings
		{
			get
			{
				// The object is built only when none is cached. After that, later edits to the
				// flat fields do not show here until ApplyThrottleSettings clears the cache or the
				// setter replaces the object.
				if (throttleSettings == null)
				{
					throttleSettings = new global::ZallaLio.Config.Throttling.ThrottleSettings();
					throttleSettings.messagesPerHour = MaxMessagesPerHour;
					// Each Enabled flag maps to Delay when true and to Disabled when false, and
					// the limit is copied either way. For example, with the defaults (false, 5000)
					// the result is messagesPerHour 5000 with action Disabled.
					throttleSettings.messagesAction = MaxMessagesPerHourEnabled ? global::ZallaLio.Config.Throttling.ThrottlingActions.Delay : global::ZallaLio.Config.Throttling.ThrottlingActions.Disabled;
					throttleSettings.bandwidthPerHour = MaxSmtpOutBandwidthPerHour;
					throttleSettings.bandwidthAction = MaxSmtpOutBandwidthPerHourEnabled ? global::ZallaLio.Config.Throttling.ThrottlingActions.Delay : global::ZallaLio.Config.Throttling.ThrottlingActions.Disabled;
					throttleSettings.bouncesPerHour = MaxBouncesReceivedPerHour;
					throttleSettings.bouncesAction = MaxBouncesReceivedPerHourEnabled ? global::ZallaLio.Config.Throttling.ThrottlingActions.Delay : global::ZallaLio.Config.Throttling.ThrottlingActions.Disabled;
				}
				return throttleSettings;
			}
			// Assigning null makes the next read rebuild from the flat fields. Assigning an object
			// means ApplyThrottleSettings will copy that object's values.
			set { throttleSettings = value; }
		}

		/// <summary>
		/// Cache behind the ThrottleSettings property; null means the flat fields are the only
		/// source.
		/// </summary>
		private global::ZallaLio.Config.Throttling.ThrottleSettings throttleSettings;

		/// <summary>
		/// Writes a ThrottleSettings that was read (and maybe changed) back to the flat fields the
		/// settings file keeps.
		/// </summary>
		internal void ApplyThrottleSettings()
		{
			// With nothing cached there is nothing to write back, so the flat fields are left
			// unchanged.
			if (throttleSettings == null)
				return;
			MaxMessagesPerHour = throttleSettings.messagesPerHour;
			// The flat fields keep only on or off, as decided by IsOn, not which action was
			// chosen. When the fields are read again, any enabled limit comes back as Delay.
			MaxMessagesPerHourEnabled = global::ZallaLio.Config.Throttling.ThrottleSettings.IsOn(throttleSettings.messagesAction);
			MaxSmtpOutBandwidthPerHour = throttleSettings.bandwidthPerHour;
			MaxSmtpOutBandwidthPerHourEnabled = global::ZallaLio.Config.Throttling.ThrottleSettings.IsOn(throttleSettings.bandwidthAction);
			MaxBouncesReceivedPerHour = throttleSettings.bouncesPerHour;
			MaxBouncesReceivedPerHourEnabled = global::ZallaLio.Config.Throttling.ThrottleSettings.IsOn(throttleSettings.bouncesAction);
			// Clearing the cache makes the next ThrottleSettings read rebuild from the fields just
			// written. A second call does nothing until the property is read or set again.
			throttleSettings = null;
		}

	}
}
