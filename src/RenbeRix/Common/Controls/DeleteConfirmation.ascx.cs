/*
 * Sets the control's header text and, on full page loads only, registers a startup script that
 * defines a client-side confirmationDialogKeys object. That object holds the JavaScript-encoded
 * confirmation messages for the delete, purge and block prompts.
 */
using System;
using System.Web;
using System.Web.UI;
using EvbeDex.Web.Controls;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.Common.Controls
{
	public partial class DeleteConfirmation : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			HeaderText.Text = GlobalStrings.Message;
			// The script is registered on every full page load; partial postbacks and callbacks
			// keep the variables already defined on the client.
			ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
			if (!Page.IsAsync && !Page.IsCallback && (scriptManager == null || !scriptManager.IsInAsyncPostBack))
			{
				// The generic delete text gets a span with id deletecount, starting at 0, put into
				// its placeholder, and @GenericDelete is set to the same value as @Delete. Each
				// string is JavaScript-encoded so quotes cannot break the single-quoted literals.
				ScriptManager.RegisterStartupScript(Page, GetType(), "DeleteConfirmation", string.Format
							("var confirmationDialogKeys = new Object(); \r\nconfirmationDialogKeys['@Delete'] = '{0}';\r\nconfirmationDialogKeys['@GenericDelete'] = confirmationDialogKeys['@Delete'];\r\nconfirmationDialogKeys['@DeleteConfirm'] = '{1}';\r\nconfirmationDialogKeys['@PurgeConfirm'] = '{2}';\r\nconfirmationDialogKeys['@BlockConfirm'] = '{3}';\r\n",
							HttpUtility.JavaScriptStringEncode(string.Format(GlobalStrings.GenericDelete, "<span id=\"deletecount\">0</span>")), HttpUtility.JavaScriptStringEncode(GlobalStrings.DeleteConfirm), HttpUtility.JavaScriptStringEncode(GlobalStrings.PurgeConfirm), HttpUtility.JavaScriptStringEncode(GlobalStrings.BlockConfirm)), true);
			}
		}
	}
}
