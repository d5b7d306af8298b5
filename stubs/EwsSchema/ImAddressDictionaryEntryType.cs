// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class ImAddressDictionaryEntryType
    {
        public ImAddressKeyType Key { get; set; }
        public string Value { get; set; }
    }
}
