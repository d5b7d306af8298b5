// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class MovedCopiedEventType : BaseObjectChangedEventType
    {
        public object Item1 { get; set; }
        public FolderIdType OldParentFolderId { get; set; }
    }
}
