using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// A warning box: Text, or the page resource ResourceIDPage, or the global ResourceIDGlobal.
    /// </summary>
    [ToolboxData("<{0}:WarningMessage runat=server />")]
    public class WarningMessage : WebControl
    {
        public static string BaseNamespace = "RenbeRix.";

        public WarningMessage() : base(HtmlTextWriterTag.Div)
        {
            CssClass = "WarningMessage";
        }

        public string Text { get; set; }
        public string ResourceIDGlobal { get; set; }
        public string ResourceIDPage { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(ResourceText.Resolve(this, BaseNamespace, ResourceIDGlobal, ResourceIDPage, Text));
        }
    }
}
