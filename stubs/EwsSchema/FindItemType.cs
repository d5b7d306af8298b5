// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class FindItemType
    {
        public object Item { get; set; }
        public object Item1 { get; set; }
        public ItemResponseShapeType ItemShape { get; set; }
        public BaseFolderIdType[] ParentFolderIds { get; set; }
        public QueryStringType QueryString { get; set; }
        public RestrictionType Restriction { get; set; }
        public FieldOrderType[] SortOrder { get; set; }
        public ItemQueryTraversalType Traversal { get; set; }
    }
}
