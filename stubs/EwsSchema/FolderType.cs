// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class FolderType : BaseFolderType
    {
        public int ChildFolderCount { get; set; }
        public bool ChildFolderCountSpecified { get; set; }
        public DistinguishedFolderIdNameType DistinguishedFolderId { get; set; }
        public bool DistinguishedFolderIdSpecified { get; set; }
        public EffectiveRightsType EffectiveRights { get; set; }
        public string FolderClass { get; set; }
        public FolderIdType FolderId { get; set; }
        public FolderIdType ParentFolderId { get; set; }
        public PermissionSetType PermissionSet { get; set; }
        public string[] ReplicaList { get; set; }
        public int TotalCount { get; set; }
        public bool TotalCountSpecified { get; set; }
        public int UnreadCount { get; set; }
        public bool UnreadCountSpecified { get; set; }
    }
}
