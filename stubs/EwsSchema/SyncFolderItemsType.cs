// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class SyncFolderItemsType
    {
        public ItemIdType[] Ignore { get; set; }
        public ItemResponseShapeType ItemShape { get; set; }
        public int MaxChangesReturned { get; set; }
        public TargetFolderIdType SyncFolderId { get; set; }
        public SyncFolderItemsScopeType SyncScope { get; set; }
        public bool SyncScopeSpecified { get; set; }
        public string SyncState { get; set; }
    }
}
