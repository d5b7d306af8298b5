using System;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The options a tree view hands to its client script: the client functions called when a
    /// node expands or collapses, the folder of the node images, the context menu's client ID.
    /// </summary>
    [Serializable]
    public class HyperTreeViewOptions
    {
        public string ClientExpanded;
        public string ClientCollapsed;
        public string imagePath;
        public string ContextMenuID;
    }
}
