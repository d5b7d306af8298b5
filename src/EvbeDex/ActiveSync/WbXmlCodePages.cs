using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The ActiveSync WBXML code pages (MS-ASWBXML): per page its namespace (the name the
    /// commands write their elements in) and its tags from token 0x05 on. Where the commands name
    /// an element otherwise than the protocol documents do, the commands' name is kept; a tag
    /// written "A|B" reads as A and is written from A or B.
    /// </summary>
    public static class WbXmlCodePages
    {
        private static readonly string[][] Pages =
        {
            // 0 AirSync
            new[] { "AirSync", "Sync", "Responses", "Add", "Change", "Delete", "Fetch", "SyncKey", "ClientId", "ServerId", "Status", "Collection", "Class", "Version", "CollectionId", "GetChanges", "MoreAvailable", "WindowSize", "Commands", "Options", "FilterType", "Truncation", "RTFTruncation", "Conflict", "Collections", "ApplicationData", "DeletesAsMoves", "NotifyGUID", "Supported", "SoftDelete", "MIMESupport", "MIMETruncation", "Wait", "Limit", "Partial", "ConversationMode", "MaxItems", "HeartbeatInterval" },
            // 1 Contacts
            new[] { "Contacts", "Anniversary", "AssistantName", "AssistantPhoneNumber", "Birthday", "Body", "BodySize", "BodyTruncated", "Business2PhoneNumber", "BusinessAddressCity", "BusinessAddressCountry", "BusinessAddressPostalCode", "BusinessAddressState", "BusinessAddressStreet", "BusinessFaxNumber", "BusinessTelephoneNumber|BusinessPhoneNumber", "CarPhoneNumber", "Categories", "Category", "Children", "Child", "CompanyName", "Department", "Email1Address", "Email2Address", "Email3Address", "FileAs", "FirstName", "Home2PhoneNumber", "HomeAddressCity", "HomeAddressCountry", "HomeAddressPostalCode", "HomeAddressState", "HomeAddressStreet", "HomeFaxNumber", "HomeTelephoneNumber|HomePhoneNumber", "JobTitle", "LastName", "MiddleName", "MobileTelephoneNumber|MobilePhoneNumber", "OfficeLocation", "OtherAddressCity", "OtherAddressCountry", "OtherAddressPostalCode", "OtherAddressState", "OtherAddressStreet", "PagerNumber", "RadioPhoneNumber", "Spouse", "Suffix", "Title", "Webpage|WebPage", "YomiCompanyName", "YomiFirstName", "YomiLastName", "CompressedRTF", "Picture", "Alias", "WeightedRank" },
            // 2 Email
            new[] { "Email", "Attachment", "Attachments", "AttName", "AttSize", "Att0Id", "AttMethod", "AttRemoved", "Body", "BodySize", "BodyTruncated", "DateReceived", "DisplayName", "DisplayTo", "Importance", "MessageClass", "Subject", "Read", "To", "Cc", "From", "ReplyTo", "AllDayEvent", "Categories", "Category", "DTStamp", "EndTime", "InstanceType", "IntDBusyStatus|BusyStatus", "Location", "MeetingRequest", "Organizer", "RecurrenceId", "Reminder_MinsBefore|Reminder", "ResponseRequested", "Recurrences", "Recurrence", "Recurrence_Type", "Recurrence_Until", "Recurrence_Occurrences", "Recurrence_Interval", "Recurrence_DayOfWeek", "Recurrence_DayOfMonth", "Recurrence_WeekOfMonth", "Recurrence_MonthOfYear", "StartTime", "Sensitivity", "TimeZone", "GlobalObjId", "ThreadTopic", "MIMEData", "MIMETruncated", "MIMESize", "InternetCPID", "Flag", "FlagStatus", "ContentClass", "FlagType", "CompleteTime", "DisallowNewTimeProposal" },
            // 3 AirNotify (no tags used since protocol 2.5)
            new[] { "AirNotify" },
            // 4 Calendar
            new[] { "Calendar", "TimeZone", "AllDayEvent", "Attendees", "Attendee", "Attendee_Email", "Attendee_Name", "Body", "BodyTruncated", "BusyStatus", "Categories", "Category", "CompressedRTF", "DTStamp", "EndTime", "Exception", "Exceptions", "Exception_Deleted", "Exception_StartTime", "Location", "MeetingStatus", "Organizer_Email", "Organizer_Name", "Recurrence", "Recurrence_Type", "Recurrence_Until", "Recurrence_Occurrences", "Recurrence_Interval", "Recurrence_DayOfWeek", "Recurrence_DayOfMonth", "Recurrence_WeekOfMonth", "Recurrence_MonthOfYear", "Reminder_MinsBefore|Reminder", "Sensitivity", "Subject", "StartTime", "UID", "Attendee_Status", "Attendee_Type", "Attachment", "Attachments", "AttName", "AttSize", "AttOid", "AttMethod", "AttRemoved", "DisplayName", "DisallowNewTimeProposal", "ResponseRequested", "AppointmentReplyTime", "ResponseType", "CalendarType", "IsLeapMonth", "FirstDayOfWeek", "OnlineMeetingConfLink", "OnlineMeetingExternalLink" },
            // 5 Move
            new[] { "Move", "MoveItems", "Move", "SrcMsgId", "SrcFldId", "DstFldId", "Response", "Status", "DstMsgId" },
            // 6 ItemEstimate
            new[] { "ItemEstimate", "GetItemEstimate", "Version", "Collections", "Collection", "Class", "CollectionId", "DateTime", "Estimate", "Response", "Status" },
            // 7 FolderHierarchy
            new[] { "FolderHierarchy", "Folders", "Folder", "DisplayName", "ServerId", "ParentId", "Type", "Response", "Status", "ContentClass", "Changes", "Add", "Delete", "Update", "SyncKey", "FolderCreate", "FolderDelete", "FolderUpdate", "FolderSync", "Count", "Version" },
            // 8 MeetingResponse
            new[] { "MeetingResponse", "CalendarId", "CollectionId", "MeetingResponse", "RequestId", "Request", "Result", "Status", "UserResponse", "Version", "InstanceId" },
            // 9 Tasks
            new[] { "Tasks", "Body", "BodySize", "BodyTruncated", "Categories", "Category", "Complete", "DateCompleted", "DueDate", "UTCDueDate", "Importance", "Recurrence", "Recurrence_Type", "Recurrence_Start", "Recurrence_Until", "Recurrence_Occurrences", "Recurrence_Interval", "Recurrence_DayOfMonth", "Recurrence_DayOfWeek", "Recurrence_WeekOfMonth", "Recurrence_MonthOfYear", "Recurrence_Regenerate", "Recurrence_DeadOccur", "ReminderSet", "ReminderTime", "Sensitivity", "StartDate", "UTCStartDate", "Subject", "CompressedRTF", "OrdinalDate", "SubOrdinalDate", "CalendarType", "IsLeapMonth", "FirstDayOfWeek" },
            // 10 ResolveRecipients
            new[] { "ResolveRecipients", "ResolveRecipients", "Response", "Status", "Type", "Recipient", "DisplayName", "EmailAddress", "Certificates", "Certificate", "MiniCertificate", "Options", "To", "CertificateRetrieval", "RecipientCount", "MaxCertificates", "MaxAmbiguousRecipients", "CertificateCount", "Availability", "StartTime", "EndTime", "MergedFreeBusy", "Picture", "MaxSize", "MaxPictures" },
            // 11 ValidateCert
            new[] { "ValidateCert", "ValidateCert", "Certificates", "Certificate", "CertificateChain", "CheckCRL", "Status" },
            // 12 Contacts2
            new[] { "Contacts2", "CustomerId", "GovernmentId", "IMAddress", "IMAddress2", "IMAddress3", "ManagerName", "CompanyMainPhone", "AccountName", "NickName", "MMS" },
            // 13 Ping
            new[] { "Ping", "Ping", "AutdState", "Status", "HeartbeatInterval", "Folders", "Folder", "Id", "Class", "MaxFolders" },
            // 14 Provision
            new[] { "Provision", "Provision", "Policies", "Policy", "PolicyType", "PolicyKey", "Data", "Status", "RemoteWipe", "EASProvisionDoc", "DevicePasswordEnabled", "AlphanumericDevicePasswordRequired", "DeviceEncryptionEnabled", "PasswordRecoveryEnabled", "DocumentBrowseEnabled", "AttachmentsEnabled", "MinDevicePasswordLength", "MaxInactivityTimeDeviceLock", "MaxDevicePasswordFailedAttempts", "MaxAttachmentSize", "AllowSimpleDevicePassword", "DevicePasswordExpiration", "DevicePasswordHistory", "AllowStorageCard", "AllowCamera", "RequireDeviceEncryption", "AllowUnsignedApplications", "AllowUnsignedInstallationPackages", "MinDevicePasswordComplexCharacters", "AllowWiFi", "AllowTextMessaging", "AllowPOPIMAPEmail", "AllowBluetooth", "AllowIrDA", "RequireManualSyncWhenRoaming", "AllowDesktopSync", "MaxCalendarAgeFilter", "AllowHTMLEmail", "MaxEmailAgeFilter", "MaxEmailBodyTruncationSize", "MaxEmailHTMLBodyTruncationSize", "RequireSignedSMIMEMessages", "RequireEncryptedSMIMEMessages", "RequireSignedSMIMEAlgorithm", "RequireEncryptionSMIMEAlgorithm", "AllowSMIMEEncryptionAlgorithmNegotiation", "AllowSMIMESoftCerts", "AllowBrowser", "AllowConsumerEmail", "AllowRemoteDesktop", "AllowInternetSharing", "UnapprovedInROMApplicationList", "ApplicationName", "ApprovedApplicationList", "Hash" },
            // 15 Search
            new[] { "Search", "Search", "Stores", "Store", "Name", "Query", "Options", "Range", "Status", "Response", "Result", "Properties", "Total", "EqualTo", "Value", "And", "Or", "FreeText", "SubstringOp", "DeepTraversal", "LongId", "RebuildResults", "LessThan", "GreaterThan", "Schema", "Supported", "UserName", "Password", "ConversationId", "Picture", "MaxSize", "MaxPictures" },
            // 16 GAL
            new[] { "GAL", "DisplayName", "Phone", "Office", "Title", "Company", "Alias", "FirstName", "LastName", "HomePhone", "MobilePhone", "EmailAddress", "Picture", "Status", "Data" },
            // 17 AirSyncBase
            new[] { "AirSyncBase", "BodyPreference", "Type", "TruncationSize", "AllOrNone", "Reserved", "Body", "Data", "EstimatedDataSize", "Truncated", "Attachments", "Attachment", "DisplayName", "FileReference", "Method", "ContentId", "ContentLocation", "IsInline", "NativeBodyType", "ContentType", "Preview", "BodyPartPreference", "BodyPart", "Status" },
            // 18 Settings
            new[] { "Settings", "Settings", "Status", "Get", "Set", "Oof", "OofState", "StartTime", "EndTime", "OofMessage", "AppliesToInternal", "AppliesToExternalKnown", "AppliesToExternalUnknown", "Enabled", "ReplyMessage", "BodyType", "DevicePassword", "Password", "DeviceInformation", "Model", "IMEI", "FriendlyName", "OS", "OSLanguage", "PhoneNumber", "UserInformation", "EmailAddresses", "SmtpAddress", "UserAgent", "EnableOutboundSMS", "MobileOperator", "PrimarySmtpAddress", "Accounts", "Account", "AccountId", "AccountName", "UserDisplayName", "SendDisabled", "", "RightsManagementInformation" },
            // 19 DocumentLibrary
            new[] { "DocumentLibrary", "LinkId", "DisplayName", "IsFolder", "CreationDate", "LastModifiedDate", "IsHidden", "ContentLength", "ContentType" },
            // 20 ItemOperations
            new[] { "ItemOperations", "ItemOperations", "Fetch", "Store", "Options", "Range", "Total", "Properties", "Data", "Status", "Response", "Version", "Schema", "Part", "EmptyFolderContents", "DeleteSubFolders", "UserName", "Password", "Move", "DstFldId", "ConversationId", "MoveAlways" },
            // 21 ComposeMail
            new[] { "ComposeMail", "SendMail", "SmartForward", "SmartReply", "SaveInSentItems", "ReplaceMime", "", "Source", "FolderId", "ItemId", "LongId", "InstanceId", "Mime", "ClientId", "Status", "AccountId" },
            // 22 Email2
            new[] { "Email2", "UmCallerID", "UmUserNotes", "UmAttDuration", "UmAttOrder", "ConversationId", "ConversationIndex", "LastVerbExecuted", "LastVerbExecutionTime", "ReceivedAsBcc", "Sender", "CalendarType", "IsLeapMonth", "AccountId", "FirstDayOfWeek", "MeetingMessageType" },
            // 23 Notes
            new[] { "Notes", "Subject", "MessageClass", "LastModifiedDate", "Categories", "Category" }
        };

        private static readonly Dictionary<string, int> pageOfNamespace = new Dictionary<string, int>();
        private static readonly Dictionary<string, byte>[] tokenOfName = new Dictionary<string, byte>[Pages.Length];

        static WbXmlCodePages()
        {
            for (int page = 0; page < Pages.Length; page++)
            {
                pageOfNamespace[Pages[page][0]] = page;
                tokenOfName[page] = new Dictionary<string, byte>();
                for (int i = 1; i < Pages[page].Length; i++)
                    foreach (string name in Pages[page][i].Split('|'))
                        if (name.Length > 0)
                            tokenOfName[page][name] = (byte)(i + 4);
            }
        }

        public static int PageCount
        {
            get { return Pages.Length; }
        }

        public static string GetNamespace(int page)
        {
            return Pages[page][0];
        }

        /// <summary>
        /// The page of a namespace; -1 when none has it.
        /// </summary>
        public static int GetPage(string ns)
        {
            int page;
            return pageOfNamespace.TryGetValue(ns, out page) ? page : -1;
        }

        /// <summary>
        /// The tag name of a token (without its content and attribute bits); null when the page has none.
        /// </summary>
        public static string GetTagName(int page, int token)
        {
            int i = token - 4;
            if (page < 0 || page >= Pages.Length || i < 1 || i >= Pages[page].Length || Pages[page][i].Length == 0)
                return null;
            return Pages[page][i].Split('|')[0];
        }

        /// <summary>
        /// The token of a tag name in a page; 0 when the page has none.
        /// </summary>
        public static byte GetToken(int page, string name)
        {
            byte token;
            return tokenOfName[page].TryGetValue(name, out token) ? token : (byte)0;
        }
    }
}
