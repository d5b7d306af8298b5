namespace RenbeRix
{
	using System;
	using System.Web;
	using System.Text;
	
	using RenbeRix.HelperClasses;
    /// <summary>
    /// Summary description for frmShowMenu.
    /// </summary>
    public class frmShowMenu : CustomPage
    {

		protected System.Web.UI.WebControls.Label lblResults;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string menuItem = Request.QueryString["MenuItem"];

			StringBuilder strbMenu = new StringBuilder();
			
			try
			{
				strbMenu.Append("<table border=0 cellspacing=0 cellpadding=0>");
				switch(menuItem.ToLower().Trim())
				{
					case "mailbox":
						VirtualMenuItem.BuildMenu(strbMenu, MENU_Functions.GetUserMailboxMenu());
						break;
					case "address book":	
						VirtualMenuItem.BuildMenu(strbMenu, MENU_Functions.GetUserAddressBookMenu());
						break;
					case "config":
						VirtualMenuItem.BuildMenu(strbMenu, MENU_Functions.GetUserConfigMenu());
						break;
					case "compose message":
						break;
					case "help":
						VirtualMenuItem.BuildMenu(strbMenu, MENU_Functions.GetUserHelpMenu());
						break;
					default:
						break;
				}
				
				strbMenu.Append("</table>");
				
				lblResults.Text = strbMenu.ToString();
			}
			catch
			{
				lblResults.Text = "<font color=Red><b>You must be logged in as a user to use this page.</b></font>";
			}
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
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
    }
}
#endregion
