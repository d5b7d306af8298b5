// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class AlternateIdType : AlternateIdBaseType
    {
        public IdFormatType Format { get; set; }
        public string Id { get; set; }
        public bool IsArchive { get; set; }
        public bool IsArchiveSpecified { get; set; }
        public string Mailbox { get; set; }
    }
}
