using System;

namespace EvbeDex.Standards.Contacts
{
    /// <summary>
    /// A contact card (vCard): name, addresses, numbers, e-mail addresses and the rest.
    /// HomePhone, WorkPhone, CellPhone, HomeAddress and WorkAddress pick the first entry of that type.
    /// </summary>
    [Serializable]
    public partial class VCard
    {
        public string Version = "3.0";
        public FullName Name;
        public string FormattedName = "";
        public string SortString = "";
        public string Title = "";
        public string Note = "";
        public string URL = "";
        public string Categories = "";
        public DateTime BDay = DateTime.MinValue;
        public Organization Org;
        public EmailCollection AllEmails = new EmailCollection();
        public TelephoneCollection AllTelephones = new TelephoneCollection();
        public AddressCollection AllAddresses = new AddressCollection();

        public Telephone HomePhone
        {
            get { return AllTelephones.GetTelephone("HOME", "VOICE"); }
        }

        public Telephone WorkPhone
        {
            get { return AllTelephones.GetTelephone("WORK", "VOICE"); }
        }

        public Telephone CellPhone
        {
            get { return AllTelephones.GetTelephone("CELL"); }
        }

        public Address HomeAddress
        {
            get { return AllAddresses.Find(a => a.HasType("HOME")); }
        }

        public Address WorkAddress
        {
            get { return AllAddresses.Find(a => a.HasType("WORK")); }
        }

        /// <summary>
        /// Whether the card holds nothing about anyone.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (Name == null || Name.IsEmpty) && string.IsNullOrEmpty(FormattedName) && Org == null &&
                    AllEmails.Count == 0 && AllTelephones.Count == 0 && AllAddresses.Count == 0 &&
                    string.IsNullOrEmpty(Note) && string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(URL);
            }
        }
    }
}
