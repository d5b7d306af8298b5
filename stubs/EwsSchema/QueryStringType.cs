// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class QueryStringType
    {
        public bool ResetCache { get; set; }
        public bool ResetCacheSpecified { get; set; }
        public bool ReturnDeletedItems { get; set; }
        public bool ReturnDeletedItemsSpecified { get; set; }
        public bool ReturnHighlightTerms { get; set; }
        public bool ReturnHighlightTermsSpecified { get; set; }
        public string Value { get; set; }
    }
}
