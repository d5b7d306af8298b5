// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class UpdateItemType
    {
        public ConflictResolutionType ConflictResolution { get; set; }
        public ItemChangeType[] ItemChanges { get; set; }
        public MessageDispositionType MessageDisposition { get; set; }
        public bool MessageDispositionSpecified { get; set; }
        public TargetFolderIdType SavedItemFolderId { get; set; }
        public CalendarItemUpdateOperationType SendMeetingInvitationsOrCancellations { get; set; }
        public bool SendMeetingInvitationsOrCancellationsSpecified { get; set; }
        public bool SuppressReadReceipts { get; set; }
        public bool SuppressReadReceiptsSpecified { get; set; }
    }
}
