/*
 * Gives code a named, compile-time-checked way to fetch display text, so callers write
 * GlobalStrings.DomainInfo instead of passing raw key strings around. Every property in this part
 * of the class has only a getter, and that getter makes one call to
 * EvbeDex.Common.ResourceManager.GetGlobalResourceString. The key it passes is the property's own
 * name with an @ in front. Nothing is cached and no field is kept, so each read performs a new
 * lookup and returns whatever that call yields at that moment. No call order is required; any
 * property can be read at any time, on its own.
 */
namespace RenbeRix.HelperClasses {
    /// <summary>
    ///   Helper class providing strongly typed accessors for string resources.
    /// </summary>
    public static partial class GlobalStrings {
        
        public static string DomainCounterFormatterSingular {
            get {
                // The call is fully qualified, so this file needs no using directive for
                // EvbeDex.Common. Callers that read this property twice make two calls. Any caller
                // that needs the same text many times in a loop can store the result in a local
                // variable first.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainCounterFormatterSingular");
            }
        }

        public static string DomainDoesntExist {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainDoesntExist");
            }
        }

        public static string DomainEventAttachments {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainEventAttachments");
            }
        }

        public static string DomainExternalHostAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainExternalHostAddress");
            }
        }

        public static string DomainForward {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainForward");
            }
        }

        public static string DomainInfo {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainInfo");
            }
        }

        public static string DomainKeys {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainKeys");
            }
        }

        /// <summary>
        /// DomainLocation and the three DomainLocation... members after it each look up their own
        /// key. Reading DomainLocation does not fetch or combine the longer entries; each one needs
        /// its own accessor call.
        /// </summary>
        public static string DomainLocation {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainLocation");
            }
        }

        public static string DomainLocationExternalHostAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainLocationExternalHostAddress");
            }
        }

        public static string DomainLocationExternalMXRecord {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainLocationExternalMXRecord");
            }
        }

        public static string DomainLocationLocal {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainLocationLocal");
            }
        }

        public static string DomainName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainName");
            }
        }

        public static string DomainPath {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainPath");
            }
        }

        public static string DomainReports {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainReports");
            }
        }

        public static string DomainResource {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainResource");
            }
        }

        public static string DomainResources {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainResources");
            }
        }

        /// <summary>
        /// Members are ordered alphabetically with case ignored. That is why Domains sits after
        /// DomainResources: domainresources comes before domains, which comes before
        /// domainspamoptions. Keeping new accessors in that order makes duplicates easy to spot,
        /// because a second property with the same name would not compile.
        /// </summary>
        public static string Domains {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Domains");
            }
        }

        public static string DomainSpamOptions {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainSpamOptions");
            }
        }

        /// <summary>
        /// Done comes before DoNotNotify because, with case ignored, d-o-n-e sorts before d-o-n-o.
        /// DontShowAgain comes next, since t sorts after o at the fourth letter.
        /// </summary>
        public static string Done {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Done");
            }
        }

        public static string DoNotNotify {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DoNotNotify");
            }
        }

        public static string DontShowAgain {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DontShowAgain");
            }
        }

        public static string Down {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Down");
            }
        }

        public static string Download {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Download");
            }
        }

        public static string DownloadLink {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DownloadLink");
            }
        }

        public static string DownloadToFolder {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DownloadToFolder");
            }
        }

        public static string DownloadVCard {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DownloadVCard");
            }
        }

        public static string Drafts {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Drafts");
            }
        }

        public static string DragDropMultipleItems {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DragDropMultipleItems");
            }
        }

        /// <summary>
        /// Although the name suggests a format pattern, this getter only returns the looked-up
        /// text; it formats nothing. Any placeholder filling happens at the call site with whatever
        /// the text contains.
        /// </summary>
        public static string DriveStatisticsFormatter {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DriveStatisticsFormatter");
            }
        }

        public static string Dropbox {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Dropbox");
            }
        }

        public static string DropboxAccess {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DropboxAccess");
            }
        }

        public static string DropOrClickToUpload {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DropOrClickToUpload");
            }
        }

        public static string Due {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Due");
            }
        }

        public static string DueDate {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DueDate");
            }
        }

        public static string Duration {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Duration");
            }
        }

        public static string EAS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EAS");
            }
        }

        public static string Edit {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Edit");
            }
        }

        public static string EditContact {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EditContact");
            }
        }

        /// <summary>
        /// EditErrorText and EditNoSelectionErrorText, the next member, are distinct keys.
        /// Selecting one by name is the only thing that decides which message a caller shows.
        /// </summary>
        public static string EditErrorText {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EditErrorText");
            }
        }

        public static string EditNoSelectionErrorText {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EditNoSelectionErrorText");
            }
        }

        /// <summary>
        /// Email, EmailAddress, EmailAddresses and EmailAddressInUse each map to their own key.
        /// With case ignored, EmailAddresses sorts before EmailAddressInUse because e comes before
        /// i after the shared emailaddress prefix.
        /// </summary>
        public static string Email {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Email");
            }
        }

        public static string EmailAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailAddress");
            }
        }

        public static string EmailAddresses {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailAddresses");
            }
        }

        public static string EmailAddressInUse {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailAddressInUse");
            }
        }

        public static string EmailCommand {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailCommand");
            }
        }

        public static string EmailFormat {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailFormat");
            }
        }

        public static string EmailHarvesting {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailHarvesting");
            }
        }

        public static string EmailList {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailList");
            }
        }

        public static string EmailNotification {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailNotification");
            }
        }

        public static string EmailOrDomain {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailOrDomain");
            }
        }

        public static string EmailReminderBody {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailReminderBody");
            }
        }

        /// <summary>
        /// EmailReport and EmailReports differ by one letter and map to two keys, following the
        /// same singular and plural split as DomainResource and DomainResources.
        /// </summary>
        public static string EmailReport {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailReport");
            }
        }

        public static string EmailReports {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailReports");
            }
        }

        public static string EmailRequired {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EmailRequired");
            }
        }

        public static string Empty {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Empty");
            }
        }

        /// <summary>
        /// Enable heads a long run of Enable... members. Each is a separate lookup, and no member
        /// builds its key from this one.
        /// </summary>
        public static string Enable {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Enable");
            }
        }

        public static string EnableActiveSyncManagement {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableActiveSyncManagement");
            }
        }

        public static string EnableAPOPAuthentication {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableAPOPAuthentication");
            }
        }

        public static string EnableAuthentication {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableAuthentication");
            }
        }

        /// <summary>
        /// EnableAuthHeader sorts after EnableAuthentication because the two names first differ at
        /// the fifth letter after Enable, where e comes before h.
        /// </summary>
        public static string EnableAuthHeader {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableAuthHeader");
            }
        }

        public static string EnableAutoClean {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableAutoClean");
            }
        }

        public static string EnableCharts {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableCharts");
            }
        }

        public static string EnableClamAV {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableClamAV");
            }
        }

        /// <summary>
        /// Enabled sits between EnableClamAV and EnableDnsCache, which confirms that the ordering
        /// ignores case. Compared in lower case, enableclamav comes before enabled, which is a
        /// prefix of enablednscache.
        /// </summary>
        public static string Enabled {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Enabled");
            }
        }

        public static string EnableDnsCache {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableDnsCache");
            }
        }

        public static string EnableDomainHistory {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableDomainHistory");
            }
        }

        /// <summary>
        /// This is the longest key in the file. The literal has to repeat all of
        /// EnableDomainsToOverrideMailingListMessageSize after the @, and a slip anywhere in it
        /// would request an unrelated key while still compiling.
        /// </summary>
        public static string EnableDomainsToOverrideMailingListMessageSize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableDomainsToOverrideMailingListMessageSize");
            }
        }

        public static string EnableDomainUserServiceControl {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableDomainUserServiceControl");
            }
        }

        public static string EnableDontShowAgain {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableDontShowAgain");
            }
        }

        public static string EnableEmail {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableEmail");
            }
        }

        public static string EnableEvent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableEvent");
            }
        }

        /// <summary>
        /// EnableEWS sorts after EnableEvent because, after enablee, v comes before w. Capital
        /// letters do not change the position.
        /// </summary>
        public static string EnableEWS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableEWS");
            }
        }

        public static string EnableGreylisting {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableGreylisting");
            }
        }

        public static string EnableInXmpp {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableInXmpp");
            }
        }

        public static string EnableIPRestrictions {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableIPRestrictions");
            }
        }

        public static string EnableLoginPageHTML {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableLoginPageHTML");
            }
        }

        public static string EnableMailboxWatchLogging {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableMailboxWatchLogging");
            }
        }

        public static string EnablePasswordRetrieval {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnablePasswordRetrieval");
            }
        }

        public static string EnableRemoteBounces {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableRemoteBounces");
            }
        }

        public static string EnableRemoteWipe {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableRemoteWipe");
            }
        }

        public static string EnableSpamFiltering {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableSpamFiltering");
            }
        }

        /// <summary>
        /// EnableSpamFiltering comes before EnableSRS because, with case ignored, p comes before r
        /// right after enables.
        /// </summary>
        public static string EnableSRS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableSRS");
            }
        }

        public static string EnableTLS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableTLS");
            }
        }

        /// <summary>
        /// EnableTLS and EnableTLSIfAvailable are separate keys. The longer name sorts second
        /// because the shorter one is its prefix.
        /// </summary>
        public static string EnableTLSIfAvailable {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableTLSIfAvailable");
            }
        }

        public static string EnableUser {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableUser");
            }
        }

        public static string EnableUserPersonalizeOverride {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnableUserPersonalizeOverride");
            }
        }

        public static string Encryption {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Encryption");
            }
        }

        /// <summary>
        /// End and the End... members after it form one group. Each getter passes only its own full
        /// name, so End never stands in for EndDate, EndTime or the others.
        /// </summary>
        public static string End {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@End");
            }
        }

        public static string EndAfter {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EndAfter");
            }
        }

        public static string EndBy {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EndBy");
            }
        }

        public static string EndDate {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EndDate");
            }
        }

        public static string EndSession {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EndSession");
            }
        }

        public static string EndTime {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EndTime");
            }
        }

        public static string EndTimeDuration {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EndTimeDuration");
            }
        }

        public static string Enforcement {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Enforcement");
            }
        }

        /// <summary>
        /// Entered, EnterPasswordToContinue, Enterprise and EnterUserName show the ordering rule
        /// clearly: after the shared enter prefix, the next letters e, p-a, p-r and u decide the
        /// order when case is ignored.
        /// </summary>
        public static string Entered {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Entered");
            }
        }

        public static string EnterPasswordToContinue {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnterPasswordToContinue");
            }
        }

        public static string Enterprise {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Enterprise");
            }
        }

        public static string EnterUserName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EnterUserName");
            }
        }

        public static string Entry {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Entry");
            }
        }

        /// <summary>
        /// Error comes first in its group, then the Error_ members, because an underscore sorts
        /// before any letter once the names are compared in lower case.
        /// </summary>
        public static string Error {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Error");
            }
        }

        public static string Error_ForwardNotAllowed {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Error_ForwardNotAllowed");
            }
        }

        public static string Error_NoUsersOrGroupsSelected {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Error_NoUsersOrGroupsSelected");
            }
        }

        /// <summary>
        /// ErrorDomainNameInvalidChars and ErrorDomainNameReserved, the next member, share a long
        /// prefix but are separate entries. Only the final word decides which one is fetched.
        /// </summary>
        public static string ErrorDomainNameInvalidChars {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorDomainNameInvalidChars");
            }
        }

        public static string ErrorDomainNameReserved {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorDomainNameReserved");
            }
        }

        public static string ErrorDuringConnectionTest {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorDuringConnectionTest");
            }
        }

        public static string ErrorEnterValidIpOrIpRange {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorEnterValidIpOrIpRange");
            }
        }

        public static string ErrorGeneratingReport {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorGeneratingReport");
            }
        }

        public static string ErrorGridSetup {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorGridSetup");
            }
        }

        public static string ErrorInvalidInput {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorInvalidInput");
            }
        }

        public static string ErrorMessageNotFound {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorMessageNotFound");
            }
        }

        public static string ErrorSysAdminMobile {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorSysAdminMobile");
            }
        }

        public static string ErrorUploadingOneOrMoreFiles {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ErrorUploadingOneOrMoreFiles");
            }
        }

        /// <summary>
        /// Event is a single key of its own. The Event_, EventAction_, EventCondition_ and
        /// EventInput_ families after it are plain name prefixes, not a nested lookup, so each
        /// member still passes one flat key.
        /// </summary>
        public static string Event {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event");
            }
        }

        /// <summary>
        /// Event_ members list event kinds from Event_AddonExpiration to Event_VirusFound in
        /// case-insensitive alphabetical order. Inserting a new one in that order keeps the family
        /// contiguous and easy to check against the resource keys.
        /// </summary>
        public static string Event_AddonExpiration {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_AddonExpiration");
            }
        }

        public static string Event_AliasAdded {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_AliasAdded");
            }
        }

        public static string Event_AliasRemoved {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_AliasRemoved");
            }
        }

        public static string Event_CalendarReminder {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_CalendarReminder");
            }
        }

        public static string Event_ClamAVFailure {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_ClamAVFailure");
            }
        }

        public static string Event_DiskSpace {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_DiskSpace");
            }
        }

        public static string Event_DomainAdded {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_DomainAdded");
            }
        }

        public static string Event_DomainRemoved {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_DomainRemoved");
            }
        }

        public static string Event_DomainSize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_DomainSize");
            }
        }

        public static string Event_DomainThrottled {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_DomainThrottled");
            }
        }

        public static string Event_GatewayFailure {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_GatewayFailure");
            }
        }

        public static string Event_IDSRuleTriggered {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_IDSRuleTriggered");
            }
        }

        public static string Event_LicenseExpiration {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_LicenseExpiration");
            }
        }

        public static string Event_ListAdded {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_ListAdded");
            }
        }

        public static string Event_ListRemoved {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_ListRemoved");
            }
        }

        public static string Event_ListSent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_ListSent");
            }
        }

        public static string Event_LocalMessageDelivered {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_LocalMessageDelivered");
            }
        }

        public static string Event_MailboxSize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_MailboxSize");
            }
        }

        public static string Event_MailingListBounceRemoval {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_MailingListBounceRemoval");
            }
        }

        public static string Event_MailingListSubscribe {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_MailingListSubscribe");
            }
        }

        public static string Event_MailingListUnsubscribe {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_MailingListUnsubscribe");
            }
        }

        public static string Event_Memory {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_Memory");
            }
        }

        public static string Event_NewVersion {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_NewVersion");
            }
        }

        public static string Event_OutgoingMessageBlocked {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_OutgoingMessageBlocked");
            }
        }

        public static string Event_RemoteMessageDelivered {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_RemoteMessageDelivered");
            }
        }

        public static string Event_ServiceStarted {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_ServiceStarted");
            }
        }

        /// <summary>
        /// Event_ServiceStarted and Event_ServiceStopped differ only in their final word. Each
        /// request is made independently, so a caller can show one without loading the other.
        /// </summary>
        public static string Event_ServiceStopped {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_ServiceStopped");
            }
        }

        public static string Event_SettingsChanged {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_SettingsChanged");
            }
        }

        public static string Event_SpamAssassinFailure {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_SpamAssassinFailure");
            }
        }

        public static string Event_SystemUptime {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_SystemUptime");
            }
        }

        public static string Event_TaskReminder {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_TaskReminder");
            }
        }

        public static string Event_ThreadUsage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_ThreadUsage");
            }
        }

        public static string Event_UserAdded {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_UserAdded");
            }
        }

        /// <summary>
        /// Event_UserChangedForward and Event_UserChangedPassword sort by the letter after changed,
        /// f before p. Event_UserDeleted and Event_UserThrottled follow in the same order.
        /// </summary>
        public static string Event_UserChangedForward {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_UserChangedForward");
            }
        }

        public static string Event_UserChangedPassword {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_UserChangedPassword");
            }
        }

        public static string Event_UserDeleted {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_UserDeleted");
            }
        }

        public static string Event_UserThrottled {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_UserThrottled");
            }
        }

        public static string Event_VirusFound {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Event_VirusFound");
            }
        }

        /// <summary>
        /// EventAction_ members are another flat family. They sort before
        /// EventAddRecipientVariables because, after eventa, c comes before d.
        /// </summary>
        public static string EventAction_AddATrustedSender {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventAction_AddATrustedSender");
            }
        }

        public static string EventAction_AddRecipient {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventAction_AddRecipient");
            }
        }

        public static string EventAction_Alert {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventAction_Alert");
            }
        }

        public static string EventAction_AlertUser {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventAction_AlertUser");
            }
        }

        public static string EventAction_CommandLine {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventAction_CommandLine");
            }
        }

        public static string EventAction_Debug {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventAction_Debug");
            }
        }

        public static string EventAction_Toast {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventAction_Toast");
            }
        }

        public static string EventAddRecipientVariables {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventAddRecipientVariables");
            }
        }

        public static string EventCategory {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventCategory");
            }
        }

        public static string EventCondition_TimeOfDay {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventCondition_TimeOfDay");
            }
        }

        public static string EventEmails {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventEmails");
            }
        }

        public static string EventGroup {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventGroup");
            }
        }

        /// <summary>
        /// EventGroup and EventGroupDelete are two keys. The longer one follows because the shorter
        /// is its prefix.
        /// </summary>
        public static string EventGroupDelete {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventGroupDelete");
            }
        }

        public static string EventInput_AddonName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_AddonName");
            }
        }

        public static string EventInput_AddressToAdd {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_AddressToAdd");
            }
        }

        public static string EventInput_AlertProfile {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_AlertProfile");
            }
        }

        public static string EventInput_AliasAddresses {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_AliasAddresses");
            }
        }

        public static string EventInput_Arguments {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Arguments");
            }
        }

        public static string EventInput_ClamIP {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_ClamIP");
            }
        }

        public static string EventInput_ClamPort {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_ClamPort");
            }
        }

        public static string EventInput_ConsecutiveFailures {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_ConsecutiveFailures");
            }
        }

        public static string EventInput_DaysLeft {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DaysLeft");
            }
        }

        public static string EventInput_DiskDrive {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DiskDrive");
            }
        }

        /// <summary>
        /// EventInput_DiskSpaceFreeGB, EventInput_DiskSpaceFreePercent, EventInput_DiskSpaceGB,
        /// EventInput_DiskSpaceGBMax and EventInput_DiskSpacePercent are five separate keys. Their
        /// order follows the letter after diskspace, f before g before p.
        /// </summary>
        public static string EventInput_DiskSpaceFreeGB {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DiskSpaceFreeGB");
            }
        }

        public static string EventInput_DiskSpaceFreePercent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DiskSpaceFreePercent");
            }
        }

        public static string EventInput_DiskSpaceGB {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DiskSpaceGB");
            }
        }

        public static string EventInput_DiskSpaceGBMax {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DiskSpaceGBMax");
            }
        }

        public static string EventInput_DiskSpacePercent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DiskSpacePercent");
            }
        }

        public static string EventInput_Domain {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Domain");
            }
        }

        public static string EventInput_DomainCount {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DomainCount");
            }
        }

        public static string EventInput_DomainMax {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DomainMax");
            }
        }

        public static string EventInput_DomainPercent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DomainPercent");
            }
        }

        /// <summary>
        /// EventInput_DomainSizeMax is looked up independently of EventInput_DomainMax above. They
        /// share no key, so each accessor always returns its own entry.
        /// </summary>
        public static string EventInput_DomainSizeMax {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DomainSizeMax");
            }
        }

        public static string EventInput_DomainUsageMB {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DomainUsageMB");
            }
        }

        public static string EventInput_DomainUsagePercent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_DomainUsagePercent");
            }
        }

        public static string EventInput_EmailAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_EmailAddress");
            }
        }

        public static string EventInput_EmailFrom {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_EmailFrom");
            }
        }

        public static string EventInput_EmailShort {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_EmailShort");
            }
        }

        public static string EventInput_EmailSubject {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_EmailSubject");
            }
        }

        public static string EventInput_EmailTo {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_EmailTo");
            }
        }

        /// <summary>
        /// The name and its literal share the spelling EventInput_EventOccured. Both must be kept
        /// exactly as they are for the lookup to find the entry it uses now; changing only one of
        /// them would request a different key.
        /// </summary>
        public static string EventInput_EventOccured {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_EventOccured");
            }
        }

        public static string EventInput_FileName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_FileName");
            }
        }

        public static string EventInput_FileSize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_FileSize");
            }
        }

        public static string EventInput_ForwardingAddresses {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_ForwardingAddresses");
            }
        }

        /// <summary>
        /// EventInput_FromAddress and EventInput_FromDomain, which closes the file, follow
        /// EventInput_ForwardingAddresses because, with case ignored, fo comes before fr.
        /// </summary>
        public static string EventInput_FromAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_FromAddress");
            }
        }

        public static string EventInput_FromDomain {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_FromDomain");
            }
        }
    }
}
