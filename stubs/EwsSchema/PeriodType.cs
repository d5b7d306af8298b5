// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class PeriodType
    {
        public string Bias { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
