// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public enum ResponseCodeType
    {
        ErrorAccessDenied,
        ErrorCreateSubfolderAccessDenied,
        ErrorDeleteDistinguishedFolder,
        ErrorDeleteItemsFailed,
        ErrorFolderExists,
        ErrorFolderNotFound,
        ErrorInvalidItemForOperationAcceptItem,
        ErrorInvalidRequest,
        ErrorInvalidSubscriptionRequest,
        ErrorItemNotFound,
        ErrorMoveCopyFailed,
        ErrorMoveDistinguishedFolder,
        ErrorNameResolutionNoResults,
        ErrorNoFreeBusyAccess,
        ErrorNonExistentMailbox,
        ErrorSubscriptionNotFound,
        ErrorToFolderNotFound,
        NoError,
        ErrorInvalidItemForOperationDeclineItem,
    }
}
