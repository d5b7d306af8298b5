namespace RenbeRix.HelperClasses
{
	[System.CodeDom.Compiler.GeneratedCode("STLanguage", "1.0.7009.23297")]
	public static partial class GlobalStrings
	{
		public static string AboutThisProduct
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AboutThisProduct");
			}
		}

		public static string AbuseDetection
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AbuseDetection");
			}
		}

		public static string Accept
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Accept");
			}
		}

		public static string Accepted
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Accepted");
			}
		}

		public static string AcceptedOn
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AcceptedOn");
			}
		}

		public static string Access
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Access");
			}
		}

		public static string AccessKey
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AccessKey");
			}
		}

		public static string Account
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Account");
			}
		}

		public static string AccountProfile
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AccountProfile");
			}
		}

		public static string AccountSettings
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AccountSettings");
			}
		}

		public static string Action
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Action");
			}
		}

		public static string Actions
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Actions");
			}
		}

		public static string Activated
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Activated");
			}
		}

		public static string ActivatedLease
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActivatedLease");
			}
		}

		public static string ActivatedSubscription
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActivatedSubscription");
			}
		}

		public static string ActivatedTrial
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActivatedTrial");
			}
		}

		public static string Active
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Active");
			}
		}

		public static string ActiveDirectory
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActiveDirectory");
			}
		}

		public static string ActiveDirectoryIntegration
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActiveDirectoryIntegration");
			}
		}

		public static string ActiveSync
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActiveSync");
			}
		}

		public static string ActiveSyncEnabled
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActiveSyncEnabled");
			}
		}

		public static string ActiveSyncMailbox
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActiveSyncMailbox");
			}
		}

		public static string ActiveSyncMailboxes
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActiveSyncMailboxes");
			}
		}

		public static string Add
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Add");
			}
		}

		public static string AddAction
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddAction");
			}
		}

		public static string AddContact
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddContact");
			}
		}

		public static string AddCriteria
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddCriteria");
			}
		}

		public static string AddEditContact
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddEditContact");
			}
		}

		public static string AddEventGroup
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddEventGroup");
			}
		}

		public static string AddFilter
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddFilter");
			}
		}

		public static string AddFolder
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddFolder");
			}
		}

		public static string AddHeader
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddHeader");
			}
		}

		public static string AdditionalInfo
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AdditionalInfo");
			}
		}

		public static string AddressBook
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddressBook");
			}
		}

		public static string AddToNote
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddToNote");
			}
		}

		public static string AddToOutlook
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddToOutlook");
			}
		}

		public static string Administrative
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Administrative");
			}
		}

		public static string Administrator
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Administrator");
			}
		}

		public static string AdministratorGroup
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AdministratorGroup");
			}
		}

		public static string AdministratorSettings
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AdministratorSettings");
			}
		}

		public static string AdminPassword
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AdminPassword");
			}
		}

		public static string AdminUserName
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AdminUserName");
			}
		}

		public static string AdminWelcomeTitle
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AdminWelcomeTitle");
			}
		}

		public static string AdUsername
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AdUsername");
			}
		}

		public static string AdvancedSearch
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AdvancedSearch");
			}
		}

		public static string AdvancedSettings
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AdvancedSettings");
			}
		}

		public static string Alias
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Alias");
			}
		}

		public static string Aliases
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Aliases");
			}
		}

		public static string AliasName
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AliasName");
			}
		}

		public static string All
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@All");
			}
		}

		public static string AllAppointments
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllAppointments");
			}
		}

		public static string AllAttachments
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllAttachments");
			}
		}

		public static string AllAttachmentsTitle
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllAttachmentsTitle");
			}
		}

		public static string AllBlocks
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllBlocks");
			}
		}

		public static string AllCalendars
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllCalendars");
			}
		}

		public static string AllCategories
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllCategories");
			}
		}

		public static string AllColors
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllColors");
			}
		}

		public static string AllConnections
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllConnections");
			}
		}

		public static string AllDay
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllDay");
			}
		}

		public static string AllDomainAdmins
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllDomainAdmins");
			}
		}

		public static string AllDomains
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllDomains");
			}
		}

		public static string AllEvents
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllEvents");
			}
		}

		public static string AllNotes
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllNotes");
			}
		}

		public static string AllowDomainOverride
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllowDomainOverride");
			}
		}

		public static string AllowDomainsToOverrideCompanyInfo
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllowDomainsToOverrideCompanyInfo");
			}
		}

		public static string Allowed
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Allowed");
			}
		}

		public static string AllowImpersonation
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllowImpersonation");
			}
		}

		public static string AllowPasswordsAPI
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllowPasswordsAPI");
			}
		}

		public static string AllowUserOverride
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllowUserOverride");
			}
		}

		public static string AllSpoolMessagesNoFiltering
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllSpoolMessagesNoFiltering");
			}
		}

		public static string AllTasks
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllTasks");
			}
		}

		public static string AllUsers
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllUsers");
			}
		}

		public static string and
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@and");
			}
		}

		public static string ANewerVersionWasFound
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ANewerVersionWasFound");
			}
		}

		public static string AnOlderVersionWasFound
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AnOlderVersionWasFound");
			}
		}

		public static string Any
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Any");
			}
		}

		public static string Anyone
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Anyone");
			}
		}

		public static string AppendReceivedLine
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AppendReceivedLine");
			}
		}

		public static string Appointment
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Appointment");
			}
		}

		public static string Appointments
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Appointments");
			}
		}

		public static string ArchivePath
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ArchivePath");
			}
		}

		public static string AreYouSureYouWantToResetTheseMessages
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AreYouSureYouWantToResetTheseMessages");
			}
		}

		public static string Articles
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Articles");
			}
		}

		public static string As
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@As");
			}
		}

		public static string Ascending
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Ascending");
			}
		}

		public static string At
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@At");
			}
		}

		public static string Attach
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Attach");
			}
		}

		public static string Attached
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Attached");
			}
		}

		public static string AttachFolder
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AttachFolder");
			}
		}

		public static string Attachment
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Attachment");
			}
		}

		public static string Attachments
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Attachments");
			}
		}

		public static string AttachmentTooBig
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AttachmentTooBig");
			}
		}

		public static string AttachUser
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AttachUser");
			}
		}

		public static string Attempts
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Attempts");
			}
		}

		public static string Attendees
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Attendees");
			}
		}

		public static string AuthMode
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AuthMode");
			}
		}

		public static string AutoBlockSmtpStatus
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoBlockSmtpStatus");
			}
		}

		public static string AutoCleanDate
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoCleanDate");
			}
		}

		public static string AutoCleanDateSettingsTemplate
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoCleanDateSettingsTemplate");
			}
		}

		public static string AutoCleanFolders
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoCleanFolders");
			}
		}

		public static string AutoCleanInbox
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoCleanInbox");
			}
		}

		public static string AutoCleanNewRule
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoCleanNewRule");
			}
		}

		public static string AutoCleanSizeSettingsTemplate
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoCleanSizeSettingsTemplate");
			}
		}

		public static string AutoComplete
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoComplete");
			}
		}

		public static string Autodiscover
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Autodiscover");
			}
		}

		public static string AutodiscoverHost
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutodiscoverHost");
			}
		}

		public static string AutoDiscoverPort
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoDiscoverPort");
			}
		}

		public static string AutoMapSubscribers
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoMapSubscribers");
			}
		}

		public static string Automatic
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Automatic");
			}
		}

		public static string AutoResponder
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoResponder");
			}
		}

		public static string AutoResponders
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutoResponders");
			}
		}

		public static string Availability
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Availability");
			}
		}

		public static string Available
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Available");
			}
		}

		public static string AverageTime
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AverageTime");
			}
		}

		public static string Away
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Away");
			}
		}

		public static string Back
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Back");
			}
		}

		public static string BackupEmailAddress
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BackupEmailAddress");
			}
		}

		public static string BackupMX
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BackupMX");
			}
		}

		public static string BandwidthPerHour
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BandwidthPerHour");
			}
		}

		public static string BandwidthPerHourOption
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BandwidthPerHourOption");
			}
		}

		public static string BandwidthThrottlingAction
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BandwidthThrottlingAction");
			}
		}

		public static string Basic
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Basic");
			}
		}

		public static string BayesianFiltering
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BayesianFiltering");
			}
		}

		public static string BCC
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BCC");
			}
		}

		public static string Beta
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Beta");
			}
		}

		public static string BetaExpireWarning
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BetaExpireWarning");
			}
		}

		public static string BETAVersion
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BETAVersion");
			}
		}

		public static string Bindings
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Bindings");
			}
		}

		public static string Birthday
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Birthday");
			}
		}

		public static string Biweekly
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Biweekly");
			}
		}

		public static string Blacklist
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Blacklist");
			}
		}

		public static string BlacklistCheck
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BlacklistCheck");
			}
		}

		public static string BlacklistCheckStart
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BlacklistCheckStart");
			}
		}

		public static string BlacklistedPosters
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BlacklistedPosters");
			}
		}

		public static string BlacklistIP
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BlacklistIP");
			}
		}

		public static string BlacklistStatusChanged
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BlacklistStatusChanged");
			}
		}

		public static string Block
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Block");
			}
		}

		public static string BlockConfirm
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BlockConfirm");
			}
		}

		public static string Blocked
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Blocked");
			}
		}

		public static string BlockedSender
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BlockedSender");
			}
		}

		public static string BlockInboundSMTP
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BlockInboundSMTP");
			}
		}

		public static string Blue
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Blue");
			}
		}

		public static string Body
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Body");
			}
		}

		public static string Both
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Both");
			}
		}

		public static string Bottom
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Bottom");
			}
		}

		public static string Bounce
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Bounce");
			}
		}

		public static string Bounces
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Bounces");
			}
		}

		public static string BouncesIndicateSpammer
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BouncesIndicateSpammer");
			}
		}

		public static string BounceThrottlingAction
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BounceThrottlingAction");
			}
		}

		public static string Browse
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Browse");
			}
		}

		public static string BuiltInReadOnly
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BuiltInReadOnly");
			}
		}

		public static string BusinessAddress
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BusinessAddress");
			}
		}

		public static string BusinessCity
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BusinessCity");
			}
		}

		public static string BusinessCountry
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BusinessCountry");
			}
		}

		public static string BusinessIP
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BusinessIP");
			}
		}

		public static string BusinessState
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BusinessState");
			}
		}

		public static string BusinessZip
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BusinessZip");
			}
		}

		public static string Busy
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Busy");
			}
		}

		public static string BusyTime
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BusyTime");
			}
		}

		public static string Bytes
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Bytes");
			}
		}

		public static string BytesAbreviation
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BytesAbreviation");
			}
		}

		public static string ByType
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ByType");
			}
		}

		public static string CalDAV
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CalDAV");
			}
		}

		public static string Calendar
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Calendar");
			}
		}

		public static string CalendarAutoClean
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CalendarAutoClean");
			}
		}

		public static string CalendarMoveFailed
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CalendarMoveFailed");
			}
		}

		public static string Calendars
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Calendars");
			}
		}

		public static string CalendarSettings
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CalendarSettings");
			}
		}

		public static string CalendarTooltip
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CalendarTooltip");
			}
		}

		public static string Call
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Call");
			}
		}

		public static string Cancel
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Cancel");
			}
		}

		public static string Canceled
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Canceled");
			}
		}

		public static string CannotBlockSelf
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CannotBlockSelf");
			}
		}

		public static string CanNotEditOrDelete
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CanNotEditOrDelete");
			}
		}

		public static string CannotInviteSelf
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CannotInviteSelf");
			}
		}

		public static string CapsOR
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CapsOR");
			}
		}

		public static string CaptchaTextError
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CaptchaTextError");
			}
		}

		public static string CardDAV
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CardDAV");
			}
		}

		public static string CatchAllAlias
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CatchAllAlias");
			}
		}

		public static string Categories
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Categories");
			}
		}

		public static string Category
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Category");
			}
		}

		public static string CC
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CC");
			}
		}

		public static string CCAddresses
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CCAddresses");
			}
		}

		public static string CertificatePath
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CertificatePath");
			}
		}

		public static string Change
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Change");
			}
		}

		public static string ChangeAll
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ChangeAll");
			}
		}

		public static string ChangePassword
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ChangePassword");
			}
		}

		public static string ChangePasswordInstructions
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ChangePasswordInstructions");
			}
		}

		public static string ChangeTo
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ChangeTo");
			}
		}

		public static string ChangeYourPassword
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ChangeYourPassword");
			}
		}

		public static string Chart
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Chart");
			}
		}

		public static string ChartType
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ChartType");
			}
		}

		public static string Chat
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Chat");
			}
		}

		public static string ChatHistory
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ChatHistory");
			}
		}

		public static string ChatHistorySearch
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ChatHistorySearch");
			}
		}

		public static string ChatHistoryTranscript
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ChatHistoryTranscript");
			}
		}

		public static string CheckAvailability
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CheckAvailability");
			}
		}

		public static string CheckNow
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CheckNow");
			}
		}

		public static string Clam
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Clam");
			}
		}

		public static string Clear
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Clear");
			}
		}

		public static string ClearBounces
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ClearBounces");
			}
		}

		public static string ClientTimeout
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ClientTimeout");
			}
		}

		public static string Close
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Close");
			}
		}

		public static string CloseChat
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CloseChat");
			}
		}

		public static string Cloudy
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Cloudy");
			}
		}

		public static string Collaboration
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Collaboration");
			}
		}

		public static string Color
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Color");
			}
		}

		public static string Colors
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Colors");
			}
		}

		public static string CommandLine
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CommandLine");
			}
		}

		public static string CommtouchAntispam
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CommtouchAntispam");
			}
		}

		public static string CommtouchAntiVirus
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CommtouchAntiVirus");
			}
		}

		public static string CommtouchShareInfo
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CommtouchShareInfo");
			}
		}

		public static string Company
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Company");
			}
		}

		public static string CompanyInfo
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CompanyInfo");
			}
		}

		public static string CompanyLogo
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CompanyLogo");
			}
		}
	

		public static string ActiveSyncDisabled
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActiveSyncDisabled");
			}
		}

		public static string AddToOutlookDisabled
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddToOutlookDisabled");
			}
		}

		public static string AddToOutlookEnabled
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AddToOutlookEnabled");
			}
		}

		public static string AutomaticallyTranslated
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AutomaticallyTranslated");
			}
		}

		public static string SyncMLDisabled
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SyncMLDisabled");
			}
		}

		public static string SyncMLEnabled
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SyncMLEnabled");
			}
		}

		public static string Synchronizes
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Synchronizes");
			}
		}
	

		public static string ActiveSyncNotActivated
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ActiveSyncNotActivated");
			}
		}

		public static string AllAttachmentsFmt
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllAttachmentsFmt");
			}
		}

		public static string AllFields
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllFields");
			}
		}

		public static string AllStatuses
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AllStatuses");
			}
		}

		public static string AttachmentsView
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@AttachmentsView");
			}
		}

		public static string CouldNotConnect
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CouldNotConnect");
			}
		}

		public static string Copyright1
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Copyright1");
			}
		}

		public static string HasAttachments
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@HasAttachments");
			}
		}

		public static string SharingRead
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SharingRead");
			}
		}

		public static string UnsubscribeLinkVariable
		{
			get
			{
				return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@UnsubscribeLinkVariable");
			}
		}
	}
}
