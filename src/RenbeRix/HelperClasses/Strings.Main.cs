using System;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Contains all of the strings for all of the resource files
	/// </summary>
	public static partial class Strings
	{
		/// <summary>
		/// Contains all of the strings for the Main.resx resource file
		/// </summary>
		public static partial class Main
		{
			/// <summary>
			/// Contains all of the strings for the frmPopupAddToOutlook file
			/// </summary>
			public static partial class frmPopupAddToOutlook
			{
			    /// <summary>
                /// 2007 or later
                /// </summary>
				public static string OutlookOption_2007OrLater { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupAddToOutlook_OutlookOption_2007OrLater"); } }
			    /// <summary>
                /// Outlook Version
                /// </summary>
				public static string OutlookVersion { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupAddToOutlook_OutlookVersion"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmPopupAvailability file
			/// </summary>
			public static class frmPopupAvailability
			{
			    /// <summary>
                /// My Availability
                /// </summary>
				public static string MyAvailability { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupAvailability_MyAvailability"); } }
			    /// <summary>
                /// Next Day
                /// </summary>
				public static string NextDay { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupAvailability_NextDay"); } }
			    /// <summary>
                /// Previous Day
                /// </summary>
				public static string PreviousDay { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupAvailability_PreviousDay"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmPopupCopyArchiveMessagesToMailbox file
			/// </summary>
			public static class frmPopupCopyArchiveMessagesToMailbox
			{
			    /// <summary>
                /// Account Does Not Exist
                /// </summary>
				public static string AccountDoesNotExist { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupCopyArchiveMessagesToMailbox_AccountDoesNotExist"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmPopupLinkFileFromStorage file
			/// </summary>
			public static class frmPopupLinkFileFromStorage
			{
			    /// <summary>
                /// Please Select One File To Publish
                /// </summary>
				public static string Error_MustSelectOneFileToPublish { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupLinkFileFromStorage_Error_MustSelectOneFileToPublish"); } }
			    /// <summary>
                /// Forever
                /// </summary>
				public static string Forever { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupLinkFileFromStorage_Forever"); } }
			    /// <summary>
                /// 1 Day
                /// </summary>
				public static string OneDay { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupLinkFileFromStorage_OneDay"); } }
			    /// <summary>
                /// 1 Month
                /// </summary>
				public static string OneMonth { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupLinkFileFromStorage_OneMonth"); } }
			    /// <summary>
                /// 1 Week
                /// </summary>
				public static string OneWeek { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPopupLinkFileFromStorage_OneWeek"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmPublishUserSettings file
			/// </summary>
			public static class frmPublishUserSettings
			{
			    /// <summary>
                /// Invalid Selection
                /// </summary>
				public static string InvalidSelection { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPublishUserSettings_InvalidSelection"); } }
			    /// <summary>
                /// Successfully started propagation process for users with the domain '{0}'.
                /// </summary>
				public static string PropagationDomainStarted { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPublishUserSettings_PropagationDomainStarted"); } }
			    /// <summary>
                /// Error Occurred. Please Try Again
                /// </summary>
				public static string PropagationError { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPublishUserSettings_PropagationError"); } }
			    /// <summary>
                /// Successfully started propagation process for user '{0}'.
                /// </summary>
				public static string PropagationUserStarted { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPublishUserSettings_PropagationUserStarted"); } }
			    /// <summary>
                /// Please make a selection
                /// </summary>
				public static string PropSelection { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmPublishUserSettings_PropSelection"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmRSS file
			/// </summary>
			public static class frmRSS
			{
			    /// <summary>
                /// Error
                /// </summary>
				public static string Error { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmRSS_Error"); } }
			    /// <summary>
                /// Last Updated
                /// </summary>
				public static string LastUpdated { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmRSS_LastUpdated"); } }
			    /// <summary>
                /// Page
                /// </summary>
				public static string Page { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmRSS_Page"); } }
			    /// <summary>
                /// Up to Date
                /// </summary>
				public static string UpToDate { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmRSS_UpToDate"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmRSSList file
			/// </summary>
			public static class frmRSSList
			{
			    /// <summary>
                /// Not Available
                /// </summary>
				public static string NotAvailable { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmRSSList_NotAvailable"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmSelectResource file
			/// </summary>
			public static class frmSelectResource
			{
			    /// <summary>
                /// Select Resource
                /// </summary>
				public static string SelectResource { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSelectResource_SelectResource"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmSharingPeople file
			/// </summary>
			public static class frmSharingPeople
			{
			    /// <summary>
                /// Please provide a user name, address, or email.
                /// </summary>
				public static string Error_NoInput { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSharingPeople_Error_NoInput"); } }
			    /// <summary>
                /// This share is currently shared with the following:
                /// </summary>
				public static string SharedWith { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSharingPeople_SharedWith"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmSharingPermissions file
			/// </summary>
			public static class frmSharingPermissions
			{
			    /// <summary>
                /// Access
                /// </summary>
				public static string Access { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSharingPermissions_Access"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmSkinning file
			/// </summary>
			public static class frmSkinning
			{
			    /// <summary>
                /// Link Color
                /// </summary>
				public static string LinkColor { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSkinning_LinkColor"); } }
			    /// <summary>
                /// Override
                /// </summary>
				public static string Override { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSkinning_Override"); } }
			    /// <summary>
                /// Primary
                /// </summary>
				public static string PrimaryColor { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSkinning_PrimaryColor"); } }
			    /// <summary>
                /// Secondary
                /// </summary>
				public static string SecondaryColor { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSkinning_SecondaryColor"); } }
			    /// <summary>
                /// Warning:  This user's custom CSS will be updated to inherit changes made in this domain.
                /// </summary>
				public static string WarningCustomCss { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSkinning_WarningCustomCss"); } }
			    /// <summary>
                /// Warning:  You are logged in as a user.  This user's CSS will be updated to inherit changes made in this domain.
                /// </summary>
				public static string WarningCustomCssImpersonated { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSkinning_WarningCustomCssImpersonated"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmSmtpAccount file
			/// </summary>
			public static class frmSmtpAccount
			{
			    /// <summary>
                /// The host "{0}" did not reply as expected.
                /// </summary>
				public static string Test_BadResponse { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSmtpAccount_Test_BadResponse"); } }
			    /// <summary>
                /// Authentication failure.
                /// </summary>
				public static string Test_FailedAuthentication { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSmtpAccount_Test_FailedAuthentication"); } }
			    /// <summary>
                /// Unable to connect to the host "{host}" on port {port}.
                /// </summary>
				public static string Test_FailedConnection { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSmtpAccount_Test_FailedConnection"); } }
			    /// <summary>
                /// The host "{0}" could not be found.
                /// </summary>
				public static string Test_FailedToResolveHostname { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSmtpAccount_Test_FailedToResolveHostname"); } }
			    /// <summary>
                /// Negotiation failed. Server: "{server}" SSL Version: {protocol}
                /// </summary>
				public static string Test_SslNegotiationFailed { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSmtpAccount_Test_SslNegotiationFailed"); } }
			    /// <summary>
                /// Test completed successfully.
                /// </summary>
				public static string Test_Success { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSmtpAccount_Test_Success"); } }
			    /// <summary>
                /// Negotiation failed. Server: "{server}" TLS Version: {version}
                /// </summary>
				public static string Test_TlsNegotiationFailed { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSmtpAccount_Test_TlsNegotiationFailed"); } }
			    /// <summary>
                /// TLS is not supported by the host "{0}".
                /// </summary>
				public static string Test_TlsNotSupported { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSmtpAccount_Test_TlsNotSupported"); } }
			    /// <summary>
                /// Unknown result.
                /// </summary>
				public static string Test_Unknown { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSmtpAccount_Test_Unknown"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmSpamOptions file
			/// </summary>
			public static class frmSpamOptions
			{
			    /// <summary>
                /// Move the message to a folder
                /// </summary>
				public static string ActionMoveToFolder { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_ActionMoveToFolder"); } }
			    /// <summary>
                /// Do nothing
                /// </summary>
				public static string ActionNone { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_ActionNone"); } }
			    /// <summary>
                /// Prefix the subject with text
                /// </summary>
				public static string ActionPrefixSubject { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_ActionPrefixSubject"); } }
			    /// <summary>
                /// Prefix the subject with formatted text
                /// </summary>
				public static string ActionPrefixSubjectFormatted { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_ActionPrefixSubjectFormatted"); } }
			    /// <summary>
                /// Allow users to override spam settings
                /// </summary>
				public static string AllowUserOverride { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_AllowUserOverride"); } }
			    /// <summary>
                /// Current Weights
                /// </summary>
				public static string CurrentWeights { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_CurrentWeights"); } }
			    /// <summary>
                /// Failed
                /// </summary>
				public static string DkFail { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_DkFail"); } }
			    /// <summary>
                /// {base} DKIM failed
                /// </summary>
				public static string DkimFail { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_DkimFail"); } }
			    /// <summary>
                /// {base} No DKIM result
                /// </summary>
				public static string DkimNone { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_DkimNone"); } }
			    /// <summary>
                /// {base} DKIM passed
                /// </summary>
				public static string DkimPass { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_DkimPass"); } }
			    /// <summary>
                /// No Results
                /// </summary>
				public static string DkNone { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_DkNone"); } }
			    /// <summary>
                /// Passed
                /// </summary>
				public static string DkPass { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_DkPass"); } }
			    /// <summary>
                /// High (400)
                /// </summary>
				public static string High { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_High"); } }
			    /// <summary>
                /// Low (200)
                /// </summary>
				public static string Low { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_Low"); } }
			    /// <summary>
                /// Medium (300)
                /// </summary>
				public static string Medium { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_Medium"); } }
			    /// <summary>
                /// (no prefix text)
                /// </summary>
				public static string NoPrefixText { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_NoPrefixText"); } }
			    /// <summary>
                /// Override is off
                /// </summary>
				public static string OverrideOff { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_OverrideOff"); } }
			    /// <summary>
                /// Currently overriden on this domain
                /// </summary>
				public static string OverrideOnDomain { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_OverrideOnDomain"); } }
			    /// <summary>
                /// * User previously overrode global domain default settings
                /// </summary>
				public static string OverrideOnUser { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_OverrideOnUser"); } }
			    /// <summary>
                /// Use this optional format to get the text to appear right after the brackets: {0} = %spam rating, {1} = spam threshhold, {2} = spam result, {3} = subject, {4} = X-Mail-spamInfo test
                /// </summary>
				public static string SpamListFormat { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_SpamListFormat"); } }
			    /// <summary>
                /// {base} SPF failed
                /// </summary>
				public static string SpfFail { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_SpfFail"); } }
			    /// <summary>
                /// {base} SPF neutral
                /// </summary>
				public static string SpfNeutral { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_SpfNeutral"); } }
			    /// <summary>
                /// {base} No SPF result
                /// </summary>
				public static string SpfNone { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_SpfNone"); } }
			    /// <summary>
                /// {base} SPF passed
                /// </summary>
				public static string SpfPass { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_SpfPass"); } }
			    /// <summary>
                /// {base} SPF permanent error
                /// </summary>
				public static string SpfPermError { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_SpfPermError"); } }
			    /// <summary>
                /// {base} SPF soft failed
                /// </summary>
				public static string SpfSoftFail { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_SpfSoftFail"); } }
			    /// <summary>
                /// Text
                /// </summary>
				public static string Text { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpamOptions_Text"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmStoredFile file
			/// </summary>
			public static class frmStoredFile
			{
			    /// <summary>
                /// Enable Public Access
                /// </summary>
				public static string EnablePublicAccess { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmStoredFile_EnablePublicAccess"); } }
			    /// <summary>
                /// Password
                /// </summary>
				public static string Password { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmStoredFile_Password"); } }
			    /// <summary>
                /// Public Url
                /// </summary>
				public static string PublicUrl { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmStoredFile_PublicUrl"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmStoredFiles file
			/// </summary>
			public static class frmStoredFiles
			{
			    /// <summary>
                /// There was an error downloading the file.
                /// </summary>
				public static string Error_ErrorDownloadingFile { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmStoredFiles_Error_ErrorDownloadingFile"); } }
			    /// <summary>
                /// You must select at least 1 item!
                /// </summary>
				public static string Error_NoFilesSelected { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmStoredFiles_Error_NoFilesSelected"); } }
			    /// <summary>
                /// The file storage path has not yet been specified
                /// </summary>
				public static string PathNotSpecified { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmStoredFiles_PathNotSpecified"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmStsSync file
			/// </summary>
			public static class frmStsSync
			{
			    /// <summary>
                /// RSS Link for Important Dates
                /// </summary>
				public static string RemindersRssLink { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmStsSync_RemindersRssLink"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmTask file
			/// </summary>
			public static class frmTask
			{
			    /// <summary>
                /// Date End
                /// </summary>
				public static string DateEnd { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmTask_DateEnd"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmToday file
			/// </summary>
			public static class frmToday
			{
			    /// <summary>
                /// Currently Used
                /// </summary>
				public static string CurrentlyUsed { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_CurrentlyUsed"); } }
			    /// <summary>
                /// Disk Space Limits
                /// </summary>
				public static string DiskSpaceLimits { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_DiskSpaceLimits"); } }
			    /// <summary>
                /// Junk Folder
                /// </summary>
				public static string JunkFolder { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_JunkFolder"); } }
			    /// <summary>
                /// Latest RSS
                /// </summary>
				public static string LatestRSS { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_LatestRSS"); } }
			    /// <summary>
                /// No Events To Display
                /// </summary>
				public static string NoEvents { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_NoEvents"); } }
			    /// <summary>
                /// No News To Display
                /// </summary>
				public static string NoNews { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_NoNews"); } }
			    /// <summary>
                /// No Tasks To Display
                /// </summary>
				public static string NoTasks { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_NoTasks"); } }
			    /// <summary>
                /// Space Limit
                /// </summary>
				public static string SpaceLimit { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_SpaceLimit"); } }
			    /// <summary>
                /// Tomorrow
                /// </summary>
				public static string Tomorrow { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_Tomorrow"); } }
			    /// <summary>
                /// Unlimited
                /// </summary>
				public static string Unlimited { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmToday_Unlimited"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmUploadContacts file
			/// </summary>
			public static class frmUploadContacts
			{
			    /// <summary>
                /// There was an error trying to upload your file, please try again.
                /// </summary>
				public static string GenericUploadError { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmUploadContacts_GenericUploadError"); } }
			    /// <summary>
                /// The only requirement for this import is that each contact is split out into it's own file.  Supported file extensions are {0} and {1} currently.
                /// </summary>
				public static string NoteText { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmUploadContacts_NoteText"); } }
			    /// <summary>
                /// No valid vCard files were found in the uploaded file.
                /// </summary>
				public static string NoValidContactsFoundError { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmUploadContacts_NoValidContactsFoundError"); } }
			    /// <summary>
                /// You must upload a vCard file with an extension of {0} or a Zip file with .zip
                /// </summary>
				public static string UnsupportedFileError { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmUploadContacts_UnsupportedFileError"); } }
			    /// <summary>
                /// An error occurred while importing your file.
                /// </summary>
				public static string VcfImportError { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmUploadContacts_VcfImportError"); } }
			    /// <summary>
                /// An error occurred while importing your zip file.
                /// </summary>
				public static string VcfZipImportError { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmUploadContacts_VcfZipImportError"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmWelcome file
			/// </summary>
			public static class frmWelcome
			{
			    /// <summary>
                /// Additional Email Address
                /// </summary>
				public static string AdditionalEmailAddress { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_AdditionalEmailAddress"); } }
			    /// <summary>
                /// Adding in these custom tags will allow it to import your information through our importer. This may take several hours depending on the size of your mailbox. In the meantime, login to your mailbox with the new credentials to start organizing your mail.
                /// </summary>
				public static string ImportExplanation { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_ImportExplanation"); } }
			    /// <summary>
                /// Together, these will tell us where your mail is stored so we can import it to ZallaLio.
                /// </summary>
				public static string LocationExplanation { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_LocationExplanation"); } }
			    /// <summary>
                /// Messages Received
                /// </summary>
				public static string MessagesReceived { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_MessagesReceived"); } }
			    /// <summary>
                /// Messages Sent
                /// </summary>
				public static string MessagesSent { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_MessagesSent"); } }
			    /// <summary>
                /// Progress
                /// </summary>
				public static string Progress { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_Progress"); } }
			    /// <summary>
                /// Time Zone
                /// </summary>
				public static string TimeZone { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_TimeZone"); } }
			    /// <summary>
                /// The time zone is used to make sure that the time rendered in your mail programs matches your primary location.
                /// </summary>
				public static string TimeZoneExplanation { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_TimeZoneExplanation"); } }
			    /// <summary>
                /// Upgrade Message
                /// </summary>
				public static string UpgradeMessage { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_UpgradeMessage"); } }
			    /// <summary>
                /// Hi, your account has been reset to an out-of-the-box state. In order to make your account easily accessible, we need you to enter a few pieces of information below.  DO NOT MOVE YOUR MAIL SERVICE UNTIL THE IMPORT IS COMPLETE.
                /// </summary>
				public static string WelcomeMessage { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_WelcomeMessage"); } }
			    /// <summary>
                /// The zip code is used for locating points of interest for your mailbox user experience (such as the local weather) and will also be used to determine your time zone.
                /// </summary>
				public static string ZipCodeExplanation { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmWelcome_ZipCodeExplanation"); } }
			}

			/// <summary>
			/// Contains all of the strings for the Alerts directory
			/// </summary>
			public static class Alerts
			{
				/// <summary>
				/// Contains all of the strings for the frmAlertProfile file
				/// </summary>
				public static class frmAlertProfile
				{
				    /// <summary>
                    /// Remind again if domain is being shared
                    /// </summary>
					public static string RemindDomain { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Alerts.frmAlertProfile_RemindDomain"); } }
				    /// <summary>
                    /// Remind again if another '{0}' has already been sent
                    /// </summary>
					public static string RemindOther { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Alerts.frmAlertProfile_RemindOther"); } }
				}

				/// <summary>
				/// Contains all of the strings for the frmAlertProfiles file
				/// </summary>
				public static class frmAlertProfiles
				{
				    /// <summary>
                    /// Cannot delete profile because it is in use by domain or user
                    /// </summary>
					public static string ProfileInUse { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Alerts.frmAlertProfiles_ProfileInUse"); } }
				    /// <summary>
                    /// Cannot delete default profile
                    /// </summary>
					public static string ProfileIsDefault { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Alerts.frmAlertProfiles_ProfileIsDefault"); } }
				}

				/// <summary>
				/// Contains all of the strings for the frmAlerts file
				/// </summary>
				public static class frmAlerts
				{
				    /// <summary>
                    /// Built-In Events cannot be modified
                    /// </summary>
					public static string Error_CannotModifyBuiltInEvents { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Alerts.frmAlerts_Error.CannotModifyBuiltInEvents"); } }
				}

			}
			/// <summary>
			/// Contains all of the strings for the Calendar directory
			/// </summary>
			public static class Calendar
			{
				/// <summary>
				/// Contains all of the strings for the frmEvent file
				/// </summary>
				public static class frmEvent
				{
				    /// <summary>
                    /// All Day Event
                    /// </summary>
					public static string AllDayEvent { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_AllDayEvent"); } }
				    /// <summary>
                    /// You cannot invite yourself.
                    /// </summary>
					public static string CannotInviteSelf { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_CannotInviteSelf"); } }
				    /// <summary>
                    /// days
                    /// </summary>
					public static string Days { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Days"); } }
				    /// <summary>
                    /// End After
                    /// </summary>
					public static string EndAfter { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_EndAfter"); } }
				    /// <summary>
                    /// End By
                    /// </summary>
					public static string EndBy { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_EndBy"); } }
				    /// <summary>
                    /// Event Not Found
                    /// </summary>
					public static string EventNotFound { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_EventNotFound"); } }
				    /// <summary>
                    /// Every Weekday
                    /// </summary>
					public static string EveryWeekday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_EveryWeekday"); } }
				    /// <summary>
                    /// First
                    /// </summary>
					public static string First { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_First"); } }
				    /// <summary>
                    /// Forever
                    /// </summary>
					public static string Forever { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Forever"); } }
				    /// <summary>
                    /// Fourth
                    /// </summary>
					public static string Fourth { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Fourth"); } }
				    /// <summary>
                    /// Friday
                    /// </summary>
					public static string Friday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Friday"); } }
				    /// <summary>
                    /// Instance End
                    /// </summary>
					public static string InstanceEnd { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_InstanceEnd"); } }
				    /// <summary>
                    /// Instance Start
                    /// </summary>
					public static string InstanceStart { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_InstanceStart"); } }
				    /// <summary>
                    /// Label
                    /// </summary>
					public static string Label { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Label"); } }
				    /// <summary>
                    /// Last
                    /// </summary>
					public static string Last { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Last"); } }
				    /// <summary>
                    /// Location
                    /// </summary>
					public static string Location { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Location"); } }
				    /// <summary>
                    /// Monday
                    /// </summary>
					public static string Monday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Monday"); } }
				    /// <summary>
                    /// months
                    /// </summary>
					public static string Months { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Months"); } }
				    /// <summary>
                    /// Not Yet Responded
                    /// </summary>
					public static string NotYetResponded { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_NotYetResponded"); } }
				    /// <summary>
                    /// occurrences
                    /// </summary>
					public static string occurrences { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_occurrences"); } }
				    /// <summary>
                    /// of
                    /// </summary>
					public static string Of { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Of"); } }
				    /// <summary>
                    /// One-Time
                    /// </summary>
					public static string OneTime { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_OneTime"); } }
				    /// <summary>
                    /// Recurring Information
                    /// </summary>
					public static string RecurringInformation { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_RecurringInformation"); } }
				    /// <summary>
                    /// Saturday
                    /// </summary>
					public static string Saturday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Saturday"); } }
				    /// <summary>
                    /// Second
                    /// </summary>
					public static string Second { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Second"); } }
				    /// <summary>
                    /// Series End
                    /// </summary>
					public static string SeriesEnd { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_SeriesEnd"); } }
				    /// <summary>
                    /// Series Start
                    /// </summary>
					public static string SeriesStart { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_SeriesStart"); } }
				    /// <summary>
                    /// Sunday
                    /// </summary>
					public static string Sunday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Sunday"); } }
				    /// <summary>
                    /// The
                    /// </summary>
					public static string The { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_The"); } }
				    /// <summary>
                    /// Third
                    /// </summary>
					public static string Third { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Third"); } }
				    /// <summary>
                    /// Thursday
                    /// </summary>
					public static string Thursday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Thursday"); } }
				    /// <summary>
                    /// Tuesday
                    /// </summary>
					public static string Tuesday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Tuesday"); } }
				    /// <summary>
                    /// Wednesday
                    /// </summary>
					public static string Wednesday { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Wednesday"); } }
				    /// <summary>
                    /// weeks
                    /// </summary>
					public static string Weeks { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Weeks"); } }
				    /// <summary>
                    /// Yearly
                    /// </summary>
					public static string Yearly { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Calendar.frmEvent_Yearly"); } }
				}

			}
			/// <summary>
			/// Contains all of the strings for the Sharing directory
			/// </summary>
			public static class Sharing
			{
				/// <summary>
				/// Contains all of the strings for the frmMappedFolder file
				/// </summary>
				public static class frmMappedFolder
				{
				    /// <summary>
                    /// Unable to load folder information.
                    /// </summary>
					public static string Error_NoFolderInfo { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Sharing.frmMappedFolder_Error_NoFolderInfo"); } }
				    /// <summary>
                    /// This share is no longer connected.  To disconnect from this share, use the Disconnect function.
                    /// </summary>
					public static string Error_NotConnected { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Sharing.frmMappedFolder_Error_NotConnected"); } }
				    /// <summary>
                    /// No Name
                    /// </summary>
					public static string NoName { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Sharing.frmMappedFolder_NoName"); } }
				}

				/// <summary>
				/// Contains all of the strings for the frmMappedFolders file
				/// </summary>
				public static class frmMappedFolders
				{
				    /// <summary>
                    /// This user has not been granted permissions to any shared folders.
                    /// </summary>
					public static string Error_NoConnectors { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Sharing.frmMappedFolders_Error_NoConnectors"); } }
				    /// <summary>
                    /// Owner
                    /// </summary>
					public static string OwnerUsername { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Sharing.frmMappedFolders_OwnerUsername"); } }
				}

				/// <summary>
				/// Contains all of the strings for the frmMyShares file
				/// </summary>
				public static class frmMyShares
				{
				    /// <summary>
                    /// Unable to load your shares.
                    /// </summary>
					public static string Error_NoShareInfo { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Sharing.frmMyShares_Error_NoShareInfo"); } }
				    /// <summary>
                    /// Unable to delete this share.
                    /// </summary>
					public static string Error_NotDeleted { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Sharing.frmMyShares_Error_NotDeleted"); } }
				}

			}
			/// <summary>
			/// Contains all of the strings for the Syncs directory
			/// </summary>
			public static class Syncs
			{
				/// <summary>
				/// Contains all of the strings for the frmStsSync file
				/// </summary>
				public static class frmStsSync
				{
				    /// <summary>
                    /// RSS Link for Important Dates
                    /// </summary>
					public static string RemindersRssLink { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Syncs.frmStsSync_RemindersRssLink"); } }
				}

				/// <summary>
				/// Contains all of the strings for the frmSyncML file
				/// </summary>
				public static class frmSyncML
				{
				    /// <summary>
                    /// {0}: Fields changed at both places are overwritten in favor of
                    /// </summary>
					public static string ConflictsFavor { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Syncs.frmSyncML_ConflictsFavor"); } }
				    /// <summary>
                    /// Profile
                    /// </summary>
					public static string Server { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.Syncs.frmSyncML_Server"); } }
				}

			}
		}

		/// <summary>
		/// Contains all of the strings for the Mobile.resx resource file
		/// </summary>
		public static class Mobile
		{
			/// <summary>
			/// Contains all of the strings for the frmViewMessage file
			/// </summary>
			public static class ViewMessage
			{
			    /// <summary>
                /// Are you sure you want to delete '{0}'?
                /// </summary>
				public static string AreYouSure { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Mobile.ViewMessage_AreYouSure"); } }
			    /// <summary>
                /// Reply
                /// </summary>
				public static string Reply { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Mobile.ViewMessage_Reply"); } }
			    /// <summary>
                /// Reply All
                /// </summary>
				public static string ReplyAll { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Mobile.ViewMessage_ReplyAll"); } }
			}

		}

		/// <summary>
		/// Contains all of the strings for the Public.resx resource file
		/// </summary>
		public static class Public
		{
			/// <summary>
			/// Contains all of the strings for the downloadfile file
			/// </summary>
			public static class downloadfile
			{
			    /// <summary>
                /// The file could not be found, or access to the file was denied.
                /// </summary>
				public static string FileNotFound { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Public.downloadfile_FileNotFound"); } }
			}

			/// <summary>
			/// Contains all of the strings for the list file
			/// </summary>
			public static class list
			{
			    /// <summary>
                /// You will be contacted by email to complete the process of subscribing your email address to this mailing list.
                /// </summary>
				public static string SubscriptionRequestReceived { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Public.list_SubscriptionRequestReceived"); } }
			    /// <summary>
                /// You will be contacted by email to complete the process of unsubscribing your email address from this mailing list.
                /// </summary>
				public static string UnsubscribeRequestReceived { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Public.list_UnsubscribeRequestReceived"); } }
			}

		}

		/// <summary>
		/// Contains all of the strings for the Reports.resx resource file
		/// </summary>
		public static partial class Reports
		{
			/// <summary>
			/// Contains all of the strings for the frmEditCustomReport file
			/// </summary>
			public static class frmEditCustomReport
			{
			    /// <summary>
                /// Report Item Name
                /// </summary>
				public static string ReportItemName { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Reports.frmEditCustomReport_ReportItemName"); } }
			    /// <summary>
                /// Report Items
                /// </summary>
				public static string ReportItems { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Reports.frmEditCustomReport_ReportItems"); } }
			}

			/// <summary>
			/// Contains all of the strings for the frmEditCustomReportItem file
			/// </summary>
			public static class frmEditCustomReportItem
			{
			    /// <summary>
                /// Group By Label:
                /// </summary>
				public static string GroupByLabel_ { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Reports.frmEditCustomReportItem_GroupByLabel+"); } }
			    /// <summary>
                /// Value 1 Label:
                /// </summary>
				public static string Value1Label_ { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Reports.frmEditCustomReportItem_Value1Label+"); } }
			    /// <summary>
                /// Value 2 Label:
                /// </summary>
				public static string Value2Label_ { get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Reports.frmEditCustomReportItem_Value2Label+"); } }
			}

		}

	}
}
