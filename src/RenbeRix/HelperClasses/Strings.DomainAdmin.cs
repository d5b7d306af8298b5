/*
 * Exposes localized display text as read-only static properties, grouped in nested classes under
 * Strings by menu, report, service permission or administration form. Every getter passes a fixed
 * key to ResourceManager.GetGlobalResourceString and returns whatever that call returns. No field
 * or cache is kept, so each read repeats the lookup. Keys follow one pattern: the nesting path
 * below Strings joined with dots, then an underscore, then the property name. For example,
 * DomainAdmin.frmUser with UserLimitExceeded gives "DomainAdmin.frmUser_UserLimitExceeded". No
 * member depends on another, so properties can be read in any order.
 */
using System;
using EvbeDex.Common;

namespace RenbeRix.HelperClasses
{
    public static partial class Strings
    {
        public static partial class MENU
        {
            /// <summary>
            /// Menu texts sit directly under Strings, so their keys carry only the "MENU_" prefix
            /// with no dotted path; SystemTrendReports reads the key "MENU_SystemTrendReports".
            /// </summary>
            public static string SystemTrendReports { get { return ResourceManager.GetGlobalResourceString("MENU_SystemTrendReports"); } }
            /// <summary>
            /// The key is a string literal, not built from the property name. Renaming
            /// ThrottleMsgCon in code still reads "MENU_ThrottleMsgCon", while editing the literal
            /// points the property at a different resource entry.
            /// </summary>
            public static string ThrottleMsgCon { get { return ResourceManager.GetGlobalResourceString("MENU_ThrottleMsgCon"); } }
            public static string ThrottleMsgViolations { get { return ResourceManager.GetGlobalResourceString("MENU_ThrottleMsgViolations"); } }
            /// <summary>
            /// Shortened names such as TrafDashboard still map one to one onto the key, which
            /// repeats the name exactly after the prefix.
            /// </summary>
            public static string TrafDashboard { get { return ResourceManager.GetGlobalResourceString("MENU_TrafDashboard"); } }
            public static string TrafficReport { get { return ResourceManager.GetGlobalResourceString("MENU_TrafficReport"); } }
            public static string Upcoming { get { return ResourceManager.GetGlobalResourceString("MENU_Upcoming"); } }
            public static string UserAccounts { get { return ResourceManager.GetGlobalResourceString("MENU_UserAccounts"); } }
            public static string UserDefaults { get { return ResourceManager.GetGlobalResourceString("MENU_UserDefaults"); } }
            public static string UserPropagate { get { return ResourceManager.GetGlobalResourceString("MENU_UserPropagate"); } }
            /// <summary>
            /// Each getter runs the lookup on every read, so a caller that shows the same label
            /// repeatedly performs the lookup each time unless it keeps the returned string itself.
            /// </summary>
            public static string ViewLogs { get { return ResourceManager.GetGlobalResourceString("MENU_ViewLogs"); } }
            public static string Viruses { get { return ResourceManager.GetGlobalResourceString("MENU_Viruses"); } }
            /// <summary>
            /// White follows the same rule as its neighbours: prefix plus exact property name,
            /// giving "MENU_White".
            /// </summary>
            public static string White { get { return ResourceManager.GetGlobalResourceString("MENU_White"); } }
            /// <summary>
            /// The underscore in Whitelisted_Posters belongs to the property name and so appears in
            /// the key as well: "MENU_Whitelisted_Posters" holds one underscore from the prefix and
            /// one from the name.
            /// </summary>
            public static string Whitelisted_Posters { get { return ResourceManager.GetGlobalResourceString("MENU_Whitelisted_Posters"); } }
            /// <summary>
            /// Members of the menu group are in case-insensitive alphabetical order by property
            /// name, from SystemTrendReports to Yellow, so a new entry has one obvious place to go.
            /// </summary>
            public static string Yellow { get { return ResourceManager.GetGlobalResourceString("MENU_Yellow"); } }
        }

        /// <summary>
        /// Holds a single text used when rendering a report. The class is not partial, so every
        /// member it has must be declared inside this block.
        /// </summary>
        public static class ReportRender
        {
            /// <summary>
            /// The class sits one level below Strings, so its name alone forms the prefix:
            /// "ReportRender_NoData".
            /// </summary>
            public static string NoData { get { return ResourceManager.GetGlobalResourceString("ReportRender_NoData"); } }
        }

        /// <summary>
        /// Groups one permission label per service, and each key joins "ServiceAccess_" with the
        /// property name.
        /// </summary>
        public static class ServiceAccess
        {
            /// <summary>
            /// All six names end in "_Permission" inside the property name itself, so
            /// Imap_Permission reads "ServiceAccess_Imap_Permission". The second underscore is not
            /// a nesting level.
            /// </summary>
            public static string Imap_Permission { get { return ResourceManager.GetGlobalResourceString("ServiceAccess_Imap_Permission"); } }
            /// <summary>
            /// Incoming and outgoing SMTP have separate properties and therefore separate keys, so
            /// their texts can differ.
            /// </summary>
            public static string IncomingSmtp_Permission { get { return ResourceManager.GetGlobalResourceString("ServiceAccess_IncomingSmtp_Permission"); } }
            public static string OutgoingSmtp_Permission { get { return ResourceManager.GetGlobalResourceString("ServiceAccess_OutgoingSmtp_Permission"); } }
            public static string Pop_Permission { get { return ResourceManager.GetGlobalResourceString("ServiceAccess_Pop_Permission"); } }
            public static string WebMail_Permission { get { return ResourceManager.GetGlobalResourceString("ServiceAccess_WebMail_Permission"); } }
            /// <summary>
            /// Last service entry; the key is "ServiceAccess_Xmpp_Permission", with casing copied
            /// from the property.
            /// </summary>
            public static string Xmpp_Permission { get { return ResourceManager.GetGlobalResourceString("ServiceAccess_Xmpp_Permission"); } }
        }

        /// <summary>
        /// About has no properties of its own, only a nested class, so every key under it carries
        /// two path segments.
        /// </summary>
        public static class About
        {
            /// <summary>
            /// Nesting under About adds a dot segment to the prefix, so keys here start with
            /// "About.frmAbout_".
            /// </summary>
            public static class frmAbout
            {
                /// <summary>
                /// Worked key: About, then a dot, then frmAbout, then an underscore, then Version
                /// gives "About.frmAbout_Version".
                /// </summary>
                public static string Version { get { return ResourceManager.GetGlobalResourceString("About.frmAbout_Version"); } }
            }
        }

        public static partial class DomainAdmin
        {
            /// <summary>
            /// Texts for one DomainAdmin form, using the two-segment prefix
            /// "DomainAdmin.frmAlias_", the same pattern as About.frmAbout.
            /// </summary>
            public static class frmAlias
            {
                /// <summary>
                /// frmListSettings has a property with the same name, but the class segment in each
                /// literal keeps them apart: "DomainAdmin.frmAlias_ErrorAlreadyTaken" versus
                /// "DomainAdmin.frmListSettings_ErrorAlreadyTaken". Each form can therefore carry
                /// its own wording.
                /// </summary>
                public static string ErrorAlreadyTaken { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAlias_ErrorAlreadyTaken"); } }
                /// <summary>
                /// frmUser also declares ErrorDomainLimitReached, with the key
                /// "DomainAdmin.frmUser_ErrorDomainLimitReached". Changing one resource entry
                /// leaves the other as it was.
                /// </summary>
                public static string ErrorDomainLimitReached { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAlias_ErrorDomainLimitReached"); } }
                public static string ErrorForwardNotAllowed { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAlias_ErrorForwardNotAllowed"); } }
                public static string ErrorInvalidEmails { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAlias_ErrorInvalidEmails"); } }
                public static string ErrorNameCannotHaveWhitespace { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAlias_ErrorNameCannotHaveWhitespace"); } }
                /// <summary>
                /// ErrorNoEmails and ErrorInvalidEmails are separate keys; callers pick which one
                /// to read for each case.
                /// </summary>
                public static string ErrorNoEmails { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAlias_ErrorNoEmails"); } }
                public static string ErrorUnknownAlias { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAlias_ErrorUnknownAlias"); } }
                /// <summary>
                /// Labels and error texts share this class and the same getter shape; only the key
                /// literal differs.
                /// </summary>
                public static string IncludeAllDomainUsers { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAlias_IncludeAllDomainUsers"); } }
                /// <summary>
                /// frmAliases repeats InternalOnly with the key
                /// "DomainAdmin.frmAliases_InternalOnly". The two keys differ only by the plural s
                /// in the class segment, so take care when copying a literal between them.
                /// </summary>
                public static string InternalOnly { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAlias_InternalOnly"); } }
            }
            /// <summary>
            /// A one-member class whose prefix "DomainAdmin.frmAliasCatchAll_" keeps the class
            /// name's casing, including the capital A in All.
            /// </summary>
            public static class frmAliasCatchAll
            {
                /// <summary>
                /// The class spells CatchAll and the property spells SetCatchall; the key copies
                /// each part as written, giving "DomainAdmin.frmAliasCatchAll_SetCatchall".
                /// </summary>
                public static string SetCatchall { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAliasCatchAll_SetCatchall"); } }
            }
            public static class frmAliases
            {
                public static string InternalOnly { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmAliases_InternalOnly"); } }
            }
            /// <summary>
            /// Two entries with the prefix "DomainAdmin.frmDomainAlias_".
            /// </summary>
            public static class frmDomainAlias
            {
                public static string PointsTo { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainAlias_PointsTo"); } }
                /// <summary>
                /// VerifyDNS keeps the upper-case DNS in its key; "VerifyDns" would be a different
                /// literal.
                /// </summary>
                public static string VerifyDNS { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainAlias_VerifyDNS"); } }
            }
            /// <summary>
            /// The second-largest group in the file, with 28 entries. Every name, including
            /// lower-case ones such as nofws, relaxed and simple, is copied verbatim after
            /// "DomainAdmin.frmDomainKeys_".
            /// </summary>
            public static class frmDomainKeys
            {
                /// <summary>
                /// The three Canonicalization entries differ only by suffix (none, Body, Header),
                /// giving three distinct keys.
                /// </summary>
                public static string Canonicalization { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_Canonicalization"); } }
                public static string CanonicalizationBody { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_CanonicalizationBody"); } }
                public static string CanonicalizationHeader { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_CanonicalizationHeader"); } }
                public static string Certificate { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_Certificate"); } }
                public static string DkimSigning { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_DkimSigning"); } }
                public static string DnsEntryNote { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_DnsEntryNote"); } }
                /// <summary>
                /// DNSTestFailed and DnsTestSucceeded are cased differently, and each key repeats
                /// its own property's casing. A new key should be copied from its property, not
                /// from the entry above it.
                /// </summary>
                public static string DNSTestFailed { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_DNSTestFailed"); } }
                public static string DnsTestSucceeded { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_DnsTestSucceeded"); } }
                public static string EnableDkimSigning { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_EnableDkimSigning"); } }
                /// <summary>
                /// EnableDkimSigning and EnableDomainKeySigning are separate properties with
                /// separate keys.
                /// </summary>
                public static string EnableDomainKeySigning { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_EnableDomainKeySigning"); } }
                public static string HashAlgorithm { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_HashAlgorithm"); } }
                public static string HeaderFields { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_HeaderFields"); } }
                public static string HeaderFieldSigning { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_HeaderFieldSigning"); } }
                /// <summary>
                /// Each of the four HeaderSigning_ entries has an underscore inside its name, so
                /// its key holds two underscores, as in
                /// "DomainAdmin.frmDomainKeys_HeaderSigning_AllFields".
                /// </summary>
                public static string HeaderSigning_AllFields { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_HeaderSigning_AllFields"); } }
                public static string HeaderSigning_AllFieldsExceptSpecified { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_HeaderSigning_AllFieldsExceptSpecified"); } }
                public static string HeaderSigning_AllFieldsSpecified { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_HeaderSigning_AllFieldsSpecified"); } }
                public static string HeaderSigning_AllNonRepeatableFields { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_HeaderSigning_AllNonRepeatableFields"); } }
                public static string KeySize { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_KeySize"); } }
                /// <summary>
                /// C# member names are case-sensitive, so a caller must write frmDomainKeys.nofws
                /// exactly, in lower case, to reach this getter.
                /// </summary>
                public static string nofws { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_nofws"); } }
                public static string relaxed { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_relaxed"); } }
                public static string Selector { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_Selector"); } }
                /// <summary>
                /// Digits are allowed after the first character of a name, so SHA1 and SHA256 give
                /// keys ending in "_SHA1" and "_SHA256".
                /// </summary>
                public static string SHA1 { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_SHA1"); } }
                public static string SHA256 { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_SHA256"); } }
                public static string Signing { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_Signing"); } }
                public static string simple { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_simple"); } }
                public static string TestDNS { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_TestDNS"); } }
                /// <summary>
                /// TXTRecordName and TXTRecordValue keep the upper-case TXT in both the name and
                /// the key.
                /// </summary>
                public static string TXTRecordName { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_TXTRecordName"); } }
                public static string TXTRecordValue { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainKeys_TXTRecordValue"); } }
            }
            /// <summary>
            /// A single-entry class; its key is "DomainAdmin.frmDomainResource_SharedWith".
            /// </summary>
            public static class frmDomainResource
            {
                public static string SharedWith { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainResource_SharedWith"); } }
            }
            /// <summary>
            /// Settings labels with the prefix "DomainAdmin.frmDomainSettings_"; names such as
            /// AliasGal go unchanged into the key.
            /// </summary>
            public static class frmDomainSettings
            {
                public static string AliasGal { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainSettings_AliasGal"); } }
                public static string AllowAvailability { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainSettings_AllowAvailability"); } }
                public static string DisableDelivery { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainSettings_DisableDelivery"); } }
                public static string DoNotRedirect { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainSettings_DoNotRedirect"); } }
                public static string MailingListsGal { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainSettings_MailingListsGal"); } }
                /// <summary>
                /// Override here and OverrideOff/OverrideOn under frmFooter are distinct keys,
                /// because both the class segment and the name differ.
                /// </summary>
                public static string Override { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainSettings_Override"); } }
                public static string RedirectTo { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmDomainSettings_RedirectTo"); } }
            }
            /// <summary>
            /// Two entries with the prefix "DomainAdmin.frmFooter_"; Off and On are separate
            /// resource entries.
            /// </summary>
            public static class frmFooter
            {
                public static string OverrideOff { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmFooter_OverrideOff"); } }
                public static string OverrideOn { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmFooter_OverrideOn"); } }
            }
            /// <summary>
            /// Import texts with the prefix "DomainAdmin.frmImportUsers_".
            /// </summary>
            public static class frmImportUsers
            {
                public static string ADOrganizationalUnit { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmImportUsers_ADOrganizationalUnit"); } }
                public static string CouldNotCreateUsers { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmImportUsers_CouldNotCreateUsers"); } }
                /// <summary>
                /// The success text CreateUsersSuccess and the failure text CouldNotCreateUsers
                /// have separate keys; this class does not choose between them.
                /// </summary>
                public static string CreateUsersSuccess { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmImportUsers_CreateUsersSuccess"); } }
                public static string NoUserImport { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmImportUsers_NoUserImport"); } }
            }
            /// <summary>
            /// frmListSubscriberUpload declares these same three property names, but the class
            /// segment in each literal keeps all six keys distinct.
            /// </summary>
            public static class frmListedUpload
            {
                public static string FileIsRequired { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListedUpload_FileIsRequired"); } }
                public static string InvalidFileType { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListedUpload_InvalidFileType"); } }
                public static string UnableToImportInvalidFile { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListedUpload_UnableToImportInvalidFile"); } }
            }
            /// <summary>
            /// Two entries whose keys are "DomainAdmin.frmListedUser_BlacklistedUser" and
            /// "DomainAdmin.frmListedUser_WhitelistedUser".
            /// </summary>
            public static class frmListedUser
            {
                public static string BlacklistedUser { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListedUser_BlacklistedUser"); } }
                public static string WhitelistedUser { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListedUser_WhitelistedUser"); } }
            }
            /// <summary>
            /// frmListedUsers, with a plural s, is its own class with its own prefix and a single
            /// entry, separate from frmListedUser above.
            /// </summary>
            public static class frmListedUsers
            {
                public static string WhitelistedUsers { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListedUsers_WhitelistedUsers"); } }
            }
            /// <summary>
            /// List texts with the prefix "DomainAdmin.frmLists_".
            /// </summary>
            public static class frmLists
            {
                public static string DoubleOptInRequiresUrl { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmLists_DoubleOptInRequiresUrl"); } }
                public static string ErrorFailedToSend { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmLists_ErrorFailedToSend"); } }
                public static string ListName { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmLists_ListName"); } }
                public static string Moderator { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmLists_Moderator"); } }
                public static string Subscribers { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmLists_Subscribers"); } }
                public static string SuccessfullySentDigest { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmLists_SuccessfullySentDigest"); } }
            }
            /// <summary>
            /// The largest group in the file, with 52 entries, all using the prefix
            /// "DomainAdmin.frmListSettings_". To add one, copy a line and change both the property
            /// name and the key suffix; changing only one leaves them out of step.
            /// </summary>
            public static class frmListSettings
            {
                public static string AllowSubjectUnsub { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_AllowSubjectUnsub"); } }
                public static string AnyonePostWarning { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_AnyonePostWarning"); } }
                public static string ChooseModerator { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ChooseModerator"); } }
                public static string Contents { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_Contents"); } }
                public static string CustomUnsubscribeText { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_CustomUnsubscribeText"); } }
                public static string DisableListErrorReplies { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_DisableListErrorReplies"); } }
                public static string DisableMailingList { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_DisableMailingList"); } }
                /// <summary>
                /// The key copies DoNotSet exactly: "DomainAdmin.frmListSettings_DoNotSet".
                /// </summary>
                public static string DoNotSet { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_DoNotSet"); } }
                public static string EnableDigest { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_EnableDigest"); } }
                public static string EnableDoubleOptIn { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_EnableDoubleOptIn"); } }
                public static string EnableFooter { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_EnableFooter"); } }
                public static string EnableHeader { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_EnableHeader"); } }
                public static string EnableLIST { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_EnableLIST"); } }
                public static string EnablePostersList { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_EnablePostersList"); } }
                public static string EnableSep { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_EnableSep"); } }
                public static string EnableSubscriptions { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_EnableSubscriptions"); } }
                /// <summary>
                /// ErrorAlreadyTaken and ErrorAlreadyTakenEdit are separate keys, and callers
                /// choose which to read.
                /// </summary>
                public static string ErrorAlreadyTaken { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ErrorAlreadyTaken"); } }
                public static string ErrorAlreadyTakenEdit { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ErrorAlreadyTakenEdit"); } }
                public static string ErrorFailedToCreate { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ErrorFailedToCreate"); } }
                public static string ErrorListLimitReached { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ErrorListLimitReached"); } }
                public static string ErrorNoModerator { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ErrorNoModerator"); } }
                public static string FailedToLoad { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_FailedToLoad"); } }
                public static string InvalidModerator { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_InvalidModerator"); } }
                public static string LastSent { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_LastSent"); } }
                public static string ListAddress { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ListAddress"); } }
                public static string ListMessageFrom { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ListMessageFrom"); } }
                public static string ListMessageReplyTo { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ListMessageReplyTo"); } }
                public static string ListMessageTo { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ListMessageTo"); } }
                public static string ListModerator { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ListModerator"); } }
                public static string NoSpaces { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_NoSpaces"); } }
                public static string PosterAddress { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_PosterAddress"); } }
                /// <summary>
                /// Each PostOption_ entry keeps its inner underscore in the key, as in
                /// "DomainAdmin.frmListSettings_PostOption_Moderator".
                /// </summary>
                public static string PostOption_Moderator { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_PostOption_Moderator"); } }
                public static string PostOption_Subscribers { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_PostOption_Subscribers"); } }
                public static string ReplyToList { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_ReplyToList"); } }
                public static string SendBoth { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_SendBoth"); } }
                public static string SendPlainText { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_SendPlainText"); } }
                public static string SendSubscribeEmail { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_SendSubscribeEmail"); } }
                public static string SendType { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_SendType"); } }
                public static string SendUnsubscribeEmail { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_SendUnsubscribeEmail"); } }
                public static string StripAttachments { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_StripAttachments"); } }
                public static string SubjectPrefix { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_SubjectPrefix"); } }
                public static string SubscribeEmail { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_SubscribeEmail"); } }
                public static string SubscriberAddress { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_SubscriberAddress"); } }
                public static string SystemMessages { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_SystemMessages"); } }
                public static string Templates { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_Templates"); } }
                /// <summary>
                /// Trigger_Days, Trigger_Manual and Trigger_Size have an underscore inside the
                /// name, while TriggerType and TriggerUnits do not. Each key copies its own form.
                /// </summary>
                public static string Trigger_Days { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_Trigger_Days"); } }
                public static string Trigger_Manual { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_Trigger_Manual"); } }
                public static string Trigger_Size { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_Trigger_Size"); } }
                public static string TriggerType { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_TriggerType"); } }
                public static string TriggerUnits { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_TriggerUnits"); } }
                public static string Weekly { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_Weekly"); } }
                /// <summary>
                /// The last list-settings entry, following the same getter shape as the rest.
                /// </summary>
                public static string WhoCanPost { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSettings_WhoCanPost"); } }
            }
            /// <summary>
            /// Subscriber texts with the prefix "DomainAdmin.frmListSubscriber_".
            /// </summary>
            public static class frmListSubscriber
            {
                public static string BounceTime { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriber_BounceTime"); } }
                /// <summary>
                /// CannotSelectMoreThanOne and MustSelectOneToView are separate keys; this class
                /// only supplies the text and checks no selection.
                /// </summary>
                public static string CannotSelectMoreThanOne { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriber_CannotSelectMoreThanOne"); } }
                public static string MessageLog { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriber_MessageLog"); } }
                public static string MustSelectOneToView { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriber_MustSelectOneToView"); } }
                public static string NoListsSetup { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriber_NoListsSetup"); } }
                public static string NoSubscriberFieldsSetup { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriber_NoSubscriberFieldsSetup"); } }
            }
            /// <summary>
            /// A single-entry class; its key is "DomainAdmin.frmListSubscriberField_NameInUse".
            /// </summary>
            public static class frmListSubscriberField
            {
                public static string NameInUse { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriberField_NameInUse"); } }
            }
            /// <summary>
            /// The prefix "DomainAdmin.frmListSubscribers_" differs from frmListSubscriber only by
            /// the trailing s.
            /// </summary>
            public static class frmListSubscribers
            {
                /// <summary>
                /// MaxUploadSize returns a string from the lookup, like every member here; this
                /// class holds no numeric limit.
                /// </summary>
                public static string MaxUploadSize { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscribers_MaxUploadSize"); } }
                public static string Replace { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscribers_Replace"); } }
            }
            /// <summary>
            /// The same three names as frmListedUpload, under the prefix
            /// "DomainAdmin.frmListSubscriberUpload_".
            /// </summary>
            public static class frmListSubscriberUpload
            {
                public static string FileIsRequired { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriberUpload_FileIsRequired"); } }
                public static string InvalidFileType { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriberUpload_InvalidFileType"); } }
                public static string UnableToImportInvalidFile { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListSubscriberUpload_UnableToImportInvalidFile"); } }
            }
            public static partial class frmUser
            {
                /// <summary>
                /// Reads "DomainAdmin.frmUser_ErrorDomainLimitReached", separate from the frmAlias
                /// entry with the same name.
                /// </summary>
                public static string ErrorDomainLimitReached { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUser_ErrorDomainLimitReached"); } }
                public static string ErrorUserNotCreated { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUser_ErrorUserNotCreated"); } }
                public static string ErrorUserSettingsNotSaved { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUser_ErrorUserSettingsNotSaved"); } }
                /// <summary>
                /// LimitExceeded and UserLimitExceeded are two distinct keys under
                /// "DomainAdmin.frmUser_".
                /// </summary>
                public static string LimitExceeded { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUser_LimitExceeded"); } }
                public static string NoWindowsDomainWarning { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUser_NoWindowsDomainWarning"); } }
                /// <summary>
                /// The last member in the file, and it follows the same pattern: it reads
                /// "DomainAdmin.frmUser_UserLimitExceeded" on every access.
                /// </summary>
                public static string UserLimitExceeded { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUser_UserLimitExceeded"); } }
            }
        }
    }
}
