// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
using System;
namespace EWS
{
    public class FileAttachmentType : AttachmentType
    {
        public AttachmentIdType AttachmentId { get; set; }
        public byte[] Content { get; set; }
        public string ContentLocation { get; set; }
        public string ContentType { get; set; }
        public bool IsContactPhoto { get; set; }
        public bool IsContactPhotoSpecified { get; set; }
        public DateTime LastModifiedTime { get; set; }
        public bool LastModifiedTimeSpecified { get; set; }
        public string Name { get; set; }
        public int Size { get; set; }
        public bool SizeSpecified { get; set; }
    }
}
