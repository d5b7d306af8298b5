// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class GetStreamingEventsResponseMessageType : ResponseMessageType
    {
        public ConnectionStatusType ConnectionStatus { get; set; }
        public bool ConnectionStatusSpecified { get; set; }
        public string[] ErrorSubscriptionIds { get; set; }
        public NotificationType[] Notifications { get; set; }
    }
}
