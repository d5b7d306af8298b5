using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A node of a <see cref="HyperTreeView"/>: an item of a nested list with its text (markup, written as given), image,
    /// address or client-side command; its attributes become the item's attributes, its ID the
    /// item's id when its ClientIDMode is Static.
    /// </summary>
    public class HyperTreeViewNode : Control
    {
        public HyperTreeViewNode()
        {
            Nodes = new HyperTreeViewNodeCollection();
            Attributes = new Dictionary<string, string>();
        }

        public HyperTreeViewNodeCollection Nodes { get; private set; }

        public Dictionary<string, string> Attributes { get; private set; }

        public string Text { get; set; }
        public string ImageName { get; set; }
        public string NavigateUrl { get; set; }
        public string ClientSideCommand { get; set; }
        public string CssClass { get; set; }
        public bool Expanded { get; set; }
        public string Value { get; set; }
        public bool Selected { get; set; }

        internal void RenderNode(HtmlTextWriter writer, string imagePath)
        {
            if (!Visible)
                return;
            writer.Write("<li");
            if (ID != null && ClientIDMode == ClientIDMode.Static)
                writer.Write(" id=\"{0}\"", HttpUtility.HtmlAttributeEncode(ID));
            string css = "htvNode" + (Nodes.Count > 0 ? (Expanded ? " htvExpanded" : " htvCollapsed") : "") + (Selected ? " htvSelected" : "");
            writer.Write(" class=\"{0}\"", HttpUtility.HtmlAttributeEncode(string.IsNullOrEmpty(CssClass) ? css : CssClass + " " + css));
            if (Value != null)
                writer.Write(" data-value=\"{0}\"", HttpUtility.HtmlAttributeEncode(Value));
            foreach (KeyValuePair<string, string> attribute in Attributes)
                writer.Write(" {0}=\"{1}\"", attribute.Key, HttpUtility.HtmlAttributeEncode(attribute.Value));
            writer.Write("><a href=\"{0}\"", HttpUtility.HtmlAttributeEncode(string.IsNullOrEmpty(NavigateUrl) ? "#" : NavigateUrl));
            if (!string.IsNullOrEmpty(ClientSideCommand))
                writer.Write(" onclick=\"{0}\"", HttpUtility.HtmlAttributeEncode(ClientSideCommand));
            writer.Write(">");
            if (!string.IsNullOrEmpty(ImageName))
                writer.Write("<img src=\"{0}\" alt=\"\" /> ", HttpUtility.HtmlAttributeEncode((imagePath ?? string.Empty) + ImageName));
            writer.Write(Text);
            writer.Write("</a>");
            if (Nodes.Count > 0)
            {
                writer.Write("<ul{0}>", Expanded ? "" : " style=\"display:none\"");
                foreach (HyperTreeViewNode node in Nodes)
                    node.RenderNode(writer, imagePath);
                writer.Write("</ul>");
            }
            writer.Write("</li>");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderNode(writer, null);
        }
    }
}
