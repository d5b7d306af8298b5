// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Collections.Generic;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// The child nodes of a node (or the roots of a tree); adding a node sets its ParentNode.
    /// </summary>
    public class TreeViewNodeCollection : List<TreeViewNode>
    {
        private readonly TreeViewNode owner;

        public TreeViewNodeCollection() { }

        public TreeViewNodeCollection(TreeViewNode owner)
        {
            this.owner = owner;
        }

        public new void Add(TreeViewNode node)
        {
            node.ParentNode = owner;
            base.Add(node);
        }

        public new void Insert(int index, TreeViewNode node)
        {
            node.ParentNode = owner;
            base.Insert(index, node);
        }
    }
}
