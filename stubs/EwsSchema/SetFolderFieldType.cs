// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class SetFolderFieldType : FolderChangeDescriptionType
    {
        public BasePathToElementType Item { get; set; }
        public BaseFolderType Item1 { get; set; }
    }
}
