using ZallaLio.Config;
using ZallaLio.Config.AutoClean;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.GridColumn;
using ZallaLio.Config.Reporting;
using ZallaLio.Config.Security;
using ZallaLio.Config.Signatures;
using EvbeDex.Events;
using System;
using System.Collections.Generic;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Represents all of the application and feature settings for a user
    /// </summary>
    public class MailSettings
    {
        #region Properties/Stats

        /// <summary>
        /// Gets or sets a flag that indicates if the autoCleanOverrideActive has been turned on for users
        /// </summary>
        public bool autoCleanOverrideActive = false;
        /// <summary>
        /// Gets or sets the autoclean setting for the user
        /// </summary>
        /// <remarks>The content the user has selected, the autocleans the user has 
        /// requested, and the autocleans the user actually has</remarks>
        public AutoCleanSetting[] autoCleanUserSettings = new AutoCleanSetting[0];
        /// <summary>
        /// Gets or sets a flag that indicates if the top and bottom panels should synchronize horizontal scrolling
        /// </summary>
        public bool syncPanels = true;
        /// <summary>
        /// Gets or sets a flag that indicates if remote images will be blocked when viewing a message
        /// </summary>
        public bool blockImages = false;
        /// <summary>
        /// Gets or sets the flag that when true will automatically all auto-preview messages to generate a response immediatly
        /// </summary>
        public bool previewAutoPreview = true;


        /// <summary>
        /// Gets or sets the flag that indicates if auto-preview messages should be marked as read or not
        /// </summary>
        public bool previewAutoMarkAsRead = false;


        /// <summary>
        /// Gets or sets a flag that indicates if the preview pane will be ontop or on the right
        /// </summary>
        public bool previewOnRight = true;
        /// <summary>
        /// Gets or sets a flag that indicates if the user would like to view their messages in plain text, html (when
        /// possible, or original)
        /// </summary>
        public bool previewUsePreview = true;
        /// <summary>
        /// Gets or sets a flag that indicates if message show/compose should open in another browser window on a double click
        /// </summary>
        public bool openMessageInWindow = true;
        /// <summary>
        /// Gets or sets a flag that indicates if calendars should open in a new window
        /// </summary>
        public bool popupCalendars = true;
        /// <summary>
        /// Gets or sets a flag that indicates if contacts should open in a new window
        /// </summary>
        public bool popupContacts = true;
        /// <summary>
        /// Gets or sets a flag that indicates if notes should open in a new window
        /// </summary>
        public bool popupNotes = true;
        /// <summary>
        /// Gets or sets a flag that indicates if tasks should open in a new window
        /// </summary>
        public bool popupTasks = true;
        /// <summary>
        /// Gets or sets an integer that indicates the update/refresh rate (in seconds) of the user's account.
        /// </summary>
        public int messageRefreshRateInSeconds = 0;
        /// <summary>
        /// Gets or sets an integer indicating how many messages to show per page
        /// </summary>
        public int messagesPerPage = 20;
        /// <summary>
        /// Gets or sets an integer indicating how many days of upcoming events to show by default
        /// </summary>
        public int upcomingEventsDuration = 3;
        /// <summary>
        /// Gets or sets a flag that indicates if reminders will be turned off
        /// </summary>
        public bool disableReminders = false;
        /// <summary>
        /// Gets or sets a flag that indicates if reminders should popup automatically
        /// </summary>
        public bool autoPopupReminders = true;
        /// <summary>
        /// Gets or sets a flag that indicates if sounds should be enabled for the user
        /// </summary>
        public bool enableSounds = true;
        /// <summary>
        /// Gets or sets the list of group names which are enabled for events.
        /// </summary>
        public List<string> eventGroups = new List<string>();
        /// <summary>
        /// Gets or sets a flag that indicates if auto responses should only be sent to messages meant for the user directly
        /// </summary>
        public bool autoRespondOnDirectMailOnly = false;
        /// <summary>
        /// Gets or sets the sorting method used on the message list in the web interface e.g. <see cref="UserSettings.MessageSortingOptions"/>
        /// </summary>
        public global::ZallaLio.Config.UserSettings.MessageSortingOptions sortBy = global::ZallaLio.Config.UserSettings.MessageSortingOptions.Date;
        /// <summary>
        /// Gets or sets a flag that indicates if sorting descending
        /// </summary>
        public bool sortDescending = true;
        /// <summary>
        /// Gets or sets a string indication how the message should be viewed (text or html)
        /// </summary>
        public string viewMessagesAs = "html";
        /// <summary>
        /// Gets or sets the list of alert profiles which define how reminders will be notifed
        /// </summary>
        public List<AlertProfile> alertProfiles = new List<AlertProfile>();
        /// <summary>
        /// Gets or sets the list of popped up alerts
        /// </summary>
        public List<PopupAlertItem> popupAlerts = new List<PopupAlertItem>();
        /// <summary>
        /// A second password an administrator gave the user, taken at login until tempPasswordExpUtc
        /// </summary>
        public string tempPassword = "";
        public DateTime tempPasswordExpUtc = DateTime.MinValue;
        /// <summary>
        /// The outside accounts (cloud storage, Google) the user has connected
        /// </summary>
        public List<global::ZallaLio.Common.Config.ConnectedServices.ConnectedServiceAccount> connectedServiceAccounts = new List<global::ZallaLio.Common.Config.ConnectedServices.ConnectedServiceAccount>();
        /// <summary>
        /// Gets or sets the time to automatically pop up alerts
        /// </summary>
        public DateTime popupAlertTimeUTC = DateTime.MaxValue;
        /// <summary>
        /// Gets or sets a string indicating the format for sending new messages with a user-preference, either TEXT or HTML
        /// </summary>
        public string composeMethod = "html";
        /// <summary>
        /// Gets or sets an integer representing the encoding value of any text created using the compose page
        /// </summary>
        public int textEncoding = 28591;
        /// <summary>
        /// Gets or sets a string representing the user's choice of font on the compose page
        /// </summary>
        public string composeFont = "Tahoma";
        /// <summary>
        /// Gets or sets a string representing the user's choice of font size (in pixels) on the compose page
        /// </summary>
        public string composeFontSize = "10pt";
        /// <summary>
        /// Gets or sets a flag that will determine if a copy of outgoing messages should be saved to the user's Sent Folder
        /// </summary>
        public bool saveCopyAsSent = true;
        /// <summary>
        /// Gets or sets a flag that will determine if the user would like new messages to display as a window or a new tab on the browser
        /// </summary>
        public bool popupNewMessage = true;
        /// <summary>
        /// Gets or sets a flag that determines if the user would like a close message function after sending
        /// </summary>
        public bool closeMessage = true;
        /// <summary>
        /// Gets or sets a flag indicating if read receipts should be requested for each email sent through the user interfaces
        /// </summary>
        public bool requestReceipts = false;
        /// <summary>
        /// Gets or sets a flag indicating if the user wants to automatically add users to their safelist
        /// </summary>
        public bool autoTrustRecipients = false;
        /// <summary>
        /// Gets or sets a flag that determines if domain key signing is used (deprecated in SM6.0)
        /// </summary>
        public bool enableDomainKeySigning = true;
        /// <summary>
        /// Gets or sets a string indicating what should be added to the beginning of each reply or indented reply
        /// </summary>
        public string replyMessageIndicator = ">";
        /// <summary>
        /// The last CalDAV / CardDAV access as "ip|binary date"
        /// </summary>
        public string LastCalDAVAccess = string.Empty;
        public string LastCardDAVAccess = string.Empty;
        /// <summary>
        /// Gets or sets a string indicating the signature that should be appended to the end of the user's email, text should be HTML encoded
        /// </summary>
        public string signature = string.Empty;
        /// <summary>
        /// Gets or sets the setting for what headers to be shown when a message is opening
        /// </summary>
        public global::ZallaLio.Config.UserSettings.HeaderDisplayOptions headerDisplay = global::ZallaLio.Config.UserSettings.HeaderDisplayOptions.Basic;
        /// <summary>
        /// Gets or sets a flag that determines if replies are embedded or inline
        /// </summary>
        public bool embedReplies = true;
        /// <summary>
        /// Gets or sets the user's reply to address
        /// </summary>
        public string replyToAddress = string.Empty;
        /// <summary>
        /// Gets or sets how forwarded messages should be defined
        /// </summary>
        /// <remarks>Either "normal", "attachment", or "source"</remarks>
        public string forwardAs = "normal";
        /// <summary>
        /// Gets or sets an integer representing the time the web interface should wait before poking the server to save a draft email
        /// on the compose page
        /// </summary>
        public int autoSaveDraftTime = 120000;
        /// <summary>
        /// Gets or sets the array of plus addresssing times to convert into addresses to check
        /// </summary>
        public System.DateTime[] plusCreationTimes = new System.DateTime[10];
        /// <summary>
        /// Gets or sets a flat indicating if aliases should be included for folder sharing
        /// </summary>
        public bool plusAddressingEnabled = false;
        /// <summary>
        /// Gets or sets the folder location for plus addressed messages
        /// </summary>
        public string plusAddressingFolder = string.Empty;
        /// <summary>
        /// Gets or sets the GUID of the user's signature to be automatically appended to each outgoing email
        /// </summary>
        public string signatureGuid = "";
        /// <summary>
        /// Gets or sets the signature auto-appending method for the user
        /// </summary>
        public SignatureMapOption signatureMapOption = SignatureMapOption.MapWhoCanSend;
        /// <summary>
        /// Gets or sets a flag that indicates if page content should be kept locked while editing user settings
        /// </summary>
        public bool lockPassword = false;
        /// <summary>
        /// Gets or sets a flag that indicates if the Silverlight charts will be animated
        /// </summary>
        public bool enableSilverlightChartAnimation = true;
        /// <summary>
        /// Gets or sets the type of chart to be displayed for the user on the Reporting page
        /// </summary>
        public ReportChartType reportChartType = ReportChartType.Column;
        /// <summary>
        /// Gets or sets a flag that indicates if the welcome screen has been seen
        /// </summary>
        public bool seenWelcome = false;
        /// <summary>
        /// Gets or sets the progress into the welcome wizard
        /// </summary>
        public int welcomeWizardProgress = 0;
        /// <summary>
        /// Gets or sets the string default skin to use
        /// </summary>
        public string defaultSkin = "Use Domain Default";
        /// <summary>
        /// Gets or sets the dictionary language to use
        /// </summary>
        public string dictionaryLanguage = string.Empty;
        /// <summary>
        /// Clear sets isEnabled, enableAnimations and scrollMenu back to these same values, so a
        /// changed initializer here must be changed there too.
        /// </summary>
        public bool isEnabled = true;
        public bool enableAnimations = true;
        public bool scrollMenu = true;
        /// <summary>
        /// Gets or sets a string indicating the startup page ("today", "mail", "calendar", "contacts", "notes", "tasks", "reporting", "options") a user wants when they log in
        /// </summary>
        public string startupPage = "today";
        /// <summary>
        /// Gets or sets a flag that indicates if greylisting should be disabled for the user
        /// </summary>
        /// <remarks>This is sometimes used for checking email using POP retrieval</remarks>
        public bool disableGreylisting = false;
        /// <summary>
        /// Gets or sets the time zone index to use.
        /// </summary>
        /// <remarks>-1 Uses the default, more info at: <see cref="HelperFunctions.ConvertTimeForAccount"/></remarks>
        public int timeZoneIndex = -1;
        /// <summary>
        /// Gets or sets a flag whether or not throttling is enabled
        /// </summary>
        public bool maxMessagesSentPerHourEnabled = false;
        /// <summary>
        /// Gets or sets the maximum number of messages which can be sent per hour
        /// </summary>
        public int maxMessagesSentPerHour = 1000;
        /// <summary>
        /// Gets or sets a flag whether or not throttling is enabled on SMTP Out Bandwidth
        /// </summary>
        public bool maxSmtpOutBandwidthPerHourEnabled = false;
        /// <summary>
        /// Gets or sets the maximum SMTP out bandwidth allocation per hour
        /// </summary>
        public int maxSmtpOutBandwidthPerHour = 100;
        /// <summary>
        /// Gets or sets the service level mapping A combination of the UI Mapping value and the Service mapping value.
        /// </summary>
        /// <remarks>This is a user based service interface mapping (about 4 bit values), along with a service based mapping (about 4 bit values)</remarks>
        public UserServicePermissions serviceLevelMap = UserServicePermissions.All;
        /// <summary>
        /// Gets or sets the groups the user belongs to
        /// </summary>
        public UserGroup[] UserGroups = new UserGroup[0];
        /// <summary>
        /// Gets or sets a flag that indicates if the user's mobile devices sync through optimized mailbox sync records
        /// </summary>
        public bool UseMobileSyncOptimization = false;
        /// <summary>
        /// Older web settings (compose rows, folder list sorting, character sets, deleted items), kept for the web services that read them
        /// </summary>
        public bool allowForeignCharacterSets = false;
        public bool autoPurgeOnDelete = false;
        public int composeRows = 20;
        public string folderSortBy = "name";
        public bool folderSortDescending = false;
        public bool hideDeletedItems = false;
        /// <summary>
        /// Gets or sets a flag that indicates if the device sync setup popup shows at login
        /// </summary>
        public bool showSUSC = false;

        #endregion
        #region User Settings - Deleting email options

        /// <summary>
        /// Gets or sets a flag that indicates if mail should be deleted on forward
        /// </summary>
        public bool deleteMailOnForward = false;
        /// <summary>
        /// Gets or sets a string that indicates where to forward Spam mail, the options are: none, localspam, spam, delete, hold
        /// </summary>
        /// <remarks>This was usually for forwarding mail to a Bayesian Spam collection mailbox</remarks>
        public string spamForwardOption = "none";
        /// <summary>
        /// Gets or sets the Auto response
        /// </summary>
        public AutoResponder autoResponder = new AutoResponder();
        /// <summary>
        /// Gets or sets the flag that indicates if auto respond is enabled
        /// </summary>
        public bool useAutoResponse = false;
        /// <summary>
        /// Gets or sets the deleted message action to take
        /// </summary>
        public global::ZallaLio.Config.UserSettings.MailDeleteOptions deleteOption = global::ZallaLio.Config.UserSettings.MailDeleteOptions.MoveToDeletedFolder;
        #endregion        
        #region User Settings - Spam Options

        /// <summary>
        /// Clear resets this to false along with the three spam level actions below.
        /// </summary>
        public bool spamCheckOverrideActive = false;
        /// <summary>
        /// Gets or sets the content filter group for spam
        /// </summary>
        public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2(false, "None", "");
        /// <summary>
        /// Gets or sets the content filter group for spam
        /// </summary>
        public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2(false, "None", "");
        /// <summary>
        /// Gets or sets the content filter group for spam
        /// </summary>
        public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2(false, "None", "");
        #endregion

        #region User Settings - Content Filters

        /// <summary>
        /// Gets or sets the groups for content filters
        /// </summary>
        public ContentFilterGroup[] contentFilterGroups = new ContentFilterGroup[0];
        /// <summary>
        /// Gets or sets the emailwhitelist
        /// </summary>
        public EmailWhitelist emailWhitelist = new EmailWhitelist();

        #endregion

        #region User Settings - Contact/Calendar/Task View Options

        /// <summary>
        /// Gets or sets the view options for Contacts
        /// </summary>
        public List<GridColumnConfig> contactColumns = new List<GridColumnConfig>();

        /// <summary>
        /// Gets or sets the view options for calendar
        /// </summary>
        public List<GridColumnConfig> calendarColumns = new List<GridColumnConfig>();

        /// <summary>
        /// The user's calendar options and calendar/task/contact views (UserMailSettingsData.calendarSettings)
        /// </summary>
        public global::ZallaLio.Config.Calendaring.CalendarSettings calendarSettings = new global::ZallaLio.Config.Calendaring.CalendarSettings();

        /// <summary>
        /// Gets or sets the view options for task
        /// </summary>
        public List<GridColumnConfig> taskColumns = new List<GridColumnConfig>();

        /// <summary>
        /// Gets or sets the view options for notes and, for an administrator, the domains list
        /// </summary>
        public List<GridColumnConfig> noteColumns = new List<GridColumnConfig>();
        public List<GridColumnConfig> domainColumns = new List<GridColumnConfig>();

        #endregion

        #region Clear function

        /// <summary>
        /// Clears out all of the individual settings for the mail settings to their default values
        /// </summary>
        public void Clear()
        {
            // Each value set here matches its field initializer, so a cleared object looks like a
            // new one. Keep both in step when a default changes. Clear leaves eventGroups,
            // alertProfiles, popupAlerts, popupAlertTimeUTC, plusCreationTimes, lockPassword,
            // UserGroups and the contact, calendar and task column lists untouched, so they keep
            // whatever they held before.
            autoCleanOverrideActive = false;
            // A new empty array is assigned instead of emptying the old one, so any code still
            // holding the previous array keeps its contents.
            autoCleanUserSettings = new AutoCleanSetting[0];
            syncPanels = true;
            blockImages = false;
            previewAutoPreview = true;
            previewAutoMarkAsRead = false;
            previewOnRight = true;
            previewUsePreview = true;
            openMessageInWindow = true;
            popupCalendars = true;
            popupContacts = true;
            popupNotes = true;
            popupTasks = true;
            // Zero is the default refresh rate, in seconds.
            messageRefreshRateInSeconds = 0;
            messagesPerPage = 20;
            upcomingEventsDuration = 3;
            sortBy = global::ZallaLio.Config.UserSettings.MessageSortingOptions.Date;
            sortDescending = true;
            viewMessagesAs = "html";
            disableReminders = false;
            autoPopupReminders = true;
            enableSounds = true;

            autoRespondOnDirectMailOnly = false;
            composeMethod = "html";
            // This encoding number is the same as the field initializer and is stored as given.
            textEncoding = 28591;
            composeFont = "Tahoma";
            composeFontSize = "10pt";
            saveCopyAsSent = true;
            popupNewMessage = true;
            closeMessage = true;
            requestReceipts = false;
            autoTrustRecipients = false;
            enableDomainKeySigning = true;
            replyMessageIndicator = ">";
            signature = string.Empty;
            headerDisplay = global::ZallaLio.Config.UserSettings.HeaderDisplayOptions.Basic;
            embedReplies = true;
            replyToAddress = string.Empty;
            forwardAs = "normal";
            // This is the same 120000 as the field initializer for the draft autosave time.
            autoSaveDraftTime = 120000;
            signatureGuid = "";
            signatureMapOption = SignatureMapOption.MapWhoCanSend;
            reportChartType = ReportChartType.Column;
            enableSilverlightChartAnimation = true;
            plusAddressingEnabled = false;
            plusAddressingFolder = string.Empty;
            defaultSkin = "Use Domain Default";
            dictionaryLanguage = string.Empty;
            isEnabled = true;
            enableAnimations = true;
            scrollMenu = true;
            seenWelcome = false;
            welcomeWizardProgress = 0;
            startupPage = "today";
            disableGreylisting = false;
            // -1 selects the default time zone rather than a specific index.
            timeZoneIndex = -1;

            // The service map goes back to All, and the throttling limits and their enable
            // flags go back to their initial values: 1000 messages and 100 bandwidth per hour,
            // both turned off.
            serviceLevelMap = UserServicePermissions.All;
            maxMessagesSentPerHourEnabled = false;
            maxMessagesSentPerHour = 1000;
            maxSmtpOutBandwidthPerHourEnabled = false;
            maxSmtpOutBandwidthPerHour = 100;
            UseMobileSyncOptimization = false;
            allowForeignCharacterSets = false;
            autoPurgeOnDelete = false;
            composeRows = 20;
            folderSortBy = "name";
            folderSortDescending = false;
            hideDeletedItems = false;

            deleteMailOnForward = false;
            spamForwardOption = "none";
            useAutoResponse = false;
            deleteOption = global::ZallaLio.Config.UserSettings.MailDeleteOptions.MoveToDeletedFolder;

            spamCheckOverrideActive = false;
            // Each spam level gets a new action object, so an action someone holds from before
            // Clear does not change.
            spamLevelLowAction = new ContentFilterAction2(false, "None", "");
            spamLevelMedAction = new ContentFilterAction2(false, "None", "");
            spamLevelHighAction = new ContentFilterAction2(false, "None", "");

            // A fresh auto responder replaces the old one, and useAutoResponse was already set to
            // false above.
            autoResponder = new AutoResponder();

            contentFilterGroups = new ContentFilterGroup[0];
            // The whitelist object is kept and only its list is emptied, so references to
            // emailWhitelist see the emptied list. The other settings objects are replaced with
            // new instances instead.
            emailWhitelist.SetList(new string[] { });            
        }

        #endregion
    }
}
