/*
 * Serves resource strings for system-admin forms as read-only static properties, grouped into
 * nested static classes under Strings.SystemAdmin with one class per form name. Every getter
 * passes a fixed key to ResourceManager.GetGlobalResourceString and returns whatever that call
 * gives back. This code does no caching, formatting or fallback, so each read is a new lookup.
 * Each key here is "SystemAdmin." plus the nested class name, an underscore and the property name.
 * Strings and SystemAdmin are partial, so other files can add further form classes under the same
 * nesting without touching this one.
 */
using EvbeDex.Common;

namespace RenbeRix.HelperClasses
{
	public static partial class Strings
	{
		public static partial class SystemAdmin
		{
			/// <summary>
			/// Declared static and not partial, so its three properties can only be declared in
			/// this block. It keeps no fields, so every value a caller sees comes straight from the
			/// lookup. Its IncomingAndOutgoing reads a different key from the property of the same
			/// name in frmMessageArchiveRule below, so the two can hold different text.
			/// </summary>
			public static class frmMessageArchiving
			{
				/// <summary>
				/// The key is a plain string literal, so the compiler never checks it against the
				/// resource store. A typo in it still builds and only shows up when the getter
				/// runs. Renaming the property has the opposite effect: callers fail at compile
				/// time, but the key stays the same unless it is edited as well. Keeping the key
				/// suffix identical to the property name is what lets a key found in the resources
				/// be traced back to its property.
				/// </summary>
				public static string Incoming
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiving_Incoming"); }
				}

				public static string IncomingAndOutgoing
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiving_IncomingAndOutgoing"); }
				}

				public static string Outgoing
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiving_Outgoing"); }
				}
			}

			public static partial class frmMessageArchiveRule
			{
				/// <summary>
				/// frmMessageArchiveRule is the only form class in this file declared partial, so
				/// more of its members may be declared in other files of Strings. Adding a property
				/// here with a name already used in another part of the class is a duplicate-member
				/// build error, so search for the name before adding one.
				/// </summary>
				public static string ERROR_PathsMustBeUnique
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiveRule_ERROR_PathsMustBeUnique"); }
				}

				/// <summary>
				/// Same C# name as frmMessageArchiving.IncomingAndOutgoing, but the key carries
				/// this class name ("SystemAdmin.frmMessageArchiveRule_IncomingAndOutgoing"). The
				/// nested class therefore does two jobs: it scopes the member name, and it selects
				/// a separate resource entry.
				/// </summary>
				public static string IncomingAndOutgoing
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiveRule_IncomingAndOutgoing"); }
				}

				public static string IncomingMessages
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiveRule_IncomingMessages"); }
				}

				public static string OutgoingMessages
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiveRule_OutgoingMessages"); }
				}
			}

			/// <summary>
			/// Follows the shared key pattern: SuccessSession maps to
			/// "SystemAdmin.frmOnlineUsers_SuccessSession". Error and success messages are fetched
			/// in the same way, and this code attaches no severity or flag to any of them. Any
			/// difference in how they are shown is up to the caller.
			/// </summary>
			public static class frmOnlineUsers
			{
				public static string ErrorDisableDomain
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmOnlineUsers_ErrorDisableDomain"); }
				}

				public static string ErrorEndSelf
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmOnlineUsers_ErrorEndSelf"); }
				}

				public static string SuccessDisable
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmOnlineUsers_SuccessDisable"); }
				}

				public static string SuccessSession
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmOnlineUsers_SuccessSession"); }
				}
			}

			/// <summary>
			/// Nothing in this class formats, joins or checks the returned text. A caller gets the
			/// raw string from the lookup and does any further composition itself. A property whose
			/// text needs values inserted into it therefore still takes no arguments here.
			/// </summary>
			public static class frmPasswordRequirements
			{
				/// <summary>
				/// The properties in this class are in alphabetical order by name, from
				/// AutoBlockOutgoingSmtp to UserNotificationTimings. Order has no effect on
				/// behavior, since each getter stands alone, but inserting a new one in place keeps
				/// the list easy to scan against the resource keys.
				/// </summary>
				public static string AutoBlockOutgoingSmtp
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_AutoBlockOutgoingSmtp"); }
				}

				public static string BlockOutgoingSmtpGracePeriod
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_BlockOutgoingSmtpGracePeriod"); }
				}

				public static string Capital
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_Capital"); }
				}

				public static string LowerCase
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_LowerCase"); }
				}

				public static string MinPassLength
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_MinPassLength"); }
				}

				public static string NotificationMessage
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_NotificationMessage"); }
				}

				public static string Number
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_Number"); }
				}

				public static string PreventPrevious
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_PreventPrevious"); }
				}

				public static string RequireOnlyNew
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_RequireOnlyNew"); }
				}

				public static string SameAsUserName
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_SameAsUserName"); }
				}

				public static string Symbol
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_Symbol"); }
				}

				public static string UserNotificationTimings
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPasswordRequirements_UserNotificationTimings"); }
				}
			}

			/// <summary>
			/// Like the other form classes, this one is static and holds no fields. The only thing
			/// concurrent reads share in this code is the call to GetGlobalResourceString. Most of
			/// its properties end in "Enabled", and that suffix is carried unchanged into their
			/// keys.
			/// </summary>
			public static class frmPublishDomainDefaults
			{
				public static string AutoResponderPriorityEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_AutoResponderPriorityEnabled"); }
				}

				public static string BouncePriorityEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_BouncePriorityEnabled"); }
				}

				public static string EmailReportPriorityEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_EmailReportPriorityEnabled"); }
				}

				public static string EventEmailPriorityEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_EventEmailPriorityEnabled"); }
				}

				public static string FirstRetryPriorityEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_FirstRetryPriorityEnabled"); }
				}

				public static string MailingListPriorityEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_MailingListPriorityEnabled"); }
				}

				public static string MaxBouncesReceivedPerHourEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_MaxBouncesReceivedPerHourEnabled"); }
				}

				public static string MaxMessagesSentPerHourEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_MaxMessagesSentPerHourEnabled"); }
				}

				public static string MessagePriorityEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_MessagePriorityEnabled"); }
				}

				/// <summary>
				/// PropagationStarted is fetched the same way as the label strings around it.
				/// Nothing in this getter ties the text to any running operation; it is just
				/// another key lookup.
				/// </summary>
				public static string PropagationStarted
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_PropagationStarted"); }
				}

				public static string SecondRetryPriorityEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_SecondRetryPriorityEnabled"); }
				}

				public static string SizePriorityEnabled
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_SizePriorityEnabled"); }
				}

				public static string SpamForwardOption
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_SpamForwardOption"); }
				}

				public static string SpamRelayOption
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishDomainDefaults_SpamRelayOption"); }
				}
			}

			/// <summary>
			/// A class with a single property. Because it is not partial, a second string for this
			/// form must be added inside this block, and its key should begin
			/// "SystemAdmin.frmPublishUser_" to keep the pattern.
			/// </summary>
			public static class frmPublishUser
			{
				public static string PropSelection
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmPublishUser_PropSelection"); }
				}
			}

			/// <summary>
			/// The largest class here. Its getters are not separated by blank lines, but each still
			/// uses the same key pattern. Keys keep the property name's exact casing, for example
			/// "..._EnableVRFY" and "..._smtpAuthBypassRelay". If the lookup compares keys by case,
			/// changing the case on only one side would stop it from matching.
			/// </summary>
			public static class frmProtocolSettings
			{
				/// <summary>
				/// AllIncomingMessages, like every property in this class, has only a getter, so
				/// callers cannot assign it. To change the text, edit the resource entry, not this
				/// code.
				/// </summary>
				public static string AllIncomingMessages
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_AllIncomingMessages"); }
				}
				public static string AllowRelayFor
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_AllowRelayFor"); }
				}
				public static string CommandTimeout
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_CommandTimeout"); }
				}
				public static string EnableExpn
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_EnableExpn"); }
				}
				public static string EnableIdleCommand
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_EnableIdleCommand"); }
				}
				public static string EnableVRFY
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_EnableVRFY"); }
				}
				public static string EnforceSMTPAuth
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_EnforceSMTPAuth"); }
				}
				public static string EWSAutoClean
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_EWSAutoClean"); }
				}
				public static string Fallback
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_Fallback"); }
				}
				public static string IMAPBanner
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_IMAPBanner"); }
				}
				public static string IMAPMaxRetrievalThreads
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_IMAPMaxRetrievalThreads"); }
				}
				public static string IMAPRetrievalInterval
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_IMAPRetrievalInterval"); }
				}
				public static string IMAPRetrievalPath
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_IMAPRetrievalPath"); }
				}
				public static string MaxBadCommands
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_MaxBadCommands"); }
				}
				public static string MaxBadRecipients
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_MaxBadRecipients"); }
				}
				public static string MaxHopCount
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_MaxHopCount"); }
				}
				public static string MaxMessagesPerSession
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_MaxMessagesPerSession"); }
				}
				public static string MaxRelayThreads
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_MaxRelayThreads"); }
				}
				public static string MaxRetrievalThreads
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_MaxRetrievalThreads"); }
				}
				public static string MaxSpamThreads
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_MaxSpamThreads"); }
				}
				public static string MaxThreads
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_MaxThreads"); }
				}
				public static string NoAuthLogin
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_NoAuthLogin"); }
				}
				public static string NonAuth
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_NonAuth"); }
				}
				/// <summary>
				/// A property named None is legal here and is reached as frmProtocolSettings.None.
				/// It is a string property, not an enum member, so comparing it against setting
				/// values only compares text.
				/// </summary>
				public static string None
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_None"); }
				}
				public static string OutboundIP_UseDefault
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_OutboundIP_UseDefault"); }
				}
				public static string OutboundOption_UseDomainIP
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_OutboundOption_UseDomainIP"); }
				}
				public static string POPBanner
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_POPBanner"); }
				}
				public static string PopRetrievalInterval
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_PopRetrievalInterval"); }
				}
				/// <summary>
				/// Relay_LocalHosts, Relay_LocalUsers and Relay_Nobody keep the underscore of their
				/// property names. Their keys therefore contain two underscores, such as
				/// "SystemAdmin.frmProtocolSettings_Relay_LocalHosts". Split a key only at the
				/// first underscore after the class name if you need to recover the property.
				/// </summary>
				public static string Relay_LocalHosts
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_Relay_LocalHosts"); }
				}
				public static string Relay_LocalUsers
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_Relay_LocalUsers"); }
				}
				public static string Relay_Nobody
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_Relay_Nobody"); }
				}
				public static string RetrievalDownloadPath
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_RetrievalDownloadPath"); }
				}
				public static string SessionTimeout
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_SessionTimeout"); }
				}
				/// <summary>
				/// The only property in this class whose name starts with a lower-case letter. Its
				/// key repeats that spelling exactly, so renaming it to match the other properties
				/// means editing the literal too.
				/// </summary>
				public static string smtpAuthBypassRelay
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_smtpAuthBypassRelay"); }
				}
				public static string SMTPBanner
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_SMTPBanner"); }
				}
				public static string SubmissionPort
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_SubmissionPort"); }
				}
				public static string Unassigned
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_Unassigned"); }
				}
				public static string UrlListeners
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_UrlListeners"); }
				}
				public static string WarningInsecureRelaySetting
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmProtocolSettings_WarningInsecureRelaySetting"); }
				}
			}

			/// <summary>
			/// Two strings for this form. Each getter performs a lookup on every read, so a caller
			/// that shows the same text repeatedly can keep the returned value instead of reading
			/// the property again.
			/// </summary>
			public static class frmRenameDomain
			{
				public static string ErrorBadDomainName
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRenameDomain_ErrorBadDomainName"); }
				}

				public static string OldName
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRenameDomain_OldName"); }
				}
			}

			/// <summary>
			/// Most of this class's properties have Error-style names, but none of the getters
			/// throws or checks anything. They only return text for the caller to show.
			/// </summary>
			public static class frmRestoreUser
			{
				public static string CannotFindConfigFile
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_CannotFindConfigFile"); }
				}

				public static string ConfigFileMalformed
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_ConfigFileMalformed"); }
				}

				public static string DomainUserLimitExceeded
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_DomainUserLimitExceeded"); }
				}

				public static string FolderNotFound
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_FolderNotFound"); }
				}

				public static string InvalidCharacters
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_InvalidCharacters"); }
				}

				public static string InvalidEmailAddress
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_InvalidEmailAddress"); }
				}

				public static string MailboxPath
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_MailboxPath"); }
				}

				/// <summary>
				/// MailboxPathExample comes from the resources like every other property. Any
				/// example text lives in the resource entry and not in this code.
				/// </summary>
				public static string MailboxPathExample
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_MailboxPathExample"); }
				}

				public static string Recursive
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_Recursive"); }
				}

				public static string UserNameMismatch
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_UserNameMismatch"); }
				}

				public static string UserPathDoesNotExist
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmRestoreUser_UserPathDoesNotExist"); }
				}
			}

			/// <summary>
			/// Single-property class. Its key is "SystemAdmin.frmSendEmail_SentEmails", built by
			/// the same class-underscore-property rule as the rest.
			/// </summary>
			public static class frmSendEmail
			{
				public static string SentEmails
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSendEmail_SentEmails"); }
				}
			}

			/// <summary>
			/// Mirrors frmSendEmail's single property with its own form name in the key, so the two
			/// texts are stored and changed on their own.
			/// </summary>
			public static class frmSendReminder
			{
				public static string SentReminders
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSendReminder_SentReminders"); }
				}
			}

			/// <summary>
			/// frmSkins.AllowDomainOverride and frmSpamAdministration.AllowDomainOverride share a
			/// C# name but read the keys "SystemAdmin.frmSkins_AllowDomainOverride" and
			/// "SystemAdmin.frmSpamAdministration_AllowDomainOverride". Changing one entry leaves
			/// the other form's text as it was.
			/// </summary>
			public static class frmSkins
			{
				public static string AllowDomainOverride
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSkins_AllowDomainOverride"); }
				}
			}

			/// <summary>
			/// The High, Low and Med argument strings and the three SpamAction strings are separate
			/// keys. This code gives them no order, number or link to each other, so any such
			/// mapping is made by the caller.
			/// </summary>
			public static class frmSmartHost
			{
				public static string AllButSpecifiedDomains
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_AllButSpecifiedDomains"); }
				}

				public static string DomainVerification
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_DomainVerification"); }
				}

				public static string GatewayMode
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_GatewayMode"); }
				}

				/// <summary>
				/// HighArgument, LowArgument and MedArgument are plain getters with no parameters.
				/// Despite their names, they take no argument here and return only the looked-up
				/// text.
				/// </summary>
				public static string HighArgument
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_HighArgument"); }
				}

				public static string LowArgument
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_LowArgument"); }
				}

				public static string MedArgument
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_MedArgument"); }
				}

				public static string NoSpamAction
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_NoSpamAction"); }
				}

				public static string NoValue
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_NoValue"); }
				}

				public static string SpamHighAction
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_SpamHighAction"); }
				}

				public static string SpamLowAction
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_SpamLowAction"); }
				}

				public static string SpamMedAction
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_SpamMedAction"); }
				}

				public static string SpecifiedDomains
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_SpecifiedDomains"); }
				}

				public static string UserVerification
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmartHost_UserVerification"); }
				}
			}

			/// <summary>
			/// Single-property class; FailedToLoad is fetched the same way as the label strings.
			/// Nothing here reports or logs a failure.
			/// </summary>
			public static class frmSmtpAuthBypass
			{
				public static string FailedToLoad
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmtpAuthBypass_FailedToLoad"); }
				}
			}

			/// <summary>
			/// Five strings for this form. Property names and key suffixes match one for one, for
			/// example EhloDomain reads "SystemAdmin.frmSmtpBlockedSender_EhloDomain".
			/// </summary>
			public static class frmSmtpBlockedSender
			{
				public static string BlockDirection
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmtpBlockedSender_BlockDirection"); }
				}

				public static string BlockedAddress
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmtpBlockedSender_BlockedAddress"); }
				}

				public static string BlockedSender
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmtpBlockedSender_BlockedSender"); }
				}

				public static string BlockedType
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmtpBlockedSender_BlockedType"); }
				}

				public static string EhloDomain
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSmtpBlockedSender_EhloDomain"); }
				}
			}

			/// <summary>
			/// Holds the most properties of any class except frmProtocolSettings, still one key per
			/// property. It is not partial, so all of its strings live in this block. Its High, Low
			/// and Medium read keys under frmSpamAdministration, separate from the argument strings
			/// in frmSmartHost.
			/// </summary>
			public static class frmSpamAdministration
			{
				public static string ActionMoveToFolder
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_ActionMoveToFolder"); }
				}

				public static string ActionNone
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_ActionNone"); }
				}

				public static string ActionPrefixSubject
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_ActionPrefixSubject"); }
				}

				/// <summary>
				/// Matches frmSkins.AllowDomainOverride in name only. The key prefix differs, so
				/// each form can show its own wording.
				/// </summary>
				public static string AllowDomainOverride
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_AllowDomainOverride"); }
				}

				public static string ArBounceCatchallAllowed
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_ArBounceCatchallAllowed"); }
				}

				public static string BlockingTab
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_BlockingTab"); }
				}

				public static string BounceBlocks
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_BounceBlocks"); }
				}

				public static string ContentFilterBouncingRestrictionLevel
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_ContentFilterBouncingRestrictionLevel"); }
				}

				public static string DecludeEnableFailed
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_DecludeEnableFailed"); }
				}

				public static string DMARCPolicyCheck
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_DMARCPolicyCheck"); }
				}

				public static string EnableBlocking
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_EnableBlocking"); }
				}

				public static string EnableFiltering
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_EnableFiltering"); }
				}

				public static string EnableOutgoingSpamBlocking
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_EnableOutgoingSpamBlocking"); }
				}

				public static string EnableSRS
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_EnableSRS"); }
				}

				public static string FilteringTab
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_FilteringTab"); }
				}

				public static string GatewayIPs
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_GatewayIPs"); }
				}

				/// <summary>
				/// High, Low and Medium are three independent lookups. This code sets no ordering
				/// between them, and nothing here turns them into numbers or levels.
				/// </summary>
				public static string High
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_High"); }
				}

				public static string Low
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_Low"); }
				}

				public static string Medium
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_Medium"); }
				}

				public static string ProcFolderWarning
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_ProcFolderWarning"); }
				}

				public static string QuarantineSmtpOut
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_QuarantineSmtpOut"); }
				}

				public static string RequireSpfNotFail
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_RequireSpfNotFail"); }
				}

				public static string RequireSpfPass
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_RequireSpfPass"); }
				}

				public static string SkipIntraDomainSpamCheck
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_SkipIntraDomainSpamCheck"); }
				}

				public static string SkipWhiteListedIPSpamCheck
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_SkipWhiteListedIPSpamCheck"); }
				}

				public static string SpamListFormat
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_SpamListFormat"); }
				}

				/// <summary>
				/// A property named Text is allowed inside this static class and is reached as
				/// frmSpamAdministration.Text. Its key ends in "_Text" like any other property.
				/// </summary>
				public static string Text
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_Text"); }
				}

				public static string URIBLFormat
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_URIBLFormat"); }
				}

				public static string UseProcFolder
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_UseProcFolder"); }
				}

				public static string WarnSomeNotRBL
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_WarnSomeNotRBL"); }
				}

				/// <summary>
				/// The four WeightThreshold properties return label text only. No threshold value
				/// or number is read or stored in this code.
				/// </summary>
				public static string WeightThreshold
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_WeightThreshold"); }
				}

				public static string WeightThresholdGreyList
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_WeightThresholdGreyList"); }
				}

				public static string WeightThresholdIncoming
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_WeightThresholdIncoming"); }
				}

				public static string WeightThresholdOutgoing
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAdministration_WeightThresholdOutgoing"); }
				}
			}

			/// <summary>
			/// Single-property class under the same key rule:
			/// "SystemAdmin.frmSpamAssassinServers_SpamAssassinServerName".
			/// </summary>
			public static class frmSpamAssassinServers
			{
				public static string SpamAssassinServerName
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamAssassinServers_SpamAssassinServerName"); }
				}
			}

			/// <summary>
			/// frmSpamBodyRule and frmSpamBodyRules below both expose RuleType. Their keys differ
			/// only by the trailing "s" in the class name ("..._frmSpamBodyRule_RuleType" against
			/// "..._frmSpamBodyRules_RuleType"), so they are two resource entries that can hold
			/// different text.
			/// </summary>
			public static class frmSpamBodyRule
			{
				public static string RuleType
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamBodyRule_RuleType"); }
				}
			}

			/// <summary>
			/// Last class in this part of Strings.SystemAdmin. Adding a new form class here works
			/// like any of the others: a static class whose getters pass keys built from
			/// "SystemAdmin.", the class name, an underscore and the property name.
			/// </summary>
			public static class frmSpamBodyRules
			{
				public static string RuleType
				{
					get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmSpamBodyRules_RuleType"); }
				}
			}
		}
	}
}
