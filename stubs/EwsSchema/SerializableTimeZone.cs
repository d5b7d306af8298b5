// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class SerializableTimeZone
    {
        public int Bias { get; set; }
        public SerializableTimeZoneTime DaylightTime { get; set; }
        public SerializableTimeZoneTime StandardTime { get; set; }
    }
}
