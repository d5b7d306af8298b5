// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class BodyType
    {
        public BodyTypeType BodyType1 { get; set; }
        public bool IsTruncated { get; set; }
        public bool IsTruncatedSpecified { get; set; }
        public string Value { get; set; }
    }
}
