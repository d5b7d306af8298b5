// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class DeleteItemType
    {
        public AffectedTaskOccurrencesType AffectedTaskOccurrences { get; set; }
        public bool AffectedTaskOccurrencesSpecified { get; set; }
        public DisposalType DeleteType { get; set; }
        public BaseItemIdType[] ItemIds { get; set; }
        public CalendarItemCreateOrDeleteOperationType SendMeetingCancellations { get; set; }
        public bool SendMeetingCancellationsSpecified { get; set; }
    }
}
