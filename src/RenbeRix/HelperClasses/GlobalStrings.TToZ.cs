namespace RenbeRix.HelperClasses {
    using System;
    using System.CodeDom.Compiler;
    
    
    /// <summary>
    /// String resources embedded from resource files
    /// </summary>
    public static partial class GlobalStrings {
        
        
        /// <summary>
        /// Gets the value for the resource key "@SystemEventAttachments"
        /// </summary>
        public static string SystemEventAttachments {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SystemEventAttachments");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@SystemMessage"
        /// </summary>
        public static string SystemMessage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SystemMessage");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@SystemMessages"
        /// </summary>
        public static string SystemMessages {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SystemMessages");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Table"
        /// </summary>
        public static string Table {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Table");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TakeNoAction"
        /// </summary>
        public static string TakeNoAction {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TakeNoAction");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Task"
        /// </summary>
        public static string Task {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Task");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Tasks"
        /// </summary>
        public static string Tasks {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Tasks");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TaskTooltip"
        /// </summary>
        public static string TaskTooltip {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TaskTooltip");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Technical"
        /// </summary>
        public static string Technical {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Technical");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Template"
        /// </summary>
        public static string Template {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Template");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Templates"
        /// </summary>
        public static string Templates {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Templates");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TempPassword"
        /// </summary>
        public static string TempPassword {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TempPassword");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TempPasswordExtended"
        /// </summary>
        public static string TempPasswordExtended {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TempPasswordExtended");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TempPasswordExtendLimit"
        /// </summary>
        public static string TempPasswordExtendLimit {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TempPasswordExtendLimit");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TempPasswordGenerated"
        /// </summary>
        public static string TempPasswordGenerated {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TempPasswordGenerated");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TempPasswordRevoked"
        /// </summary>
        public static string TempPasswordRevoked {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TempPasswordRevoked");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TestConnection"
        /// </summary>
        public static string TestConnection {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TestConnection");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TestDNS"
        /// </summary>
        public static string TestDNS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TestDNS");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TestWasSuccessful"
        /// </summary>
        public static string TestWasSuccessful {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TestWasSuccessful");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Text"
        /// </summary>
        public static string Text {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Text");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TextToAdd"
        /// </summary>
        public static string TextToAdd {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TextToAdd");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@The"
        /// </summary>
        public static string The {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@The");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TheSender"
        /// </summary>
        public static string TheSender {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TheSender");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Third"
        /// </summary>
        public static string Third {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Third");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Threads"
        /// </summary>
        public static string Threads {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Threads");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ThrottleEvent_BouncesReceived"
        /// </summary>
        public static string ThrottleEvent_BouncesReceived {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ThrottleEvent_BouncesReceived");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ThrottleEvent_SmtpOutBandwidth"
        /// </summary>
        public static string ThrottleEvent_SmtpOutBandwidth {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ThrottleEvent_SmtpOutBandwidth");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Throttling"
        /// </summary>
        public static string Throttling {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Throttling");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ThrottlingActionDelay"
        /// </summary>
        public static string ThrottlingActionDelay {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ThrottlingActionDelay");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ThrottlingActionNone"
        /// </summary>
        public static string ThrottlingActionNone {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ThrottlingActionNone");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ThrottlingActionReject"
        /// </summary>
        public static string ThrottlingActionReject {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ThrottlingActionReject");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Thunderstorms"
        /// </summary>
        public static string Thunderstorms {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Thunderstorms");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Thursday"
        /// </summary>
        public static string Thursday {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Thursday");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Time"
        /// </summary>
        public static string Time {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Time");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Timeout"
        /// </summary>
        public static string Timeout {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Timeout");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Title"
        /// </summary>
        public static string Title {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Title");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TLS"
        /// </summary>
        public static string TLS {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TLS");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@To"
        /// </summary>
        public static string To {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@To");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ToAddress"
        /// </summary>
        public static string ToAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ToAddress");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ToAddresses"
        /// </summary>
        public static string ToAddresses {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ToAddresses");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Today"
        /// </summary>
        public static string Today {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Today");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ToFriendly"
        /// </summary>
        public static string ToFriendly {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ToFriendly");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TotalDisk"
        /// </summary>
        public static string TotalDisk {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TotalDisk");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TrialRequestNote"
        /// </summary>
        public static string TrialRequestNote {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TrialRequestNote");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@True"
        /// </summary>
        public static string True {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@True");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TrustedSender"
        /// </summary>
        public static string TrustedSender {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TrustedSender");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TrustedSenders"
        /// </summary>
        public static string TrustedSenders {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TrustedSenders");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@TryAgain"
        /// </summary>
        public static string TryAgain {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@TryAgain");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Tuesday"
        /// </summary>
        public static string Tuesday {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Tuesday");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Type"
        /// </summary>
        public static string Type {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Type");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Typing"
        /// </summary>
        public static string Typing {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Typing");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UnableToFindCalendar"
        /// </summary>
        public static string UnableToFindCalendar {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UnableToFindCalendar");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@unavailable"
        /// </summary>
        public static string unavailable {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@unavailable");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Unblock"
        /// </summary>
        public static string Unblock {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Unblock");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UnblockedSender"
        /// </summary>
        public static string UnblockedSender {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UnblockedSender");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Undo"
        /// </summary>
        public static string Undo {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Undo");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Unknown"
        /// </summary>
        public static string Unknown {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Unknown");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Unlimited"
        /// </summary>
        public static string Unlimited {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Unlimited");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UnnamedAttachment"
        /// </summary>
        public static string UnnamedAttachment {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UnnamedAttachment");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UnnamedDeliveryStatusMessagePart"
        /// </summary>
        public static string UnnamedDeliveryStatusMessagePart {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UnnamedDeliveryStatusMessagePart");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Unread"
        /// </summary>
        public static string Unread {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Unread");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UnreadMessages"
        /// </summary>
        public static string UnreadMessages {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UnreadMessages");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Unsubscribe"
        /// </summary>
        public static string Unsubscribe {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Unsubscribe");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Until"
        /// </summary>
        public static string Until {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Until");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Up"
        /// </summary>
        public static string Up {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Up");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UpdateAvailableReminder_Body"
        /// </summary>
        public static string UpdateAvailableReminder_Body {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UpdateAvailableReminder_Body");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UpdateAvailableReminder_Subject"
        /// </summary>
        public static string UpdateAvailableReminder_Subject {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UpdateAvailableReminder_Subject");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UpdateClamAv"
        /// </summary>
        public static string UpdateClamAv {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UpdateClamAv");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UpgradeNow"
        /// </summary>
        public static string UpgradeNow {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UpgradeNow");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UpgradeProtection"
        /// </summary>
        public static string UpgradeProtection {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UpgradeProtection");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Upload"
        /// </summary>
        public static string Upload {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Upload");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Uploaded"
        /// </summary>
        public static string Uploaded {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Uploaded");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UploadList"
        /// </summary>
        public static string UploadList {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UploadList");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UseAdEmailUsername"
        /// </summary>
        public static string UseAdEmailUsername {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UseAdEmailUsername");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UseBitmapCheck"
        /// </summary>
        public static string UseBitmapCheck {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UseBitmapCheck");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UseDefault"
        /// </summary>
        public static string UseDefault {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UseDefault");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UseDomainSetting"
        /// </summary>
        public static string UseDomainSetting {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UseDomainSetting");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UseDomainSignatureSetting"
        /// </summary>
        public static string UseDomainSignatureSetting {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UseDomainSignatureSetting");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UseLanguageSetting"
        /// </summary>
        public static string UseLanguageSetting {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UseLanguageSetting");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UsePrimarySignature"
        /// </summary>
        public static string UsePrimarySignature {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UsePrimarySignature");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@User"
        /// </summary>
        public static string User {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@User");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserAgent"
        /// </summary>
        public static string UserAgent {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserAgent");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserAliases"
        /// </summary>
        public static string UserAliases {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserAliases");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserCounterFormatterPlural"
        /// </summary>
        public static string UserCounterFormatterPlural {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserCounterFormatterPlural");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserCounterFormatterSingular"
        /// </summary>
        public static string UserCounterFormatterSingular {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserCounterFormatterSingular");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserGroup"
        /// </summary>
        public static string UserGroup {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserGroup");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserGroups"
        /// </summary>
        public static string UserGroups {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserGroups");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserImportSuccess"
        /// </summary>
        public static string UserImportSuccess {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserImportSuccess");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserIsBlockedFromOutgiongSmtp"
        /// </summary>
        public static string UserIsBlockedFromOutgiongSmtp {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserIsBlockedFromOutgiongSmtp");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserIsThrottled"
        /// </summary>
        public static string UserIsThrottled {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserIsThrottled");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Username"
        /// </summary>
        public static string Username {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Username");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UsernameReserved"
        /// </summary>
        public static string UsernameReserved {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UsernameReserved");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserOne"
        /// </summary>
        public static string UserOne {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserOne");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserReports"
        /// </summary>
        public static string UserReports {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserReports");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Users"
        /// </summary>
        public static string Users {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Users");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserTwo"
        /// </summary>
        public static string UserTwo {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserTwo");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UserWelcomeTitle"
        /// </summary>
        public static string UserWelcomeTitle {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UserWelcomeTitle");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@UseServerDefault"
        /// </summary>
        public static string UseServerDefault {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UseServerDefault");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ValidationError"
        /// </summary>
        public static string ValidationError {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ValidationError");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Value"
        /// </summary>
        public static string Value {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Value");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Variables"
        /// </summary>
        public static string Variables {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Variables");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@VerifyCertificate"
        /// </summary>
        public static string VerifyCertificate {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@VerifyCertificate");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@View"
        /// </summary>
        public static string View {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@View");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ViewAll"
        /// </summary>
        public static string ViewAll {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ViewAll");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ViewRelatedItem"
        /// </summary>
        public static string ViewRelatedItem {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ViewRelatedItem");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ViewSpool"
        /// </summary>
        public static string ViewSpool {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ViewSpool");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Violations"
        /// </summary>
        public static string Violations {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Violations");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@VisibleFields"
        /// </summary>
        public static string VisibleFields {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@VisibleFields");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@VisibleHours"
        /// </summary>
        public static string VisibleHours {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@VisibleHours");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WaitingOnSomeoneElse"
        /// </summary>
        public static string WaitingOnSomeoneElse {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WaitingOnSomeoneElse");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WarnDropboxNotConnected"
        /// </summary>
        public static string WarnDropboxNotConnected {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WarnDropboxNotConnected");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WarnGoogleAuthed"
        /// </summary>
        public static string WarnGoogleAuthed {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WarnGoogleAuthed");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WarnGoogleNotConnected"
        /// </summary>
        public static string WarnGoogleNotConnected {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WarnGoogleNotConnected");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Warning_CatchAllNotRecommended"
        /// </summary>
        public static string Warning_CatchAllNotRecommended {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Warning_CatchAllNotRecommended");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Warning_ManyIPAddresses"
        /// </summary>
        public static string Warning_ManyIPAddresses {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Warning_ManyIPAddresses");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WarnOneDriveAuthed"
        /// </summary>
        public static string WarnOneDriveAuthed {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WarnOneDriveAuthed");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WarnOneDriveNotConnected"
        /// </summary>
        public static string WarnOneDriveNotConnected {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WarnOneDriveNotConnected");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WasReadOn"
        /// </summary>
        public static string WasReadOn {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WasReadOn");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WatchNow"
        /// </summary>
        public static string WatchNow {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WatchNow");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Weather"
        /// </summary>
        public static string Weather {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Weather");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Web"
        /// </summary>
        public static string Web {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Web");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WebDAV"
        /// </summary>
        public static string WebDAV {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WebDAV");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Webmail"
        /// </summary>
        public static string Webmail {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Webmail");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WebMailURL"
        /// </summary>
        public static string WebMailURL {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WebMailURL");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WebService"
        /// </summary>
        public static string WebService {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WebService");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WebServiceDocumentation"
        /// </summary>
        public static string WebServiceDocumentation {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WebServiceDocumentation");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Website"
        /// </summary>
        public static string Website {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Website");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Wednesday"
        /// </summary>
        public static string Wednesday {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Wednesday");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WeekFormatString"
        /// </summary>
        public static string WeekFormatString {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WeekFormatString");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Weekly"
        /// </summary>
        public static string Weekly {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Weekly");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WeekOf"
        /// </summary>
        public static string WeekOf {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WeekOf");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Weeks"
        /// </summary>
        public static string Weeks {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Weeks");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WeeksFormatString"
        /// </summary>
        public static string WeeksFormatString {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WeeksFormatString");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WeekToDate"
        /// </summary>
        public static string WeekToDate {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WeekToDate");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Weight"
        /// </summary>
        public static string Weight {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Weight");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@When"
        /// </summary>
        public static string When {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@When");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@white"
        /// </summary>
        public static string white {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@white");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Whitelist"
        /// </summary>
        public static string Whitelist {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Whitelist");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Wildcard"
        /// </summary>
        public static string Wildcard {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Wildcard");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WindowsDomainOUEX"
        /// </summary>
        public static string WindowsDomainOUEX {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WindowsDomainOUEX");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WindowsSpamAssassin"
        /// </summary>
        public static string WindowsSpamAssassin {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WindowsSpamAssassin");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Wizard"
        /// </summary>
        public static string Wizard {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Wizard");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Work"
        /// </summary>
        public static string Work {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Work");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WorkAddress"
        /// </summary>
        public static string WorkAddress {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WorkAddress");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WorkFax"
        /// </summary>
        public static string WorkFax {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WorkFax");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WorkInfo"
        /// </summary>
        public static string WorkInfo {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WorkInfo");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@WorkPhone"
        /// </summary>
        public static string WorkPhone {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@WorkPhone");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Workspace"
        /// </summary>
        public static string Workspace {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Workspace");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@XMPP"
        /// </summary>
        public static string XMPP {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@XMPP");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@XMPPClientPort"
        /// </summary>
        public static string XMPPClientPort {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@XMPPClientPort");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@XMPPServerPort"
        /// </summary>
        public static string XMPPServerPort {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@XMPPServerPort");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Yearly"
        /// </summary>
        public static string Yearly {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Yearly");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@YearToDate"
        /// </summary>
        public static string YearToDate {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@YearToDate");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Yellow"
        /// </summary>
        public static string Yellow {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Yellow");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Yes"
        /// </summary>
        public static string Yes {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Yes");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@Yesterday"
        /// </summary>
        public static string Yesterday {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Yesterday");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@YourMessage"
        /// </summary>
        public static string YourMessage {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@YourMessage");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ZeroIsUnlimited"
        /// </summary>
        public static string ZeroIsUnlimited {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ZeroIsUnlimited");
            }
        }
        
        /// <summary>
        /// Gets the value for the resource key "@ZipCode"
        /// </summary>
        public static string ZipCode {
            get {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ZipCode");
            }
        }
    }
}
