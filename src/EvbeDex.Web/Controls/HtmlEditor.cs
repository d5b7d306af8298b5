using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// An HTML editor: a text area (its HTML posted back as Text) that the page's editor script
    /// (CKEditor) takes over with ConfigString, a JavaScript object of its settings.
    /// </summary>
    [ToolboxData("<{0}:HtmlEditor runat=server />")]
    public class HtmlEditor : TextBox
    {
        public HtmlEditor()
        {
            TextMode = TextBoxMode.MultiLine;
            CssClass = "HtmlEditor";
        }

        public string ConfigString { get; set; }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                Page.ClientScript.RegisterStartupScript(GetType(), ClientID,
                    "if (window.CKEDITOR) CKEDITOR.replace('" + HttpUtility.JavaScriptStringEncode(ClientID) + "'"
                    + (string.IsNullOrEmpty(ConfigString) ? "" : ", " + ConfigString) + ");\r\n", true);
        }
    }
}
