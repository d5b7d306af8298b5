// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;

namespace Telerik.Web.UI
{
    [Serializable]
    public class RadTreeNode : ControlItem
    {
        public RadTreeNode()
        {
            Nodes = new RadTreeNodeCollection(this);
        }

        public RadTreeNode(string text) : base(text)
        {
            Nodes = new RadTreeNodeCollection(this);
        }

        public RadTreeNode(string text, string value) : base(text, value)
        {
            Nodes = new RadTreeNodeCollection(this);
        }

        public RadTreeNodeCollection Nodes { get; private set; }

        /// <summary>The node holding this one (null for a root node).</summary>
        public RadTreeNode ParentNode { get; internal set; }
        public bool Expanded { get; set; }
        public bool Selected { get; set; }
        public TreeNodeExpandMode ExpandMode { get; set; }
    }
}
