using System;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The node a tree view's expansion posted back.
    /// </summary>
    public class TreeExpandedEventArgs : EventArgs
    {
        public HyperTreeViewNode Node { get; private set; }

        public TreeExpandedEventArgs(HyperTreeViewNode node)
        {
            Node = node;
        }
    }
}
