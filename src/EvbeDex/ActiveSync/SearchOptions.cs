using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The options of a Search: the range of results wanted and how bodies are sent.
    /// </summary>
    [Serializable]
    public class SearchOptions
    {
        public string Range;
        public bool DeepTraversal;
        public bool RebuildResults;
        public MIMESupport MIMESupport;
        public Dictionary<BodyType, BodyPreference> BodyPreferences = new Dictionary<BodyType, BodyPreference>();
    }
}
