/*
 * Code-behind for a user control whose page load does nothing.
 */
using System;

namespace RenbeRix.Common.Controls
{
	public partial class DragDrop : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{
		}
	}
}
