using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A store a Search looks in, its query and options, and the results of the reply.
    /// </summary>
    [Serializable]
    public class SearchStore
    {
        public SearchStoreType Type;
        public SearchQuery Query;
        public SearchOptions Options = new SearchOptions();
        public string Range;
        public int Total;
        public List<SearchResult> Results = new List<SearchResult>();
        public SearchStatus Status = SearchStatus.Success;
    }
}
