/*
 * Exposes localized text as read-only static string properties, each fetched through
 * ResourceManager.GetGlobalResourceString from EvbeDex.Common. Every getter hands that method one
 * fixed key and returns whatever comes back, with no caching, defaulting or formatting in between.
 * Nothing is stored here and no setup call is needed, so any property can be read at any time and
 * in any order. Each read repeats the lookup, so a caller that needs one fixed text across several
 * uses should keep its own copy. Because GlobalStrings is partial and static, other declarations
 * of it join these members into one class with no instances.
 */
using EvbeDex.Common;
namespace RenbeRix.HelperClasses
{
    public static partial class GlobalStrings
    {
        public static string MyEventAttachments { get { return ResourceManager.GetGlobalResourceString("@MyEventAttachments"); } }
        public static string MyFolder { get { return ResourceManager.GetGlobalResourceString("@MyFolder"); } }
        public static string MyNotes { get { return ResourceManager.GetGlobalResourceString("@MyNotes"); } }
        public static string MyTasks { get { return ResourceManager.GetGlobalResourceString("@MyTasks"); } }
        public static string MyTodayPage { get { return ResourceManager.GetGlobalResourceString("@MyTodayPage"); } }
        public static string NA { get { return ResourceManager.GetGlobalResourceString("@NA"); } }
        /// <summary>
        /// A static member called Name is legal here and does not clash with anything, because
        /// GlobalStrings is a static class and has no instance members.
        /// </summary>
        public static string Name { get { return ResourceManager.GetGlobalResourceString("@Name"); } }
        public static string NeedsAction { get { return ResourceManager.GetGlobalResourceString("@NeedsAction"); } }
        public static string NeutralWeight { get { return ResourceManager.GetGlobalResourceString("@NeutralWeight"); } }
        public static string Never { get { return ResourceManager.GetGlobalResourceString("@Never"); } }
        public static string New { get { return ResourceManager.GetGlobalResourceString("@New"); } }
        public static string NewDomainName { get { return ResourceManager.GetGlobalResourceString("@NewDomainName"); } }
        public static string NewFolder { get { return ResourceManager.GetGlobalResourceString("@NewFolder"); } }
        public static string NewMessage { get { return ResourceManager.GetGlobalResourceString("@NewMessage"); } }
        public static string NewNote { get { return ResourceManager.GetGlobalResourceString("@NewNote"); } }
        public static string NewPassword { get { return ResourceManager.GetGlobalResourceString("@NewPassword"); } }
        public static string NewSSL { get { return ResourceManager.GetGlobalResourceString("@NewSSL"); } }
        public static string NewUser { get { return ResourceManager.GetGlobalResourceString("@NewUser"); } }
        public static string NewUserName { get { return ResourceManager.GetGlobalResourceString("@NewUserName"); } }
        /// <summary>
        /// Next, NextDate and NextDay each pass their own literal. Although the names share a
        /// prefix, none of these getters reads another, so their texts are maintained
        /// independently.
        /// </summary>
        public static string Next { get { return ResourceManager.GetGlobalResourceString("@Next"); } }
        public static string NextDate { get { return ResourceManager.GetGlobalResourceString("@NextDate"); } }
        public static string NextDay { get { return ResourceManager.GetGlobalResourceString("@NextDay"); } }
        /// <summary>
        /// No, NoAccess, NoAction and the Notes entries below all have their own keys. Their names
        /// share a prefix, but no getter builds a key from parts, so each entry has to exist on its
        /// own.
        /// </summary>
        public static string No { get { return ResourceManager.GetGlobalResourceString("@No"); } }
        public static string NoAccess { get { return ResourceManager.GetGlobalResourceString("@NoAccess"); } }
        public static string NoAction { get { return ResourceManager.GetGlobalResourceString("@NoAction"); } }
        /// <summary>
        /// NoCategories, NoCategory and NoneCategories (further down) differ only in their literals
        /// and are three separate lookups. Pointing one at another's key would make them return the
        /// same text.
        /// </summary>
        public static string NoCategories { get { return ResourceManager.GetGlobalResourceString("@NoCategories"); } }
        public static string NoCategory { get { return ResourceManager.GetGlobalResourceString("@NoCategory"); } }
        public static string NoChatHistory { get { return ResourceManager.GetGlobalResourceString("@NoChatHistory"); } }
        public static string NoEmailAddress { get { return ResourceManager.GetGlobalResourceString("@NoEmailAddress"); } }
        public static string NoFromAddressBracket { get { return ResourceManager.GetGlobalResourceString("@NoFromAddressBracket"); } }
        public static string NoImpersonateAccess { get { return ResourceManager.GetGlobalResourceString("@NoImpersonateAccess"); } }
        public static string NoItemSelected { get { return ResourceManager.GetGlobalResourceString("@NoItemSelected"); } }
        public static string NoItemsInThisView { get { return ResourceManager.GetGlobalResourceString("@NoItemsInThisView"); } }
        /// <summary>
        /// Appears after NoItemsInThisView and before NoneCategories because members are kept in
        /// name order ignoring case: "noi" sorts before "non", and "none" is a prefix of
        /// "nonecategories". The order has no effect on behaviour; it only helps locate entries and
        /// the place for a new one.
        /// </summary>
        public static string None { get { return ResourceManager.GetGlobalResourceString("@None"); } }
        public static string NoneCategories { get { return ResourceManager.GetGlobalResourceString("@NoneCategories"); } }
        public static string NoneWeight { get { return ResourceManager.GetGlobalResourceString("@NoneWeight"); } }
        public static string NoReminder { get { return ResourceManager.GetGlobalResourceString("@NoReminder"); } }
        public static string NoReportItems { get { return ResourceManager.GetGlobalResourceString("@NoReportItems"); } }
        /// <summary>
        /// Normal sorts before NoSubject without regard to case because, comparing "nor" with
        /// "nos", the letter r comes before s. The same rule places Note after NoSubject, since t
        /// follows s.
        /// </summary>
        public static string Normal { get { return ResourceManager.GetGlobalResourceString("@Normal"); } }
        public static string NoSubject { get { return ResourceManager.GetGlobalResourceString("@NoSubject"); } }
        public static string Note { get { return ResourceManager.GetGlobalResourceString("@Note"); } }
        public static string Notes { get { return ResourceManager.GetGlobalResourceString("@Notes"); } }
        /// <summary>
        /// NotFlagged sorts after Notes because, comparing "notes" with "notf", the letter e comes
        /// before f. It sorts before NotificationProfile because f comes before i.
        /// </summary>
        public static string NotFlagged { get { return ResourceManager.GetGlobalResourceString("@NotFlagged"); } }
        public static string NotificationProfile { get { return ResourceManager.GetGlobalResourceString("@NotificationProfile"); } }
        public static string NotificationProfileName { get { return ResourceManager.GetGlobalResourceString("@NotificationProfileName"); } }
        public static string NotificationProfiles { get { return ResourceManager.GetGlobalResourceString("@NotificationProfiles"); } }
        /// <summary>
        /// Notify sits after NotificationProfiles because, comparing "notifi" with "notify", the
        /// letter i comes before y. It sits before NotInMasterCategoriesList because "notif" sorts
        /// before "notin".
        /// </summary>
        public static string Notify { get { return ResourceManager.GetGlobalResourceString("@Notify"); } }
        public static string NotInMasterCategoriesList { get { return ResourceManager.GetGlobalResourceString("@NotInMasterCategoriesList"); } }
        /// <summary>
        /// Like every getter here, this one returns the looked-up text as a whole string. Nothing
        /// appends it to another value. Any joining with other text is left to the callers.
        /// </summary>
        public static string NotLicensedAddonSuffix { get { return ResourceManager.GetGlobalResourceString("@NotLicensedAddonSuffix"); } }
        public static string NoTrialAvailable { get { return ResourceManager.GetGlobalResourceString("@NoTrialAvailable"); } }
        public static string NotSpam { get { return ResourceManager.GetGlobalResourceString("@NotSpam"); } }
        public static string NotStarted { get { return ResourceManager.GetGlobalResourceString("@NotStarted"); } }
        public static string NowImpersonating { get { return ResourceManager.GetGlobalResourceString("@NowImpersonating"); } }
        public static string NullSender { get { return ResourceManager.GetGlobalResourceString("@NullSender"); } }
        /// <summary>
        /// NumLines and NumPermissions are plain string properties with no parameters. Any count a
        /// caller wants to show has to be combined with the returned text by the caller.
        /// </summary>
        public static string NumLines { get { return ResourceManager.GetGlobalResourceString("@NumLines"); } }
        public static string NumPermissions { get { return ResourceManager.GetGlobalResourceString("@NumPermissions"); } }
        public static string Occurrences { get { return ResourceManager.GetGlobalResourceString("@Occurrences"); } }
        public static string Office { get { return ResourceManager.GetGlobalResourceString("@Office"); } }
        public static string OK { get { return ResourceManager.GetGlobalResourceString("@OK"); } }
        public static string OldName { get { return ResourceManager.GetGlobalResourceString("@OldName"); } }
        public static string OldPassword { get { return ResourceManager.GetGlobalResourceString("@OldPassword"); } }
        /// <summary>
        /// On and Once are separate entries even though "on" is a prefix of "once". The shorter
        /// name sorts first, which is the same rule that places Percent before PercentComplete.
        /// </summary>
        public static string On { get { return ResourceManager.GetGlobalResourceString("@On"); } }
        public static string Once { get { return ResourceManager.GetGlobalResourceString("@Once"); } }
        public static string OneDrive { get { return ResourceManager.GetGlobalResourceString("@OneDrive"); } }
        public static string OneDriveAccess { get { return ResourceManager.GetGlobalResourceString("@OneDriveAccess"); } }
        public static string OnePerLine { get { return ResourceManager.GetGlobalResourceString("@OnePerLine"); } }
        public static string Open { get { return ResourceManager.GetGlobalResourceString("@Open"); } }
        public static string OperationCompletedMessage { get { return ResourceManager.GetGlobalResourceString("@OperationCompletedMessage"); } }
        public static string Optimizing { get { return ResourceManager.GetGlobalResourceString("@Optimizing"); } }
        public static string OptionalInParentheses { get { return ResourceManager.GetGlobalResourceString("@OptionalInParentheses"); } }
        public static string Options { get { return ResourceManager.GetGlobalResourceString("@Options"); } }
        public static string Order { get { return ResourceManager.GetGlobalResourceString("@Order"); } }
        public static string OrganizedReadOnly { get { return ResourceManager.GetGlobalResourceString("@OrganizedReadOnly"); } }
        public static string OriginalAppointment { get { return ResourceManager.GetGlobalResourceString("@OriginalAppointment"); } }
        public static string OriginalMessage { get { return ResourceManager.GetGlobalResourceString("@OriginalMessage"); } }
        public static string Other { get { return ResourceManager.GetGlobalResourceString("@Other"); } }
        public static string OtherEmail { get { return ResourceManager.GetGlobalResourceString("@OtherEmail"); } }
        /// <summary>
        /// OutboundIP comes before OutboundIPv6 because its name is a prefix of the longer one.
        /// Both come before Outgoing because "outb" sorts before "outg".
        /// </summary>
        public static string OutboundIP { get { return ResourceManager.GetGlobalResourceString("@OutboundIP"); } }
        public static string OutboundIPv6 { get { return ResourceManager.GetGlobalResourceString("@OutboundIPv6"); } }
        public static string Outgoing { get { return ResourceManager.GetGlobalResourceString("@Outgoing"); } }
        public static string OutgoingGateways { get { return ResourceManager.GetGlobalResourceString("@OutgoingGateways"); } }
        public static string OutlookDisplayName { get { return ResourceManager.GetGlobalResourceString("@OutlookDisplayName"); } }
        /// <summary>
        /// The four Overlay properties form a run of similar names, but each one reads its own key.
        /// Adding an overlay text means adding a property and its entry; nothing here would produce
        /// one automatically.
        /// </summary>
        public static string OverlayCalendars { get { return ResourceManager.GetGlobalResourceString("@OverlayCalendars"); } }
        public static string OverlayContacts { get { return ResourceManager.GetGlobalResourceString("@OverlayContacts"); } }
        public static string OverlayNotes { get { return ResourceManager.GetGlobalResourceString("@OverlayNotes"); } }
        public static string OverlayTasks { get { return ResourceManager.GetGlobalResourceString("@OverlayTasks"); } }
        public static string Owner { get { return ResourceManager.GetGlobalResourceString("@Owner"); } }
        public static string Pager { get { return ResourceManager.GetGlobalResourceString("@Pager"); } }
        /// <summary>
        /// PageRefreshNeeded follows Pager because "pager" is a prefix of "pagerefreshneeded" when
        /// case is ignored. This shows that the order depends on the full name and not on word
        /// boundaries.
        /// </summary>
        public static string PageRefreshNeeded { get { return ResourceManager.GetGlobalResourceString("@PageRefreshNeeded"); } }
        public static string Parent { get { return ResourceManager.GetGlobalResourceString("@Parent"); } }
        public static string PartlyCloudy { get { return ResourceManager.GetGlobalResourceString("@PartlyCloudy"); } }
        public static string Passed { get { return ResourceManager.GetGlobalResourceString("@Passed"); } }
        /// <summary>
        /// PassScore and PassWeight come before Password because, after "pass", the letters s and w
        /// come before "wo" in "password". Comparing "passweight" with "password", e comes before
        /// o.
        /// </summary>
        public static string PassScore { get { return ResourceManager.GetGlobalResourceString("@PassScore"); } }
        public static string PassWeight { get { return ResourceManager.GetGlobalResourceString("@PassWeight"); } }
        public static string Password { get { return ResourceManager.GetGlobalResourceString("@Password"); } }
        /// <summary>
        /// PasswordBruteForceByAccount and PasswordBruteForceByIp differ only at their endings.
        /// They are separate lookups, so their texts can differ or be changed apart.
        /// </summary>
        public static string PasswordBruteForceByAccount { get { return ResourceManager.GetGlobalResourceString("@PasswordBruteForceByAccount"); } }
        public static string PasswordBruteForceByIp { get { return ResourceManager.GetGlobalResourceString("@PasswordBruteForceByIp"); } }
        /// <summary>
        /// The Password-prefixed properties from here to PasswordUsedPreviously only return text.
        /// No password checking is done by these getters.
        /// </summary>
        public static string PasswordCapital { get { return ResourceManager.GetGlobalResourceString("@PasswordCapital"); } }
        public static string PasswordCommon { get { return ResourceManager.GetGlobalResourceString("@PasswordCommon"); } }
        public static string PasswordExpiration { get { return ResourceManager.GetGlobalResourceString("@PasswordExpiration"); } }
        public static string PasswordLength { get { return ResourceManager.GetGlobalResourceString("@PasswordLength"); } }
        public static string PasswordLowerCase { get { return ResourceManager.GetGlobalResourceString("@PasswordLowerCase"); } }
        public static string PasswordNotUsername { get { return ResourceManager.GetGlobalResourceString("@PasswordNotUsername"); } }
        public static string PasswordNumber { get { return ResourceManager.GetGlobalResourceString("@PasswordNumber"); } }
        public static string PasswordPolicyCompliance { get { return ResourceManager.GetGlobalResourceString("@PasswordPolicyCompliance"); } }
        public static string PasswordRecovery { get { return ResourceManager.GetGlobalResourceString("@PasswordRecovery"); } }
        public static string PasswordRecoveryEmailSent { get { return ResourceManager.GetGlobalResourceString("@PasswordRecoveryEmailSent"); } }
        public static string PasswordRequired { get { return ResourceManager.GetGlobalResourceString("@PasswordRequired"); } }
        public static string PasswordRequirements { get { return ResourceManager.GetGlobalResourceString("@PasswordRequirements"); } }
        /// <summary>
        /// PasswordReset, PasswordRetrieval and PasswordRetrievalDisabledMessage are three separate
        /// keys. Each getter reads only its own literal, so removing one entry leaves the others
        /// unaffected.
        /// </summary>
        public static string PasswordReset { get { return ResourceManager.GetGlobalResourceString("@PasswordReset"); } }
        public static string PasswordRetrieval { get { return ResourceManager.GetGlobalResourceString("@PasswordRetrieval"); } }
        public static string PasswordRetrievalDisabledMessage { get { return ResourceManager.GetGlobalResourceString("@PasswordRetrievalDisabledMessage"); } }
        public static string PasswordSymbol { get { return ResourceManager.GetGlobalResourceString("@PasswordSymbol"); } }
        public static string PasswordUsedPreviously { get { return ResourceManager.GetGlobalResourceString("@PasswordUsedPreviously"); } }
        public static string PathErrorCreating { get { return ResourceManager.GetGlobalResourceString("@PathErrorCreating"); } }
        public static string Pending { get { return ResourceManager.GetGlobalResourceString("@Pending"); } }
        /// <summary>
        /// Percent, PercentComplete and PerComplete are three distinct keys. PercentComplete comes
        /// before PerComplete because "perce" sorts before "perco", and both come before
        /// PermErrorWeight because c comes before m.
        /// </summary>
        public static string Percent { get { return ResourceManager.GetGlobalResourceString("@Percent"); } }
        public static string PercentComplete { get { return ResourceManager.GetGlobalResourceString("@PercentComplete"); } }
        public static string PerComplete { get { return ResourceManager.GetGlobalResourceString("@PerComplete"); } }
        public static string PermErrorWeight { get { return ResourceManager.GetGlobalResourceString("@PermErrorWeight"); } }
        public static string PersonalInfo { get { return ResourceManager.GetGlobalResourceString("@PersonalInfo"); } }
        public static string Personalization { get { return ResourceManager.GetGlobalResourceString("@Personalization"); } }
        public static string Phone { get { return ResourceManager.GetGlobalResourceString("@Phone"); } }
        public static string PhoneNumber { get { return ResourceManager.GetGlobalResourceString("@PhoneNumber"); } }
        public static string Picture { get { return ResourceManager.GetGlobalResourceString("@Picture"); } }
        public static string pink { get { return ResourceManager.GetGlobalResourceString("@pink"); } }
        public static string PlainText { get { return ResourceManager.GetGlobalResourceString("@PlainText"); } }
        /// <summary>
        /// POP, POPPort and POPRetrieval keep their capitals both in the C# names and in the keys.
        /// Because the names are compared ignoring case, they sort together with the other entries
        /// that begin with "po".
        /// </summary>
        public static string POP { get { return ResourceManager.GetGlobalResourceString("@POP"); } }
        public static string POPPort { get { return ResourceManager.GetGlobalResourceString("@POPPort"); } }
        public static string POPRetrieval { get { return ResourceManager.GetGlobalResourceString("@POPRetrieval"); } }
        public static string Port { get { return ResourceManager.GetGlobalResourceString("@Port"); } }
        public static string Ports { get { return ResourceManager.GetGlobalResourceString("@Ports"); } }
        public static string PostalCode { get { return ResourceManager.GetGlobalResourceString("@PostalCode"); } }
        public static string PrefixSubject { get { return ResourceManager.GetGlobalResourceString("@PrefixSubject"); } }
        public static string PrefixSubjectWithText { get { return ResourceManager.GetGlobalResourceString("@PrefixSubjectWithText"); } }
        public static string PreventCommonPasswords { get { return ResourceManager.GetGlobalResourceString("@PreventCommonPasswords"); } }
        public static string Preview { get { return ResourceManager.GetGlobalResourceString("@Preview"); } }
        public static string Previous { get { return ResourceManager.GetGlobalResourceString("@Previous"); } }
        public static string PreviousDay { get { return ResourceManager.GetGlobalResourceString("@PreviousDay"); } }
        /// <summary>
        /// PreviousMini is a separate entry from Previous and PreviousDay. Each getter reads only
        /// its own literal, so the texts can differ even where they share a prefix.
        /// </summary>
        public static string PreviousMini { get { return ResourceManager.GetGlobalResourceString("@PreviousMini"); } }
        public static string Primary { get { return ResourceManager.GetGlobalResourceString("@Primary"); } }
        public static string PrimaryAdministrator { get { return ResourceManager.GetGlobalResourceString("@PrimaryAdministrator"); } }
        public static string PrimaryDomainAdmin { get { return ResourceManager.GetGlobalResourceString("@PrimaryDomainAdmin"); } }
        public static string PrimaryDomainName { get { return ResourceManager.GetGlobalResourceString("@PrimaryDomainName"); } }
        public static string PrimaryEmailAddress { get { return ResourceManager.GetGlobalResourceString("@PrimaryEmailAddress"); } }
        public static string PrimarySignature { get { return ResourceManager.GetGlobalResourceString("@PrimarySignature"); } }
        public static string Print { get { return ResourceManager.GetGlobalResourceString("@Print"); } }
        public static string PrintPreview { get { return ResourceManager.GetGlobalResourceString("@PrintPreview"); } }
        public static string Priority { get { return ResourceManager.GetGlobalResourceString("@Priority"); } }
        public static string PriorityOverSize { get { return ResourceManager.GetGlobalResourceString("@PriorityOverSize"); } }
        public static string PrivateEvent { get { return ResourceManager.GetGlobalResourceString("@PrivateEvent"); } }
        public static string Processing { get { return ResourceManager.GetGlobalResourceString("@Processing"); } }
        public static string ProductName_Enterprise { get { return ResourceManager.GetGlobalResourceString("@ProductName_Enterprise"); } }
        public static string ProductName_Free { get { return ResourceManager.GetGlobalResourceString("@ProductName_Free"); } }
        public static string ProductName_Professional { get { return ResourceManager.GetGlobalResourceString("@ProductName_Professional"); } }
        public static string ProductName_Short { get { return ResourceManager.GetGlobalResourceString("@ProductName_Short"); } }
        /// <summary>
        /// Professional sorts after ProductName_Short because "prod" comes before "prof". It is
        /// also a separate key from ProductName_Professional, so the two texts are maintained
        /// apart.
        /// </summary>
        public static string Professional { get { return ResourceManager.GetGlobalResourceString("@Professional"); } }
        public static string Protocol { get { return ResourceManager.GetGlobalResourceString("@Protocol"); } }
        public static string ProvisionWarning { get { return ResourceManager.GetGlobalResourceString("@ProvisionWarning"); } }
        public static string Public { get { return ResourceManager.GetGlobalResourceString("@Public"); } }
        public static string Published { get { return ResourceManager.GetGlobalResourceString("@Published"); } }
        public static string PublishedUntil { get { return ResourceManager.GetGlobalResourceString("@PublishedUntil"); } }
        public static string PurgeConfirm { get { return ResourceManager.GetGlobalResourceString("@PurgeConfirm"); } }
        /// <summary>
        /// PurgeConfirm and PurgeNotAllowedInSearch only supply text. Deciding whether a purge goes
        /// ahead is left to the code that reads these properties.
        /// </summary>
        public static string PurgeNotAllowedInSearch { get { return ResourceManager.GetGlobalResourceString("@PurgeNotAllowedInSearch"); } }
        public static string Quarantine { get { return ResourceManager.GetGlobalResourceString("@Quarantine"); } }
        public static string Quarter { get { return ResourceManager.GetGlobalResourceString("@Quarter"); } }
        public static string QuarterToDate { get { return ResourceManager.GetGlobalResourceString("@QuarterToDate"); } }
        public static string Queued { get { return ResourceManager.GetGlobalResourceString("@Queued"); } }
        public static string Rain { get { return ResourceManager.GetGlobalResourceString("@Rain"); } }
        /// <summary>
        /// RangeSeparator is fetched like any other entry. Callers that join two values with it get
        /// exactly the looked-up text, with no added spaces.
        /// </summary>
        public static string RangeSeparator { get { return ResourceManager.GetGlobalResourceString("@RangeSeparator"); } }
        public static string RawContent { get { return ResourceManager.GetGlobalResourceString("@RawContent"); } }
        /// <summary>
        /// RBL sits between RawContent and Read because, ignoring case, "ra" comes before "rb" and
        /// "rb" comes before "re".
        /// </summary>
        public static string RBL { get { return ResourceManager.GetGlobalResourceString("@RBL"); } }
        public static string Read { get { return ResourceManager.GetGlobalResourceString("@Read"); } }
        public static string RebuildFolder { get { return ResourceManager.GetGlobalResourceString("@RebuildFolder"); } }
        public static string Recipients { get { return ResourceManager.GetGlobalResourceString("@Recipients"); } }
        public static string Recurrence { get { return ResourceManager.GetGlobalResourceString("@Recurrence"); } }
        public static string RecurrenceInformation { get { return ResourceManager.GetGlobalResourceString("@RecurrenceInformation"); } }
        public static string Recurring { get { return ResourceManager.GetGlobalResourceString("@Recurring"); } }
        public static string Refresh { get { return ResourceManager.GetGlobalResourceString("@Refresh"); } }
        public static string RegularExpression { get { return ResourceManager.GetGlobalResourceString("@RegularExpression"); } }
        public static string Reindex { get { return ResourceManager.GetGlobalResourceString("@Reindex"); } }
        public static string RelatedItem { get { return ResourceManager.GetGlobalResourceString("@RelatedItem"); } }
        public static string RelatedItems { get { return ResourceManager.GetGlobalResourceString("@RelatedItems"); } }
        public static string ReloadDomain { get { return ResourceManager.GetGlobalResourceString("@ReloadDomain"); } }
        public static string Remaining { get { return ResourceManager.GetGlobalResourceString("@Remaining"); } }
        public static string Reminder { get { return ResourceManager.GetGlobalResourceString("@Reminder"); } }
        public static string Reminders { get { return ResourceManager.GetGlobalResourceString("@Reminders"); } }
        /// <summary>
        /// RemoteSpamAssassin, RemoteWipe and RemoteWipeWaiver each read their own key. RemoteWipe
        /// comes before RemoteWipeWaiver because its name is a prefix of the longer one.
        /// </summary>
        public static string RemoteSpamAssassin { get { return ResourceManager.GetGlobalResourceString("@RemoteSpamAssassin"); } }
        public static string RemoteWipe { get { return ResourceManager.GetGlobalResourceString("@RemoteWipe"); } }
        public static string RemoteWipeWaiver { get { return ResourceManager.GetGlobalResourceString("@RemoteWipeWaiver"); } }
        public static string Remove { get { return ResourceManager.GetGlobalResourceString("@Remove"); } }
        public static string Rename { get { return ResourceManager.GetGlobalResourceString("@Rename"); } }
        public static string RenameDomain { get { return ResourceManager.GetGlobalResourceString("@RenameDomain"); } }
        public static string RenameEventGroup { get { return ResourceManager.GetGlobalResourceString("@RenameEventGroup"); } }
        public static string RenameFolder { get { return ResourceManager.GetGlobalResourceString("@RenameFolder"); } }
        public static string RenameUser { get { return ResourceManager.GetGlobalResourceString("@RenameUser"); } }
        public static string Repeats { get { return ResourceManager.GetGlobalResourceString("@Repeats"); } }
        public static string Replace { get { return ResourceManager.GetGlobalResourceString("@Replace"); } }
        public static string Replied { get { return ResourceManager.GetGlobalResourceString("@Replied"); } }
        public static string Report { get { return ResourceManager.GetGlobalResourceString("@Report"); } }
        /// <summary>
        /// ReportChartType_Standard and the ReportData_ run that follows keep their underscores in
        /// both names and keys. The ReportData_ entries are separate lookups even where names like
        /// Last5Min and Last5MinAvg differ only by their ending.
        /// </summary>
        public static string ReportChartType_Standard { get { return ResourceManager.GetGlobalResourceString("@ReportChartType_Standard"); } }
        public static string ReportData_Current { get { return ResourceManager.GetGlobalResourceString("@ReportData_Current"); } }
        /// <summary>
        /// Last24Hours sorts before Last24HoursAvg by the prefix rule, and Last24 before Last5
        /// because the digit 2 comes before 5. The order compares characters, not the numbers
        /// written in the names.
        /// </summary>
        public static string ReportData_Last24Hours { get { return ResourceManager.GetGlobalResourceString("@ReportData_Last24Hours"); } }
        public static string ReportData_Last24HoursAvg { get { return ResourceManager.GetGlobalResourceString("@ReportData_Last24HoursAvg"); } }
        public static string ReportData_Last5Min { get { return ResourceManager.GetGlobalResourceString("@ReportData_Last5Min"); } }
        public static string ReportData_Last5MinAvg { get { return ResourceManager.GetGlobalResourceString("@ReportData_Last5MinAvg"); } }
        public static string ReportData_LastHour { get { return ResourceManager.GetGlobalResourceString("@ReportData_LastHour"); } }
        public static string ReportData_LastHourAvg { get { return ResourceManager.GetGlobalResourceString("@ReportData_LastHourAvg"); } }
        public static string ReportData_SinceStart { get { return ResourceManager.GetGlobalResourceString("@ReportData_SinceStart"); } }
        /// <summary>
        /// SpamHigh, SpamLow and SpamMed appear in name order (h, l, m), and each reads only its
        /// own key.
        /// </summary>
        public static string ReportData_SpamHigh { get { return ResourceManager.GetGlobalResourceString("@ReportData_SpamHigh"); } }
        public static string ReportData_SpamLow { get { return ResourceManager.GetGlobalResourceString("@ReportData_SpamLow"); } }
        public static string ReportData_SpamMed { get { return ResourceManager.GetGlobalResourceString("@ReportData_SpamMed"); } }
        public static string ReportItem { get { return ResourceManager.GetGlobalResourceString("@ReportItem"); } }
        public static string ReportItems { get { return ResourceManager.GetGlobalResourceString("@ReportItems"); } }
        public static string Reports { get { return ResourceManager.GetGlobalResourceString("@Reports"); } }
        /// <summary>
        /// RequestedReceipt comes after Reports because "rep" sorts before "req". A new entry whose
        /// name sorts after it belongs below this one.
        /// </summary>
        public static string RequestedReceipt { get { return ResourceManager.GetGlobalResourceString("@RequestedReceipt"); } }
    }
}
