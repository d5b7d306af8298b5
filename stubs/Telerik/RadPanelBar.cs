// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A stack of panels with headers; rendered as nested lists.
    /// </summary>
    public class RadPanelBar : RadWebControl
    {
        public RadPanelBar() : base(HtmlTextWriterTag.Div) { }

        public RadPanelItemCollection Items { get; } = new RadPanelItemCollection();

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderItems(writer, Items);
            base.RenderContents(writer);
        }

        private static void RenderItems(HtmlTextWriter writer, RadPanelItemCollection items)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (RadPanelItem item in items)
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
