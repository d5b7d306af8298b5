// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class CreateItemType
    {
        public NonEmptyArrayOfAllItemsType Items { get; set; }
        public MessageDispositionType MessageDisposition { get; set; }
        public bool MessageDispositionSpecified { get; set; }
        public TargetFolderIdType SavedItemFolderId { get; set; }
        public CalendarItemCreateOrDeleteOperationType SendMeetingInvitations { get; set; }
        public bool SendMeetingInvitationsSpecified { get; set; }
    }
}
