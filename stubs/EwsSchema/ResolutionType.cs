// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class ResolutionType
    {
        public ContactItemType Contact { get; set; }
        public EmailAddressType Mailbox { get; set; }
    }
}
