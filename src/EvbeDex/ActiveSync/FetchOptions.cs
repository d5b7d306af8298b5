using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The options of an ItemOperations fetch: the range of bytes wanted and how bodies are sent.
    /// </summary>
    [Serializable]
    public class FetchOptions
    {
        public string Range;
        public MIMESupport MIMESupport;
        public Dictionary<BodyType, BodyPreference> BodyPreferences = new Dictionary<BodyType, BodyPreference>();
    }
}
