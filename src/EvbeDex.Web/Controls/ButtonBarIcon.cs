using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// A button of a page's button bar: a link that runs ClientSideScriptOnClick, opens
    /// NavigateURL (in NavigateTarget), or posts back raising <see cref="Click"/>. Its markup is
    /// <see cref="HtmlTemplate"/> with {0} the ID, {1} the class, {2} the address, {3} the
    /// further attributes and {4} the text.
    /// </summary>
    [ToolboxData("<{0}:ButtonBarIcon runat=server />")]
    public class ButtonBarIcon : WebControl, IPostBackEventHandler
    {
        public const string DefaultTemplate = "<a id=\"{0}\" class=\"{1}\" href=\"{2}\"{3}>{4}</a>";
        public const string SevenSkinTemplate = "<a id=\"{0}\" class=\"button {1}\" href=\"{2}\"{3}><span class=\"buttonicon\"></span><span class=\"buttontext\">{4}</span></a>";

        public static string HtmlTemplate = DefaultTemplate;
        public static string BaseNamespace = string.Empty;

        public event EventHandler Click;

        public string Text { get; set; }
        public string ResourceIDGlobal { get; set; }
        public string ResourceIDPage { get; set; }
        public string NavigateURL { get; set; }
        public string NavigateTarget { get; set; }
        public string ClientSideScriptOnClick { get; set; }

        public string DisplayText
        {
            get { return ResourceText.Resolve(this, BaseNamespace, ResourceIDGlobal, ResourceIDPage, Text); }
        }

        /// <summary>
        /// The script the button runs on click.
        /// </summary>
        protected virtual string ClickScript
        {
            get
            {
                if (!string.IsNullOrEmpty(ClientSideScriptOnClick))
                    return ClientSideScriptOnClick;
                if (!string.IsNullOrEmpty(NavigateURL))
                    return null;
                return Page.ClientScript.GetPostBackEventReference(this, string.Empty) + "; return false;";
            }
        }

        /// <summary>
        /// The script that does the button's click from elsewhere (a context menu).
        /// </summary>
        public string GetClientClickScript()
        {
            return ClickScript ?? "location.href='" + HttpUtility.JavaScriptStringEncode(ResolveUrl(NavigateURL)) + "'; return false;";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string attributes = string.Empty;
            string script = Enabled ? ClickScript : "return false;";
            if (!string.IsNullOrEmpty(script))
                attributes += " onclick=\"" + HttpUtility.HtmlAttributeEncode(script) + "\"";
            if (!string.IsNullOrEmpty(NavigateTarget))
                attributes += " target=\"" + HttpUtility.HtmlAttributeEncode(NavigateTarget) + "\"";
            string href = Enabled && !string.IsNullOrEmpty(NavigateURL) ? ResolveUrl(NavigateURL) : "#";
            string css = (CssClass + (Enabled ? "" : " disabled")).Trim();
            writer.Write(string.Format(HtmlTemplate, ClientID, HttpUtility.HtmlAttributeEncode(css), HttpUtility.HtmlAttributeEncode(href), attributes, DisplayText));
        }

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            OnClick(EventArgs.Empty);
        }
    }
}
