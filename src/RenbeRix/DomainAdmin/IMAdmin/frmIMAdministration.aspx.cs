using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CYBERAKT.WebControls.Navigation;
using RenbeRix.HelperClasses;
using EvbeDex.ZalsaNix.Remoting;

namespace RenbeRix.DomainAdmin.IMAdmin
{
	public class frmIMAdministration : CustomPage
	{
		#region WebForm Control Definitions

		protected Label lblAltMenu;
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;

		#endregion

		#region PAGE LOADING
		private void Page_Load(object sender, EventArgs e)
		{
			MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			if(!IsPostBack)
			{
				Title = "Instant Messaging Administration";	
				TipText = "From this page, you can manage your Instant Messaging.";
				return;
			}
		}
		#endregion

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
		}
		#endregion


	}
}
