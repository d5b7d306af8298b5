using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// One fetch of an ItemOperations request (an item, a search result, an attachment or a document) and its result.
    /// </summary>
    [Serializable]
    public class ItemOperationFetch
    {
        public string Store;
        public string LinkId;
        public string LongId;
        public string FileReference;
        public string CollectionId;
        public string ServerId;
        public string Class;
        public FetchOptions Options;
        public FetchProperties Properties;
        public FetchStatus Status = FetchStatus.Success;
    }
}
