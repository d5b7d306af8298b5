// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

namespace ComponentArt.Web.UI
{
    public class TreeViewNode : NavigationNode
    {
        public TreeViewNode()
        {
            Nodes = new TreeViewNodeCollection(this);
        }

        public TreeViewNodeCollection Nodes { get; private set; }
        public TreeViewNode ParentNode { get; internal set; }
        public string ImageUrl { get; set; }
        public bool Expanded { get; set; }
    }
}
