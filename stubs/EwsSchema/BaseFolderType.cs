// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class BaseFolderType
    {
        public string DisplayName { get; set; }
        public ExtendedPropertyType[] ExtendedProperty { get; set; }
    }
}
