/*
 * Writes an img tag for ImageFile with middle alignment and no border. The path is under the
 * current theme's Images folder, or under a fixed skin path in the designer.
 */
namespace RenbeRix.UserControls
{
	using System.ComponentModel;
	using System.Web.SessionState;
	using System.Web.UI;
	using EvbeDex.Web;

	[ToolboxData("<{0}:SkinImage runat=server ImageFile=\"\" />")]
	[DefaultProperty("ImageFile")]
	public class SkinImage : System.Web.UI.WebControls.WebControl
	{
		/// <summary>
		/// Backing field for ImageFile. Unlike the other controls here it is not kept in view
		/// state, so a value set in code is not kept across postbacks.
		/// </summary>
		private string text;

		[Bindable(true), Category("Appearance"), DefaultValue("")]
		public string ImageFile
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		protected override void Render(System.Web.UI.HtmlTextWriter output)
		{
			if (Site != null && Site.DesignMode)
				output.Write("<img src=\"/RenbeRix2/Skins/_default/Images/" + ImageFile + "\" align=absMiddle border=0>");
			else
				output.Write("<img src=\"" + EvbeDex.Web.WebPath.VirtualSkinPath + Page.Theme + "/" + "Images/" + ImageFile + "\" align=absMiddle border=0>");
		}
	}
}
