// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class AttachmentIdType
    {
        public string Id { get; set; }
        public string RootItemChangeKey { get; set; }
        public string RootItemId { get; set; }
    }
}
