/*
 * Lists domain aliases for the system admin, optionally filtered by the "search" query string that
 * the sidebar search box sends. Page_Load reads the term, and LoadData fetches all aliases, keeps
 * those whose name contains the term, and binds them to the grid with edit and delete links.
 */
using System;
using RenbeRix.HelperClasses;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.SystemAdmin.Reports
{
	public class frmDomainAliasReport : CustomPage
	{
		protected HoverGrid HoverGridResults;
		
		public frmDomainAliasReport()
		{
			SkinPart = "SystemAdmin";
		}

		private void AttachEvents()
		{
			
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			HoverGridResults.Columns[1].HeaderText = PageString("DomainAliasName");
			HoverGridResults.Columns[2].HeaderText = PageString("PointsTo");
			
			string search = Request.QueryString["search"];
			
			LoadData(search);
		}

		public void LoadData(string alias)
		{
			// A missing term becomes empty, which lists every alias; a present term is trimmed.
			if( alias != null )
				alias = alias.Trim();
			else
				alias = string.Empty;

			// Get the domains
			DomainAliasData[] aliases = RemoteWrapper.GetDomainAliases(Global.CurrentUser);

			// Build a table
			DataTable dt = new DataTable();
			dt.Columns.Add("img");
			dt.Columns.Add("editURL");
			dt.Columns.Add("deleteURL");
			dt.Columns.Add("name");
			dt.Columns.Add("domainname");
			
			DataRow dr;
			foreach (DomainAliasData da in aliases)
			{
				// Case-insensitive substring match on the alias name only. For example, "mail"
				// keeps an alias named "Mail2" but not one that merely points to a domain
				// containing "mail".
				if (alias.Length > 0 && da.Name.ToLower().IndexOf(alias.ToLower()) < 0)
					continue;

				dr = dt.NewRow();
				dr["img"] = SkinImages + "Misc/Alias.gif";
				dr["name"] = da.Name;
				dr["domainname"] = da.DomainName;
				// The edit link opens the owning domain under impersonation, on its aliases page.
				// The delete link passes the URL-encoded alias name as del.
				dr["editURL"] = string.Format("../frmDomains.aspx?ImpersonateDomain={0}&page=domainadmin/frmDomainAliases.aspx", System.Web.HttpUtility.UrlEncode(da.DomainName));
				dr["deleteURL"] = "frmDomainAliases.aspx?del=" + System.Web.HttpUtility.UrlEncode(da.Name);
				dt.Rows.Add(dr);
			}
			HoverGridResults.DataSource = dt;
			HoverGridResults.DataBind();
		}
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			AttachEvents();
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
