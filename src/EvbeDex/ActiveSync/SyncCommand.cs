namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The command of an ActiveSync request (the Cmd parameter; in a base64 query string, the
    /// code of MS-ASHTTP in this order from 0).
    /// </summary>
    public enum SyncCommand
    {
        Sync,
        SendMail,
        SmartForward,
        SmartReply,
        GetAttachment,
        GetHierarchy,
        CreateCollection,
        DeleteCollection,
        MoveCollection,
        FolderSync,
        FolderCreate,
        FolderDelete,
        FolderUpdate,
        MoveItems,
        GetItemEstimate,
        MeetingRespond,
        Search,
        Settings,
        Ping,
        ItemOperations,
        Provision,
        ResolveRecipients,
        ValidateCert,
        Unknown
    }
}
