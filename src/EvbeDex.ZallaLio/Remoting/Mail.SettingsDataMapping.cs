using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.Throttling;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The settings the newer web pages read and write beyond the older set: the domain's, carried
    /// between the mail store's DomainSettings and DomainSettingsData, and a user's hourly limits
    /// as one ThrottleSettings over MailSettings' flat fields.
    /// </summary>
    public partial class Mail
    {
        private static void DomainSettingsToData(DomainSettings s, DomainSettingsData d)
        {
            d.defaultSkin = s.defaultSkin;
            d.MainDomainAdmin = s.mainDomainAdmin;
            d.primarySignatureGuid = s.primarySignatureGuid;
            d.domainUrl = s.domainUrl;
            d.allowUnlimitedAutoResponders = s.allowUnlimitedAutoResponders;
            d.allowUsersToOverridePrimarySignature = s.allowUsersToOverridePrimarySignature;
            d.caRestrictionLevel = s.caRestrictionLevel;
            d.domainKeysSettings = new global::ZallaLio.RemoteInterface.DataClasses.DK_DomainInfo();
            d.domainKeysSettings.privateKey = s.domainKeysSettings.privateKey;
            d.domainKeysSettings.publicKey = s.domainKeysSettings.publicKey;
            d.domainKeysSettings.selector = s.domainKeysSettings.selector;
            d.domainKeysSettings.canonicalizationAlgorithm = s.domainKeysSettings.canonicalizationAlgorithm;
            d.domainKeysSettings.dkimCanonicalizationAlgorithm_Body = s.domainKeysSettings.dkimCanonicalizationAlgorithm_Body;
            d.domainKeysSettings.dkimCanonicalizationAlgorithm_Header = s.domainKeysSettings.dkimCanonicalizationAlgorithm_Header;
            d.domainKeysSettings.dkimHashAlgorithm = s.domainKeysSettings.dkimHashAlgorithm;
            d.domainKeysSettings.dkimHeaderFieldOption = s.domainKeysSettings.dkimHeaderFieldOption;
            d.domainKeysSettings.dkimHeaderFields = s.domainKeysSettings.dkimHeaderFields;
            d.enableDkimSigningDomainAdmin = s.enableDkimSigning_DA;
            d.enableDomainUserServiceControl = s.enableDomainUserServiceControl;
            d.enableEmailReports = s.enableEmailReports;
            d.maxPopRetrievalAccounts = s.maxPopRetrievalAccounts;
            d.maxImapRetrievalAccounts = s.maxImapRetrievalAccounts;
            d.showContacts = s.showContacts;
            d.showNotes = s.showNotes;
            d.showTasks = s.showTasks;
            d.spamForwardOption = s.spamForwardOption;
            d.spamRelayOption = s.spamRelayOption;
            d.restrictedEvents = new System.Collections.Generic.List<int>(s.restrictedEvents);
            d.throttleSettings = new ThrottleSettings();
            d.throttleSettings.messagesPerHour = s.maxMessagesPerHour;
            d.throttleSettings.messagesAction = s.maxMessagesPerHourEnabled ? ThrottlingActions.Delay : ThrottlingActions.Disabled;
            d.throttleSettings.bandwidthPerHour = s.maxSmtpOutBandwidthPerHour;
            d.throttleSettings.bandwidthAction = s.maxSmtpOutBandwidthPerHourEnabled ? ThrottlingActions.Delay : ThrottlingActions.Disabled;
            d.throttleSettings.bouncesPerHour = s.maxBouncesReceivedPerHour;
            d.throttleSettings.bouncesAction = s.maxBouncesReceivedPerHourEnabled ? ThrottlingActions.Delay : ThrottlingActions.Disabled;
            d.messagePriority = s.messagePriority;
            d.messagePriorityEnabled = s.messagePriorityEnabled;
            d.messagePriorityAutoResponderPriority = s.messagePriority_AutoResponderPriority;
            d.messagePriorityAutoResponderPriorityEnabled = s.messagePriority_AutoResponderPriorityEnabled;
            d.messagePriorityBouncePriority = s.messagePriority_BouncePriority;
            d.messagePriorityBouncePriorityEnabled = s.messagePriority_BouncePriorityEnabled;
            d.messagePriorityCustomRetry1Number = s.messagePriority_CustomRetry1Number;
            d.messagePriorityCustomRetry1Priority = s.messagePriority_CustomRetry1Priority;
            d.messagePriorityCustomRetry1PriorityEnabled = s.messagePriority_CustomRetry1PriorityEnabled;
            d.messagePriorityCustomRetry2Number = s.messagePriority_CustomRetry2Number;
            d.messagePriorityCustomRetry2Priority = s.messagePriority_CustomRetry2Priority;
            d.messagePriorityCustomRetry2PriorityEnabled = s.messagePriority_CustomRetry2PriorityEnabled;
            d.messagePriorityEmailReportPriority = s.messagePriority_EmailReportPriority;
            d.messagePriorityEmailReportPriorityEnabled = s.messagePriority_EmailReportPriorityEnabled;
            d.messagePriorityEventEmailPriority = s.messagePriority_EventEmailPriority;
            d.messagePriorityEventEmailPriorityEnabled = s.messagePriority_EventEmailPriorityEnabled;
            d.messagePriorityMailingListPriority = s.messagePriority_MailingListPriority;
            d.messagePriorityMailingListPriorityEnabled = s.messagePriority_MailingListPriorityEnabled;
            d.messagePrioritySizeThreshold = s.messagePriority_SizeThreshold;
            d.messagePrioritySizeThresholdEnabled = s.messagePriority_SizeThresholdEnabled;
            d.messagePrioritySizeThresholdPriority = s.messagePriority_SizeThresholdPriority;
            d.publicAvailability = s.publicAvailability;
            d.overrideRedirect = s.overrideRedirect;
            d.redirectOnLogout = s.redirectOnLogout;
            d.disableMailingListDeliveryEnabled = s.DisableMailingListDeliveryEnabled;
            d.disableMailingListDeliveryAfterXBounces = s.DisableMailingListDeliveryAfterXBounces;
            d.mailingListBaseUrlEnabled = s.MailingListBaseUrlEnabled;
            d.mailingListHostHeader = s.MailingListBaseUrl;
            d.footerSettings = s.footerSettings;
        }

        private static void DataToDomainSettings(DomainSettingsData d, DomainSettings s)
        {
            s.defaultSkin = d.defaultSkin;
            s.primarySignatureGuid = d.primarySignatureGuid;
            s.domainUrl = d.domainUrl;
            s.allowUnlimitedAutoResponders = d.allowUnlimitedAutoResponders;
            s.allowUsersToOverridePrimarySignature = d.allowUsersToOverridePrimarySignature;
            s.caRestrictionLevel = d.caRestrictionLevel;
            if (d.domainKeysSettings != null)
            {
                s.domainKeysSettings.privateKey = d.domainKeysSettings.privateKey;
                s.domainKeysSettings.publicKey = d.domainKeysSettings.publicKey;
                s.domainKeysSettings.selector = d.domainKeysSettings.selector;
                s.domainKeysSettings.canonicalizationAlgorithm = d.domainKeysSettings.canonicalizationAlgorithm;
                s.domainKeysSettings.dkimCanonicalizationAlgorithm_Body = d.domainKeysSettings.dkimCanonicalizationAlgorithm_Body;
                s.domainKeysSettings.dkimCanonicalizationAlgorithm_Header = d.domainKeysSettings.dkimCanonicalizationAlgorithm_Header;
                s.domainKeysSettings.dkimHashAlgorithm = d.domainKeysSettings.dkimHashAlgorithm;
                s.domainKeysSettings.dkimHeaderFieldOption = d.domainKeysSettings.dkimHeaderFieldOption;
                s.domainKeysSettings.dkimHeaderFields = d.domainKeysSettings.dkimHeaderFields;
            }
            s.enableDkimSigning_DA = d.enableDkimSigningDomainAdmin;
            s.enableDomainUserServiceControl = d.enableDomainUserServiceControl;
            s.enableEmailReports = d.enableEmailReports;
            s.maxPopRetrievalAccounts = d.maxPopRetrievalAccounts;
            s.maxImapRetrievalAccounts = d.maxImapRetrievalAccounts;
            s.showContacts = d.showContacts;
            s.showNotes = d.showNotes;
            s.showTasks = d.showTasks;
            s.spamForwardOption = d.spamForwardOption;
            s.spamRelayOption = d.spamRelayOption;
            if (d.restrictedEvents != null)
                s.restrictedEvents = new System.Collections.Generic.List<int>(d.restrictedEvents);
            if (d.throttleSettings != null)
            {
                s.maxMessagesPerHour = d.throttleSettings.messagesPerHour;
                s.maxMessagesPerHourEnabled = ThrottleSettings.IsOn(d.throttleSettings.messagesAction);
                s.maxSmtpOutBandwidthPerHour = d.throttleSettings.bandwidthPerHour;
                s.maxSmtpOutBandwidthPerHourEnabled = ThrottleSettings.IsOn(d.throttleSettings.bandwidthAction);
                s.maxBouncesReceivedPerHour = d.throttleSettings.bouncesPerHour;
                s.maxBouncesReceivedPerHourEnabled = ThrottleSettings.IsOn(d.throttleSettings.bouncesAction);
            }
            s.messagePriority = d.messagePriority;
            s.messagePriorityEnabled = d.messagePriorityEnabled;
            s.messagePriority_AutoResponderPriority = d.messagePriorityAutoResponderPriority;
            s.messagePriority_AutoResponderPriorityEnabled = d.messagePriorityAutoResponderPriorityEnabled;
            s.messagePriority_BouncePriority = d.messagePriorityBouncePriority;
            s.messagePriority_BouncePriorityEnabled = d.messagePriorityBouncePriorityEnabled;
            s.messagePriority_CustomRetry1Number = d.messagePriorityCustomRetry1Number;
            s.messagePriority_CustomRetry1Priority = d.messagePriorityCustomRetry1Priority;
            s.messagePriority_CustomRetry1PriorityEnabled = d.messagePriorityCustomRetry1PriorityEnabled;
            s.messagePriority_CustomRetry2Number = d.messagePriorityCustomRetry2Number;
            s.messagePriority_CustomRetry2Priority = d.messagePriorityCustomRetry2Priority;
            s.messagePriority_CustomRetry2PriorityEnabled = d.messagePriorityCustomRetry2PriorityEnabled;
            s.messagePriority_EmailReportPriority = d.messagePriorityEmailReportPriority;
            s.messagePriority_EmailReportPriorityEnabled = d.messagePriorityEmailReportPriorityEnabled;
            s.messagePriority_EventEmailPriority = d.messagePriorityEventEmailPriority;
            s.messagePriority_EventEmailPriorityEnabled = d.messagePriorityEventEmailPriorityEnabled;
            s.messagePriority_MailingListPriority = d.messagePriorityMailingListPriority;
            s.messagePriority_MailingListPriorityEnabled = d.messagePriorityMailingListPriorityEnabled;
            s.messagePriority_SizeThreshold = d.messagePrioritySizeThreshold;
            s.messagePriority_SizeThresholdEnabled = d.messagePrioritySizeThresholdEnabled;
            s.messagePriority_SizeThresholdPriority = d.messagePrioritySizeThresholdPriority;
            s.publicAvailability = d.publicAvailability;
            s.overrideRedirect = d.overrideRedirect;
            s.redirectOnLogout = d.redirectOnLogout;
            s.DisableMailingListDeliveryEnabled = d.disableMailingListDeliveryEnabled;
            s.DisableMailingListDeliveryAfterXBounces = d.disableMailingListDeliveryAfterXBounces;
            s.MailingListBaseUrlEnabled = d.mailingListBaseUrlEnabled;
            s.MailingListBaseUrl = d.mailingListHostHeader ?? string.Empty;
            if (d.footerSettings != null)
                s.footerSettings = d.footerSettings;
        }

        private static void UserThrottleToData(MailSettings s, UserMailSettingsData d)
        {
            d.throttleSettings = new ThrottleSettings();
            d.throttleSettings.messagesPerHour = s.maxMessagesSentPerHour;
            d.throttleSettings.messagesAction = s.maxMessagesSentPerHourEnabled ? ThrottlingActions.Delay : ThrottlingActions.Disabled;
            d.throttleSettings.bandwidthPerHour = s.maxSmtpOutBandwidthPerHour;
            d.throttleSettings.bandwidthAction = s.maxSmtpOutBandwidthPerHourEnabled ? ThrottlingActions.Delay : ThrottlingActions.Disabled;
        }

        /// <summary>
        /// The newer pages change ThrottleSettings, the older ones the flat fields: the
        /// ThrottleSettings to store, when it differs from what the store holds before the save
        /// (read before the flat fields are copied in), else null.
        /// </summary>
        private static ThrottleSettings ChangedUserThrottle(UserMailSettingsData d, MailSettings s)
        {
            ThrottleSettings t = d.throttleSettings;
            if (t == null)
                return null;
            if (t.messagesPerHour == s.maxMessagesSentPerHour && ThrottleSettings.IsOn(t.messagesAction) == s.maxMessagesSentPerHourEnabled
                && t.bandwidthPerHour == s.maxSmtpOutBandwidthPerHour && ThrottleSettings.IsOn(t.bandwidthAction) == s.maxSmtpOutBandwidthPerHourEnabled)
                return null;
            return t;
        }

        private static void ApplyUserThrottle(ThrottleSettings t, MailSettings s)
        {
            if (t == null)
                return;
            s.maxMessagesSentPerHour = t.messagesPerHour;
            s.maxMessagesSentPerHourEnabled = ThrottleSettings.IsOn(t.messagesAction);
            s.maxSmtpOutBandwidthPerHour = t.bandwidthPerHour;
            s.maxSmtpOutBandwidthPerHourEnabled = ThrottleSettings.IsOn(t.bandwidthAction);
        }
    }
}
