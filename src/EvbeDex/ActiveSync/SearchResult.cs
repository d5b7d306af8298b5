using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// One result of a Search: an email (by its long id) or a GAL entry (by its properties).
    /// </summary>
    [Serializable]
    public class SearchResult
    {
        public string Class;
        public string LongId;
        public string ParentId;
        public SyncApplicationData Properties;
    }
}
