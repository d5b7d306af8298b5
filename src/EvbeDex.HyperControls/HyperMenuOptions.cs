using System;
using System.Collections.Generic;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The options a menu hands to its client script (serialized to JSON); FunctionMap maps
    /// each item's name to its client-side command.
    /// </summary>
    [Serializable]
    public class HyperMenuOptions
    {
        public Dictionary<string, string> FunctionMap = new Dictionary<string, string>();
        public bool DropShadows = true;
        public bool IsContextMenu;
        public bool ClearFloat;
    }
}
