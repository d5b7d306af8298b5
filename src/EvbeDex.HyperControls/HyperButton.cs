using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A button link: opens NavigateURL (in NavigateTarget), runs ClientSideCommand, or posts back
    /// raising <see cref="Click"/>.
    /// </summary>
    [ToolboxData("<{0}:HyperButton runat=server />")]
    public class HyperButton : WebControl, IPostBackEventHandler
    {
        public event EventHandler Click;

        public HyperButton() : base(HtmlTextWriterTag.A)
        {
        }

        public string Text { get; set; }
        public string NavigateURL { get; set; }
        public string NavigateTarget { get; set; }
        public string ClientSideCommand { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(CssClass))
                CssClass = "HyperButton";
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Href, Enabled && !string.IsNullOrEmpty(NavigateURL) ? Page.ResolveUrl(NavigateURL) : "#");
            if (!string.IsNullOrEmpty(NavigateTarget))
                writer.AddAttribute(HtmlTextWriterAttribute.Target, NavigateTarget);
            if (!Enabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "return false;");
            else if (!string.IsNullOrEmpty(ClientSideCommand))
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ClientSideCommand);
            else if (string.IsNullOrEmpty(NavigateURL))
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, Page.ClientScript.GetPostBackEventReference(this, string.Empty) + "; return false;");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(HttpUtility.HtmlEncode(Text));
            base.RenderContents(writer);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }
}
