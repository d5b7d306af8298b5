using System;
using System.Web;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The Delete button of a button bar: asks to confirm, then posts back raising Click.
    /// </summary>
    public class ButtonBarDeleteIcon : ButtonBarIcon
    {
        public ButtonBarDeleteIcon()
        {
            ResourceIDGlobal = "@Delete";
            CssClass = "delete";
        }

        /// <summary>
        /// The name of the client function that confirms and deletes; grids call it on the delete
        /// key.
        /// </summary>
        public string GetJavascriptCommand()
        {
            return ClientID + "_delete";
        }

        protected override string ClickScript
        {
            get { return string.IsNullOrEmpty(ClientSideScriptOnClick) ? GetJavascriptCommand() + "(); return false;" : ClientSideScriptOnClick; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptBlock(GetType(), GetJavascriptCommand(),
                "function " + GetJavascriptCommand() + "() { if (confirm('"
                + HttpUtility.JavaScriptStringEncode(ResourceText.Global("@DeleteConfirm")) + "')) "
                + Page.ClientScript.GetPostBackEventReference(this, string.Empty) + "; }\r\n", true);
        }
    }
}
