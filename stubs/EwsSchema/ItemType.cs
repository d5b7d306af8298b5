// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
using System;
namespace EWS
{
    public class ItemType
    {
        public AttachmentType[] Attachments { get; set; }
        public BodyType Body { get; set; }
        public string[] Categories { get; set; }
        public ItemIdType ConversationId { get; set; }
        public DateTime DateTimeCreated { get; set; }
        public bool DateTimeCreatedSpecified { get; set; }
        public DateTime DateTimeReceived { get; set; }
        public bool DateTimeReceivedSpecified { get; set; }
        public DateTime DateTimeSent { get; set; }
        public bool DateTimeSentSpecified { get; set; }
        public string DisplayCc { get; set; }
        public string DisplayTo { get; set; }
        public EffectiveRightsType EffectiveRights { get; set; }
        public ExtendedPropertyType[] ExtendedProperty { get; set; }
        public FlagType Flag { get; set; }
        public bool HasAttachments { get; set; }
        public bool HasAttachmentsSpecified { get; set; }
        public bool HasBlockedImages { get; set; }
        public bool HasBlockedImagesSpecified { get; set; }
        public ImportanceChoicesType Importance { get; set; }
        public bool ImportanceSpecified { get; set; }
        public string InReplyTo { get; set; }
        public byte[] InstanceKey { get; set; }
        public bool IsAssociated { get; set; }
        public bool IsAssociatedSpecified { get; set; }
        public bool IsClutter { get; set; }
        public bool IsClutterSpecified { get; set; }
        public bool IsDraft { get; set; }
        public bool IsDraftSpecified { get; set; }
        public bool IsFromMe { get; set; }
        public bool IsFromMeSpecified { get; set; }
        public bool IsResend { get; set; }
        public bool IsResendSpecified { get; set; }
        public bool IsSubmitted { get; set; }
        public bool IsSubmittedSpecified { get; set; }
        public bool IsUnmodified { get; set; }
        public bool IsUnmodifiedSpecified { get; set; }
        public string ItemClass { get; set; }
        public ItemIdType ItemId { get; set; }
        public string LastModifiedName { get; set; }
        public DateTime LastModifiedTime { get; set; }
        public bool LastModifiedTimeSpecified { get; set; }
        public MimeContentType MimeContent { get; set; }
        public BodyType NormalizedBody { get; set; }
        public FolderIdType ParentFolderId { get; set; }
        public string Preview { get; set; }
        public DateTime ReminderDueBy { get; set; }
        public bool ReminderDueBySpecified { get; set; }
        public bool ReminderIsSet { get; set; }
        public bool ReminderIsSetSpecified { get; set; }
        public string ReminderMinutesBeforeStart { get; set; }
        public DateTime ReminderNextTime { get; set; }
        public bool ReminderNextTimeSpecified { get; set; }
        public DateTime RetentionDate { get; set; }
        public bool RetentionDateSpecified { get; set; }
        public SensitivityChoicesType Sensitivity { get; set; }
        public bool SensitivitySpecified { get; set; }
        public int Size { get; set; }
        public bool SizeSpecified { get; set; }
        public byte[] StoreEntryId { get; set; }
        public string Subject { get; set; }
        public BodyType TextBody { get; set; }
        public BodyType UniqueBody { get; set; }
        public string WebClientEditFormQueryString { get; set; }
        public string WebClientReadFormQueryString { get; set; }
    }
}
