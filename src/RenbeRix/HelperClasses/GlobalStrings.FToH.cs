/*
 * Exposes user-interface text as read-only static string properties. Each getter passes one key to
 * EvbeDex.Common.ResourceManager.GetGlobalResourceString and returns the result unchanged. Every
 * key here is the property name with "@" in front, so EventInput_FullName asks for
 * "@EventInput_FullName". The class holds no field or cache, so each read of a property makes a
 * new lookup call, and the properties can be read in any order because none depends on another.
 * The entries are sorted by name with letters compared in lower case, running from
 * EventInput_FullName to ImageFailUpload, which is wider than the F to H range in the file name.
 */
namespace RenbeRix.HelperClasses {
    
    
    public static partial class GlobalStrings {
        
        
        public static string EventInput_FullName {
            // Only a getter is declared, so callers can read this text but never assign it. The
            // same holds for every property in this class, which has no setters and no backing
            // fields.
            get {
                // The call is fully qualified through EvbeDex.Common, so it resolves without a
                // using directive. The key is a string literal rather than being built from the
                // name, so renaming the property leaves the old key in place unless the literal is
                // edited to match.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_FullName");
            }
        }

        /// <summary>
        /// The literal copies the property name with its capitals as written, "GatewayIP" here. The
        /// one-to-one rule between name and key holds only while both spellings are kept identical
        /// by hand.
        /// </summary>
        public static string EventInput_GatewayIP {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_GatewayIP");
            }
        }

        public static string EventInput_IntraDomain {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_IntraDomain");
            }
        }

        /// <summary>
        /// Link and ListName share their first three letters after the prefix. Link comes first
        /// because the fourth letter "k" sorts before "t".
        /// </summary>
        public static string EventInput_Link {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Link");
            }
        }

        /// <summary>
        /// EventInput_ListName, EventInput_Name, EventInput_RuleName, EventInput_ServerName and
        /// EventInput_UserName each pass their own key. The shared "Name" ending gives them no
        /// shared text.
        /// </summary>
        public static string EventInput_ListName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_ListName");
            }
        }

        public static string EventInput_Location {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Location");
            }
        }

        public static string EventInput_MailboxSizeMax {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_MailboxSizeMax");
            }
        }

        public static string EventInput_MailboxUsageMB {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_MailboxUsageMB");
            }
        }

        public static string EventInput_MailboxUsagePercent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_MailboxUsagePercent");
            }
        }

        /// <summary>
        /// MailingListAddress follows the Mailbox entries because "mailb" sorts before "maili" when
        /// case is ignored.
        /// </summary>
        public static string EventInput_MailingListAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_MailingListAddress");
            }
        }

        public static string EventInput_MemoryMB {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_MemoryMB");
            }
        }

        public static string EventInput_MemoryMBMax {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_MemoryMBMax");
            }
        }

        public static string EventInput_MemoryPercent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_MemoryPercent");
            }
        }

        public static string EventInput_Name {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Name");
            }
        }

        public static string EventInput_NumberOfThreads {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_NumberOfThreads");
            }
        }

        public static string EventInput_Owner {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Owner");
            }
        }

        public static string EventInput_PercentComplete {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_PercentComplete");
            }
        }

        public static string EventInput_Priority {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Priority");
            }
        }

        /// <summary>
        /// Process follows Priority because the third letters after the prefix are "i" and "o".
        /// </summary>
        public static string EventInput_Process {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Process");
            }
        }

        public static string EventInput_Recipient {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Recipient");
            }
        }

        public static string EventInput_Rejected {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Rejected");
            }
        }

        public static string EventInput_RuleName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_RuleName");
            }
        }

        public static string EventInput_RuleType {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_RuleType");
            }
        }

        /// <summary>
        /// ServerName sorts before Service because, after "Serv", the letters are "e" against "i".
        /// A new entry with a similar name has to be placed by the same rule to keep the list
        /// ordered.
        /// </summary>
        public static string EventInput_ServerName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_ServerName");
            }
        }

        public static string EventInput_Service {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Service");
            }
        }

        /// <summary>
        /// Like every getter here, SizeInKB returns a string. No unit conversion happens, and the
        /// "KB" is only part of the key literal.
        /// </summary>
        public static string EventInput_SizeInKB {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_SizeInKB");
            }
        }

        public static string EventInput_SpamAssassinIP {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_SpamAssassinIP");
            }
        }

        public static string EventInput_SpamAssassinPort {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_SpamAssassinPort");
            }
        }

        public static string EventInput_SpamLevel {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_SpamLevel");
            }
        }

        public static string EventInput_SpamWeight {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_SpamWeight");
            }
        }

        public static string EventInput_SpoolCount {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_SpoolCount");
            }
        }

        public static string EventInput_Subject {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Subject");
            }
        }

        /// <summary>
        /// SubscribeMethod here and UnsubscribeMethod further down are separate keys. One is not
        /// derived from the other by adding a prefix in code.
        /// </summary>
        public static string EventInput_SubscribeMethod {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_SubscribeMethod");
            }
        }

        public static string EventInput_ThrottleLimitType {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_ThrottleLimitType");
            }
        }

        /// <summary>
        /// TimeOfDay returns resource text only. It reads no clock and formats no time.
        /// </summary>
        public static string EventInput_TimeOfDay {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_TimeOfDay");
            }
        }

        public static string EventInput_ToAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_ToAddress");
            }
        }

        public static string EventInput_ToDomain {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_ToDomain");
            }
        }

        public static string EventInput_UnsubscribeMethod {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_UnsubscribeMethod");
            }
        }

        public static string EventInput_UptimeDays {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_UptimeDays");
            }
        }

        public static string EventInput_UserName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_UserName");
            }
        }

        public static string EventInput_Version {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_Version");
            }
        }

        public static string EventInput_VirusName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventInput_VirusName");
            }
        }

        /// <summary>
        /// EventLoadFailed only returns text. Reading it reports no failure and throws nothing from
        /// this getter itself, so any exception could come only from the lookup call.
        /// </summary>
        public static string EventLoadFailed {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventLoadFailed");
            }
        }

        public static string EventName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventName");
            }
        }

        public static string EventReply {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventReply");
            }
        }

        /// <summary>
        /// EventRestrictions follows EventReply because, after "EventRe", "p" sorts before "s".
        /// </summary>
        public static string EventRestrictions {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventRestrictions");
            }
        }

        /// <summary>
        /// Events comes before EventType because the sixth letter decides the order: "s" in
        /// "events" against "t" in "eventtype".
        /// </summary>
        public static string Events {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Events");
            }
        }

        public static string EventType {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EventType");
            }
        }

        public static string Every {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Every");
            }
        }

        /// <summary>
        /// The ordinal series is scattered by sorting. EveryFourthX sits right after EveryFirstX,
        /// and EverySecondX and EveryThirdX come after EveryoneGroup and EveryLastX.
        /// </summary>
        public static string EveryFirstX {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EveryFirstX");
            }
        }

        public static string EveryFourthX {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EveryFourthX");
            }
        }

        public static string EveryLastX {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EveryLastX");
            }
        }

        /// <summary>
        /// The lowercase "o" in EveryoneGroup still places it between EveryLastX and EverySecondX,
        /// since the compared letters are "l", "o" and "s" once case is ignored.
        /// </summary>
        public static string EveryoneGroup {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EveryoneGroup");
            }
        }

        public static string EverySecondX {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EverySecondX");
            }
        }

        public static string EveryThirdX {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EveryThirdX");
            }
        }

        /// <summary>
        /// EveryWeekday and Everywhere differ only after "Everyw". There "e" sorts before "h", so
        /// the weekday entry comes first.
        /// </summary>
        public static string EveryWeekday {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EveryWeekday");
            }
        }

        public static string Everywhere {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Everywhere");
            }
        }

        /// <summary>
        /// The X in EveryXDays, EveryXMonths and EveryXWeeks is part of each key literal. These
        /// getters put no number in place of it, so any value has to be inserted by the caller.
        /// </summary>
        public static string EveryXDays {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EveryXDays");
            }
        }

        public static string EveryXMonths {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EveryXMonths");
            }
        }

        public static string EveryXWeeks {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EveryXWeeks");
            }
        }

        /// <summary>
        /// EWS sorts after EveryXWeeks because its second letter, "w", follows "v". Its key is the
        /// three capital letters with "@" in front.
        /// </summary>
        public static string EWS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EWS");
            }
        }

        /// <summary>
        /// ExcludeIPFromReceived returns text only. It changes no header handling, because the
        /// getter makes just the lookup call.
        /// </summary>
        public static string ExcludeIPFromReceived {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExcludeIPFromReceived");
            }
        }

        /// <summary>
        /// Expiration and Expires are two keys, sorted by the letters "a" and "e" after "Expir".
        /// Editing the text for one has no effect on the other.
        /// </summary>
        public static string Expiration {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Expiration");
            }
        }

        public static string Expires {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Expires");
            }
        }

        /// <summary>
        /// Export starts a run of seven Export entries. The shorter names are prefixes of the
        /// longer ones, for example ExportCSV inside ExportCSVAll, but every getter passes its full
        /// name as the key.
        /// </summary>
        public static string Export {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Export");
            }
        }

        public static string ExportAll {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExportAll");
            }
        }

        public static string ExportAllVCards {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExportAllVCards");
            }
        }

        public static string ExportCSV {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExportCSV");
            }
        }

        public static string ExportCSVAll {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExportCSVAll");
            }
        }

        /// <summary>
        /// ExportICS and ExportVCard name file formats, but reading them writes no file. They
        /// return only the resource text.
        /// </summary>
        public static string ExportICS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExportICS");
            }
        }

        public static string ExportVCard {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExportVCard");
            }
        }

        /// <summary>
        /// ExtendedAway precedes ExtendTime because, after "Extend", "e" sorts before "t".
        /// </summary>
        public static string ExtendedAway {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExtendedAway");
            }
        }

        public static string ExtendTime {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExtendTime");
            }
        }

        public static string Extension {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Extension");
            }
        }

        /// <summary>
        /// ExtensionBlacklist directly follows Extension because the shorter name is its prefix. A
        /// shorter name sorts before any longer name that begins with it.
        /// </summary>
        public static string ExtensionBlacklist {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ExtensionBlacklist");
            }
        }

        public static string Extra {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Extra");
            }
        }

        /// <summary>
        /// This starts the FailedTo entries, ordered by the word after "To": Complete, Load,
        /// Obtain, Save and Upgrade. The three Save entries are ordered by "d" and "se" against
        /// "sp".
        /// </summary>
        public static string FailedToCompleteOperation {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailedToCompleteOperation");
            }
        }

        public static string FailedToLoad {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailedToLoad");
            }
        }

        public static string FailedToObtain {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailedToObtain");
            }
        }

        public static string FailedToSaveDraft {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailedToSaveDraft");
            }
        }

        public static string FailedToSaveSettings {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailedToSaveSettings");
            }
        }

        public static string FailedToSaveSpamCheck {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailedToSaveSpamCheck");
            }
        }

        public static string FailedToUpgradeUser {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailedToUpgradeUser");
            }
        }

        public static string Failover_CannotDeleteActiveServer {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Failover_CannotDeleteActiveServer");
            }
        }

        public static string FailoverOnPro {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailoverOnPro");
            }
        }

        public static string FailoverServers {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailoverServers");
            }
        }

        /// <summary>
        /// FailuresTillReset and FailWeight follow the Failover entries because the fifth letters
        /// are "o", "u" and "w" in that order.
        /// </summary>
        public static string FailuresTillReset {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailuresTillReset");
            }
        }

        public static string FailWeight {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FailWeight");
            }
        }

        /// <summary>
        /// False is a legal property name because C# keywords are case-sensitive and only lowercase
        /// false is reserved. It is a string, so assigning it where a bool is expected does not
        /// compile.
        /// </summary>
        public static string False {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@False");
            }
        }

        public static string Favicon {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Favicon");
            }
        }

        /// <summary>
        /// Feature and Features are distinct keys. The plural is stored text in its own right and
        /// is not built here by appending "s".
        /// </summary>
        public static string Feature {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Feature");
            }
        }

        public static string Features {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Features");
            }
        }

        public static string FileExists {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileExists");
            }
        }

        /// <summary>
        /// FileIsZeroBytes only returns text. It checks no file size; that test, if any, belongs to
        /// whatever code reads this message.
        /// </summary>
        public static string FileIsZeroBytes {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileIsZeroBytes");
            }
        }

        public static string Filename {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Filename");
            }
        }

        public static string FileNotAllowed {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileNotAllowed");
            }
        }

        public static string FileNotFound {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileNotFound");
            }
        }

        public static string FilePermissionsWarning {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FilePermissionsWarning");
            }
        }

        /// <summary>
        /// FilePermissionsWarning2 has its own key and is not joined to FilePermissionsWarning
        /// here. A caller that needs both texts must read both properties.
        /// </summary>
        public static string FilePermissionsWarning2 {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FilePermissionsWarning2");
            }
        }

        /// <summary>
        /// FileStorage starts a group of FileStorage entries ordered by suffix: DeleteConfirmation,
        /// DiskUsage, ExplanationNoPassword, ExplanationPassword and Warning.
        /// </summary>
        public static string FileStorage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileStorage");
            }
        }

        public static string FileStorageDeleteConfirmation {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileStorageDeleteConfirmation");
            }
        }

        public static string FileStorageDiskUsage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileStorageDiskUsage");
            }
        }

        /// <summary>
        /// The NoPassword and Password explanations are separate keys. Which one is shown is
        /// decided by the caller, because neither getter tests any setting.
        /// </summary>
        public static string FileStorageExplanationNoPassword {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileStorageExplanationNoPassword");
            }
        }

        public static string FileStorageExplanationPassword {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileStorageExplanationPassword");
            }
        }

        public static string FileStorageWarning {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileStorageWarning");
            }
        }

        /// <summary>
        /// FileTooBig and FileTooLarge are two keys whose texts are stored and edited apart.
        /// Changing the text behind one leaves the other as it was.
        /// </summary>
        public static string FileTooBig {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileTooBig");
            }
        }

        public static string FileTooLarge {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileTooLarge");
            }
        }

        /// <summary>
        /// FileType follows FileTooLarge because, after "FileT", the letter "o" sorts before "y".
        /// </summary>
        public static string FileType {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileType");
            }
        }

        public static string FileUploadWarning {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FileUploadWarning");
            }
        }

        public static string Filter {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Filter");
            }
        }

        public static string FilterBarSearchString {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FilterBarSearchString");
            }
        }

        /// <summary>
        /// FilterNameReserved returns message text only. It checks no filter name against a
        /// reserved list.
        /// </summary>
        public static string FilterNameReserved {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FilterNameReserved");
            }
        }

        public static string Filters {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Filters");
            }
        }

        /// <summary>
        /// Finish and FinishConnectingAccountDescription are separate reads. The longer key is not
        /// assembled from the shorter one.
        /// </summary>
        public static string Finish {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Finish");
            }
        }

        public static string FinishConnectingAccountDescription {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FinishConnectingAccountDescription");
            }
        }

        public static string First {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@First");
            }
        }

        /// <summary>
        /// FirstName, FullName and EventInput_FullName are three different keys. Code that needs a
        /// name label must pick the one whose key holds the intended text.
        /// </summary>
        public static string FirstName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FirstName");
            }
        }

        public static string FirstRetryPriority {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FirstRetryPriority");
            }
        }

        /// <summary>
        /// Flagged and Flags sort by "ge" against "gs" after "Fla". They share no lookup, since
        /// each getter makes one call with its own literal.
        /// </summary>
        public static string Flagged {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Flagged");
            }
        }

        public static string Flags {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Flags");
            }
        }

        /// <summary>
        /// FlushDNS returns text only. Reading it flushes nothing, because the only action in the
        /// getter is the resource lookup.
        /// </summary>
        public static string FlushDNS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FlushDNS");
            }
        }

        public static string Folder {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Folder");
            }
        }

        public static string FolderAutoClean {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FolderAutoClean");
            }
        }

        /// <summary>
        /// FolderDeleteConfirmation sorts among Folder, FolderAutoClean, Folders and
        /// FolderTransferMethod by the letter after "Folder": "a", "d", "s", "t", with the bare
        /// name first.
        /// </summary>
        public static string FolderDeleteConfirmation {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FolderDeleteConfirmation");
            }
        }

        public static string Folders {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Folders");
            }
        }

        public static string FolderTransferMethod {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FolderTransferMethod");
            }
        }

        /// <summary>
        /// FollowUp and FollowUps are separate keys. The plural is not derived from the singular in
        /// this class.
        /// </summary>
        public static string FollowUp {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FollowUp");
            }
        }

        public static string FollowUps {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FollowUps");
            }
        }

        public static string Footer {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Footer");
            }
        }

        public static string Forever {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Forever");
            }
        }

        public static string ForgotPassword {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ForgotPassword");
            }
        }

        /// <summary>
        /// Format, FormatSideBySide, FormattedOf and FormatTopDown are ordered "formats" before
        /// "formatt", then "formatte" before "formatto". None of these getters applies any
        /// formatting to the text.
        /// </summary>
        public static string Format {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Format");
            }
        }

        public static string FormatSideBySide {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FormatSideBySide");
            }
        }

        public static string FormattedOf {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FormattedOf");
            }
        }

        public static string FormatTopDown {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FormatTopDown");
            }
        }

        public static string Forward {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Forward");
            }
        }

        /// <summary>
        /// ForwardAs_Attachment keeps its underscore in the key. It sorts before Forwarded because,
        /// after "Forward", "a" sorts before "e".
        /// </summary>
        public static string ForwardAs_Attachment {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ForwardAs_Attachment");
            }
        }

        public static string Forwarded {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Forwarded");
            }
        }

        public static string ForwardingBlacklist {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ForwardingBlacklist");
            }
        }

        /// <summary>
        /// ForXOccurrences sorts after the Forward entries because "x" follows "w". Like the EveryX
        /// entries, no number replaces the X here.
        /// </summary>
        public static string ForXOccurrences {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ForXOccurrences");
            }
        }

        public static string Fourth {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Fourth");
            }
        }

        public static string Free {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Free");
            }
        }

        public static string Frequency {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Frequency");
            }
        }

        /// <summary>
        /// Friday returns stored text. It is not computed from a date or culture setting in this
        /// getter.
        /// </summary>
        public static string Friday {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Friday");
            }
        }

        public static string FriendlyName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FriendlyName");
            }
        }

        public static string From {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@From");
            }
        }

        /// <summary>
        /// From and FromAddress are distinct keys. The shorter one sorts first because it is a
        /// prefix of the longer.
        /// </summary>
        public static string FromAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FromAddress");
            }
        }

        public static string Full {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Full");
            }
        }

        public static string FullName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@FullName");
            }
        }

        /// <summary>
        /// Gateway here and EventInput_GatewayIP earlier pass unrelated keys. Their only link is a
        /// shared word in the name.
        /// </summary>
        public static string Gateway {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Gateway");
            }
        }

        public static string Gathering {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Gathering");
            }
        }

        /// <summary>
        /// GB sorts after Gathering and before General because its second letter "b" falls between
        /// "a" and "e".
        /// </summary>
        public static string GB {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GB");
            }
        }

        public static string General {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@General");
            }
        }

        /// <summary>
        /// The General...Error entries each pass their own key. Their getters reach no outside
        /// service and only return resource text.
        /// </summary>
        public static string GeneralDropboxError {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GeneralDropboxError");
            }
        }

        public static string GeneralGoogleError {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GeneralGoogleError");
            }
        }

        public static string GeneralOneDriveError {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GeneralOneDriveError");
            }
        }

        public static string GeneralPageError {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GeneralPageError");
            }
        }

        public static string GeneralSettings {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GeneralSettings");
            }
        }

        public static string Generate {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Generate");
            }
        }

        public static string GenerateKey {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GenerateKey");
            }
        }

        public static string GenerateReport {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GenerateReport");
            }
        }

        public static string GenericDelete {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GenericDelete");
            }
        }

        public static string GenericDeleteAllFailed {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GenericDeleteAllFailed");
            }
        }

        public static string GenericDeleteSomeFailed {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GenericDeleteSomeFailed");
            }
        }

        /// <summary>
        /// Despite "Format" in its name, GenericErrorFormat returns the resource text as stored. It
        /// is passed to no formatting call here.
        /// </summary>
        public static string GenericErrorFormat {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GenericErrorFormat");
            }
        }

        /// <summary>
        /// GetCalDAVUrls is named like a method but declared as a property. Reading it performs
        /// only the resource lookup and fetches no URLs.
        /// </summary>
        public static string GetCalDAVUrls {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GetCalDAVUrls");
            }
        }

        public static string GettingStartedPrompt {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GettingStartedPrompt");
            }
        }

        public static string Global {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Global");
            }
        }

        /// <summary>
        /// GlobalAddressList follows Global because the shorter name is its prefix. Each reads its
        /// own key.
        /// </summary>
        public static string GlobalAddressList {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GlobalAddressList");
            }
        }

        public static string GoalSize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GoalSize");
            }
        }

        public static string Gone {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Gone");
            }
        }

        /// <summary>
        /// The Google entries are ordered by lower-case letters. For example, AuthError precedes
        /// Authorize and Authorize precedes AuthSuccess, because after "Auth" the letters compared
        /// are "e", "o" and "s".
        /// </summary>
        public static string GoogleAccess {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GoogleAccess");
            }
        }

        public static string GoogleAuthError {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GoogleAuthError");
            }
        }

        public static string GoogleAuthorize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GoogleAuthorize");
            }
        }

        public static string GoogleAuthSuccess {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GoogleAuthSuccess");
            }
        }

        /// <summary>
        /// GoogleDrive and GoogleDriveIntegration are two reads of two keys. The longer key is not
        /// built from the shorter.
        /// </summary>
        public static string GoogleDrive {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GoogleDrive");
            }
        }

        public static string GoogleDriveIntegration {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GoogleDriveIntegration");
            }
        }

        public static string GoogleFiles {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GoogleFiles");
            }
        }

        public static string GoogleMaps {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GoogleMaps");
            }
        }

        public static string Green {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Green");
            }
        }

        public static string Greylisting {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Greylisting");
            }
        }

        public static string Group {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Group");
            }
        }

        /// <summary>
        /// GroupBy sits between Group and Groups because, after "Group", nothing sorts first, then
        /// "b" before "s".
        /// </summary>
        public static string GroupBy {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GroupBy");
            }
        }

        public static string Groups {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Groups");
            }
        }

        /// <summary>
        /// HasAccepted and HasDeclined read like boolean checks but return strings. They test no
        /// state and have no side effects.
        /// </summary>
        public static string HasAccepted {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HasAccepted");
            }
        }

        public static string HasDeclined {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HasDeclined");
            }
        }

        public static string Header {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Header");
            }
        }

        /// <summary>
        /// HeaderLogLevel returns text only. It reads no logging setting.
        /// </summary>
        public static string HeaderLogLevel {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HeaderLogLevel");
            }
        }

        public static string Help {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Help");
            }
        }

        public static string High {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@High");
            }
        }

        /// <summary>
        /// High and Highest are separate keys, with the shorter name sorted first as its prefix.
        /// </summary>
        public static string Highest {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Highest");
            }
        }

        public static string Home {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Home");
            }
        }

        /// <summary>
        /// The Home entries are ordered Address, City, Country, Fax, Page, Phone, State, Zip.
        /// HomePage sits among the address fields only because "homepa" sorts before "homeph".
        /// </summary>
        public static string HomeAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HomeAddress");
            }
        }

        public static string HomeCity {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HomeCity");
            }
        }

        public static string HomeCountry {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HomeCountry");
            }
        }

        public static string HomeFax {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HomeFax");
            }
        }

        public static string HomePage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HomePage");
            }
        }

        public static string HomePhone {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HomePhone");
            }
        }

        public static string HomeState {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HomeState");
            }
        }

        public static string HomeZip {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HomeZip");
            }
        }

        /// <summary>
        /// Hostname and Hostnames are separate keys. The plural is its own resource entry.
        /// </summary>
        public static string Hostname {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Hostname");
            }
        }

        public static string Hostnames {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Hostnames");
            }
        }

        /// <summary>
        /// HourFormatString, Hours and HoursFormatString are ordered "hourf", "hours", "hoursf".
        /// The two FormatString entries are plain text reads and format no time.
        /// </summary>
        public static string HourFormatString {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HourFormatString");
            }
        }

        public static string Hours {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Hours");
            }
        }

        public static string HoursFormatString {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HoursFormatString");
            }
        }

        /// <summary>
        /// HTML sorts after HoursFormatString because its second letter "t" follows "o".
        /// </summary>
        public static string HTML {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HTML");
            }
        }

        /// <summary>
        /// Ignore and IgnoreAll only return text. Reading them ignores nothing, as each getter
        /// makes one lookup and returns.
        /// </summary>
        public static string Ignore {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Ignore");
            }
        }

        public static string IgnoreAll {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IgnoreAll");
            }
        }

        public static string Image {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Image");
            }
        }

        public static string ImageFailUpload {
            get {
                // Returns whatever the lookup yields, with no null check or fallback in this
                // getter. The caller receives the lookup's result directly, just as with every
                // other property in the class.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImageFailUpload");
            }
        }
    }
}
