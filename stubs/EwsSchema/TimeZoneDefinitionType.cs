// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class TimeZoneDefinitionType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public PeriodType[] Periods { get; set; }
        public ArrayOfTransitionsType Transitions { get; set; }
        public ArrayOfTransitionsType[] TransitionsGroups { get; set; }
    }
}
