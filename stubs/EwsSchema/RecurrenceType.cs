// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class RecurrenceType
    {
        public object Item { get; set; }
        public object Item1 { get; set; }
    }
}
