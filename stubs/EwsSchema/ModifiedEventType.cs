// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class ModifiedEventType : BaseObjectChangedEventType
    {
        public int UnreadCount { get; set; }
        public bool UnreadCountSpecified { get; set; }
    }
}
