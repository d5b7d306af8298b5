// Stand-in for the CYBERAKT ASPnetMenu control, which cannot be had. Only the members the web interface
// calls; renders plain HTML links.

using System.Web.UI;

namespace CYBERAKT.WebControls.Navigation
{
    /// <summary>
    /// A group of menu items, rendered as a list.
    /// </summary>
    public class MenuGroup
    {
        public string ID { get; set; }
        public string CssClass { get; set; }
        public MenuItemCollection Items { get; } = new MenuItemCollection();

        internal void Render(HtmlTextWriter writer, string id)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ID ?? id);
            if (!string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (MenuItem item in Items)
                item.Render(writer);
            writer.RenderEndTag();
        }
    }
}
