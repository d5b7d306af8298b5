// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public enum DistinguishedPropertySetType
    {
        Common,
        Appointment,
        Address,
        Meeting,
        PublicStrings,
        InternetHeaders,
        CalendarAssistant,
        UnifiedMessaging,
        Task,
        Sharing
    }
}
