/*
 * Sets the page's skin area to SystemAdmin and its title to a token at initialization; its Load
 * handler is wired but has an empty body.
 */
namespace RenbeRix.SystemAdmin
{
	using System;
	using RenbeRix.HelperClasses;
	using EvbeDex.Web.Controls;
	using EvbeDex.ZallaLio.Remoting;

	public class frmDomainLdapGroups : CustomPage
	{
		protected System.Web.UI.WebControls.Label lblGroupTitle;
		protected GlobalizedLabel GlobalizedLabel3;
		public frmDomainLdapGroups()
		{
			SkinPart = "SystemAdmin";
		}
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		private void InitializeComponent()
		{
			this.Title = "[$TITLE]";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
