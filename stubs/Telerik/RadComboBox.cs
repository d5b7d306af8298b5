// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A text box with suggestions: an input bound to a datalist of its items. The typed text posts back as
    /// Text; before rendering the page's ItemsRequested handlers fill the suggestions for that text. When the
    /// posted text is an item's text, that item becomes the selected one and SelectedIndexChanged is raised.
    /// </summary>
    public class RadComboBox : RadWebControl, IPostBackDataHandler
    {
        public RadComboBox() : base(HtmlTextWriterTag.Span) { }

        public event RadComboBoxItemsRequestedEventHandler ItemsRequested;
        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged;

        public RadComboBoxItemCollection Items { get; } = new RadComboBoxItemCollection();

        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        public string SelectedValue
        {
            get { return (string)ViewState["SelectedValue"] ?? string.Empty; }
            set { ViewState["SelectedValue"] = value; }
        }

        private string oldText, oldValue;

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[UniqueID];
            if (posted == null || posted == Text)
                return false;
            oldText = Text;
            oldValue = SelectedValue;
            Text = posted;
            RadComboBoxItem item = Items.FindItemByText(posted);
            SelectedValue = item != null ? item.Value : string.Empty;
            return item != null;
        }

        public void RaisePostDataChangedEvent()
        {
            SelectedIndexChanged?.Invoke(this, new RadComboBoxSelectedIndexChangedEventArgs(Text, oldText, SelectedValue, oldValue));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
            if (ItemsRequested != null && Items.Count == 0)
                ItemsRequested(this, new RadComboBoxItemsRequestedEventArgs(Text));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_Input");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.AddAttribute("list", ClientID + "_List");
            writer.AddAttribute(HtmlTextWriterAttribute.AutoComplete, "off");
            if (SelectedIndexChanged != null && Page != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, string.Empty));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_List");
            writer.RenderBeginTag("datalist");
            foreach (RadComboBoxItem item in Items)
            {
                if (!item.Visible)
                    continue;
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Text);
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
