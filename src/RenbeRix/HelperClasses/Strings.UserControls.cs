using EvbeDex.Common;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Captions the pages read that the other Strings files lack; keys follow their pattern:
	/// resource file, folders and page joined by dots, an underscore, then the property name.
	/// </summary>
	public static partial class Strings
	{
		public static partial class DomainAdmin
		{
			public static class frmListTemplates
			{
				public static string Contents { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmListTemplates_Contents"); } }
			}

			public static class frmEmailAliasCatchAll
			{
				public static string NoCatchAll { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmEmailAliasCatchAll_NoCatchAll"); } }
			}

			public static class frmUserAlias
			{
				public static string ErrorAlreadyTaken { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserAlias_ErrorAlreadyTaken"); } }
				public static string ErrorDomainLimitReached { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserAlias_ErrorDomainLimitReached"); } }
				public static string ErrorFailedToSave { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserAlias_ErrorFailedToSave"); } }
				public static string ErrorForwardNotAllowed { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserAlias_ErrorForwardNotAllowed"); } }
				public static string ErrorInvalidEmails { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserAlias_ErrorInvalidEmails"); } }
				public static string ErrorNameCannotHaveWhitespace { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserAlias_ErrorNameCannotHaveWhitespace"); } }
				public static string ErrorNoEmails { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserAlias_ErrorNoEmails"); } }
				public static string ErrorRecursiveAlias { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserAlias_ErrorRecursiveAlias"); } }
				public static string ErrorUnknownAlias { get { return ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserAlias_ErrorUnknownAlias"); } }
			}
		}

		public static partial class Main
		{
			public static partial class frmContacts
			{
				public static string ContactCount { get { return ResourceManager.GetGlobalResourceString("Main.frmContacts_ContactCount"); } }
				public static string NoContactsSelected { get { return ResourceManager.GetGlobalResourceString("Main.frmContacts_NoContactsSelected"); } }
			}

			public static class frmComposeInner
			{
				public static string DraftSaved { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_DraftSaved"); } }
				public static string EnableReceipt { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_EnableReceipt"); } }
				public static string ErrorFailedToAttachMessage { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_ErrorFailedToAttachMessage"); } }
				public static string ErrorLoadingAttachment { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_ErrorLoadingAttachment"); } }
				public static string ErrorNoRecipients { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_ErrorNoRecipients"); } }
				public static string ErrorSendingMessage { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_ErrorSendingMessage"); } }
				public static string OriginalMessage { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_OriginalMessage"); } }
				public static string Sent { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_Sent"); } }
				public static string TooManyRcpts { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_TooManyRcpts"); } }
				public static string UnnamedAttachment { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_UnnamedAttachment"); } }
				public static string UnsubscribeLinkVariable { get { return ResourceManager.GetGlobalResourceString("Main.frmComposeInner_UnsubscribeLinkVariable"); } }
			}

			public static class frmGAL
			{
				public static string NoContactsSelected { get { return ResourceManager.GetGlobalResourceString("Main.frmGAL_NoContactsSelected"); } }
			}

			public static class frmTasks
			{
				public static string Completed { get { return ResourceManager.GetGlobalResourceString("Main.frmTasks_Completed"); } }
				public static string Incomplete { get { return ResourceManager.GetGlobalResourceString("Main.frmTasks_Incomplete"); } }
				public static string TaskCount { get { return ResourceManager.GetGlobalResourceString("Main.frmTasks_TaskCount"); } }
				public static string Upcoming { get { return ResourceManager.GetGlobalResourceString("Main.frmTasks_Upcoming"); } }
			}
		}

		public static partial class SystemAdmin
		{
			public static class GettingStarted
			{
				public static class frmGettingStarted
				{
					public static string GettingStartedWithZallaLio { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.GettingStarted.frmGettingStarted_GettingStartedWithZallaLio"); } }
					public static string IntroductoryText { get { return ResourceManager.GetGlobalResourceString("SystemAdmin.GettingStarted.frmGettingStarted_IntroductoryText"); } }
				}
			}
		}

		public static partial class UserControls
		{
			public static partial class FlashFileUpload
			{
				public static string Error_FileTooLarge { get { return ResourceManager.GetGlobalResourceString("UserControls.FlashFileUpload_Error_FileTooLarge"); } }
				public static string Error_FileTypeInvalid { get { return ResourceManager.GetGlobalResourceString("UserControls.FlashFileUpload_Error_FileTypeInvalid"); } }
			}

			public static partial class UserSettings
			{
				public static string PlusEnabled { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_PlusEnabled"); } }
				public static string PreviewAutoMarkAsRead { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_PreviewAutoMarkAsRead"); } }
				public static string PreviewPane { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_PreviewPane"); } }
				public static string PreviewPaneRight { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_PreviewPaneRight"); } }
				public static string ReplyHeaderType { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ReplyHeaderType"); } }
				public static string ReplyIndicator { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ReplyIndicator"); } }
				public static string RequestReceipt { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_RequestReceipt"); } }
				public static string SaveSentItems { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_SaveSentItems"); } }
				public static string ShowLinksWhenPrinting { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_ShowLinksWhenPrinting"); } }
				public static string SortMessagesBy { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_SortMessagesBy"); } }
				public static string SpellCheckDictionary { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_SpellCheckDictionary"); } }
				public static string Spellcheck { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_Spellcheck"); } }
				public static string StartupPage { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_StartupPage"); } }
				public static string TextEncoding { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_TextEncoding"); } }
				public static string TimeZone { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_TimeZone"); } }
				public static string UseDomainKeys { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_UseDomainKeys"); } }
				public static string WarnCommonMistakes { get { return ResourceManager.GetGlobalResourceString("UserControls.UserSettings_WarnCommonMistakes"); } }
			}

			public static class PanelBarTemplates
			{
				public static class ReportOptions
				{
					public static string ErrorDatesInvalid { get { return ResourceManager.GetGlobalResourceString("UserControls.PanelBarTemplates.ReportOptions_ErrorDatesInvalid"); } }
					public static string ErrorDatesInverted { get { return ResourceManager.GetGlobalResourceString("UserControls.PanelBarTemplates.ReportOptions_ErrorDatesInverted"); } }
				}
			}

			public static class Popups
			{
				public static class frmActivate
				{
					public static string ActivatedSuccessfullyEnt { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmActivate_ActivatedSuccessfullyEnt"); } }
					public static string ActivatedSuccessfullyPro { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmActivate_ActivatedSuccessfullyPro"); } }
				}

				public static class frmAddFavoriteReport
				{
					public static string ErrorFavoriteNoName { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmAddFavoriteReport_ErrorFavoriteNoName"); } }
				}

				public static class frmAddFileStorageFolder
				{
					public static string Error_FolderAlreadyExists { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmAddFileStorageFolder_Error_FolderAlreadyExists"); } }
					public static string Error_InvalidFolderName { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmAddFileStorageFolder_Error_InvalidFolderName"); } }
				}

				public static class frmAddFolder
				{
					public static string ErrorAlreadyExists { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmAddFolder_ErrorAlreadyExists"); } }
					public static string ErrorFailedToAdd { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmAddFolder_ErrorFailedToAdd"); } }
				}

				public static class frmImportICS
				{
					public static string ErrorImportingICS { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmImportICS_ErrorImportingICS"); } }
				}

				public static class frmNewDisposableAddress
				{
					public static string TimeRemaining { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmNewDisposableAddress_TimeRemaining"); } }
				}

				public static class frmRenameDomain
				{
					public static string ErrorRenameFailed { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmRenameDomain_ErrorRenameFailed"); } }
				}

				public static class frmRenameUser
				{
					public static string ErrorRenameFailed { get { return ResourceManager.GetGlobalResourceString("UserControls.Popups.frmRenameUser_ErrorRenameFailed"); } }
				}
			}
		}
	}
}
