// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class SyncFolderHierarchyType
    {
        public FolderResponseShapeType FolderShape { get; set; }
        public TargetFolderIdType SyncFolderId { get; set; }
        public string SyncState { get; set; }
    }
}
