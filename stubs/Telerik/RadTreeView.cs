// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A tree rendered as nested lists; collapsed nodes keep their children out of the page.
    /// </summary>
    public class RadTreeView : RadWebControl
    {
        public RadTreeView() : base(HtmlTextWriterTag.Div) { }

        public RadTreeNodeCollection Nodes { get; } = new RadTreeNodeCollection();

        public RadTreeNode FindNodeByValue(string value)
        {
            return Nodes.FindNodeByValue(value);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderNodes(writer, Nodes);
        }

        private static void RenderNodes(HtmlTextWriter writer, RadTreeNodeCollection nodes)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (RadTreeNode node in nodes)
            {
                if (!node.Visible)
                    continue;
                foreach (string key in node.Attributes.Keys)
                    writer.AddAttribute(key, node.Attributes[key]);
                if (node.Selected)
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "rtSelected");
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                node.RenderLink(writer);
                if (node.Nodes.Count > 0 && (node.Expanded || node.ExpandMode == TreeNodeExpandMode.ClientSide))
                    RenderNodes(writer, node.Nodes);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
