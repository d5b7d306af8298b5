using System;

namespace EvbeDex.Standards.Contacts
{
    /// <summary>
    /// A vCard ADR, in its field order.
    /// </summary>
    [Serializable]
    public class Address : TypedItem
    {
        public string PostOfficeBox = "";
        public string ExtendedAddress = "";
        public string StreetAddress = "";
        public string City = "";
        public string State = "";
        public string PostalCode = "";
        public string Country = "";

        public Address(string postOfficeBox, string extendedAddress, string streetAddress, string city, string state, string postalCode, string country)
        {
            PostOfficeBox = postOfficeBox ?? "";
            ExtendedAddress = extendedAddress ?? "";
            StreetAddress = streetAddress ?? "";
            City = city ?? "";
            State = state ?? "";
            PostalCode = postalCode ?? "";
            Country = country ?? "";
        }

        public void AddType(AddressTypes type)
        {
            AddTypeName(TypeName(type));
        }
    }
}
