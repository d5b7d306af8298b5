using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Globalization;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;

namespace RenbeRix.Skins._controls
{
	/// <summary>
	///	Provides the functionality for the search bar
	/// </summary>
	public class SearchBar : System.Web.UI.UserControl
	{
		/// <summary>
		/// Gets the parent page
		/// </summary>
		public CustomPage ParentPage
		{
			get
			{
				CustomPage p = null;
				System.Web.UI.Control o = this;
				while (!(o is CustomPage) && o != null)
				{
					o = o.Parent;
					if (o is CustomPage) p = (CustomPage) o;
				}
				return p;
			}
		}

		protected System.Web.UI.WebControls.TextBox SearchText;
		protected System.Web.UI.WebControls.DropDownList FolderList1;
		protected System.Web.UI.WebControls.DropDownList FieldList2;
		protected System.Web.UI.WebControls.Label ControlsLabel;
		protected System.Web.UI.WebControls.LinkButton SearchGoButton;

		private void Page_Load(object sender, System.EventArgs e)
		{
			ShowControls();
		}

		/// <summary>
		/// Gets a PageString from the language file
		/// </summary>
		/// <param name="ID">The unique identifier</param>
		/// <returns>The language string for the user's selected language</returns>
		protected string PageString(string ID)
		{
			return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Skins._controls.SearchBar_" + ID);
		}

		/// <summary>
		/// Gets a GlobalString from the language file
		/// </summary>
		/// <param name="ID">The unique identifier</param>
		/// <returns>The language string for the user's selected language</returns>
		protected string GlobalString(string ID)
		{
			return EvbeDex.Common.ResourceManager.GetGlobalResourceString(ID);
		}

		/// <summary>
		/// Shows the admin only search bar
		/// </summary>
		public void ShowControls()
		{
			string ieWidth = "style=\"width: 100%\"";
			FreeTextBoxControls.Support.BrowserInfo browser = FreeTextBoxControls.Support.BrowserInfo.GetBrowserInfo(System.Web.HttpContext.Current);
			if (!browser.IsIE5plus || Request.UserAgent.ToLower(CultureInfo.InvariantCulture).IndexOf("opera") >= 0)
				ieWidth = "width=\"145\" style=\"width: 145px\"";

			// customize header
			StringBuilder HTMLout = new StringBuilder();
			// get main page object
			CustomPage p = ParentPage;
			StringBuilder controlsOut = new StringBuilder();

			// determine the skin part and set controls and header accordingly
			switch (p.SkinPart.ToLower())
			{
				case "standard":
					return;
				case "systemadmin":
					string sbString = "";
					if (Session["LastDomainSearchString"] != null) sbString = Server.HtmlEncode(Session["LastDomainSearchString"].ToString());

					// build HTML for search box
					HTMLout.AppendFormat(@"
	<table cellpadding=0 cellspacing=0 class=lbgroup>
		<tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{3}</th><th class=lbgroupr>&nbsp;</th></tr>
		<tr><td class=lbgroup colspan=3>
			<table class=lbitem cellpadding=2 cellspacing=0> 
				<tr>
					<td colspan=2 class=lbitem>
						<input {6} type=text class=sbsearchtext name=sbsearchtext232 id=sbsearchtext232 value=""{5}"">
						</td>
				</tr>
				<tr>
					<td class=lbitem>
						<select name=sbsearchfield232 class=sbsearchfield id=sbsearchfield232>
							<option selected=""selected"" value=""0"">{1}</option>
							<option value=""1"">{7}</option>
						</select>
					</td>
					<td class=lbitem align=right nowrap>
						<script language=javascript>
							function DoSidebarSearchAdmin()
							{{
								var type = document.getElementById(""sbsearchfield232"").value;
								var page = 'systemadmin/frmDomains.aspx';
								if(type == 1) page = 'systemadmin/reports/frmDomainAliasReport.aspx';
								
								window.location = '{0}' + page + '?search=' + document.getElementsByName(""sbsearchtext232"").item(0).value;
							}}
						</script>
						<a href=""javascript:DoSidebarSearchAdmin()"" class=datagridbuttonbarlink>
								<img align=absmiddle border=0 src=""{4}""> {2}</a>
						 </td>
				</tr>
			</table> 
		</td></tr>
	</table>", EvbeDex.Web.WebPath.VirtualAppPath, GlobalString("@Domain"), GlobalString("@Search"), GlobalString("@Search"), Global.SelectedSkinVPath + "Images/Icons/Search.gif", sbString, ieWidth, GlobalString("@DomainAlias"));
					controlsOut.Append("<script language=\"JavaScript\">");
					controlsOut.Append("function keyHandler(e){");
					controlsOut.Append("var pressedKey;");
					controlsOut.Append("if(document.all) e = window.event;");
					controlsOut.Append("if(document.layers) pressedKey = e.which;");
					controlsOut.Append("if(document.all) pressedKey = e.keyCode;");
					controlsOut.Append("if(e != null && e.srcElement != null && e.srcElement.name == 'sbsearchtext232' && pressedKey == 13) DoSidebarSearchAdmin();");
					controlsOut.Append("} document.onkeypress = keyHandler;");
					controlsOut.Append("</script>");

					this.ControlsLabel.Text = controlsOut.ToString() + HTMLout.ToString();
					break;
				default:
					break;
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
