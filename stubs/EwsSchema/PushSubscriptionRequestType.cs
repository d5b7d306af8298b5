// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class PushSubscriptionRequestType : BaseSubscriptionRequestType
    {
        public string CallerData { get; set; }
        public NotificationEventTypeType[] EventTypes { get; set; }
        public int StatusFrequency { get; set; }
        public bool SubscribeToAllFoldersSpecified { get; set; }
        public string URL { get; set; }
        public string Watermark { get; set; }
    }
}
