// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Collections.Generic;

namespace Telerik.Web.UI
{
    [Serializable]
    public class RadTreeNodeCollection : List<RadTreeNode>
    {
        private readonly RadTreeNode owner;

        public RadTreeNodeCollection() { }

        public RadTreeNodeCollection(RadTreeNode owner)
        {
            this.owner = owner;
        }

        /// <summary>Adding a node makes the owner its ParentNode.</summary>
        public new void Add(RadTreeNode node)
        {
            node.ParentNode = owner;
            base.Add(node);
        }

        public new void Insert(int index, RadTreeNode node)
        {
            node.ParentNode = owner;
            base.Insert(index, node);
        }

        /// <summary>The first node, at any depth, whose Value equals the given one.</summary>
        public RadTreeNode FindNodeByValue(string value)
        {
            foreach (RadTreeNode node in this)
            {
                if (node.Value == value)
                    return node;
                RadTreeNode found = node.Nodes.FindNodeByValue(value);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
