// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class DistinguishedGroupByType
    {
        public SortDirectionType Order { get; set; }
        public StandardGroupByType StandardGroupBy { get; set; }
    }
}
