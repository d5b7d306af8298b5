using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.Messages;

namespace RenbeRix.Main.MailReadFiles
{
	/// <summary>
	/// Summary description for frmHeader.
	/// </summary>
	public class frmHeader : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			ShowMessage();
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void ShowMessage()
		{
			MessageData msg = (MessageData)Session["CurrentMessage"];
			this.Response.Write("<pre>" + HttpUtility.HtmlEncode(msg.header) + "</pre>");
		}
	}
}
