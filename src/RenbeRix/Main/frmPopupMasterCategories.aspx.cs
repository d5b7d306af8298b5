/*
 * Lets the user edit their master category list as free text in a popup. On the first request
 * LoadUsersCategories fetches the list for the user's address and joins it with commas into the
 * text box. OK splits the text back into names, saves them through
 * RemoteWrapper.SetUsersCategories and emits a script calling okclick, while Cancel only closes
 * the window on the client.
 */
namespace RenbeRix.Main
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Web;
	using System.Text;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;


	using EvbeDex.Web;
	using EvbeDex.Web.Controls;

	using EvbeDex.ZallaLio;

	using EvbeDex.ZallaLio.Remoting;

	using RenbeRix.UserControls;
	using RenbeRix.HelperClasses;

	/// <summary>
	/// Summary description for frmPopupMasterCategories.
	/// </summary>
	public class frmPopupMasterCategories : CustomPage
	{
		protected RenbeRix.UserControls.SkinTextImageButton OKImageButton;
		
		protected RenbeRix.UserControls.SkinTextImageButton CancelTextImageButton;
		
		protected System.Web.UI.WebControls.Label lblCategories;
		
		protected System.Web.UI.WebControls.TextBox txtCategories;
		
		protected System.Web.UI.HtmlControls.HtmlTable Table1;
		
		protected System.Web.UI.HtmlControls.HtmlTable Table2;

		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		
		protected System.Web.UI.WebControls.Label lblScript;

		private void Page_Load(object sender, System.EventArgs e)
		{
			CancelTextImageButton.Attributes["onClick"]    = "javascript:window.parent.close(); return false;";		

			// Loading only on the first request keeps the user's edits in the box across the OK
			// postback.
			if (!IsPostBack)
				LoadUsersCategories();
		}

        public frmPopupMasterCategories()
        {
            this.SkinPart = "Plain";
        }


		private void LoadUsersCategories()
		{
            string[] categoryList = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

			StringBuilder sb = new StringBuilder();
			// Names are joined with ', '; an empty list leaves the box empty.
			for(int i = 0; i < categoryList.Length; i++)
			{
				if (i > 0) { sb.Append(", "); }
				sb.Append(categoryList[i]);
			}

			this.txtCategories.Text = sb.ToString();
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
			this.OKImageButton.Click += new System.EventHandler(this.OKImageButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void OKImageButton_Click(object sender, System.EventArgs e)
		{
            string[] categoryList = this.GetCategories();
            RemoteWrapper.SetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress, categoryList);

			// The label renders this text as markup, so the script runs when the response loads,
			// after the save has returned.
			lblScript.Text = @"<script language=""javascript"">
okclick();
</script>";
		}

		private string[] GetCategories()
		{
			// Newlines and commas both separate names; entries are trimmed and blanks dropped, so
			// 'Work, Home\r\n\r\nTravel,' gives Work, Home and Travel. Duplicates and letter case
			// are kept as typed, and an empty box saves an empty list.
			string list = this.txtCategories.Text.Replace("\r", "");
			ArrayList categoryList = new ArrayList();

			string[] strArr = list.Split(new char[]{'\n', ','});
			for (int i = 0; i < strArr.Length; i++)
			{
				strArr[i] = strArr[i].Trim();
				if (strArr[i].Length > 0)
					categoryList.Add(strArr[i]);
			}

			return (string[])categoryList.ToArray(typeof(string));
		}
	}
}
