// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A drop-down or context menu, rendered as nested lists. Items come from code or from a site map XML
    /// (LoadXml: each element below the root is an item; its Text, ID, Value, NavigateUrl, ClientSideCommand,
    /// CssClass, Enabled, Visible, AutoPostBackOnSelect and TextWrap attributes set those members, the others
    /// go to Attributes). An item that posts back raises ItemSelected.
    /// </summary>
    public class Menu : BaseNavigator, IPostBackEventHandler
    {
        public delegate void ItemSelectedEventHandler(object sender, MenuItemEventArgs e);

        public event ItemSelectedEventHandler ItemSelected;

        public MenuItemCollection Items { get; } = new MenuItemCollection();
        public ItemLook DefaultItemLook { get; } = new ItemLook();
        public ItemLook ScrollUpLook { get; } = new ItemLook();
        public ItemLook ScrollDownLook { get; } = new ItemLook();
        public string DefaultGroupCssClass { get; set; }
        public int ExpandDelay { get; set; }
        public int CollapseDelay { get; set; }
        public int CollapseDuration { get; set; }
        public SlideType CollapseSlide { get; set; }
        public TransitionType CollapseTransition { get; set; }
        public GroupOrientation Orientation { get; set; }
        public Unit TopGroupItemSpacing { get; set; }
        public ContextMenuType ContextMenu { get; set; }
        public string ContextControlId { get; set; }
        public bool ExpandOnClick { get; set; }
        public bool ScrollingEnabled { get; set; }

        public void LoadXml(string xml)
        {
            Items.Clear();
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            LoadItems(doc.DocumentElement, Items);
        }

        private static void LoadItems(XmlElement parent, MenuItemCollection items)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                var element = child as XmlElement;
                if (element == null)
                    continue;
                var item = new MenuItem();
                foreach (XmlAttribute a in element.Attributes)
                {
                    switch (a.Name)
                    {
                        case "Text": item.Text = a.Value; break;
                        case "ID": item.ID = a.Value; break;
                        case "Value": item.Value = a.Value; break;
                        case "NavigateUrl": item.NavigateUrl = a.Value; break;
                        case "ClientSideCommand": item.ClientSideCommand = a.Value; break;
                        case "CssClass": item.CssClass = a.Value; break;
                        case "Enabled": item.Enabled = bool.Parse(a.Value); break;
                        case "Visible": item.Visible = bool.Parse(a.Value); break;
                        case "AutoPostBackOnSelect": item.AutoPostBackOnSelect = bool.Parse(a.Value); break;
                        case "TextWrap": item.TextWrap = bool.Parse(a.Value); break;
                        default: item.Attributes[a.Name] = a.Value; break;
                    }
                }
                items.Add(item);
                LoadItems(element, item.Items);
            }
        }

        /// <summary>The argument is the item's index path, e.g. "0.2" for the third item of the first.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            MenuItemCollection items = Items;
            MenuItem item = null;
            foreach (string part in (eventArgument ?? string.Empty).Split('.'))
            {
                int i;
                if (items == null || !int.TryParse(part, out i) || i < 0 || i >= items.Count)
                    return;
                item = items[i];
                items = item.Items;
            }
            if (item != null)
                ItemSelected?.Invoke(this, new MenuItemEventArgs(item));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderItems(writer, Items, string.Empty);
        }

        private void RenderItems(HtmlTextWriter writer, MenuItemCollection items, string path)
        {
            if (!string.IsNullOrEmpty(DefaultGroupCssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, DefaultGroupCssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            for (int i = 0; i < items.Count; i++)
            {
                MenuItem item = items[i];
                if (!item.Visible)
                    continue;
                string itemPath = path + i;
                if (!item.TextWrap)
                    writer.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "nowrap");
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                string postBack = (item.AutoPostBackOnSelect || AutoPostBackOnSelect) && Page != null ? Page.ClientScript.GetPostBackClientHyperlink(this, itemPath) : null;
                item.RenderLabel(writer, BaseUrl, ImagesBaseUrl, postBack);
                if (item.Items.Count > 0)
                    RenderItems(writer, item.Items, itemPath + ".");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
