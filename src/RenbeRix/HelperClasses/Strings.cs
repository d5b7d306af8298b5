/*
 * Exposes display text as static read-only properties, grouped into nested static classes, and
 * every getter fetches its text through the ResourceManager type brought in from EvbeDex.Common.
 * Each getter passes a fixed string literal to GetGlobalResourceString and returns the result
 * directly. The key is normally the nested class name, an underscore and the property name.
 * Nothing is kept in a field, so each property read performs a fresh lookup, and no initialization
 * or call order has to be observed. The outer class and the MENU group are both declared partial,
 * so other declarations of the same types can add groups or entries alongside these.
 */
using EvbeDex.Common;

namespace RenbeRix.HelperClasses
{
	public static partial class Strings
	{
		/// <summary>
		/// Texts under the AdvancedSearch_ prefix, falling into three runs by name: Calendar,
		/// Contacts and Email. The key for each is the prefix plus the property name, so
		/// CalendarSubject reads the entry AdvancedSearch_CalendarSubject.
		/// </summary>
		public static class AdvancedSearch
		{
			/// <summary>
			/// The property name repeats its group word, which gives the key
			/// AdvancedSearch_CalendarCalendar. The key is a literal written out separately from
			/// the property name, so renaming the property leaves the key unchanged. The literal
			/// has to be edited by hand to stay in step with the resource store.
			/// </summary>
			public static string CalendarCalendar { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_CalendarCalendar"); } }
			public static string CalendarEndsAfter { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_CalendarEndsAfter"); } }
			public static string CalendarEndsBefore { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_CalendarEndsBefore"); } }
			public static string CalendarStartsAfter { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_CalendarStartsAfter"); } }
			public static string CalendarStartsBefore { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_CalendarStartsBefore"); } }
			public static string CalendarSubject { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_CalendarSubject"); } }
			/// <summary>
			/// Contacts keys start here and run through ContactsWebsite. Business and Home address
			/// parts come as matching sets: Address, City, Country, State and Zip. The Home set
			/// also has HomePage between Country and State, because entries are sorted by name
			/// ignoring case.
			/// </summary>
			public static string ContactsAdditionalInfo { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsAdditionalInfo"); } }
			public static string ContactsBirthdayAfter { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsBirthdayAfter"); } }
			public static string ContactsBirthdayBefore { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsBirthdayBefore"); } }
			public static string ContactsBusinessAddress { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsBusinessAddress"); } }
			public static string ContactsBusinessCity { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsBusinessCity"); } }
			public static string ContactsBusinessCountry { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsBusinessCountry"); } }
			public static string ContactsBusinessState { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsBusinessState"); } }
			public static string ContactsBusinessZip { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsBusinessZip"); } }
			public static string ContactsCompanyName { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsCompanyName"); } }
			public static string ContactsDepartment { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsDepartment"); } }
			public static string ContactsDisplayName { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsDisplayName"); } }
			public static string ContactsEmail { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsEmail"); } }
			public static string ContactsHomeAddress { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsHomeAddress"); } }
			public static string ContactsHomeCity { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsHomeCity"); } }
			public static string ContactsHomeCountry { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsHomeCountry"); } }
			public static string ContactsHomePage { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsHomePage"); } }
			public static string ContactsHomeState { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsHomeState"); } }
			public static string ContactsHomeZip { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsHomeZip"); } }
			public static string ContactsInstantMessenger { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsInstantMessenger"); } }
			public static string ContactsOffice { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsOffice"); } }
			public static string ContactsWebsite { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_ContactsWebsite"); } }
			/// <summary>
			/// Email keys run from here to the end of the group. ReceivedAfter and ReceivedBefore
			/// are separate entries, so each bound of a received-date pair gets its own text rather
			/// than one shared label.
			/// </summary>
			public static string EmailBody { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_EmailBody"); } }
			public static string EmailCc { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_EmailCc"); } }
			public static string EmailFolder { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_EmailFolder"); } }
			public static string EmailFrom { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_EmailFrom"); } }
			public static string EmailReceivedAfter { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_EmailReceivedAfter"); } }
			public static string EmailReceivedBefore { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_EmailReceivedBefore"); } }
			public static string EmailSubject { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_EmailSubject"); } }
			public static string EmailTo { get { return ResourceManager.GetGlobalResourceString("AdvancedSearch_EmailTo"); } }
		}
		/// <summary>
		/// Captions under the ButtonBar_ prefix. Some names here also occur in other groups, such
		/// as ImportUsers, which appears again in MENU. Each still maps to its own key
		/// (ButtonBar_ImportUsers versus MENU_ImportUsers), so the two texts are looked up, and can
		/// be changed, independently.
		/// </summary>
		public static class ButtonBar
		{
			public static string ActivateKey { get { return ResourceManager.GetGlobalResourceString("ButtonBar_ActivateKey"); } }
			public static string AddGroup { get { return ResourceManager.GetGlobalResourceString("ButtonBar_AddGroup"); } }
			public static string AddPermissions { get { return ResourceManager.GetGlobalResourceString("ButtonBar_AddPermissions"); } }
			public static string AttachToFolder { get { return ResourceManager.GetGlobalResourceString("ButtonBar_AttachToFolder"); } }
			public static string BuyNow { get { return ResourceManager.GetGlobalResourceString("ButtonBar_BuyNow"); } }
			public static string ImportExport { get { return ResourceManager.GetGlobalResourceString("ButtonBar_ImportExport"); } }
			public static string ImportUsers { get { return ResourceManager.GetGlobalResourceString("ButtonBar_ImportUsers"); } }
			public static string NewGatewayIP { get { return ResourceManager.GetGlobalResourceString("ButtonBar_NewGatewayIP"); } }
			public static string NewRBLList { get { return ResourceManager.GetGlobalResourceString("ButtonBar_NewRBLList"); } }
			public static string NewURIBLList { get { return ResourceManager.GetGlobalResourceString("ButtonBar_NewURIBLList"); } }
			public static string OK { get { return ResourceManager.GetGlobalResourceString("ButtonBar_OK"); } }
			public static string Print { get { return ResourceManager.GetGlobalResourceString("ButtonBar_Print"); } }
			public static string PropagateNow { get { return ResourceManager.GetGlobalResourceString("ButtonBar_PropagateNow"); } }
			public static string PWShow { get { return ResourceManager.GetGlobalResourceString("ButtonBar_PWShow"); } }
			/// <summary>
			/// Kept apart from ActivateKey at the top of the group. The two use the keys
			/// ButtonBar_ReActivateKey and ButtonBar_ActivateKey, so editing one stored text leaves
			/// the other untouched.
			/// </summary>
			public static string ReActivateKey { get { return ResourceManager.GetGlobalResourceString("ButtonBar_ReActivateKey"); } }
			public static string Reply { get { return ResourceManager.GetGlobalResourceString("ButtonBar_Reply"); } }
			public static string ReplyAll { get { return ResourceManager.GetGlobalResourceString("ButtonBar_ReplyAll"); } }
			public static string Reset { get { return ResourceManager.GetGlobalResourceString("ButtonBar_Reset"); } }
			public static string SaveAsDraft { get { return ResourceManager.GetGlobalResourceString("ButtonBar_SaveAsDraft"); } }
			public static string SearchUsers { get { return ResourceManager.GetGlobalResourceString("ButtonBar_SearchUsers"); } }
			public static string SendButton { get { return ResourceManager.GetGlobalResourceString("ButtonBar_SendButton"); } }
			public static string SetDates { get { return ResourceManager.GetGlobalResourceString("ButtonBar_SetDates"); } }
			public static string StartAll { get { return ResourceManager.GetGlobalResourceString("ButtonBar_StartAll"); } }
			public static string Stop { get { return ResourceManager.GetGlobalResourceString("ButtonBar_Stop"); } }
			/// <summary>
			/// Stop and StopAll are two keys, ButtonBar_Stop and ButtonBar_StopAll. StopAll is not
			/// built from Stop, and neither is StartAll from anything else.
			/// </summary>
			public static string StopAll { get { return ResourceManager.GetGlobalResourceString("ButtonBar_StopAll"); } }
			public static string Trial { get { return ResourceManager.GetGlobalResourceString("ButtonBar_Trial"); } }
			public static string View { get { return ResourceManager.GetGlobalResourceString("ButtonBar_View"); } }
		}
		/// <summary>
		/// Texts under the frmError_ prefix. The class name keeps the same lower-case-first form as
		/// the key prefix, so the group name and the prefix match letter for letter.
		/// </summary>
		public static class frmError
		{
			/// <summary>
			/// C# identifiers cannot begin with a digit, so the property carries a leading
			/// underscore while the key omits it. Reading _404 looks up frmError_404, not
			/// frmError__404.
			/// </summary>
			public static string _404 { get { return ResourceManager.GetGlobalResourceString("frmError_404"); } }
			public static string Error { get { return ResourceManager.GetGlobalResourceString("frmError_Error"); } }
			public static string Message { get { return ResourceManager.GetGlobalResourceString("frmError_Message"); } }
			public static string Page { get { return ResourceManager.GetGlobalResourceString("frmError_Page"); } }
			public static string UnknownException { get { return ResourceManager.GetGlobalResourceString("frmError_UnknownException"); } }
		}
		public static class frmForgotPassword
		{
			/// <summary>
			/// Shares its property name with Login.ErrorBruteForceDetection, but its key,
			/// frmForgotPassword_ErrorBruteForceDetection, is distinct. A caller must go through
			/// the right group to get the text meant for this group.
			/// </summary>
			public static string ErrorBruteForceDetection { get { return ResourceManager.GetGlobalResourceString("frmForgotPassword_ErrorBruteForceDetection"); } }
		}
		/// <summary>
		/// Three texts under the HyperPager_ prefix: First, Last and TotalFormatString.
		/// </summary>
		public static class HyperPager
		{
			public static string First { get { return ResourceManager.GetGlobalResourceString("HyperPager_First"); } }
			public static string Last { get { return ResourceManager.GetGlobalResourceString("HyperPager_Last"); } }
			/// <summary>
			/// The getter returns the stored text unchanged and applies no formatting. Any
			/// substitution of values into it happens in whatever code reads this property.
			/// </summary>
			public static string TotalFormatString { get { return ResourceManager.GetGlobalResourceString("HyperPager_TotalFormatString"); } }
		}
		/// <summary>
		/// Texts under the Invitation_ prefix. Cancel and Forward here are separate from any
		/// like-named entries elsewhere, because every key carries its group prefix, as in
		/// Invitation_Cancel.
		/// </summary>
		public static class Invitation
		{
			/// <summary>
			/// This entry and the next form a pair whose names differ in casing as well as wording:
			/// ANewerVersionWasFound and AnOlderVersionWasFound. Each key copies its property name
			/// exactly, so both spellings have to be kept when either one is referenced or renamed.
			/// </summary>
			public static string ANewerVersionWasFound { get { return ResourceManager.GetGlobalResourceString("Invitation_ANewerVersionWasFound"); } }
			public static string AnOlderVersionWasFound { get { return ResourceManager.GetGlobalResourceString("Invitation_AnOlderVersionWasFound"); } }
			public static string Attendees { get { return ResourceManager.GetGlobalResourceString("Invitation_Attendees"); } }
			public static string Cancel { get { return ResourceManager.GetGlobalResourceString("Invitation_Cancel"); } }
			public static string Forward { get { return ResourceManager.GetGlobalResourceString("Invitation_Forward"); } }
			public static string InvitedTo { get { return ResourceManager.GetGlobalResourceString("Invitation_InvitedTo"); } }
			public static string Reminder { get { return ResourceManager.GetGlobalResourceString("Invitation_Reminder"); } }
			public static string When { get { return ResourceManager.GetGlobalResourceString("Invitation_When"); } }
			public static string Where { get { return ResourceManager.GetGlobalResourceString("Invitation_Where"); } }
		}
		/// <summary>
		/// Texts under the Login_ prefix. Six of them share the Error start in their names, from
		/// ErrorBruteForceDetection through ErrorUsernameNotFound, and each is a separate key.
		/// </summary>
		public static class Login
		{
			public static string ErrorBruteForceDetection { get { return ResourceManager.GetGlobalResourceString("Login_ErrorBruteForceDetection"); } }
			public static string ErrorCannotReachService { get { return ResourceManager.GetGlobalResourceString("Login_ErrorCannotReachService"); } }
			public static string ErrorDomainDisabled { get { return ResourceManager.GetGlobalResourceString("Login_ErrorDomainDisabled"); } }
			public static string ErrorNotLicensed { get { return ResourceManager.GetGlobalResourceString("Login_ErrorNotLicensed"); } }
			public static string ErrorUserAccountDisabled { get { return ResourceManager.GetGlobalResourceString("Login_ErrorUserAccountDisabled"); } }
			public static string ErrorUsernameNotFound { get { return ResourceManager.GetGlobalResourceString("Login_ErrorUsernameNotFound"); } }
			public static string Example { get { return ResourceManager.GetGlobalResourceString("Login_Example"); } }
			public static string ForgotPassword { get { return ResourceManager.GetGlobalResourceString("Login_ForgotPassword"); } }
			public static string Help { get { return ResourceManager.GetGlobalResourceString("Login_Help"); } }
			public static string Language { get { return ResourceManager.GetGlobalResourceString("Login_Language"); } }
			/// <summary>
			/// LanguageOfBrowser has its own key, Login_LanguageOfBrowser, and is not derived from
			/// the Language entry above it. The two texts are fetched independently.
			/// </summary>
			public static string LanguageOfBrowser { get { return ResourceManager.GetGlobalResourceString("Login_LanguageOfBrowser"); } }
			public static string PleaseLogIn { get { return ResourceManager.GetGlobalResourceString("Login_PleaseLogIn"); } }
			public static string RememberMe { get { return ResourceManager.GetGlobalResourceString("Login_RememberMe"); } }
		}
		public static partial class MENU
		{
			/// <summary>
			/// MENU is declared partial, so this part may be joined by others. Within this part
			/// every key uses the capitalised MENU_ prefix except Messaging and NewDomain, whose
			/// literals begin with Menu_ instead.
			/// </summary>
			public static string AccountImport { get { return ResourceManager.GetGlobalResourceString("MENU_AccountImport"); } }
			public static string Activation { get { return ResourceManager.GetGlobalResourceString("MENU_Activation"); } }
			public static string AddCustomReport { get { return ResourceManager.GetGlobalResourceString("MENU_AddCustomReport"); } }
			public static string AllMessages { get { return ResourceManager.GetGlobalResourceString("MENU_AllMessages"); } }
			public static string AntiSpam { get { return ResourceManager.GetGlobalResourceString("MENU_AntiSpam"); } }
			public static string AntiVirus { get { return ResourceManager.GetGlobalResourceString("MENU_AntiVirus"); } }
			public static string BlackWhiteList { get { return ResourceManager.GetGlobalResourceString("MENU_BlackWhiteList"); } }
			public static string ByCategory { get { return ResourceManager.GetGlobalResourceString("MENU_ByCategory"); } }
			public static string ByEventGroup { get { return ResourceManager.GetGlobalResourceString("MENU_ByEventGroup"); } }
			/// <summary>
			/// The property name itself contains an underscore, so its key,
			/// MENU_Contacts_NewMessage, holds two underscores. The group prefix is still the text
			/// before the first one.
			/// </summary>
			public static string Contacts_NewMessage { get { return ResourceManager.GetGlobalResourceString("MENU_Contacts_NewMessage"); } }
			public static string CurrentMigrations { get { return ResourceManager.GetGlobalResourceString("MENU_CurrentMigrations"); } }
			public static string Defaults { get { return ResourceManager.GetGlobalResourceString("MENU_Defaults"); } }
			public static string Diagnostics { get { return ResourceManager.GetGlobalResourceString("MENU_Diagnostics"); } }
			/// <summary>
			/// The first of twenty-six per-letter entries, DiskAStatistics through DiskZStatistics.
			/// Each has its own key of the form MENU_Disk, then the letter, then Statistics; for
			/// example DiskCStatistics reads MENU_DiskCStatistics. Nothing builds these keys from a
			/// letter at run time, so each is reached only through its own property.
			/// </summary>
			public static string DiskAStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskAStatistics"); } }
			public static string DiskBStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskBStatistics"); } }
			public static string DiskCStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskCStatistics"); } }
			public static string DiskDStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskDStatistics"); } }
			public static string DiskEStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskEStatistics"); } }
			public static string DiskFStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskFStatistics"); } }
			public static string DiskGStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskGStatistics"); } }
			public static string DiskHStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskHStatistics"); } }
			public static string DiskIStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskIStatistics"); } }
			public static string DiskJStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskJStatistics"); } }
			public static string DiskKStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskKStatistics"); } }
			public static string DiskLStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskLStatistics"); } }
			public static string DiskMStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskMStatistics"); } }
			public static string DiskNStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskNStatistics"); } }
			public static string DiskOStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskOStatistics"); } }
			public static string DiskPStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskPStatistics"); } }
			public static string DiskQStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskQStatistics"); } }
			/// <summary>
			/// DiskReport sits between DiskQStatistics and DiskRStatistics because entries are
			/// ordered ignoring case. Comparing diskreport with diskrstatistics, the first
			/// difference is e against s, and e sorts first, so this line precedes the R entry.
			/// </summary>
			public static string DiskReport { get { return ResourceManager.GetGlobalResourceString("MENU_DiskReport"); } }
			public static string DiskRStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskRStatistics"); } }
			public static string DiskSStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskSStatistics"); } }
			public static string DiskTStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskTStatistics"); } }
			public static string DiskUStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskUStatistics"); } }
			public static string DiskVStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskVStatistics"); } }
			public static string DiskWStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskWStatistics"); } }
			public static string DiskXStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskXStatistics"); } }
			public static string DiskYStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskYStatistics"); } }
			public static string DiskZStatistics { get { return ResourceManager.GetGlobalResourceString("MENU_DiskZStatistics"); } }
			public static string DomainDefaults { get { return ResourceManager.GetGlobalResourceString("MENU_DomainDefaults"); } }
			public static string DomainPropogate { get { return ResourceManager.GetGlobalResourceString("MENU_DomainPropogate"); } }
			public static string DomainSettings { get { return ResourceManager.GetGlobalResourceString("MENU_DomainSettings"); } }
			public static string DomainSummaryReports { get { return ResourceManager.GetGlobalResourceString("MENU_DomainSummaryReports"); } }
			public static string DomainTrendReports { get { return ResourceManager.GetGlobalResourceString("MENU_DomainTrendReports"); } }
			public static string EnableDisableServices { get { return ResourceManager.GetGlobalResourceString("MENU_EnableDisableServices"); } }
			public static string Favorites { get { return ResourceManager.GetGlobalResourceString("MENU_Favorites"); } }
			public static string Filtering { get { return ResourceManager.GetGlobalResourceString("MENU_Filtering"); } }
			public static string Green { get { return ResourceManager.GetGlobalResourceString("MENU_Green"); } }
			public static string HelpForThisPage { get { return ResourceManager.GetGlobalResourceString("MENU_HelpForThisPage"); } }
			public static string HelpSearch { get { return ResourceManager.GetGlobalResourceString("MENU_HelpSearch"); } }
			public static string HelpTopics { get { return ResourceManager.GetGlobalResourceString("MENU_HelpTopics"); } }
			public static string IMAPErrors { get { return ResourceManager.GetGlobalResourceString("MENU_IMAPErrors"); } }
			public static string IMAPUsage { get { return ResourceManager.GetGlobalResourceString("MENU_IMAPUsage"); } }
			public static string ImportUsers { get { return ResourceManager.GetGlobalResourceString("MENU_ImportUsers"); } }
			public static string InactiveUsersReport { get { return ResourceManager.GetGlobalResourceString("MENU_InactiveUsersReport"); } }
			/// <summary>
			/// IncSpam, IncSpamCounts and IncSpamPerc are three separate keys. The OutSpam trio
			/// further down mirrors them with the same suffixes: MENU_OutSpam, MENU_OutSpamCounts
			/// and MENU_OutSpamPerc.
			/// </summary>
			public static string IncSpam { get { return ResourceManager.GetGlobalResourceString("MENU_IncSpam"); } }
			public static string IncSpamCounts { get { return ResourceManager.GetGlobalResourceString("MENU_IncSpamCounts"); } }
			public static string IncSpamPerc { get { return ResourceManager.GetGlobalResourceString("MENU_IncSpamPerc"); } }
			public static string IndexingStatus { get { return ResourceManager.GetGlobalResourceString("MENU_IndexingStatus"); } }
			public static string Logging { get { return ResourceManager.GetGlobalResourceString("MENU_Logging"); } }
			public static string Manage { get { return ResourceManager.GetGlobalResourceString("MENU_Manage"); } }
			public static string ManageCustomReports { get { return ResourceManager.GetGlobalResourceString("MENU_ManageCustomReports"); } }
			public static string MessageData { get { return ResourceManager.GetGlobalResourceString("MENU_MessageData"); } }
			public static string MessageTraffic { get { return ResourceManager.GetGlobalResourceString("MENU_MessageTraffic"); } }
			/// <summary>
			/// Unlike most entries in this part, the literal starts with Menu_ rather than MENU_.
			/// The property name does not encode the prefix, so the key must be read from this line
			/// and cannot be inferred from the class name.
			/// </summary>
			public static string Messaging { get { return ResourceManager.GetGlobalResourceString("Menu_Messaging"); } }
			public static string MyReports { get { return ResourceManager.GetGlobalResourceString("MENU_MyReports"); } }
			public static string MySettings { get { return ResourceManager.GetGlobalResourceString("MENU_MySettings"); } }
			public static string NewActionEvent { get { return ResourceManager.GetGlobalResourceString("MENU_NewActionEvent"); } }
			public static string NewContact { get { return ResourceManager.GetGlobalResourceString("MENU_NewContact"); } }
			/// <summary>
			/// The second entry whose literal begins with Menu_, giving Menu_NewDomain. NewContact
			/// and NewNote on either side of it use MENU_.
			/// </summary>
			public static string NewDomain { get { return ResourceManager.GetGlobalResourceString("Menu_NewDomain"); } }
			public static string NewNote { get { return ResourceManager.GetGlobalResourceString("MENU_NewNote"); } }
			public static string NewTask { get { return ResourceManager.GetGlobalResourceString("MENU_NewTask"); } }
			public static string NewUserDefaultSettings { get { return ResourceManager.GetGlobalResourceString("MENU_NewUserDefaultSettings"); } }
			public static string OnlineUsers { get { return ResourceManager.GetGlobalResourceString("MENU_OnlineUsers"); } }
			public static string OutSpam { get { return ResourceManager.GetGlobalResourceString("MENU_OutSpam"); } }
			public static string OutSpamCounts { get { return ResourceManager.GetGlobalResourceString("MENU_OutSpamCounts"); } }
			public static string OutSpamPerc { get { return ResourceManager.GetGlobalResourceString("MENU_OutSpamPerc"); } }
			public static string Pink { get { return ResourceManager.GetGlobalResourceString("MENU_Pink"); } }
			public static string POPErrors { get { return ResourceManager.GetGlobalResourceString("MENU_POPErrors"); } }
			public static string POPUsage { get { return ResourceManager.GetGlobalResourceString("MENU_POPUsage"); } }
			public static string PriorityBandwidth { get { return ResourceManager.GetGlobalResourceString("MENU_PriorityBandwidth"); } }
			public static string PriorityTraffic { get { return ResourceManager.GetGlobalResourceString("MENU_PriorityTraffic"); } }
			public static string ProtocolSettings { get { return ResourceManager.GetGlobalResourceString("MENU_ProtocolSettings"); } }
			public static string Reports { get { return ResourceManager.GetGlobalResourceString("MENU_Reports"); } }
			public static string Routing { get { return ResourceManager.GetGlobalResourceString("MENU_Routing"); } }
			public static string SecurityReports { get { return ResourceManager.GetGlobalResourceString("MENU_SecurityReports"); } }
			public static string SendReminder { get { return ResourceManager.GetGlobalResourceString("MENU_SendReminder"); } }
			public static string SmarthostServers { get { return ResourceManager.GetGlobalResourceString("MENU_SmarthostServers"); } }
			/// <summary>
			/// The SMTP entries follow SmarthostServers because ordering ignores case.
			/// smarthostservers and smtpauthenticationbypass first differ at the third letter,
			/// where a sorts before t.
			/// </summary>
			public static string SMTPAuthenticationBypass { get { return ResourceManager.GetGlobalResourceString("MENU_SMTPAuthenticationBypass"); } }
			public static string SMTPBlockedRecipients { get { return ResourceManager.GetGlobalResourceString("MENU_SMTPBlockedRecipients"); } }
			public static string SMTPInErrors { get { return ResourceManager.GetGlobalResourceString("MENU_SMTPInErrors"); } }
			public static string SMTPInUsage { get { return ResourceManager.GetGlobalResourceString("MENU_SMTPInUsage"); } }
			public static string SMTPOutCon { get { return ResourceManager.GetGlobalResourceString("MENU_SMTPOutCon"); } }
			public static string SMTPOutErrors { get { return ResourceManager.GetGlobalResourceString("MENU_SMTPOutErrors"); } }
			public static string SMTPOutUsage { get { return ResourceManager.GetGlobalResourceString("MENU_SMTPOutUsage"); } }
			public static string SPAMVirusReport { get { return ResourceManager.GetGlobalResourceString("MENU_SPAMVirusReport"); } }
			public static string Storage { get { return ResourceManager.GetGlobalResourceString("MENU_Storage"); } }
			public static string SystemDashboard { get { return ResourceManager.GetGlobalResourceString("MENU_SystemDashboard"); } }
			/// <summary>
			/// Last entry of this part. With no stored fields, every property in the class costs
			/// one lookup per read, so code that shows the same text many times in a loop can read
			/// it once into a local and reuse it.
			/// </summary>
			public static string SystemSummaryReports { get { return ResourceManager.GetGlobalResourceString("MENU_SystemSummaryReports"); } }
		}
	}
}
