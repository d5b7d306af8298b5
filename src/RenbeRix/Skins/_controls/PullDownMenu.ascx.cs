/*
 * Fills menus M1 and M2 from the enclosing CustomPage's SkinPart and frames them with a one-row
 * table written through three literals. Load sets the literals, then PreRender clears both menus
 * and rebuilds them with the admin or user builders.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using RenbeRix.HelperClasses;
using ComponentArt.Web.UI;
using EvbeDex.Web;

namespace RenbeRix.Skins._controls
{
	public class PullDownMenu : System.Web.UI.UserControl
	{
		protected ComponentArt.Web.UI.Menu M2;
		protected System.Web.UI.WebControls.Literal Lit1;
		protected System.Web.UI.WebControls.Literal Lit2;
		protected System.Web.UI.WebControls.Literal Lit3;
		protected ComponentArt.Web.UI.Menu M1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			EnableViewState = false;

				// Lit1 opens the table and its left cell, Lit2 closes that cell and opens a
				// right-aligned one, and Lit3 closes everything; they form valid markup only
				// together.
				Lit1.Text = "<table cellpadding=\"0\" cellspacing=\"0\" width=\"100%\" border=\"0\"><tr height=24><td nowrap>";
				Lit2.Text = "</td><td align=\"right\">";
				Lit3.Text = "</td></tr></table>";
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
			this.PreRender += new EventHandler(PullDownMenu_PreRender);
		}
		#endregion

		private CustomPage ParentPage
		{
			get
			{
				CustomPage page = null;
				Control c = this;
				while (!(c is CustomPage) && c != null)
				{
					c = c.Parent;
					if (c is CustomPage)
						page = (CustomPage)c;
				}
				return page;
			}
		}

		private void PullDownMenu_PreRender(object sender, EventArgs e)
		{
			CustomPage cp = ParentPage;
			// Clearing comes before the null check, so outside any CustomPage both menus render
			// empty.
			M1.Items.Clear();
			M2.Items.Clear();
			if (cp == null)
				return;

			// These are exact, case-sensitive matches; any other skin part leaves both menus
			// empty.
			if (cp.SkinPart == "SystemAdmin")
			{
				MENU_Functions.BuildAdminMenu(M1, cp);
				MENU_Functions.BuildAdminHelpMenu(M2, cp);
			}
			else if (cp.SkinPart == "Standard")
			{
				MENU_Functions.BuildUserMenu(M1, cp);
				MENU_Functions.BuildUserHelpMenu(M2, cp);
			}
		}

	}
}
