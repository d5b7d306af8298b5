/*
 * Sets the control's header to the shared message text and, on first full page loads, registers a
 * startup script. The script defines a JavaScript confirmationDialogKeys object holding localized
 * delete, purge and block confirmation prompts.
 */
using System;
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
			// Async, callback and postback requests skip registration. @GenericDelete aliases
			// @Delete, whose text wraps a span with id deletecount that starts at 0.
			if (!Page.IsAsync && !Page.IsCallback && !Page.IsPostBack)
			{
				ScriptManager.RegisterStartupScript(Page, GetType(), "DeleteConfirmation", string.Format
							("var confirmationDialogKeys = new Object(); \r\nconfirmationDialogKeys['@Delete'] = '{0}';\r\nconfirmationDialogKeys['@GenericDelete'] = confirmationDialogKeys['@Delete'];\r\nconfirmationDialogKeys['@DeleteConfirm'] = '{1}';\r\nconfirmationDialogKeys['@PurgeConfirm'] = '{2}';\r\nconfirmationDialogKeys['@BlockConfirm'] = '{3}';\r\n",
							string.Format(GlobalStrings.GenericDelete, "<span id=\"deletecount\">0</span>"), GlobalStrings.DeleteConfirm, GlobalStrings.PurgeConfirm, GlobalStrings.BlockConfirm), true);
			}
		}
	}
}
