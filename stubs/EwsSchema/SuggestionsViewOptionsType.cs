// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class SuggestionsViewOptionsType
    {
        public System.DateTime CurrentMeetingTime { get; set; }
        public bool CurrentMeetingTimeSpecified { get; set; }
        public Duration DetailedSuggestionsWindow { get; set; }
        public string GlobalObjectId { get; set; }
        public int GoodThreshold { get; set; }
        public bool GoodThresholdSpecified { get; set; }
        public int MaximumNonWorkHourResultsByDay { get; set; }
        public bool MaximumNonWorkHourResultsByDaySpecified { get; set; }
        public int MaximumResultsByDay { get; set; }
        public bool MaximumResultsByDaySpecified { get; set; }
        public int MeetingDurationInMinutes { get; set; }
        public bool MeetingDurationInMinutesSpecified { get; set; }
        public SuggestionQuality MinimumSuggestionQuality { get; set; }
        public bool MinimumSuggestionQualitySpecified { get; set; }
    }
}
