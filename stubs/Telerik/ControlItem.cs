// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Base of the items of trees, menus, combo boxes, tab strips and panel bars: text, value, link and the
    /// custom attributes set in markup (e.g. "Requires", "MenuID").
    /// </summary>
    [Serializable]
    public class ControlItem
    {
        [NonSerialized]
        private AttributeCollection attributes;
        private StateBag bag;

        public ControlItem() { }

        public ControlItem(string text) : this(text, null) { }

        public ControlItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string NavigateUrl { get; set; } = string.Empty;
        public string Target { get; set; } = string.Empty;
        public bool Visible { get; set; } = true;

        public AttributeCollection Attributes
        {
            get
            {
                if (attributes == null)
                {
                    if (bag == null)
                        bag = new StateBag(true);
                    attributes = new AttributeCollection(bag);
                }
                return attributes;
            }
        }

        /// <summary>Writes the item as a link (or plain text when it has no URL).</summary>
        internal void RenderLink(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(NavigateUrl))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Href, NavigateUrl);
                if (!string.IsNullOrEmpty(Target))
                    writer.AddAttribute(HtmlTextWriterAttribute.Target, Target);
            }
            if (!string.IsNullOrEmpty(Value))
                writer.AddAttribute("data-value", Value);
            writer.RenderBeginTag(string.IsNullOrEmpty(NavigateUrl) ? HtmlTextWriterTag.Span : HtmlTextWriterTag.A);
            System.Web.HttpUtility.HtmlEncode(Text, writer);
            writer.RenderEndTag();
        }
    }
}
