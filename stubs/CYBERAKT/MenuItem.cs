// Stand-in for the CYBERAKT ASPnetMenu control, which cannot be had. Only the members the web interface
// calls; renders plain HTML links.

using System.Web.UI;

namespace CYBERAKT.WebControls.Navigation
{
    /// <summary>
    /// A menu item: a link running its client-side script, with an optional sub group of items.
    /// An item with no label and no script (a break) renders as an empty list item.
    /// </summary>
    public class MenuItem
    {
        public string ID { get; set; }
        public string Label { get; set; }
        public string CssClass { get; set; }
        public string CssClassOver { get; set; }
        public string ClientSideOnClick { get; set; }
        public MenuGroup SubGroup { get; private set; }

        public MenuGroup AddSubGroup()
        {
            SubGroup = new MenuGroup();
            return SubGroup;
        }

        internal void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ID))
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ID);
            if (!string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Li);
            if (!string.IsNullOrEmpty(ClientSideOnClick))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ClientSideOnClick + "; return false;");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(Label);
                writer.RenderEndTag();
            }
            else
            {
                writer.Write(Label);
            }
            if (SubGroup != null)
                SubGroup.Render(writer, null);
            writer.RenderEndTag();
        }
    }
}
