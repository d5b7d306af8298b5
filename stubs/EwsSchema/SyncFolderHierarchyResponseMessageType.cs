// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class SyncFolderHierarchyResponseMessageType : ResponseMessageType
    {
        public SyncFolderHierarchyChangesType Changes { get; set; }
        public bool IncludesLastFolderInRange { get; set; }
        public bool IncludesLastFolderInRangeSpecified { get; set; }
        public string SyncState { get; set; }
    }
}
