// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class EmailAddressType
    {
        public string EmailAddress { get; set; }
        public ItemIdType ItemId { get; set; }
        public MailboxTypeType MailboxType { get; set; }
        public bool MailboxTypeSpecified { get; set; }
        public string Name { get; set; }
        public string OriginalDisplayName { get; set; }
        public string RoutingType { get; set; }
    }
}
