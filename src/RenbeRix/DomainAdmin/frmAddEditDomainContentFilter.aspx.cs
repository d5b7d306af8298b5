/*
 * Hosts a content rule editor control on a page for adding a domain-level content filter. The
 * dynamic menu is built on every request. On the first request only, the page points the control's
 * return URL at the domain content filtering list, switches the control into domain mode and sets
 * the title. Editing and saving the rule itself happen inside the control.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.Caching;

using RenbeRix.HelperClasses;

using EvbeDex.Common;

using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Utilities;

using EvbeDex.LicensingEx;

using System.Net.Mail;

using System.Web.UI.WebControls.WebParts;

#endregion

namespace RenbeRix.DomainAdmin
{
	public class frmAddEditDomainContentFilter : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.Label lblAltMenu;
        protected RenbeRix.UserControls.ContentRuleBox crbMain;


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
            this.Load += new EventHandler(Page_Load);
        }

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			HelperClasses.MENU_Functions.BuildDynamicMenu(this.WinXpMenu, this, ref lblAltMenu);

			if(!IsPostBack)
			{
                // Built from the virtual application path, so the link back to the filter list
                // does not depend on the folder this page sits in.
                crbMain.ReturnURL = Utility.WebSiteConstants.VirtualAppPath + "DomainAdmin/frmDomainContentFiltering.aspx";
                crbMain.DomainMode = true;

                this.Title = "Add Content Filter";
			}					
		}

        protected String Mode
        {
            get { return (String)this.ViewState["___AddMode"]; }
            set { this.ViewState["___AddMode"] = value; }
        }
	
	}
}
