// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class FolderChangeType
    {
        public BaseFolderIdType Item { get; set; }
        public FolderChangeDescriptionType[] Updates { get; set; }
    }
}
