// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public enum ItemsChoiceType4
    {
        ResolveNamesResponseMessage,
        MoveFolderResponseMessage,
        GetFolderResponseMessage,
        MoveItemResponseMessage,
        FindFolderResponseMessage,
        CreateItemResponseMessage,
        SyncFolderHierarchyResponseMessage,
        CreateFolderResponseMessage,
        CopyItemResponseMessage,
        UpdateFolderResponseMessage,
        DeleteFolderResponseMessage,
        FindItemResponseMessage,
        GetItemResponseMessage,
        SubscribeResponseMessage,
        UnsubscribeResponseMessage,
        GetStreamingEventsResponseMessage,
        DeleteItemResponseMessage,
        UpdateItemResponseMessage,
        GetEventsResponseMessage,
        CreateAttachmentResponseMessage,
        SyncFolderItemsResponseMessage,
        GetAttachmentResponseMessage,
        ConvertIdResponseMessage
    }
}
