using System;
using EvbeDex.Common;
using EvbeDex.Web.Controls;
using System.Web;
using System.Web.UI;

namespace RenbeRix.UserControls
{
    public partial class DeleteConfirmation : System.Web.UI.UserControl
    {
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            HeaderText.Text = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Message");
            
            // The script is registered on every full page load, including postbacks, but not on
            // callbacks or async requests.
            if (!Page.IsAsync && !Page.IsCallback)
            {
                // The format placeholders {0}-{3} must match the argument order in the
                // string.Format call below; texts are placed inside single quotes, script-encoded.
                string script = "var confirmationDialogKeys = new Object(); \r\n" +
                    "confirmationDialogKeys['@Delete'] = '{0}';\r\n" +
                    "confirmationDialogKeys['@GenericDelete'] = confirmationDialogKeys['@Delete'];\r\n" +
                    "confirmationDialogKeys['@DeleteConfirm'] = '{1}';\r\n" +
                    "confirmationDialogKeys['@PurgeConfirm'] = '{2}';\r\n" +
                    "confirmationDialogKeys['@BlockConfirm'] = '{3}';\r\n";

                // The resource text is itself a format string; its {0} becomes a span with id
                // DeleteConfirmCount starting at 0, for client script to fill in.
                string message = string.Format(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@GenericDelete"), "<span id=\"DeleteConfirmCount\">0</span>");
                string deleteConfirmMessage = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DeleteConfirm");
                string purgeConfirmMessage = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@PurgeConfirm");
                string blockConfirmMessage = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@BlockConfirm");
                script = string.Format(script, HttpUtility.JavaScriptStringEncode(message), HttpUtility.JavaScriptStringEncode(deleteConfirmMessage), HttpUtility.JavaScriptStringEncode(purgeConfirmMessage), HttpUtility.JavaScriptStringEncode(blockConfirmMessage));
                // Registering under the fixed key "DeleteConfirmation" means two instances on one
                // page add the script only once.
                ScriptManager.RegisterStartupScript(Page, GetType(), "DeleteConfirmation", script, true);
            }
        }
    }
}
