/*
 * On each page load, points the loading image at the current theme's loader.gif under the virtual
 * skin path.
 */
using System;
using EvbeDex.Web;

namespace RenbeRix.Common.Controls
{
	public partial class LoadingMessage : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			Image1.ImageUrl = WebPath.VirtualSkinPath + Page.Theme + "/images/misc/loader.gif";
		}
	}
}
