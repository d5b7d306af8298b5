// Stand-in for FreeTextBox (FreeTextBoxControls, an HTML editor control), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace FreeTextBoxControls
{
    /// <summary>
    /// The HTML editor, rendered as a plain textarea holding the HTML; the posted text becomes Text again
    /// (with script blocks removed when StripAllScripting is on). Toolbar and styling settings are kept for the
    /// page but not drawn.
    /// </summary>
    public class FreeTextBox : WebControl, IPostBackDataHandler
    {
        public FreeTextBox() : base(HtmlTextWriterTag.Div) { }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        public List<Toolbar> Toolbars { get; } = new List<Toolbar>();
        public ToolbarStyleConfiguration ButtonSet { get; set; }
        public bool AutoParseStyles { get; set; }
        public string DesignModeCss { get; set; }
        public string DesignModeBodyTagCssClass { get; set; }
        public BreakMode BreakMode { get; set; }
        public bool ConvertHtmlSymbolsToHtmlCodes { get; set; }
        public bool ShowTagPath { get; set; }
        public bool StripAllScripting { get; set; }
        public TabMode TabMode { get; set; }
        public bool UpdateToolbar { get; set; }
        public bool RemoveServerNameFromUrls { get; set; }
        public bool RemoveScriptNameFromBookmarks { get; set; }
        public bool EnableSsl { get; set; }
        public string SupportFolder { get; set; }
        public ResourceLocation JavaScriptLocation { get; set; }
        public ResourceLocation ButtonImagesLocation { get; set; }
        public ResourceLocation ToolbarImagesLocation { get; set; }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[UniqueID];
            if (posted == null)
                return false;
            if (StripAllScripting)
                posted = Regex.Replace(posted, @"<script\b[^>]*>.*?</script\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (posted == Text)
                return false;
            Text = posted;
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
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            HttpUtility.HtmlEncode(Text, writer);
            writer.RenderEndTag();
        }
    }
}
