using System;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The node a tree view's click posted back.
    /// </summary>
    public class TreeClickedEventArgs : EventArgs
    {
        public HyperTreeViewNode Node { get; private set; }

        public TreeClickedEventArgs(HyperTreeViewNode node)
        {
            Node = node;
        }
    }
}
