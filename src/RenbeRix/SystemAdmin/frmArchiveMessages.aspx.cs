/*
 * A placeholder page for message archiving and retention. It declares a title control and an
 * add-rule button, but its Page_Load is empty and no click handler is wired, so it only sets its
 * skin section and title.
 */
namespace RenbeRix.SystemAdmin
{
	using System;
	using System.Net.NetworkInformation;

	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.Common;
	using EvbeDex.Web.Controls;

	using RenbeRix.HelperClasses;
	
	/// <summary>
	/// Message archiving and retention
	/// </summary>
	public class frmArchiveMessages : CustomPage
	{
        protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected RenbeRix.UserControls.SkinTextImageButton AddArchiveRuleImageButton;

		#region Web Form Designer generated code
		//--------------------------------------------------------------
		public frmArchiveMessages()
		{
			// Tells the CustomPage base which skin section this page belongs to.
			SkinPart = "SystemAdmin";
		}
		//--------------------------------------------------------------
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		//--------------------------------------------------------------
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		//--------------------------------------------------------------
		private void InitializeComponent()
		{
			this.Title = "[$TITLE]";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
