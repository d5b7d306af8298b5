/*
 * Writes an inline separator image padded with non-breaking spaces. At run time Sep.gif comes from
 * the current theme's skin folder; in the designer it comes from a fixed skin path.
 */
using System.ComponentModel;
using System.Web.SessionState;
using System.Web.UI;
using EvbeDex.Web;

namespace RenbeRix.UserControls
{
	[DefaultProperty("Text")]
	[ToolboxData("<{0}:IconBarSeparator runat=server />")]
    public class IconBarSeparator : System.Web.UI.WebControls.WebControl
	{
        protected override void Render(System.Web.UI.HtmlTextWriter output)
		{
			if (Site != null && Site.DesignMode)
				output.Write(" &nbsp;<img src=\"/RenbeRix3/Skins/_default/Images/Icons/Sep.gif\" align=absMiddle>&nbsp; ");
			else
                output.Write(" &nbsp;<img src=\"" + WebPath.VirtualSkinPath + Page.Theme + "/" + "Images/Icons/Sep.gif\" align=absMiddle>&nbsp; ");
		}
	}
}
