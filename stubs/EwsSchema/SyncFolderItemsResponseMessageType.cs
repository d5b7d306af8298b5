// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class SyncFolderItemsResponseMessageType : ResponseMessageType
    {
        public SyncFolderItemsChangesType Changes { get; set; }
        public bool IncludesLastItemInRange { get; set; }
        public bool IncludesLastItemInRangeSpecified { get; set; }
        public string SyncState { get; set; }
    }
}
