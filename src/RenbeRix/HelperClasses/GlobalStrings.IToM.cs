/*
 * Exposes a fixed set of named text resources as read-only static properties, each of which passes
 * one string key to EvbeDex.Common.ResourceManager.GetGlobalResourceString and returns the result
 * unchanged. Every key in this part is the property name with a leading "@", so the property name
 * and the key literal must be kept in step by hand. No value is kept in a field, so each read
 * performs a fresh lookup. No getter depends on another, so the properties can be read in any
 * order and no setup call is needed first.
 */
namespace RenbeRix.HelperClasses
{
    /// <summary>
    ///   A strongly-typed resource class for looking up localized strings, etc.
    /// </summary>
    public static partial class GlobalStrings {
        
        /// <summary>
        /// The compiler checks that callers name an existing property, but it never compares the
        /// property name with the string literal inside it, so renaming one without the other still
        /// compiles and quietly points at a different resource entry.
        /// </summary>
        public static string ImagePreview {
            // Only a getter is declared, so callers cannot assign this value; changing the text
            // means changing the entry behind GetGlobalResourceString, not this class.
            get {
                // The key is the property name with one leading "@" added, so here it is
                // "@ImagePreview"; the getter adds no default and does no trimming or fallback of
                // its own.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImagePreview");
            }
        }
        
        /// <summary>
        /// There is no backing field, so two reads of this property are two separate lookups, and
        /// they return different text if the lookup result changes between them.
        /// </summary>
        public static string ImagesNotDisplayed {
            get {
                // The result is returned as-is, including null, so any caller that concatenates or
                // measures it must handle whatever GetGlobalResourceString gives back.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImagesNotDisplayed");
            }
        }
        
        /// <summary>
        /// The getter only looks up text; it knows nothing about any upload and checks nothing
        /// before returning.
        /// </summary>
        public static string ImageSuccessUpload {
            get {
                // There is no try/catch here, so any exception raised by the lookup reaches the
                // caller of the property directly.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImageSuccessUpload");
            }
        }
        
        public static string IMAP {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IMAP");
            }
        }
        
        /// <summary>
        /// Despite the name this is a string, not a number; nothing here parses or checks a port
        /// value, so any numeric handling belongs to the caller.
        /// </summary>
        public static string IMAPPort {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IMAPPort");
            }
        }
        
        public static string IMAPRetrieval {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IMAPRetrieval");
            }
        }
        
        /// <summary>
        /// Impersonate, ImpersonateErrorText and ImpersonateUser are three independent lookups;
        /// their shared prefix creates no link between them at runtime.
        /// </summary>
        public static string Impersonate {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Impersonate");
            }
        }
        
        public static string ImpersonateErrorText {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImpersonateErrorText");
            }
        }
        
        public static string ImpersonateUser {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImpersonateUser");
            }
        }
        
        /// <summary>
        /// Import and the Import-prefixed properties that follow each read their own key, so
        /// changing one entry's text never affects the others.
        /// </summary>
        public static string Import {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Import");
            }
        }
        
        public static string ImportanceLevel {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImportanceLevel");
            }
        }
        
        /// <summary>
        /// The getter appends and strips nothing, so any punctuation in the returned text, or its
        /// absence, comes wholly from the stored entry.
        /// </summary>
        public static string ImportantNoExclamation {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImportantNoExclamation");
            }
        }
        
        public static string ImportICS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImportICS");
            }
        }
        
        public static string ImportItems {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImportItems");
            }
        }
        
        public static string ImportSuccess {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImportSuccess");
            }
        }
        
        public static string ImportVcards {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ImportVcards");
            }
        }
        
        /// <summary>
        /// Inactive and the four Inactive-with-period properties below are five separate keys; none
        /// of them is built from another.
        /// </summary>
        public static string Inactive {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Inactive");
            }
        }
        
        public static string Inactive12Months {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Inactive12Months");
            }
        }
        
        public static string Inactive30Days {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Inactive30Days");
            }
        }
        
        public static string Inactive6Months {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Inactive6Months");
            }
        }
        
        public static string Inactive90Days {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Inactive90Days");
            }
        }
        
        public static string Inbox {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Inbox");
            }
        }
        
        /// <summary>
        /// The getter adds no brackets of its own; whatever the returned text contains is exactly
        /// what the stored entry holds.
        /// </summary>
        public static string InclusiveParenth {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InclusiveParenth");
            }
        }
        
        public static string Incoming {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Incoming");
            }
        }
        
        public static string Incomplete {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Incomplete");
            }
        }
        
        public static string Indexing {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Indexing");
            }
        }
        
        /// <summary>
        /// InProcess and InProgress differ by a few letters yet are separate keys, and a mix-up
        /// between them still compiles because both properties exist.
        /// </summary>
        public static string InProcess {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InProcess");
            }
        }
        
        public static string InProgress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InProgress");
            }
        }
        
        /// <summary>
        /// Members follow name order regardless of letter case, so InProcess and InProgress sit
        /// after Indexing; the order has no effect at runtime.
        /// </summary>
        public static string Inputs {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Inputs");
            }
        }
        
        public static string Insert {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Insert");
            }
        }
        
        public static string InsertEmoticon {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InsertEmoticon");
            }
        }
        
        public static string InstantMessenger {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InstantMessenger");
            }
        }
        
        /// <summary>
        /// Nothing here inspects senders or messages; the three Internal properties only return
        /// text for their own keys.
        /// </summary>
        public static string InternalBlockedSenders {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InternalBlockedSenders");
            }
        }
        
        public static string InternalSpamAssassin {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InternalSpamAssassin");
            }
        }
        
        public static string InternalSpammer {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InternalSpammer");
            }
        }
        
        public static string InvalidAccess {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InvalidAccess");
            }
        }
        
        public static string InvalidAttendee {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InvalidAttendee");
            }
        }
        
        /// <summary>
        /// No certificate is loaded or examined; the getter returns the same kind of lookup
        /// whatever state any certificate is in.
        /// </summary>
        public static string InvalidCertificate {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InvalidCertificate");
            }
        }
        
        public static string InvalidCertificatePFX {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InvalidCertificatePFX");
            }
        }
        
        /// <summary>
        /// The getter validates no filename; deciding which characters are rejected is left to code
        /// elsewhere.
        /// </summary>
        public static string InvalidFilenameCharacters {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InvalidFilenameCharacters");
            }
        }
        
        public static string InvalidFileType {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InvalidFileType");
            }
        }
        
        /// <summary>
        /// Only message text is returned; this getter never receives or compares a password.
        /// </summary>
        public static string InvalidPassword {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InvalidPassword");
            }
        }
        
        public static string InvitedToEvent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@InvitedToEvent");
            }
        }
        
        /// <summary>
        /// The singular and plural forms are separate keys, and nothing here picks between them by
        /// count; the caller must read the one it needs.
        /// </summary>
        public static string IPAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IPAddress");
            }
        }
        
        public static string IPAddresses {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IPAddresses");
            }
        }
        
        public static string IPBindings {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IPBindings");
            }
        }
        
        /// <summary>
        /// IPhone and IPPhone differ by one letter and are separate keys; because both properties
        /// exist, choosing the wrong one is not caught at compile time.
        /// </summary>
        public static string IPhone {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IPhone");
            }
        }
        
        public static string IPPhone {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IPPhone");
            }
        }
        
        public static string IPRange {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IPRange");
            }
        }
        
        /// <summary>
        /// Although the Is prefix reads like a flag, this and the two properties below return
        /// strings, not booleans, so they cannot be used directly in a condition.
        /// </summary>
        public static string IsAuthenticated {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IsAuthenticated");
            }
        }
        
        public static string IsNotActivesync {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IsNotActivesync");
            }
        }
        
        public static string IsRoom {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@IsRoom");
            }
        }
        
        public static string Item {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Item");
            }
        }
        
        /// <summary>
        /// Returns text, not a number; no items are counted here.
        /// </summary>
        public static string ItemCount {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ItemCount");
            }
        }
        
        /// <summary>
        /// Neither counter getter takes a count, so choosing between this plural form and the
        /// singular one below is up to the caller, for example one for a count of 1 and this one
        /// for 5.
        /// </summary>
        public static string ItemCounterFormatterPlural {
            get {
                // Any placeholders the returned text holds are not filled here; the caller
                // supplies the arguments afterwards, and their number must match what the stored
                // text expects.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ItemCounterFormatterPlural");
            }
        }
        
        /// <summary>
        /// Keep this and ItemCounterFormatterPlural in step: renaming or removing one without the
        /// other leaves callers that switch on count with only half of the pair.
        /// </summary>
        public static string ItemCounterFormatterSingular {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ItemCounterFormatterSingular");
            }
        }
        
        public static string ItemDisabled {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ItemDisabled");
            }
        }
        
        public static string JobTitle {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@JobTitle");
            }
        }
        
        public static string JunkEmail {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@JunkEmail");
            }
        }
        
        /// <summary>
        /// A plain string with no size arithmetic; any conversion of a byte count into this unit is
        /// done by the caller.
        /// </summary>
        public static string KB {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@KB");
            }
        }
        
        public static string KeepDraft {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@KeepDraft");
            }
        }
        
        public static string Last {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Last");
            }
        }
        
        /// <summary>
        /// No clock is read and no date range is computed; Last30Days, Last7Days and the other
        /// Last-period properties are plain lookups.
        /// </summary>
        public static string Last30Days {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Last30Days");
            }
        }
        
        public static string Last7Days {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Last7Days");
            }
        }
        
        public static string LastChanged {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastChanged");
            }
        }
        
        public static string LastChecked {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastChecked");
            }
        }
        
        /// <summary>
        /// Like the other period names, LastHour performs no time arithmetic, so its meaning lives
        /// wholly in the stored text and the code that uses it.
        /// </summary>
        public static string LastHour {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastHour");
            }
        }
        
        public static string LastLogin {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastLogin");
            }
        }
        
        public static string LastModified {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastModified");
            }
        }
        
        public static string LastMonth {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastMonth");
            }
        }
        
        public static string LastName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastName");
            }
        }
        
        public static string LastQuarter {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastQuarter");
            }
        }
        
        public static string LastSync {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastSync");
            }
        }
        
        public static string LastUpdated {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastUpdated");
            }
        }
        
        public static string LastWeek {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastWeek");
            }
        }
        
        /// <summary>
        /// No arguments are passed and no formatting is done here; if the text holds placeholders,
        /// the caller fills them, for example with string.Format, using as many arguments as the
        /// text expects.
        /// </summary>
        public static string LastXMinutesFormatString {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastXMinutesFormatString");
            }
        }
        
        public static string LastYear {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LastYear");
            }
        }
        
        public static string LDAP {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LDAP");
            }
        }
        
        public static string LDAPEnableOptOut {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LDAPEnableOptOut");
            }
        }
        
        public static string LDAPPort {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LDAPPort");
            }
        }
        
        public static string LdapUsers {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LdapUsers");
            }
        }
        
        public static string LeaveInbox {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LeaveInbox");
            }
        }
        
        public static string LeaveMessagesOnServer {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LeaveMessagesOnServer");
            }
        }
        
        public static string LicenseConflictMessage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LicenseConflictMessage");
            }
        }
        
        /// <summary>
        /// The subject and the message of the license conflict are separate keys; nothing here
        /// joins them into one text.
        /// </summary>
        public static string LicenseConflictSubject {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LicenseConflictSubject");
            }
        }
        
        public static string LicenseKey {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LicenseKey");
            }
        }
        
        public static string LicenseSetup {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LicenseSetup");
            }
        }
        
        public static string Licensing {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Licensing");
            }
        }
        
        public static string Limits {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Limits");
            }
        }
        
        public static string Line1 {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Line1");
            }
        }
        
        public static string Line2 {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Line2");
            }
        }
        
        public static string Line3 {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Line3");
            }
        }
        
        public static string LinkedToTasks {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LinkedToTasks");
            }
        }
        
        public static string LinkExpires {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LinkExpires");
            }
        }
        
        public static string LinkFile {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LinkFile");
            }
        }
        
        public static string LinkFrom {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LinkFrom");
            }
        }
        
        public static string LinkFromStorage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LinkFromStorage");
            }
        }
        
        public static string List {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@List");
            }
        }
        
        public static string ListSettings {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ListSettings");
            }
        }
        
        public static string ListSubscriber {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ListSubscriber");
            }
        }
        
        public static string LiveChatXMPP {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LiveChatXMPP");
            }
        }
        
        public static string LoadDefaults {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LoadDefaults");
            }
        }
        
        public static string Loading {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Loading");
            }
        }
        
        public static string LoadingRequest {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LoadingRequest");
            }
        }
        
        public static string Location {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Location");
            }
        }
        
        public static string LogDetailLevels {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LogDetailLevels");
            }
        }
        
        public static string LogFiles {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LogFiles");
            }
        }
        
        public static string Login {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Login");
            }
        }
        
        public static string Login_ErrorLoginFailure {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Login_ErrorLoginFailure");
            }
        }
        
        public static string Login_ErrorNotActivated {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Login_ErrorNotActivated");
            }
        }
        
        public static string Login_Language {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Login_Language");
            }
        }
        
        public static string LoginAccess {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LoginAccess");
            }
        }
        
        public static string LoginDisplay {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LoginDisplay");
            }
        }
        
        public static string LoginDisplayCustomization {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LoginDisplayCustomization");
            }
        }
        
        /// <summary>
        /// The text is returned with no HTML encoding or decoding here; whether it is written out
        /// as markup or as plain text is decided where it is used.
        /// </summary>
        public static string LoginPageHTML {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LoginPageHTML");
            }
        }
        
        public static string Logout {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Logout");
            }
        }
        
        /// <summary>
        /// Returns a string, not a Uri; nothing here parses or checks the value's form.
        /// </summary>
        public static string LogoutURL {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@LogoutURL");
            }
        }
        
        public static string Low {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Low");
            }
        }
        
        /// <summary>
        /// Low and Lowest are independent keys; this code defines no order or ranking between them.
        /// </summary>
        public static string Lowest {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Lowest");
            }
        }
        
        public static string MachineName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MachineName");
            }
        }
        
        public static string Mailbox {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Mailbox");
            }
        }
        
        public static string MailboxImporting {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MailboxImporting");
            }
        }
        
        public static string MailboxWatch {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MailboxWatch");
            }
        }
        
        public static string MailingList {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MailingList");
            }
        }
        
        /// <summary>
        /// This and the Max-prefixed properties below return text only; none of them holds, reads
        /// or enforces a limit value.
        /// </summary>
        public static string MailingListMaxMessageSize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MailingListMaxMessageSize");
            }
        }
        
        public static string MailingLists {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MailingLists");
            }
        }
        
        public static string MailSigning {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MailSigning");
            }
        }
        
        public static string Maintenance {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Maintenance");
            }
        }
        
        public static string Manage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Manage");
            }
        }
        
        public static string ManageTempPassword {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ManageTempPassword");
            }
        }
        
        public static string ManageUser {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ManageUser");
            }
        }
        
        public static string Manual {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Manual");
            }
        }
        
        public static string MappedFolderDescription {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MappedFolderDescription");
            }
        }
        
        public static string MappedResources {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MappedResources");
            }
        }
        
        public static string Mappings {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Mappings");
            }
        }
        
        public static string Mark {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Mark");
            }
        }
        
        public static string MarkAsRead {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MarkAsRead");
            }
        }
        
        public static string MarkAsReadAction {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MarkAsReadAction");
            }
        }
        
        public static string MarkFollowUp {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MarkFollowUp");
            }
        }
        
        public static string MasterCategories {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MasterCategories");
            }
        }
        
        public static string MatchMultiple {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MatchMultiple");
            }
        }
        
        /// <summary>
        /// A separate key from the other Max properties; it carries no number and limits nothing.
        /// </summary>
        public static string MaxActiveSyncAccounts {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxActiveSyncAccounts");
            }
        }
        
        public static string MaxBouncesReceivedPerHour {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxBouncesReceivedPerHour");
            }
        }
        
        public static string MaxDiskSpace {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxDiskSpace");
            }
        }
        
        public static string MaxDomainSize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxDomainSize");
            }
        }
        
        public static string MaxFileSizeExceeded {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxFileSizeExceeded");
            }
        }
        
        public static string MaxFrequency {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxFrequency");
            }
        }
        
        public static string MaxImapRetrievalAccounts {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxImapRetrievalAccounts");
            }
        }
        
        public static string MaxKeySizeList {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxKeySizeList");
            }
        }
        
        public static string MaxMessageSize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxMessageSize");
            }
        }
        
        public static string MaxMessageSizeToContentScan {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxMessageSizeToContentScan");
            }
        }
        
        public static string MaxMessagesSentPerHour {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxMessagesSentPerHour");
            }
        }
        
        public static string MaxPopRetrievalAccounts {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxPopRetrievalAccounts");
            }
        }
        
        public static string MaxRecipients {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxRecipients");
            }
        }
        
        /// <summary>
        /// No recipient count is compared here; the getter returns its text whether or not any
        /// limit has been reached.
        /// </summary>
        public static string MaxRecipientsReached {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxRecipientsReached");
            }
        }
        
        public static string MaxRows {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxRows");
            }
        }
        
        public static string MaxUploadSize {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MaxUploadSize");
            }
        }
        
        /// <summary>
        /// Like KB, a plain string with no size conversion attached.
        /// </summary>
        public static string MB {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MB");
            }
        }
        
        public static string Medium {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Medium");
            }
        }
        
        /// <summary>
        /// Message and MessageLower are separate keys; the getter calls no ToLower, so the
        /// lower-case form exists only if its own entry holds it.
        /// </summary>
        public static string Message {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Message");
            }
        }
        
        public static string MessageArchiveSearch {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageArchiveSearch");
            }
        }
        
        public static string MessageArchiving {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageArchiving");
            }
        }
        
        /// <summary>
        /// Same pattern as the item counter pair: no count is taken, and the caller picks this
        /// plural form or the singular one below.
        /// </summary>
        public static string MessageCounterFormatterPlural {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageCounterFormatterPlural");
            }
        }
        
        public static string MessageCounterFormatterSingular {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageCounterFormatterSingular");
            }
        }
        
        public static string MessageDeliveryPriority {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageDeliveryPriority");
            }
        }
        
        public static string MessageDoesNotExist {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageDoesNotExist");
            }
        }
        
        public static string MessageFooter {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageFooter");
            }
        }
        
        public static string MessageLog {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageLog");
            }
        }
        
        public static string MessageLower {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageLower");
            }
        }
        
        public static string MessageNotSent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageNotSent");
            }
        }
        
        public static string MessagePriority {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessagePriority");
            }
        }
        
        public static string MessageReceived {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageReceived");
            }
        }
        
        public static string MessageRetrieval {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageRetrieval");
            }
        }
        
        public static string MessageRetrievalUsername {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageRetrievalUsername");
            }
        }
        
        /// <summary>
        /// Messages and MessagesLower, like Message and MessageLower, are two independent lookups;
        /// changing one entry does not change the other.
        /// </summary>
        public static string Messages {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Messages");
            }
        }
        
        public static string MessageSizeSign {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageSizeSign");
            }
        }
        
        public static string MessageSizeThreshold {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageSizeThreshold");
            }
        }
        
        public static string MessageSizeVerify {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageSizeVerify");
            }
        }
        
        public static string MessagesLower {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessagesLower");
            }
        }
        
        public static string MessageSnifferAntispam {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageSnifferAntispam");
            }
        }
        
        public static string MessageSnifferShareInfo {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageSnifferShareInfo");
            }
        }
        
        public static string MessagesPerPage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessagesPerPage");
            }
        }
        
        public static string MessagesSent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessagesSent");
            }
        }
        
        public static string MessageThrottlingAction {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MessageThrottlingAction");
            }
        }
        
        public static string Middle {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Middle");
            }
        }
        
        public static string MiddleName {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MiddleName");
            }
        }
        
        public static string Migrations {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Migrations");
            }
        }
        
        /// <summary>
        /// Despite the Formatter ending instead of FormatString, this is the same plain lookup; any
        /// value to be placed into the text is supplied by the caller.
        /// </summary>
        public static string MillisecondsFormatter {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MillisecondsFormatter");
            }
        }
        
        public static string Minute {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Minute");
            }
        }
        
        /// <summary>
        /// MinuteFormatString and MinutesFormatString below are separate keys, and choosing the
        /// singular or plural form is left to the caller.
        /// </summary>
        public static string MinuteFormatString {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MinuteFormatString");
            }
        }
        
        public static string Minutes {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Minutes");
            }
        }
        
        public static string MinutesFormatString {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MinutesFormatString");
            }
        }
        
        public static string MissingAttachment {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MissingAttachment");
            }
        }
        
        public static string MissingSubject {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MissingSubject");
            }
        }
        
        public static string Mobile {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Mobile");
            }
        }
        
        public static string MobilePagingText {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MobilePagingText");
            }
        }
        
        public static string MobilePhone {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MobilePhone");
            }
        }
        
        public static string Modified {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Modified");
            }
        }
        
        public static string Monday {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Monday");
            }
        }
        
        public static string Monthly {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Monthly");
            }
        }
        
        /// <summary>
        /// Returns text only; no month count is computed or stored.
        /// </summary>
        public static string Months {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Months");
            }
        }
        
        public static string MonthToDate {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MonthToDate");
            }
        }
        
        public static string MoreInfo {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MoreInfo");
            }
        }
        
        public static string Move {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Move");
            }
        }
        
        public static string MoveIfFolder {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MoveIfFolder");
            }
        }
        
        public static string MoveMessages {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MoveMessages");
            }
        }
        
        public static string MoveToFolder {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MoveToFolder");
            }
        }
        
        /// <summary>
        /// No message is moved; this getter only returns text, as do Move, MoveMessages and
        /// MoveToFolder above.
        /// </summary>
        public static string MoveToJunkEmailFolder {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MoveToJunkEmailFolder");
            }
        }
        
        public static string Multiple {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Multiple");
            }
        }
        
        public static string MyAppointments {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MyAppointments");
            }
        }
        
        public static string MyCalendar {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MyCalendar");
            }
        }
        
        /// <summary>
        /// Any new member added after this one must use a name not already declared in another part
        /// of this partial class, or compilation fails.
        /// </summary>
        public static string MyContacts {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MyContacts");
            }
        }
    }
}
