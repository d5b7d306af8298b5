/*
 * Exposes fixed text for the system-administration forms and a few user controls as static,
 * read-only string properties. Each property forwards one literal key to
 * ResourceManager.GetGlobalResourceString from the imported namespace and returns the result
 * unchanged. Properties sit in nested static classes, so a caller writes
 * Strings.SystemAdmin.frmSpool.Sender, and the key repeats that path as
 * "<group>.<class>_<property>". Nothing is cached or stored, so every read performs a fresh
 * lookup. Strings, SystemAdmin, UserControls and two inner classes are partial, so other files may
 * add members to them.
 */
using EvbeDex.Common;

/// <summary>
/// Strings: 
///     Provide a way to have static interpretations of verbiage that is in our global resx file.  
/// </summary>
namespace RenbeRix.HelperClasses
{
    public static partial class Strings
    {
        #region SystemAdmin Form Verbiage



        public static partial class SystemAdmin
        {
            /// <summary>
            /// Holds the labels for the spam-list settings form, with keys that all begin
            /// "SystemAdmin.frmSpamLists_". The quoted key, not the property name, decides which
            /// resource entry is read. Renaming a property with a refactoring tool leaves lookups
            /// working. Editing the literal needs a matching resource entry, and the compiler
            /// cannot catch a typo in it.
            /// </summary>
            public static class frmSpamLists
            {
                /// <summary>
                /// The getter body runs on every access and makes a new lookup call each time. Code
                /// that reads the same label many times, for example while filling grid rows, can
                /// read it once into a local and reuse it.
                /// </summary>
                public static string AttemptsBeforeFailure { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_AttemptsBeforeFailure"); } }
                /// <summary>
                /// The key segment after the underscore matches the property name exactly. Keeping
                /// that one-to-one pattern lets a maintainer find the resource entry for any
                /// property by joining the class path and the member name.
                /// </summary>
                public static string BayesianMaxMB { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_BayesianMaxMB"); } }
                public static string BayesianRequiredMessages { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_BayesianRequiredMessages"); } }
                /// <summary>
                /// The five *Weight properties (Bulk, Confirmed, None, Suspect, Unknown) follow the
                /// same scheme: the key is "SystemAdmin.frmSpamLists_" plus the property name. A
                /// new weight label needs both a new property in this form and a resource entry
                /// with the matching key.
                /// </summary>
                public static string BulkWeight { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_BulkWeight"); } }
                public static string ConfirmedWeight { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_ConfirmedWeight"); } }
                public static string ListSettings { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_ListSettings"); } }
                public static string NoneWeight { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_NoneWeight"); } }
                /// <summary>
                /// Any format placeholders are part of the resource entry, not this getter, which
                /// passes the text through unchanged. A caller that formats the result has to
                /// supply as many arguments as the stored text expects.
                /// </summary>
                public static string SpamListFormat { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_SpamListFormat"); } }
                public static string SuspectWeight { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_SuspectWeight"); } }
                public static string UnknownWeight { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_UnknownWeight"); } }
                /// <summary>
                /// The generic name is safe because the key is scoped by its class segment.
                /// "SystemAdmin.frmSpamLists_Value" cannot collide with a Value property added to
                /// another nested class, whose key would carry a different prefix.
                /// </summary>
                public static string Value { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamLists_Value"); } }
            }
            /// <summary>
            /// A single-member class keeps the "frmSpamRBL" key segment in line with the class
            /// name. If the class were renamed, the literal would still point at the old segment
            /// until it was edited by hand.
            /// </summary>
            public static class frmSpamRBL
            {
                /// <summary>
                /// Reads the key "SystemAdmin.frmSpamRBL_RBL". The repeated letters are two
                /// different parts, the class segment and the property segment, joined by the
                /// underscore.
                /// </summary>
                public static string RBL { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamRBL_RBL"); } }
            }
            /// <summary>
            /// Holds the two labels for the URIBL form. Both keys share the
            /// "SystemAdmin.frmSpamURIBL_" prefix, so moving either property into another class
            /// would also mean changing its key string.
            /// </summary>
            public static class frmSpamURIBL
            {
                /// <summary>
                /// Like every getter here, this returns only display text. Any numeric limit behind
                /// the label is handled elsewhere and is not enforced or validated by this
                /// property.
                /// </summary>
                public static string MaxWeight { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamURIBL_MaxWeight"); } }
                public static string URIBL { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamURIBL_URIBL"); } }
            }
            /// <summary>
            /// The spool form has the largest group of strings in this section: action labels,
            /// status labels, column captions and messages. The property names keep internal
            /// underscores to group related entries.
            /// </summary>
            public static class frmSpool
            {
                /// <summary>
                /// An underscore inside a property name is copied into the key, which gives
                /// "SystemAdmin.frmSpool_Action_Force". Only the first underscore separates class
                /// from property, so a tool that parses keys must split on the first underscore,
                /// not the last.
                /// </summary>
                public static string Action_Force { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Action_Force"); } }
                public static string Action_Resend { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Action_Resend"); } }
                public static string Action_Reset { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Action_Reset"); } }
                /// <summary>
                /// Text that a caller fills with a count can only be formatted by the caller. This
                /// getter adds no argument handling and returns the stored string as is.
                /// </summary>
                public static string DecludeMessageCount { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_DecludeMessageCount"); } }
                public static string Filename { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Filename"); } }
                public static string Filter { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Filter"); } }
                /// <summary>
                /// The forcing message and the Action_Force label have separate keys, so each can
                /// be translated or changed in the resource file without affecting the other.
                /// </summary>
                public static string ForceMsg { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_ForceMsg"); } }
                public static string NextDeliveryAttempt { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_NextDeliveryAttempt"); } }
                public static string PrioritySet { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_PrioritySet"); } }
                /// <summary>
                /// The three Quarantine* properties share a name prefix, but each still reads its
                /// own key. Grouping them by name does not make them share a value.
                /// </summary>
                public static string QuarantineDuration { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_QuarantineDuration"); } }
                public static string QuarantineSpamOut { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_QuarantineSpamOut"); } }
                public static string QuarantineVirus { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_QuarantineVirus"); } }
                public static string Sender { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Sender"); } }
                public static string SpoolNotRunning { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_SpoolNotRunning"); } }
                /// <summary>
                /// The six Status_* properties (Delivered, Local, Quarantined, Remote, Unknown,
                /// Waiting, Writing make seven including Unknown) each return one fixed label.
                /// Picking the right label for a spool entry is done by the caller. Nothing here
                /// maps a state value to one of these properties.
                /// </summary>
                public static string Status_Delivered { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Status_Delivered"); } }
                public static string Status_Local { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Status_Local"); } }
                public static string Status_Quarantined { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Status_Quarantined"); } }
                public static string Status_Remote { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Status_Remote"); } }
                public static string Status_Unknown { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Status_Unknown"); } }
                public static string Status_Waiting { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Status_Waiting"); } }
                public static string Status_Writing { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Status_Writing"); } }
                /// <summary>
                /// Like the rest of the class, this getter returns a fresh lookup on every read.
                /// The label can therefore differ between two reads if the resource store gives
                /// different results between them.
                /// </summary>
                public static string Throttled { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_Throttled"); } }
                public static string TimeInQuarantine { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_TimeInQuarantine"); } }
                public static string TimeInSpool { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpool_TimeInSpool"); } }
            }
            /// <summary>
            /// Holds the error and empty-state texts for the spool detail form, keyed under
            /// "SystemAdmin.frmSpoolDetails_". This prefix starts with the "frmSpool" prefix but
            /// stays distinct because the next character differs from the underscore used by
            /// frmSpool keys.
            /// </summary>
            public static class frmSpoolDetails
            {
                /// <summary>
                /// The getter only returns message text. Catching the failure and choosing to show
                /// this string happens in the calling code.
                /// </summary>
                public static string ErrorGettingRecipients { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpoolDetails_ErrorGettingRecipients"); } }
                public static string ErrorInvalidFilename { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpoolDetails_ErrorInvalidFilename"); } }
                public static string ErrorMessageDeleted { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpoolDetails_ErrorMessageDeleted"); } }
                /// <summary>
                /// Gives the empty-list text as its own key, separate from the error texts above,
                /// so that "no recipients" and "failed to get recipients" can read differently to
                /// the user.
                /// </summary>
                public static string NoRecipients { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpoolDetails_NoRecipients"); } }
            }
            /// <summary>
            /// Holds the validation messages for the single-administrator form. The class name
            /// differs from the next class only by a final "s", and the key literals keep that
            /// difference, so the two sets of entries stay apart.
            /// </summary>
            public static class frmSystemAdministrator
            {
                /// <summary>
                /// The duplicate-username check is done elsewhere. This getter supplies only the
                /// message shown when that check fails.
                /// </summary>
                public static string AdminWithUsernameAlreadyExists { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSystemAdministrator_AdminWithUsernameAlreadyExists"); } }
                public static string OldPassword { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSystemAdministrator_OldPassword"); } }
                /// <summary>
                /// Gives the message for a confirmation mismatch. Comparing the two password fields
                /// is the caller's job, and this property carries no logic of its own.
                /// </summary>
                public static string WarningConfirmNotMatch { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSystemAdministrator_WarningConfirmNotMatch"); } }
            }
            /// <summary>
            /// The plural class has one member with keys under
            /// "SystemAdmin.frmSystemAdministrators_". Confusing it with the singular class above
            /// would read a different resource entry.
            /// </summary>
            public static class frmSystemAdministrators
            {
                public static string UnableToDeletePrimaryAdmin { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSystemAdministrators_UnableToDeletePrimaryAdmin"); } }
            }
            /// <summary>
            /// Holds the captions for the traffic dashboard. The three *Con properties follow one
            /// pattern, so a caption for another protocol would add a property and a key built the
            /// same way.
            /// </summary>
            public static class frmTrafficDashboard
            {
                public static string Connections { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmTrafficDashboard_Connections"); } }
                public static string DeliveryThreads { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmTrafficDashboard_DeliveryThreads"); } }
                public static string IMAPCon { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmTrafficDashboard_IMAPCon"); } }
                public static string POPCon { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmTrafficDashboard_POPCon"); } }
                public static string SMTPCon { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmTrafficDashboard_SMTPCon"); } }
                public static string Usage { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmTrafficDashboard_Usage"); } }
            }
            /// <summary>
            /// Holds the messages for the log viewer. The size in the property name is only part of
            /// an identifier. The text shown to users comes entirely from the resource entry, which
            /// can be changed without touching this code.
            /// </summary>
            public static class frmViewLogs
            {
                public static string LimitedTo1MB { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmViewLogs_LimitedTo1MB"); } }
                /// <summary>
                /// "No file found" and "no results" have separate keys, so a caller can tell a
                /// missing log file apart from a search that matched nothing.
                /// </summary>
                public static string NoFileFound { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmViewLogs_NoFileFound"); } }
                public static string NoResults { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmViewLogs_NoResults"); } }
                public static string RelatedTraffic { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmViewLogs_RelatedTraffic"); } }
            }
            /// <summary>
            /// Holds the labels and notes for the virus administration form, keyed under
            /// "SystemAdmin.frmVirusAdministration_". Several engine-specific entries sit next to
            /// generic ones, all following the same key pattern.
            /// </summary>
            public static class frmVirusAdministration
            {
                /// <summary>
                /// The Action_ prefix works as in frmSpool: the key keeps both underscores,
                /// "frmVirusAdministration_Action_InformSender".
                /// </summary>
                public static string Action_InformSender { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_Action_InformSender"); } }
                public static string CommandLineAv { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_CommandLineAv"); } }
                public static string CommandLineEnabled { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_CommandLineEnabled"); } }
                /// <summary>
                /// The three properties with a shared prefix differ only in their suffix. Each
                /// reads its own key, and a mistake in one suffix inside the literal would quietly
                /// read a different or missing entry.
                /// </summary>
                public static string CommtouchHigh { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_CommtouchHigh"); } }
                public static string CommtouchMedium { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_CommtouchMedium"); } }
                public static string CommtouchVirus { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_CommtouchVirus"); } }
                public static string DisabledOrRemote { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_DisabledOrRemote"); } }
                public static string EnableCommtouchAV { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_EnableCommtouchAV"); } }
                /// <summary>
                /// Longer explanatory text is stored the same way as short labels. This getter
                /// returns it whole, and any line breaks or markup inside it come from the resource
                /// entry.
                /// </summary>
                public static string NoteBody { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_NoteBody"); } }
                public static string QuarantineDirectory { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_QuarantineDirectory"); } }
                public static string RealTimeEnabled { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_RealTimeEnabled"); } }
                public static string Remote { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_Remote"); } }
                public static string ServiceAV { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_ServiceAV"); } }
                public static string Updating { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_Updating"); } }
                public static string VirusAction { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_VirusAction"); } }
                public static string VirusDefinitions { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_VirusDefinitions"); } }
                /// <summary>
                /// Ends the virus group. As with every property in this class, adding an entry
                /// means writing a property and its resource key as a pair.
                /// </summary>
                public static string VirusQuarantine { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmVirusAdministration_VirusQuarantine"); } }
            }
            /// <summary>
            /// Holds the text for the welcome and setup form. This is the largest class in the
            /// section, and it mixes step captions, option names, their detail texts and notes.
            /// </summary>
            public static class frmWelcome
            {
                /// <summary>
                /// Labels without a "Details" suffix have a matching *Details property for several
                /// options, such as HighSpam and HighSpamDetails. Each pair reads two separate
                /// keys, so a caption and its description can be edited on their own.
                /// </summary>
                public static string AbuseChecks { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_AbuseChecks"); } }
                public static string Activation { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_Activation"); } }
                public static string AddCustomHelpInformationToLogin { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_AddCustomHelpInformationToLogin"); } }
                public static string AddHelpItemToMenu { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_AddHelpItemToMenu"); } }
                public static string ClamAVSplash1 { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_ClamAVSplash1"); } }
                /// <summary>
                /// Dns1 and Dns2 are separate keys with numeric suffixes. Adding a third would need
                /// both a new property and a new resource entry, since nothing here builds keys in
                /// a loop.
                /// </summary>
                public static string Dns1 { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_Dns1"); } }
                public static string Dns2 { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_Dns2"); } }
                public static string DNSNote { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_DNSNote"); } }
                public static string DomainsPath { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_DomainsPath"); } }
                public static string DoNotChange { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_DoNotChange"); } }
                public static string DoNotChangeAbuse { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_DoNotChangeAbuse"); } }
                public static string GreyListing { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_GreyListing"); } }
                public static string HighSpam { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_HighSpam"); } }
                public static string HighSpamDetails { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_HighSpamDetails"); } }
                public static string IMAPRetrievalPath { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_IMAPRetrievalPath"); } }
                public static string IPBinding { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_IPBinding"); } }
                public static string LicenseEnterAdditionalInfo { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_LicenseEnterAdditionalInfo"); } }
                public static string LoginDisplayInfo { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_LoginDisplayInfo"); } }
                public static string LogsPath { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_LogsPath"); } }
                /// <summary>
                /// The spam-level captions (LowSpam, MedSpam, HighSpam, NoSpam) and the abuse-level
                /// captions (StrictAbuse, RelaxedAbuse, NoAbuse) are listed by name, not in level
                /// order. Their order in the code has no effect on lookups.
                /// </summary>
                public static string LowSpam { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_LowSpam"); } }
                public static string LowSpamDetails { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_LowSpamDetails"); } }
                public static string MedSpam { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_MedSpam"); } }
                public static string MedSpamDetails { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_MedSpamDetails"); } }
                public static string NoAbuse { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_NoAbuse"); } }
                public static string NoSpam { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_NoSpam"); } }
                public static string PathsNote { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_PathsNote"); } }
                public static string PopRetrievalPath { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_PopRetrievalPath"); } }
                public static string PrimaryIPs { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_PrimaryIPs"); } }
                public static string Progress { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_Progress"); } }
                public static string RelaxedAbuse { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_RelaxedAbuse"); } }
                public static string RelaxedAbuseDetails { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_RelaxedAbuseDetails"); } }
                /// <summary>
                /// The short name is used as it stands. Its key is "SystemAdmin.frmWelcome_SA",
                /// built from the same class-and-property pattern as its neighbors.
                /// </summary>
                public static string SA { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_SA"); } }
                /// <summary>
                /// This property follows the same pattern, giving the key
                /// "SystemAdmin.frmWelcome_ZallaLioPaths".
                /// </summary>
                public static string ZallaLioPaths { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_ZallaLioPaths"); } }
                public static string SpamAssassinRemoved { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_SpamAssassinRemoved"); } }
                public static string SpamChecks { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_SpamChecks"); } }
                public static string StrictAbuse { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_StrictAbuse"); } }
                public static string StrictAbuseDetails { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_StrictAbuseDetails"); } }
                public static string SystemCredentials { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_SystemCredentials"); } }
                public static string SystemSettings { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_SystemSettings"); } }
                public static string UpgradeMessage { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_UpgradeMessage"); } }
                /// <summary>
                /// Ends the welcome group. Like every member here, it makes a new resource lookup
                /// each time it is read.
                /// </summary>
                public static string WelcomeMessage { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmWelcome_WelcomeMessage"); } }
            }
        }

        #endregion

        #region UserControls

        public static partial class UserControls
        {
            /// <summary>
            /// The UserControls group uses the "UserControls." key prefix instead of
            /// "SystemAdmin.", so a control class with the same name as a form class would still
            /// resolve to different entries.
            /// </summary>
            public static class FileUploader
            {
                /// <summary>
                /// Keys in this group follow the same
                /// "&lt;group&gt;.&lt;class&gt;_&lt;property&gt;" shape, giving
                /// "UserControls.FileUploader_LocalFilePath".
                /// </summary>
                public static string LocalFilePath { get { return ResourceManager.GetGlobalResourceString("UserControls.FileUploader_LocalFilePath"); } }
                /// <summary>
                /// The label text is the only thing provided here. Any upload size limit is
                /// enforced elsewhere, not by this getter.
                /// </summary>
                public static string MaxUploadSize { get { return ResourceManager.GetGlobalResourceString("UserControls.FileUploader_MaxUploadSize"); } }
            }
            public static partial class FlashFileUpload
            {
                /// <summary>
                /// Its containing class is partial, so other files may declare more members of
                /// FlashFileUpload. Those members must still avoid duplicate property names across
                /// all the parts.
                /// </summary>
                public static string GenericError { get { return ResourceManager.GetGlobalResourceString("UserControls.FlashFileUpload_GenericError"); } }
            }
            /// <summary>
            /// Holds the prompts for pushing settings out to users. The Prop* names mark single
            /// settings, and their keys keep that prefix after the class segment.
            /// </summary>
            public static class PropagateUserSettings
            {
                /// <summary>
                /// The two Change* entries read different keys, so the wording for domain defaults
                /// and for existing users can differ.
                /// </summary>
                public static string ChangeDomUserDefaults { get { return ResourceManager.GetGlobalResourceString("UserControls.PropagateUserSettings_ChangeDomUserDefaults"); } }
                public static string ChangeUserSettings { get { return ResourceManager.GetGlobalResourceString("UserControls.PropagateUserSettings_ChangeUserSettings"); } }
                public static string PropComposeFontSize { get { return ResourceManager.GetGlobalResourceString("UserControls.PropagateUserSettings_PropComposeFontSize"); } }
                public static string PropPlusAddressAction { get { return ResourceManager.GetGlobalResourceString("UserControls.PropagateUserSettings_PropPlusAddressAction"); } }
                public static string PropSortMessagesDesc { get { return ResourceManager.GetGlobalResourceString("UserControls.PropagateUserSettings_PropSortMessagesDesc"); } }
            }
            public static partial class UserSettings
            {
                /// <summary>
                /// UserSettings is partial, so its members may be spread across several files. A
                /// new property added in any part must not reuse a name already declared in another
                /// part.
                /// </summary>
                public static string AuthTypeDefault { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_AuthTypeDefault"); } }
                public static string AutoMarkAsRead { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_AutoMarkAsRead"); } }
                public static string AutoMarkPOP3DownloadsAsRead { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_AutoMarkPOP3DownloadsAsRead"); } }
                public static string AutoMarkSpamAsRead { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_AutoMarkSpamAsRead"); } }
                public static string AutoPopupReminders { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_AutoPopupReminders"); } }
                public static string AutoSaveDraft { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_AutoSaveDraft"); } }
                public static string AutoTrust { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_AutoTrust"); } }
                public static string BlockImages { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_BlockImages"); } }
                public static string ComposeAs { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ComposeAs"); } }
                public static string ComposeFont { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ComposeFont"); } }
                public static string ComposeFontSize { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ComposeFontSize"); } }
                public static string ConnectedAccounts { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ConnectedAccounts"); } }
                public static string CurrentPassword { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_CurrentPassword"); } }
                public static string DeletedMessages { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_DeletedMessages"); } }
                public static string DeleteMessageOnForward { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_DeleteMessageOnForward"); } }
                /// <summary>
                /// The two Disable* options that differ by "Dont" read separate keys. A typo that
                /// drops those letters from the literal would make both properties show the same
                /// text.
                /// </summary>
                public static string DisableAndAllowMail { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_DisableAndAllowMail"); } }
                public static string DisableAndDontAllowMail { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_DisableAndDontAllowMail"); } }
                public static string DisableReminders { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_DisableReminders"); } }
                public static string DisableUser { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_DisableUser"); } }
                public static string DisplayMessagesAs { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_DisplayMessagesAs"); } }
                public static string DisplaySettings { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_DisplaySettings"); } }
                public static string DomainAdmin { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_DomainAdmin"); } }
                public static string EmbedReplies { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_EmbedReplies"); } }
                public static string EnableActiveSync { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_EnableActiveSync"); } }
                public static string EnableIMAPRetrieval { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_EnableIMAPRetrieval"); } }
                public static string EnablePopRetrieval { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_EnablePopRetrieval"); } }
                public static string EnableSmtpAccounts { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_EnableSmtpAccounts"); } }
                public static string EnableSounds { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_EnableSounds"); } }
                public static string EnableToasts { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_EnableToasts"); } }
                /// <summary>
                /// The error messages for a wrong password and a missing password are separate
                /// entries. The checks that decide which one to show are done by the caller.
                /// </summary>
                public static string ErrorIncorrectPassword { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ErrorIncorrectPassword"); } }
                public static string ErrorPasswordMustBeSet { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ErrorPasswordMustBeSet"); } }
                public static string ExcludeXOrig { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ExcludeXOrig"); } }
                public static string Forwarding { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_Forwarding"); } }
                public static string ForwardingAddress { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ForwardingAddress"); } }
                public static string ForwardingMethod { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ForwardingMethod"); } }
                public static string LockPassword { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_LockPassword"); } }
                public static string MailboxSize { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_MailboxSize"); } }
                /// <summary>
                /// Ends the portion of UserSettings in this file, closing on a unit label. Further
                /// members of the partial class can be added here or in another part, using the
                /// same key pattern.
                /// </summary>
                public static string Minutes { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_Minutes"); } }

            }

        }

        #endregion
    }
}
