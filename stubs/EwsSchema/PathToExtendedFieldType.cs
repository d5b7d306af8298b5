// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class PathToExtendedFieldType : BasePathToElementType
    {
        public DistinguishedPropertySetType DistinguishedPropertySetId { get; set; }
        public bool DistinguishedPropertySetIdSpecified { get; set; }
        public int PropertyId { get; set; }
        public bool PropertyIdSpecified { get; set; }
        public string PropertyName { get; set; }
        public string PropertySetId { get; set; }
        public string PropertyTag { get; set; }
        public MapiPropertyTypeType PropertyType { get; set; }
    }
}
