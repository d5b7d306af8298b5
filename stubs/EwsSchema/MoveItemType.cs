// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class MoveItemType
    {
        public BaseItemIdType[] ItemIds { get; set; }
        public TargetFolderIdType ToFolderId { get; set; }
    }
}
