// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class PermissionType
    {
        public bool CanCreateItems { get; set; }
        public bool CanCreateItemsSpecified { get; set; }
        public bool CanCreateSubFolders { get; set; }
        public bool CanCreateSubFoldersSpecified { get; set; }
        public PermissionActionType DeleteItems { get; set; }
        public bool DeleteItemsSpecified { get; set; }
        public PermissionActionType EditItems { get; set; }
        public bool EditItemsSpecified { get; set; }
        public bool IsFolderOwner { get; set; }
        public bool IsFolderOwnerSpecified { get; set; }
        public bool IsFolderVisible { get; set; }
        public bool IsFolderVisibleSpecified { get; set; }
        public PermissionLevelType PermissionLevel { get; set; }
        public PermissionReadAccessType ReadItems { get; set; }
        public bool ReadItemsSpecified { get; set; }
        public UserIdType UserId { get; set; }
    }
}
