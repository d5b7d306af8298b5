using System;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using Keyoti.RapidSpell;
using ASPnetMenu=CYBERAKT.WebControls.Navigation.ASPnetMenu;
using RenbeRix.UserControls;

namespace RenbeRix.Main.MailReadFiles
{
	/// <summary>
	/// Summary description for frmAddEditContentFilteringRule.
	/// </summary>
	public class frmAddEditContentFilteringRule : CustomPage
	{
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected ASPnetMenu WinXpMenu;
		protected ContentRuleBox crbMain;
  
		//--------------------------------------------------------------------------------------------
		//	Page Load:

		// This is the page load routine which is called when the class is called.
		//--------------------------------------------------------------------------------------------
		private void Page_Load(object sender, System.EventArgs e)
		{
      MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			if(!IsPostBack)
			{
        crbMain.ReturnURL = Utility.WebSiteConstants.VirtualAppPath + "Main/frmMyContentFiltering.aspx";
				this.Title = "Add Content Filter";
			}
		}
    
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}


		private void InitializeComponent()
		{    
      this.Load += new System.EventHandler(this.Page_Load);

		}
    /// <summary>
    /// Mode
    /// </summary>
    protected string Mode
    {
      get
      {
        return (string)ViewState["___AddMode"];
      }
      set
      {
        ViewState["___AddMode"] = value;
      }
    }

   
	}
}
