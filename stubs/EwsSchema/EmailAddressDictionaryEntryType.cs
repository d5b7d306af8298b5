// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class EmailAddressDictionaryEntryType
    {
        public EmailAddressKeyType Key { get; set; }
        public MailboxTypeType MailboxType { get; set; }
        public bool MailboxTypeSpecified { get; set; }
        public string Name { get; set; }
        public string RoutingType { get; set; }
        public string Value { get; set; }
    }
}
