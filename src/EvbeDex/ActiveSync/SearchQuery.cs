using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A Search query: its conditions (And, Or, dates, free text) and the collections it looks in.
    /// </summary>
    [Serializable]
    public class SearchQuery
    {
        public SearchQuery And;
        public SearchQuery Or;
        public DateTime GreaterThan = DateTime.MinValue;
        public DateTime LessThan = DateTime.MinValue;
        public string FreeText;
        public string Text;
        public string Class;
        public List<string> CollectionIds = new List<string>();
    }
}
