// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
using System;
namespace EWS
{
    public class BaseObjectChangedEventType : BaseNotificationEventType
    {
        public object Item { get; set; }
        public FolderIdType ParentFolderId { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
