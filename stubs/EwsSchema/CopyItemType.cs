// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class CopyItemType
    {
        public BaseItemIdType[] ItemIds { get; set; }
        public bool ReturnNewItemIds { get; set; }
        public bool ReturnNewItemIdsSpecified { get; set; }
        public TargetFolderIdType ToFolderId { get; set; }
    }
}
