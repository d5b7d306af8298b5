/*
 * Writes a "logged in as" box into Literal1 on every load: it finds the enclosing CustomPage,
 * chooses header rows from that page's SkinPart, and always ends with a log-out link row that also
 * closes the table markup the header opened.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using EvbeDex.Web;
using System.Text;
using RenbeRix.HelperClasses;

namespace RenbeRix.Skins._controls
{
	public class LoggedInAs : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Literal Literal1;
		private void Page_Load(object sender, System.EventArgs e)
		{
			FillControl();
		}

		/// <summary>
		/// Walks up Parent from this control and returns the first CustomPage ancestor, or null
		/// when the chain runs out.
		/// </summary>
		public CustomPage ParentPage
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

		/// <summary>
		/// Prefixes the ID with "Skins._controls.LoggedInAs_", so "LogOut" reads the global
		/// resource "Skins._controls.LoggedInAs_LogOut".
		/// </summary>
		protected string PageString(string ID)
		{ return ResourceManager.GetGlobalResourceString("Skins._controls.LoggedInAs_" + ID); }

		private void FillControl()
		{
			StringBuilder sb = new StringBuilder();

			CustomPage cp = ParentPage;
			// SkinPart is lowered first, so the match ignores case.
			if (cp.SkinPart.ToLower() == "standard")
			{
				string domainAdmin = "";
                if (Global.CurrentUser.securityFlags.IsDomainAdmin)
                    domainAdmin = string.Format("<tr><td class=lbitem colspan=2>{0}</td></tr>", PageString("DomainAdmin"));
				// The user name is HTML encoded before it goes into the markup.
				sb.AppendFormat(@"
				<table cellpadding=0 cellspacing=0 class=lbgroup>
					<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr>&nbsp;</th></tr>
					<tr><td class=lbgroup colspan=3>
						<table class=lbitem cellpadding=2 cellspacing=0 width=100%>
							<tr><td class=lbitem colspan=2><b>{1}</b></td></tr>", 
					PageString("LoggedInAs"), HttpUtility.HtmlEncode(Global.CurrentUser.UserName));
				// Built before the user-name row but appended after it, so the domain-admin line
				// sits under the name.
				sb.Append(domainAdmin);
			}
            else if (cp.SkinPart.ToLower() == "systemadmin")
            {
                sb.AppendFormat(@"
				<table cellpadding=0 cellspacing=0 class=lbgroup>
					<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr>&nbsp;</th></tr>
					<tr><td class=lbgroup colspan=3>
						<table class=lbitem cellpadding=2 cellspacing=0 width=100%>
							<tr><td class=lbitem colspan=2><b>{1}</b></td></tr>",
                    PageString("LoggedInAs"), PageString("SystemAdministrator"));
            }

            // Added for every skin part: the log-out row plus the closing tags for the inner
            // table, the outer cell and the outer table that either branch above opens.
            sb.AppendFormat(@"
			<tr><td class=lbitem colspan=2 align=right><a tabindex=""-1"" class=lbitem href=""{1}"">{0}</a></td></tr>
						</table>
					</td></tr>
				</table>", PageString("LogOut"), WebPath.VirtualAppPath + "Logout.aspx");
			Literal1.Text = sb.ToString();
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
		}
		#endregion
	}
}
