using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio;
using OrmInterface=ZallaLio.Config;
using RenbeRix.HelperClasses;

namespace RenbeRix
{
	public class SidebarFrames : RenbeRix.HelperClasses.CustomPage
	{
		private void Page_Load(object sender, System.EventArgs e)
		{									
			if (Request.QueryString["disablehelp"] == "true") 
			{
				OrmInterface.GlobalMailSettingsData gp = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
				gp.sideBarHelpEnabled = false;
				RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin,gp);					
				Response.Redirect("default.aspx");
			}
			else if (Request.QueryString["enablehelp"] == "true") 
			{
				OrmInterface.GlobalMailSettingsData gp = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
				gp.sideBarHelpEnabled = true;
				RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin,gp);					
			}
		}

		protected override void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{

            this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
