// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Web.UI;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A tree rendered as nested lists of links with their icons; the selected node gets
    /// SelectedNodeCssClass.
    /// </summary>
    public class TreeView : BaseNavigator
    {
        public TreeViewNodeCollection Nodes { get; } = new TreeViewNodeCollection();
        public TreeViewNode SelectedNode { get; set; }
        public string SelectedNodeCssClass { get; set; }
        public string NodeCssClass { get; set; }
        public string HoverNodeCssClass { get; set; }
        public string ParentNodeImageUrl { get; set; }
        public string LeafNodeImageUrl { get; set; }
        public string ExpandImageUrl { get; set; }
        public string CollapseImageUrl { get; set; }
        public string LineImagesFolderUrl { get; set; }
        public bool ShowLines { get; set; }
        public bool NodeEditingEnabled { get; set; }
        public bool DragAndDropEnabled { get; set; }
        public bool KeyboardEnabled { get; set; }
        public int DefaultImageWidth { get; set; }
        public int DefaultImageHeight { get; set; }
        public int ExpandCollapseImageWidth { get; set; }
        public int ExpandCollapseImageHeight { get; set; }
        public int NodeIndent { get; set; }
        public int ItemSpacing { get; set; }
        public int NodeLabelPadding { get; set; }

        /// <summary>Node templates are not used by this rendering, so there is nothing to reload.</summary>
        public void ReloadTemplates() { }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderNodes(writer, Nodes);
        }

        private void RenderNodes(HtmlTextWriter writer, TreeViewNodeCollection nodes)
        {
            if (NodeIndent > 0)
                writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, NodeIndent + "px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.ListStyleType, "none");
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (TreeViewNode node in nodes)
            {
                if (!node.Visible)
                    continue;
                string css = node == SelectedNode ? SelectedNodeCssClass : NodeCssClass;
                if (!string.IsNullOrEmpty(css))
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, css);
                if (ItemSpacing > 0)
                    writer.AddStyleAttribute(HtmlTextWriterStyle.MarginBottom, ItemSpacing + "px");
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                string image = node.ImageUrl ?? (node.Nodes.Count > 0 ? ParentNodeImageUrl : LeafNodeImageUrl);
                if (!string.IsNullOrEmpty(image))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, NavigationNode.ResolveUrl(ImagesBaseUrl, image));
                    writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
                    if (DefaultImageWidth > 0)
                        writer.AddAttribute(HtmlTextWriterAttribute.Width, DefaultImageWidth.ToString());
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                }
                node.RenderLabel(writer, BaseUrl, ImagesBaseUrl);
                if (node.Nodes.Count > 0)
                    RenderNodes(writer, node.Nodes);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
