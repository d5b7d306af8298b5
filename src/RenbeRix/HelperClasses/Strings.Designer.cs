namespace RenbeRix.HelperClasses 
{
	public static partial class Strings 
	{
		public static partial class DomainAdmin
		{
			public static partial class frmUser
			{
				public static string UsernameExists => EvbeDex.Common.ResourceManager.GetGlobalResourceString("DomainAdmin.frmUser_UsernameExists");
				public static string UserReindexRequestAccepted => EvbeDex.Common.ResourceManager.GetGlobalResourceString("DomainAdmin.frmUser_UserReindexRequestAccepted");
			}

			public static class frmUserGroup
			{
				public static string InvalidUser => EvbeDex.Common.ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserGroup_InvalidUser");
				public static string Note => EvbeDex.Common.ResourceManager.GetGlobalResourceString("DomainAdmin.frmUserGroup_Note");
			}

			public static class frmUsers
			{
				public static string ErrorCannotDeleteCurrent => EvbeDex.Common.ResourceManager.GetGlobalResourceString("DomainAdmin.frmUsers_ErrorCannotDeleteCurrent");
				public static string ErrorCannotDeletePrimaryAdmin => EvbeDex.Common.ResourceManager.GetGlobalResourceString("DomainAdmin.frmUsers_ErrorCannotDeletePrimaryAdmin");
				public static string ErrorCannotDisablePrimaryAdmin => EvbeDex.Common.ResourceManager.GetGlobalResourceString("DomainAdmin.frmUsers_ErrorCannotDisablePrimaryAdmin");
				public static string Role => EvbeDex.Common.ResourceManager.GetGlobalResourceString("DomainAdmin.frmUsers_Role");
			}
		}

		public static class Errors
		{
			public static class Activation
			{
				public static string InvalidCredentials => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_InvalidCredentials");
				public static string InvalidLicenseKey => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_InvalidLicenseKey");
				public static string KeyForWrongProduct => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_KeyForWrongProduct");
				public static string KeyForWrongVersion => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_KeyForWrongVersion");
				public static string LicenseExpired => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_LicenseExpired");
				public static string NoMoreActivations => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_NoMoreActivations");
				public static string OverServerLimit => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_OverServerLimit");
				public static string OverSiteLimit => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_OverSiteLimit");
				public static string OverUserLimit => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_OverUserLimit");
				public static string ProblemActivating => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Errors.Activation_ProblemActivating");
			}
		}

		public static partial class Main
		{
			public static class frmAccountImport
			{
				public static string AccountType => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_AccountType");
				public static string CalendarItemsImported => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_CalendarItemsImported");
				public static string ChooseAccountTypeText => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_ChooseAccountTypeText");
				public static string ChooseWhatToImportText => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_ChooseWhatToImportText");
				public static string ContactsImported => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_ContactsImported");
				public static string EnterAccountSettingsText => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_EnterAccountSettingsText");
				public static string Exchange2007Sp1OrLater => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_Exchange2007Sp1OrLater");
				public static string MessagesImported => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_MessagesImported");
				public static string MustSelectOneThingToImport => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_MustSelectOneThingToImport");
				public static string NotesImported => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_NotesImported");
				public static string OtherExchangeVersion => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_OtherExchangeVersion");
				public static string RemoveEverythingBeforeImport => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_RemoveEverythingBeforeImport");
				public static string SizeWarningMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_SizeWarningMessage");
				public static string SummaryFormat => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_SummaryFormat");
				public static string SummaryFormatDeletionWarning => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_SummaryFormatDeletionWarning");
				public static string SummaryFormatForRunningImport => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_SummaryFormatForRunningImport");
				public static string SummaryLeftText => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_SummaryLeftText");
				public static string TasksImported => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAccountImport_TasksImported");
			}

			public static class frmAddRSS
			{
				public static string SubFolder => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAddRSS_SubFolder");
				public static string URL => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAddRSS_URL");
			}

			public static class frmAutocomplete
			{
				public static string SentItems => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAutocomplete_SentItems");
				public static string SomeItemsNotDeleted => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmAutocomplete_SomeItemsNotDeleted");
			}

			public static class frmCalendar
			{
				public static string UIDAlreadyExists => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendar_UIDAlreadyExists");
				public static string UIDNotFound => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendar_UIDNotFound");
			}

			public static class frmCalendarEdit
			{
				public static string SecondaryCalendarWarning => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarEdit_SecondaryCalendarWarning");
			}

			public static class frmCalendarSettings
			{
				public static string AddInviteAsTentative => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_AddInviteAsTentative");
				public static string DefaultCalendar => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_DefaultCalendar");
				public static string DefaultView => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_DefaultView");
				public static string DeleteErrorMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_DeleteErrorMessage");
				public static string EnableTaskDue => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_EnableTaskDue");
				public static string EnableTaskStart => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_EnableTaskStart");
				public static string EnableWeather => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_EnableWeather");
				public static string EnableWeekendsMonthly => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_EnableWeekendsMonthly");
				public static string EnableWeekendsWeekly => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_EnableWeekendsWeekly");
				public static string HideCompleteTasks => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCalendarSettings_HideCompleteTasks");
			}

			public static class frmChangePasswordWizard
			{
				public static string Explanation => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmChangePasswordWizard_Explanation");
				public static string ExplanationForExpiration => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmChangePasswordWizard_ExplanationForExpiration");
			}

			public static class frmCompose
			{
				public static string AttachFiles => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_AttachFiles");
				public static string AttachmentTooLarge => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_AttachmentTooLarge");
				public static string AttachmentZeroBytes => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_AttachmentZeroBytes");
				public static string DraftSaved => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_DraftSaved");
				public static string EnableReceipt => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_EnableReceipt");
				public static string ErrorFailedToAttachMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_ErrorFailedToAttachMessage");
				public static string ErrorLoadingAttachment => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_ErrorLoadingAttachment");
				public static string ErrorNoRecipients => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_ErrorNoRecipients");
				public static string ErrorSendingMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_ErrorSendingMessage");
				public static string MarkFollowup => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_MarkFollowup");
				public static string MessagePriority => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_MessagePriority");
				public static string MessageTooBig => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_MessageTooBig");
				public static string OriginalMessageAttached => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_OriginalMessageAttached");
				public static string TooManyRcpts => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_TooManyRcpts");
				public static string WarningUploadInProgress => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmCompose_WarningUploadInProgress");
			}

			public static class frmContactConflict
			{
				public static string NewContactTitle => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContactConflict_NewContactTitle");
				public static string OldContactTitle => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContactConflict_OldContactTitle");
				public static string PageTitle => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContactConflict_PageTitle");
			}

			public static partial class frmContacts
			{
				public static string Favorite => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContacts_Favorite");
			}

			public static class frmContentFilters
			{
				public static string AllowWildcards => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_AllowWildcards");
				public static string AnywhereInMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_AnywhereInMessage");
				public static string AutomatedMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_AutomatedMessage");
				public static string BounceMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_BounceMessage");
				public static string ContainsWordsOrPhrases => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_ContainsWordsOrPhrases");
				public static string CopyMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_CopyMessage");
				public static string DeleteMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_DeleteMessage");
				public static string DeleteWarning => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_DeleteWarning");
				public static string EmailHeaders => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_EmailHeaders");
				public static string ErrorDeleting => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_ErrorDeleting");
				public static string ErrorForwardNotAllowed => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_ErrorForwardNotAllowed");
				public static string ErrorNoFilterSelected => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_ErrorNoFilterSelected");
				public static string FilterType => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_FilterType");
				public static string FilterTypeAnd => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_FilterTypeAnd");
				public static string FilterTypeOr => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_FilterTypeOr");
				public static string FromSpecificAddresses => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_FromSpecificAddresses");
				public static string FromSpecificDomains => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_FromSpecificDomains");
				public static string FromTrustedSender => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_FromTrustedSender");
				public static string HasAnyAttachment => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_HasAnyAttachment");
				public static string HighPriority => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_HighPriority");
				public static string LowPriority => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_LowPriority");
				public static string MarkAsRead => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_MarkAsRead");
				public static string MessageOverSize => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_MessageOverSize");
				public static string MessageUnderSize => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_MessageUnderSize");
				public static string MoveToFolder => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_MoveToFolder");
				public static string MultipleActions => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_MultipleActions");
				public static string MyAddressInToField => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_MyAddressInToField");
				public static string MyAddressInToOrCCField => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_MyAddressInToOrCCField");
				public static string MyAddressNotInToField => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_MyAddressNotInToField");
				public static string NoContains => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_NoContains");
				public static string NoMatches => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_NoMatches");
				public static string NormalPriority => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_NormalPriority");
				public static string OnlyToMe => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_OnlyToMe");
				public static string or => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_or");
				public static string Other => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_Other");
				public static string OverSpecificSize => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_OverSpecificSize");
				public static string PrefixSubject => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_PrefixSubject");
				public static string ReceivedInDateRange => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_ReceivedInDateRange");
				public static string RerouteEmailInvalid => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_RerouteEmailInvalid");
				public static string RerouteMessage => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_RerouteMessage");
				public static string SendingServerIPs => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_SendingServerIPs");
				public static string SentThroughSpecificServer => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_SentThroughSpecificServer");
				public static string spamlow => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_spamlow");
				public static string spammedium => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_spammedium");
				public static string SpamWeight => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_SpamWeight");
				public static string SpecificExtensions => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_SpecificExtensions");
				public static string SpecificFilenames => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_SpecificFilenames");
				public static string SubjectOrBodyText => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_SubjectOrBodyText");
				public static string ToSpecificAddresses => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_ToSpecificAddresses");
				public static string ToSpecificDomains => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_ToSpecificDomains");
				public static string UsedInternally => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_UsedInternally");
				public static string YesContains => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_YesContains");
				public static string YesMatches => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmContentFilters_YesMatches");
			}

			public static class frmFolderAutoClean
			{
				public static string AllowUserOverride => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderAutoClean_AllowUserOverride");
				public static string OverrideOff => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderAutoClean_OverrideOff");
				public static string OverrideOnDomain => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderAutoClean_OverrideOnDomain");
				public static string OverrideOnUser => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderAutoClean_OverrideOnUser");
				public static string SizeBeforeClean => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderAutoClean_SizeBeforeClean");
			}

			public static class frmFolderRename
			{
				public static string ErrorFailedToRename => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderRename_ErrorFailedToRename");
				public static string ErrorFolderExists => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderRename_ErrorFolderExists");
				public static string MayNotRename => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderRename_MayNotRename");
				public static string NewName => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderRename_NewName");
				public static string NoteBody => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderRename_NoteBody");
				public static string RenameSharedWarning => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmFolderRename_RenameSharedWarning");
			}

			public static class frmMessageAddresses
			{
				public static string AddedContacts => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessageAddresses_AddedContacts");
			}

			public static class frmMessageArchiveSearch
			{
				public static string Archive => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessageArchiveSearch_Archive");
				public static string InvalidDateInput => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessageArchiveSearch_InvalidDateInput");
			}

			public static class frmMessageRetrieval
			{
				public static string EnableSpamContentFiltering => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessageRetrieval_EnableSpamContentFiltering");
				public static string EnableSpamContentFilteringInboxOnly => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessageRetrieval_EnableSpamContentFilteringInboxOnly");
				public static string LimitExceededFormat => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessageRetrieval_LimitExceededFormat");
				public static string RootFolders => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessageRetrieval_RootFolders");
				public static string SubFolders => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessageRetrieval_SubFolders");
			}

			public static class frmMessages
			{
				public static string BlockSenders => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessages_BlockSenders");
				public static string DeleteAll => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessages_DeleteAll");
				public static string Purge => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessages_Purge");
				public static string UnblockSenders => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessages_UnblockSenders");
				public static string Undelete => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMessages_Undelete");
			}

			public static class frmMyAutoResponder
			{
				public static string AutoRespondOnDirectMailOnly => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMyAutoResponder_AutoRespondOnDirectMailOnly");
				public static string EnableAutoResponder => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMyAutoResponder_EnableAutoResponder");
				public static string EnableAutoResponderDateRange => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMyAutoResponder_EnableAutoResponderDateRange");
				public static string InvalidDate => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMyAutoResponder_InvalidDate");
				public static string LimitResponsesOnceDaily => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMyAutoResponder_LimitResponsesOnceDaily");
			}

			public static class frmMyInfo
			{
				public static string ValidDate => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMyInfo_ValidDate");
			}

			public static class frmMySettings
			{
				public static string ErrorUserSettingsNotSaved => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMySettings_ErrorUserSettingsNotSaved");
			}

			public static class frmMySharedResources
			{
				public static string Remove => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmMySharedResources_Remove");
			}

			public static partial class frmPopupAddToOutlook
			{
				public static string AddExplanation => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupAddToOutlook_AddExplanation");
				public static string DescriptionDefault => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupAddToOutlook_DescriptionDefault");
				public static string OutlookOption_2003 => EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupAddToOutlook_OutlookOption_2003");
			}
		}
	}

}
