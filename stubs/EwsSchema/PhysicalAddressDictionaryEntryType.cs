// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class PhysicalAddressDictionaryEntryType
    {
        public string City { get; set; }
        public string CountryOrRegion { get; set; }
        public PhysicalAddressKeyType Key { get; set; }
        public string PostalCode { get; set; }
        public string State { get; set; }
        public string Street { get; set; }
    }
}
