// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class SerializableTimeZoneTime
    {
        public int Bias { get; set; }
        public string DayOfWeek { get; set; }
        public short DayOrder { get; set; }
        public short Month { get; set; }
        public string Time { get; set; }
        public string Year { get; set; }
    }
}
