/*
 * Label-based control that renders two link tags pointing browsers at favicon.ico in the
 * application's virtual root, one as shortcut icon and one as icon. View state is disabled, the
 * output depends only on the application path, and the designer shows nothing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Web;
using EvbeDex.Web;
using System.Web.UI.HtmlControls;

namespace RenbeRix.UserControls
{
	public class FavIconDesigner : ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			return "";
		}
	}

	[DefaultProperty("Text")]
	[ToolboxData("<{0}:FavIcon runat=server />")]
	[Designer(typeof(FavIconDesigner))]
	public class FavIcon : Label
	{
		protected override void OnInit(EventArgs e)
		{
			this.EnableViewState = false;
			base.OnInit(e);
		}

		protected override void Render(HtmlTextWriter output)
		{
			string fullpath = WebPath.VirtualAppPath + "favicon.ico";
			output.Write(@"
<link rel=""shortcut icon"" href=""{0}"" type=""image/x-icon"" />
<link rel=""icon"" href=""{0}"" type=""image/ico"" />
", fullpath);
		}
	}
}
