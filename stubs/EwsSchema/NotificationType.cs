// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class NotificationType
    {
        public BaseNotificationEventType[] Items { get; set; }
        public ItemsChoiceType[] ItemsElementName { get; set; }
        public bool MoreEvents { get; set; }
        public bool MoreEventsSpecified { get; set; }
        public string PreviousWatermark { get; set; }
        public string SubscriptionId { get; set; }
    }
}
