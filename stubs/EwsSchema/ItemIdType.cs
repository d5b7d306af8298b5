// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class ItemIdType : BaseItemIdType
    {
        public string ChangeKey { get; set; }
        public string Id { get; set; }
    }
}
