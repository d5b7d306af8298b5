// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class GetUserAvailabilityRequestType
    {
        public FreeBusyViewOptionsType FreeBusyViewOptions { get; set; }
        public MailboxData[] MailboxDataArray { get; set; }
        public SuggestionsViewOptionsType SuggestionsViewOptions { get; set; }
        public SerializableTimeZone TimeZone { get; set; }
    }
}
