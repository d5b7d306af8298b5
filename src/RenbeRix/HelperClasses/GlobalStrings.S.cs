using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace RenbeRix.HelperClasses 
{
	/// <summary>
	/// Contains a set of language-specific strings.  This classes methods are all of type
	/// static.
	/// </summary>
	public static partial class GlobalStrings
	{
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RequireAuthMatch")
		/// </summary> 
		public static string RequireAuthMatch { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RequireAuthMatch"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RequiredValue")
		/// </summary> 
		public static string RequiredValue { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RequiredValue"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RequireSendAddressAuthMatch")
		/// </summary> 
		public static string RequireSendAddressAuthMatch { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RequireSendAddressAuthMatch"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RequiresGoogleAccess")
		/// </summary> 
		public static string RequiresGoogleAccess { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RequiresGoogleAccess"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RequireSMTPAuth")
		/// </summary> 
		public static string RequireSMTPAuth { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RequireSMTPAuth"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RequiresSSL")
		/// </summary> 
		public static string RequiresSSL { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RequiresSSL"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RerouteMessage")
		/// </summary> 
		public static string RerouteMessage { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RerouteMessage"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ReservedDomainName")
		/// </summary> 
		public static string ReservedDomainName { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ReservedDomainName"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ReservedDomainNames")
		/// </summary> 
		public static string ReservedDomainNames { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ReservedDomainNames"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Reset")
		/// </summary> 
		public static string Reset { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Reset"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ResetFilter")
		/// </summary> 
		public static string ResetFilter { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ResetFilter"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ResetPassword")
		/// </summary> 
		public static string ResetPassword { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ResetPassword"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ResetPasswordActiveDirectoryEmailMessage")
		/// </summary> 
		public static string ResetPasswordActiveDirectoryEmailMessage { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ResetPasswordActiveDirectoryEmailMessage"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ResetPasswordEmailMessage")
		/// </summary> 
		public static string ResetPasswordEmailMessage { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ResetPasswordEmailMessage"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ResetPasswordSubject")
		/// </summary> 
		public static string ResetPasswordSubject { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ResetPasswordSubject"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ResetSync")
		/// </summary> 
		public static string ResetSync { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ResetSync"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Resource")
		/// </summary> 
		public static string Resource { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Resource"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ResourceType")
		/// </summary> 
		public static string ResourceType { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ResourceType"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Restore")
		/// </summary> 
		public static string Restore { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Restore"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RestrictAutoResponders")
		/// </summary> 
		public static string RestrictAutoResponders { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RestrictAutoResponders"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Restricted")
		/// </summary> 
		public static string Restricted { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Restricted"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ResultFailure_CannotBeEmpty")
		/// </summary> 
		public static string ResultFailure_CannotBeEmpty { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ResultFailure_CannotBeEmpty"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ResultFailure_EditorCannotBeEmpty")
		/// </summary> 
		public static string ResultFailure_EditorCannotBeEmpty { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ResultFailure_EditorCannotBeEmpty"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RetrievalAttempted")
		/// </summary> 
		public static string RetrievalAttempted { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RetrievalAttempted"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RetrievalConnectionTestFailure")
		/// </summary> 
		public static string RetrievalConnectionTestFailure { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RetrievalConnectionTestFailure"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RetrievalConnectionTestSuccess")
		/// </summary> 
		public static string RetrievalConnectionTestSuccess { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RetrievalConnectionTestSuccess"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RetrievalMethod")
		/// </summary> 
		public static string RetrievalMethod { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RetrievalMethod"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Retrieve")
		/// </summary> 
		public static string Retrieve { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Retrieve"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ReverseDNS")
		/// </summary> 
		public static string ReverseDNS { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ReverseDNS"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Revoke")
		/// </summary> 
		public static string Revoke { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Revoke"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RightSide")
		/// </summary> 
		public static string RightSide { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RightSide"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Room")
		/// </summary> 
		public static string Room { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Room"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RoomReserved")
		/// </summary> 
		public static string RoomReserved { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RoomReserved"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RootFolder")
		/// </summary> 
		public static string RootFolder { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RootFolder"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Rows")
		/// </summary> 
		public static string Rows { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Rows"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RSS")
		/// </summary> 
		public static string RSS { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RSS"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RSSDeleteConfirmation")
		/// </summary> 
		public static string RSSDeleteConfirmation { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RSSDeleteConfirmation"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RssFeed")
		/// </summary> 
		public static string RssFeed { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RssFeed"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RSSLink")
		/// </summary> 
		public static string RSSLink { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RSSLink"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Rule")
		/// </summary> 
		public static string Rule { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Rule"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RuleName")
		/// </summary> 
		public static string RuleName { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RuleName"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Rules")
		/// </summary> 
		public static string Rules { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Rules"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RuleSource")
		/// </summary> 
		public static string RuleSource { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RuleSource"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"RuleText")
		/// </summary> 
		public static string RuleText { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@RuleText"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Saturday")
		/// </summary> 
		public static string Saturday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Saturday"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Save")
		/// </summary> 
		public static string Save { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Save"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SaveAs")
		/// </summary> 
		public static string SaveAs { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SaveAs"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ScheduledEmailReports")
		/// </summary> 
		public static string ScheduledEmailReports { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ScheduledEmailReports"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Search")
		/// </summary> 
		public static string Search { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Search"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SearchCriteria")
		/// </summary> 
		public static string SearchCriteria { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SearchCriteria"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SearchResults")
		/// </summary> 
		public static string SearchResults { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SearchResults"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SearchScope")
		/// </summary> 
		public static string SearchScope { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SearchScope"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SearchString")
		/// </summary> 
		public static string SearchString { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SearchString"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SearchText")
		/// </summary> 
		public static string SearchText { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SearchText"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Second")
		/// </summary> 
		public static string Second { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Second"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SecondRetryPriority")
		/// </summary> 
		public static string SecondRetryPriority { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SecondRetryPriority"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Seconds")
		/// </summary> 
		public static string Seconds { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Seconds"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SectionIsLoading")
		/// </summary> 
		public static string SectionIsLoading { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SectionIsLoading"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Security")
		/// </summary> 
		public static string Security { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Security"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SelectAll")
		/// </summary> 
		public static string SelectAll { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SelectAll"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SelectDeselectAll")
		/// </summary> 
		public static string SelectDeselectAll { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SelectDeselectAll"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SelectService")
		/// </summary> 
		public static string SelectService { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SelectService"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendDigestNow")
		/// </summary> 
		public static string SendDigestNow { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendDigestNow"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendEmail")
		/// </summary> 
		public static string SendEmail { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendEmail"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SenderPriorityOverrides")
		/// </summary> 
		public static string SenderPriorityOverrides { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SenderPriorityOverrides"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendingDomainName")
		/// </summary> 
		public static string SendingDomainName { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendingDomainName"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendingEmailAddress")
		/// </summary> 
		public static string SendingEmailAddress { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendingEmailAddress"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendNotificationTo")
		/// </summary> 
		public static string SendNotificationTo { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendNotificationTo"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendNow")
		/// </summary> 
		public static string SendNow { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendNow"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendPasswordAccountDisabled")
		/// </summary> 
		public static string SendPasswordAccountDisabled { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendPasswordAccountDisabled"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendPasswordAccountLocked")
		/// </summary> 
		public static string SendPasswordAccountLocked { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendPasswordAccountLocked"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendPasswordResetEmail")
		/// </summary> 
		public static string SendPasswordResetEmail { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendPasswordResetEmail"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SendVCards")
		/// </summary> 
		public static string SendVCards { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SendVCards"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sent")
		/// </summary> 
		public static string Sent { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sent"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SentItems")
		/// </summary> 
		public static string SentItems { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SentItems"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SepByCommas")
		/// </summary> 
		public static string SepByCommas { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SepByCommas"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Server")
		/// </summary> 
		public static string Server { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Server"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ServerAddress")
		/// </summary> 
		public static string ServerAddress { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ServerAddress"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ServerInfo")
		/// </summary> 
		public static string ServerInfo { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ServerInfo"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ServerStatus")
		/// </summary> 
		public static string ServerStatus { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ServerStatus"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ServerTimeout")
		/// </summary> 
		public static string ServerTimeout { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ServerTimeout"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Service")
		/// </summary> 
		public static string Service { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Service"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Services")
		/// </summary> 
		public static string Services { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Services"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SessionTimeoutLogout")
		/// </summary> 
		public static string SessionTimeoutLogout { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SessionTimeoutLogout"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SessionTimeoutReload")
		/// </summary> 
		public static string SessionTimeoutReload { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SessionTimeoutReload"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SetCatchall")
		/// </summary> 
		public static string SetCatchall { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SetCatchall"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SetPriority")
		/// </summary> 
		public static string SetPriority { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SetPriority"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Settings")
		/// </summary> 
		public static string Settings { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Settings"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SettingsLockedByAdmin")
		/// </summary> 
		public static string SettingsLockedByAdmin { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SettingsLockedByAdmin"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SettingsSaved")
		/// </summary> 
		public static string SettingsSaved { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SettingsSaved"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SharedAppointments")
		/// </summary> 
		public static string SharedAppointments { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharedAppointments"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SharedCalendars")
		/// </summary> 
		public static string SharedCalendars { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharedCalendars"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SharedContacts")
		/// </summary> 
		public static string SharedContacts { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharedContacts"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SharedFolders")
		/// </summary> 
		public static string SharedFolders { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharedFolders"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SharedNotes")
		/// </summary> 
		public static string SharedNotes { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharedNotes"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SharedResource")
		/// </summary> 
		public static string SharedResource { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharedResource"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SharedResources")
		/// </summary> 
		public static string SharedResources { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharedResources"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SharedTasks")
		/// </summary> 
		public static string SharedTasks { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharedTasks"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SharePoint")
		/// </summary> 
		public static string SharePoint { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharePoint"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sharing")
		/// </summary> 
		public static string Sharing { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sharing_Availability")
		/// </summary> 
		public static string Sharing_Availability { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing_Availability"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sharing_Full")
		/// </summary> 
		public static string Sharing_Full { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing_Full"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sharing_NoAccessToResource")
		/// </summary> 
		public static string Sharing_NoAccessToResource { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing_NoAccessToResource"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sharing_None")
		/// </summary> 
		public static string Sharing_None { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing_None"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sharing_Read")
		/// </summary> 
		public static string Sharing_Read { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing_Read"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sharing_ResourceUnavailable")
		/// </summary> 
		public static string Sharing_ResourceUnavailable { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing_ResourceUnavailable"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ShortProductName_Enterprise")
		/// </summary> 
		public static string ShortProductName_Enterprise { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ShortProductName_Enterprise"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ShortProductName_Free")
		/// </summary> 
		public static string ShortProductName_Free { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ShortProductName_Free"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ShortProductName_Professional")
		/// </summary> 
		public static string ShortProductName_Professional { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ShortProductName_Professional"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ShowFont")
		/// </summary> 
		public static string ShowFont { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ShowFont"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ShowInGAL")
		/// </summary> 
		public static string ShowInGAL { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ShowInGAL"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Signature")
		/// </summary> 
		public static string Signature { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Signature"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SignatureOptions_Locked")
		/// </summary> 
		public static string SignatureOptions_Locked { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SignatureOptions_Locked"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Signatures")
		/// </summary> 
		public static string Signatures { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Signatures"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Size")
		/// </summary> 
		public static string Size { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Size"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SizeBeforeClean")
		/// </summary> 
		public static string SizeBeforeClean { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SizeBeforeClean"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SizeLimitWarning")
		/// </summary> 
		public static string SizeLimitWarning { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SizeLimitWarning"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Skin")
		/// </summary> 
		public static string Skin { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Skin"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Skins")
		/// </summary> 
		public static string Skins { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Skins"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Skip")
		/// </summary> 
		public static string Skip { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Skip"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ZallaLioFileStorage")
		/// </summary> 
		public static string ZallaLioFileStorage { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ZallaLioFileStorage"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ZallaLioGateway")
		/// </summary> 
		public static string ZallaLioGateway { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ZallaLioGateway"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ZallaLioGatewayMode")
		/// </summary> 
		public static string ZallaLioGatewayMode { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ZallaLioGatewayMode"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"ZallaLioUrl")
		/// </summary> 
		public static string ZallaLioUrl { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ZallaLioUrl"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SMSEmail")
		/// </summary> 
		public static string SMSEmail { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SMSEmail"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SMTP")
		/// </summary> 
		public static string SMTP { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SMTP"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SmtpAccount")
		/// </summary> 
		public static string SmtpAccount { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SmtpAccount"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SmtpAccounts")
		/// </summary> 
		public static string SmtpAccounts { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SmtpAccounts"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SMTPBlockedSender")
		/// </summary> 
		public static string SMTPBlockedSender { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SMTPBlockedSender"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SMTPBlockedSenders")
		/// </summary> 
		public static string SMTPBlockedSenders { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SMTPBlockedSenders"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SMTPIn")
		/// </summary> 
		public static string SMTPIn { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SMTPIn"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SMTPOut")
		/// </summary> 
		public static string SMTPOut { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SMTPOut"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SMTPPort")
		/// </summary> 
		public static string SMTPPort { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SMTPPort"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Snooze")
		/// </summary> 
		public static string Snooze { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Snooze"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Snoozed")
		/// </summary> 
		public static string Snoozed { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Snoozed"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Snow")
		/// </summary> 
		public static string Snow { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Snow"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SoftFailWeight")
		/// </summary> 
		public static string SoftFailWeight { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SoftFailWeight"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SomeUsersFailedToLoad")
		/// </summary> 
		public static string SomeUsersFailedToLoad { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SomeUsersFailedToLoad"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sort")
		/// </summary> 
		public static string Sort { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sort"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SortBy")
		/// </summary> 
		public static string SortBy { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SortBy"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SortOrder")
		/// </summary> 
		public static string SortOrder { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SortOrder"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Source")
		/// </summary> 
		public static string Source { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Source"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Spam")
		/// </summary> 
		public static string Spam { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Spam"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamAssassin")
		/// </summary> 
		public static string SpamAssassin { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamAssassin"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamAssassinServer")
		/// </summary> 
		public static string SpamAssassinServer { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamAssassinServer"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamAssassinServers")
		/// </summary> 
		public static string SpamAssassinServers { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamAssassinServers"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamCheck")
		/// </summary> 
		public static string SpamCheck { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamCheck"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamChecks")
		/// </summary> 
		public static string SpamChecks { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamChecks"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamFiltering")
		/// </summary> 
		public static string SpamFiltering { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamFiltering"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamForwardingOption")
		/// </summary> 
		public static string SpamForwardingOption { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamForwardingOption"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamForwardingOption_High")
		/// </summary> 
		public static string SpamForwardingOption_High { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamForwardingOption_High"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamForwardingOption_Low")
		/// </summary> 
		public static string SpamForwardingOption_Low { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamForwardingOption_Low"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamForwardingOption_Medium")
		/// </summary> 
		public static string SpamForwardingOption_Medium { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamForwardingOption_Medium"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamForwardingOption_None")
		/// </summary> 
		public static string SpamForwardingOption_None { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamForwardingOption_None"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamForwardingOptionWarning")
		/// </summary> 
		public static string SpamForwardingOptionWarning { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamForwardingOptionWarning"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamProbabilityHigh")
		/// </summary> 
		public static string SpamProbabilityHigh { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamProbabilityHigh"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamProbabilityLow")
		/// </summary> 
		public static string SpamProbabilityLow { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamProbabilityLow"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamProbabilityMedium")
		/// </summary> 
		public static string SpamProbabilityMedium { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamProbabilityMedium"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamProfiles")
		/// </summary> 
		public static string SpamProfiles { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamProfiles"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamRelayingOption")
		/// </summary> 
		public static string SpamRelayingOption { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamRelayingOption"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamRelayingOption_High")
		/// </summary> 
		public static string SpamRelayingOption_High { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamRelayingOption_High"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamRelayingOption_Low")
		/// </summary> 
		public static string SpamRelayingOption_Low { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamRelayingOption_Low"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamRelayingOption_Medium")
		/// </summary> 
		public static string SpamRelayingOption_Medium { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamRelayingOption_Medium"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamRelayingOption_None")
		/// </summary> 
		public static string SpamRelayingOption_None { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamRelayingOption_None"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamRelayingOptionWarning")
		/// </summary> 
		public static string SpamRelayingOptionWarning { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamRelayingOptionWarning"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpamSettings")
		/// </summary> 
		public static string SpamSettings { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpamSettings"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpecificDomain")
		/// </summary> 
		public static string SpecificDomain { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpecificDomain"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpecificUser")
		/// </summary> 
		public static string SpecificUser { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpecificUser"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpecifiedDay")
		/// </summary> 
		public static string SpecifiedDay { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpecifiedDay"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Spellchecker")
		/// </summary> 
		public static string Spellchecker { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Spellchecker"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SPF")
		/// </summary> 
		public static string SPF { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SPF"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Spool")
		/// </summary> 
		public static string Spool { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Spool"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpoolCount")
		/// </summary> 
		public static string SpoolCount { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpoolCount"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpoolInfo")
		/// </summary> 
		public static string SpoolInfo { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpoolInfo"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpoolMessagesActionConfirmation")
		/// </summary> 
		public static string SpoolMessagesActionConfirmation { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpoolMessagesActionConfirmation"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpoolPath")
		/// </summary> 
		public static string SpoolPath { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpoolPath"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpoolPreview")
		/// </summary> 
		public static string SpoolPreview { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpoolPreview"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SpoolUnblockAction")
		/// </summary> 
		public static string SpoolUnblockAction { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SpoolUnblockAction"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SSL")
		/// </summary> 
		public static string SSL { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SSL"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"StandardMessagePriority")
		/// </summary> 
		public static string StandardMessagePriority { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@StandardMessagePriority"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Start")
		/// </summary> 
		public static string Start { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Start"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"StartDate")
		/// </summary> 
		public static string StartDate { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@StartDate"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"StartTime")
		/// </summary> 
		public static string StartTime { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@StartTime"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Statistics")
		/// </summary> 
		public static string Statistics { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Statistics"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Status")
		/// </summary> 
		public static string Status { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Status"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"StoredFile")
		/// </summary> 
		public static string StoredFile { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@StoredFile"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"StoredFiles")
		/// </summary> 
		public static string StoredFiles { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@StoredFiles"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Subject")
		/// </summary> 
		public static string Subject { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Subject"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SubmissionPort")
		/// </summary> 
		public static string SubmissionPort { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SubmissionPort"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Submit")
		/// </summary> 
		public static string Submit { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Submit"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Subscriber")
		/// </summary> 
		public static string Subscriber { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Subscriber"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SubscriberField")
		/// </summary> 
		public static string SubscriberField { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SubscriberField"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SubscriberFields")
		/// </summary> 
		public static string SubscriberFields { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SubscriberFields"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Subscribers")
		/// </summary> 
		public static string Subscribers { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Subscribers"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Success")
		/// </summary> 
		public static string Success { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Success"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Suffix")
		/// </summary> 
		public static string Suffix { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Suffix"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Suggestions")
		/// </summary> 
		public static string Suggestions { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Suggestions"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sunday")
		/// </summary> 
		public static string Sunday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sunday"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Sunny")
		/// </summary> 
		public static string Sunny { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sunny"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SupportUrl")
		/// </summary> 
		public static string SupportUrl { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SupportUrl"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Suspect")
		/// </summary> 
		public static string Suspect { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Suspect"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SwitchToMail")
		/// </summary> 
		public static string SwitchToMail { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SwitchToMail"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SwitchToWAP")
		/// </summary> 
		public static string SwitchToWAP { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SwitchToWAP"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SyncDevices")
		/// </summary> 
		public static string SyncDevices { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SyncDevices"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"Synchronization")
		/// </summary> 
		public static string Synchronization { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Synchronization"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SyncML")
		/// </summary> 
		public static string SyncML { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SyncML"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"System")
		/// </summary> 
		public static string System { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@System"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SystemAdministrator")
		/// </summary> 
		public static string SystemAdministrator { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SystemAdministrator"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SystemAdministrators")
		/// </summary> 
		public static string SystemAdministrators { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SystemAdministrators"); } }
		/// <summary>
		/// Gets ResourceManager.GetGlobalResourceString(@"SystemDefault")
		/// </summary> 
		public static string SystemDefault { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SystemDefault"); } }
	}
}
