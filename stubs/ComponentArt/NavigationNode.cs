// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Web.UI;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// Base of menu items, tree nodes and tabs: text, value, link or client command, look, and the custom
    /// attributes of its XML definition (e.g. "Requires").
    /// </summary>
    public class NavigationNode
    {
        private AttributeCollection attributes;

        public string ID { get; set; }
        public string Text { get; set; } = string.Empty;
        public string Value { get; set; }
        public string NavigateUrl { get; set; }
        public string ClientSideCommand { get; set; }
        public string CssClass { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool AutoPostBackOnSelect { get; set; }
        public ItemLook Look { get; } = new ItemLook();

        public AttributeCollection Attributes
        {
            get { return attributes ?? (attributes = new AttributeCollection(new StateBag(true))); }
        }

        /// <summary>Writes the node as a link to its URL or client command, or as plain text.</summary>
        internal void RenderLabel(HtmlTextWriter writer, string baseUrl, string imagesBaseUrl, string postBackHref = null)
        {
            string css = Look.CssClass ?? CssClass;
            if (!string.IsNullOrEmpty(css))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, css);
            if (!string.IsNullOrEmpty(ID))
                writer.AddAttribute("data-id", ID);
            bool link = Enabled && (!string.IsNullOrEmpty(ClientSideCommand) || !string.IsNullOrEmpty(NavigateUrl) || postBackHref != null);
            if (link)
            {
                if (!string.IsNullOrEmpty(ClientSideCommand))
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + ClientSideCommand);
                else if (!string.IsNullOrEmpty(NavigateUrl))
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveUrl(baseUrl, NavigateUrl));
                else
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, postBackHref);
            }
            writer.RenderBeginTag(link ? HtmlTextWriterTag.A : HtmlTextWriterTag.Span);
            string image = Look.ImageUrl ?? Look.LeftIconUrl;
            if (!string.IsNullOrEmpty(image))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(imagesBaseUrl, image));
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }
            writer.Write(Text);
            writer.RenderEndTag();
        }

        /// <summary>A relative URL is taken relative to the navigator's BaseUrl.</summary>
        internal static string ResolveUrl(string baseUrl, string url)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(baseUrl) || url.Contains(":") || url.StartsWith("/") || url.StartsWith("~"))
                return url;
            return baseUrl.TrimEnd('/') + "/" + url;
        }
    }
}
