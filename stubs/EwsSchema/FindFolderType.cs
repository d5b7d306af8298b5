// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class FindFolderType
    {
        public FolderResponseShapeType FolderShape { get; set; }
        public object Item { get; set; }
        public BaseFolderIdType[] ParentFolderIds { get; set; }
        public RestrictionType Restriction { get; set; }
        public FolderQueryTraversalType Traversal { get; set; }
    }
}
