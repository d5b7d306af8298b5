// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class ResolveNamesType
    {
        public DefaultShapeNamesType ContactDataShape { get; set; }
        public bool ContactDataShapeSpecified { get; set; }
        public BaseFolderIdType[] ParentFolderIds { get; set; }
        public bool ReturnFullContactData { get; set; }
        public ResolveNamesSearchScopeType SearchScope { get; set; }
        public string UnresolvedEntry { get; set; }
    }
}
