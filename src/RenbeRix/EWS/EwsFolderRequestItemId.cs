namespace RenbeRix.EWS
{
    /// <summary>
    /// One requested item id of GetItem, decoded and bucketed by its folder: the decoded
    /// "folderID|itemID" string, the folder's full path, the owner and path within the owner's
    /// store (public folders split them out), and the item part of the id.
    /// </summary>
    public class EwsFolderRequestItemId
    {
        public string FullId { get; set; }
        public string FullFolderPath { get; set; }
        public string RelativeFolderPath { get; set; }
        public string Owner { get; set; }
        public string ItemId { get; set; }
    }
}
