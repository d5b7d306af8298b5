// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    // The subscribing code ORs the requested event types together (combinedEventType |= eventType), so each is a bit;
    // the names are the EventType element text Enum.TryParse reads, the same as the events GetEventsXmlTranslator writes.
    [System.Flags]
    public enum NotificationEventTypeType
    {
        CopiedEvent = 1,
        CreatedEvent = 2,
        DeletedEvent = 4,
        ModifiedEvent = 8,
        MovedEvent = 16,
        NewMailEvent = 32,
        FreeBusyChangedEvent = 64,
    }
}
