using System;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The options of a tab strip's client script: the client function called with the new tab's
    /// index when the tab changes.
    /// </summary>
    [Serializable]
    public class HyperTabStripOptions
    {
        public string TabChanged;
    }
}
