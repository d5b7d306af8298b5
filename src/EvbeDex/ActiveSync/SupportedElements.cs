using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The elements a device said it supports for a collection (names of the Supported element's
    /// children).
    /// </summary>
    [Serializable]
    public class SupportedElements
    {
        public Dictionary<string, bool> supportedKeys = new Dictionary<string, bool>();
    }
}
