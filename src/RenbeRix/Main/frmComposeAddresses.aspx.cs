namespace RenbeRix.Main
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Imaging;
  using System.Resources;
	using System.Web;
	using System.Web.Security;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Frame page that loads the inner address page with the current query string.
	/// </summary>
	public class frmComposeAddresses : System.Web.UI.Page
	{
    #region Page_Load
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

    protected string TopUrl = string.Empty;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
        TopUrl = "frmComposeAddressesInner.aspx?" + Request.QueryString.ToString();
			}
		}
		#endregion
	}
}
