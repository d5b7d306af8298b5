// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class ArrayOfResolutionType
    {
        public int AbsoluteDenominator { get; set; }
        public bool AbsoluteDenominatorSpecified { get; set; }
        public bool IncludesLastItemInRange { get; set; }
        public bool IncludesLastItemInRangeSpecified { get; set; }
        public int IndexedPagingOffset { get; set; }
        public bool IndexedPagingOffsetSpecified { get; set; }
        public int NumeratorOffset { get; set; }
        public bool NumeratorOffsetSpecified { get; set; }
        public ResolutionType[] Resolution { get; set; }
        public int TotalItemsInView { get; set; }
        public bool TotalItemsInViewSpecified { get; set; }
    }
}
