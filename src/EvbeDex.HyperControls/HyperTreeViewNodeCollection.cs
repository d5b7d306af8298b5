using System.Collections.Generic;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The nodes of a tree view or of a node, in order.
    /// </summary>
    public class HyperTreeViewNodeCollection : List<HyperTreeViewNode>
    {
    }
}
