// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// The HTML editor, rendered as a plain textarea holding the HTML content; the posted text becomes
    /// Content again. Toolbar, spell check and CSS settings are kept for the page but not drawn.
    /// </summary>
    public class RadEditor : RadWebControl, IPostBackDataHandler
    {
        public RadEditor() : base(HtmlTextWriterTag.Div) { }

        public string Content
        {
            get { return (string)ViewState["Content"] ?? string.Empty; }
            set { ViewState["Content"] = value; }
        }

        public List<EditorToolGroup> Tools { get; } = new List<EditorToolGroup>();
        public List<EditorCssFile> CssFiles { get; } = new List<EditorCssFile>();
        public SpellCheckSettings SpellCheckSettings { get; } = new SpellCheckSettings();
        public string OnClientCommandExecuting { get; set; }
        public bool EnableResize { get; set; } = true;
        public string ToolsFile { get; set; }
        public string DialogsCssFile { get; set; }
        public string DialogsScriptFile { get; set; }
        public string ContentAreaCssFile { get; set; }
        public bool EnableTextareaMode { get; set; }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[UniqueID];
            if (posted == null || posted == Content)
                return false;
            Content = posted;
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_contentHiddenTextarea");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            HttpUtility.HtmlEncode(Content, writer);
            writer.RenderEndTag();
        }
    }
}
