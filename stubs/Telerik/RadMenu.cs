// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A menu rendered as nested lists of links.
    /// </summary>
    public class RadMenu : RadWebControl
    {
        public RadMenu() : base(HtmlTextWriterTag.Div) { }

        public RadMenuItemCollection Items { get; } = new RadMenuItemCollection();

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderItems(writer, Items);
        }

        private static void RenderItems(HtmlTextWriter writer, RadMenuItemCollection items)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (RadMenuItem item in items)
            {
                if (!item.Visible)
                    continue;
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                item.RenderLink(writer);
                if (item.Items.Count > 0)
                    RenderItems(writer, item.Items);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
