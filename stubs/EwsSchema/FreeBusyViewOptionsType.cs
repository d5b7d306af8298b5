// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class FreeBusyViewOptionsType
    {
        public int MergedFreeBusyIntervalInMinutes { get; set; }
        public bool MergedFreeBusyIntervalInMinutesSpecified { get; set; }
        public FreeBusyViewType RequestedView { get; set; }
        public bool RequestedViewSpecified { get; set; }
        public Duration TimeWindow { get; set; }
    }
}
