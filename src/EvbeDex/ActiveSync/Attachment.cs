using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// An email attachment as a device lists it; FileReference is what it fetches the data by.
    /// </summary>
    [Serializable]
    public class Attachment
    {
        public string DisplayName;
        public string FileReference;
        public AttachmentType Method;
        public int EstimatedDataSize;
        public bool Inline;
        public string ContentId;
    }
}
