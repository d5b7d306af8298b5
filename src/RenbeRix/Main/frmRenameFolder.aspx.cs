/*
 * Renames the mailbox folder named by the "folder" query value. Page_Load sends the user back to
 * the folder list when that value is missing, blank or the inbox. Otherwise it shows the old name
 * HTML-encoded and, on the first request, keeps the referring URL in ViewState for Cancel. OK
 * trims the new name, calls RemoteWrapper.RenameFolder and returns to the folder list on success,
 * or shows an error.
 */
namespace RenbeRix.Main
{
	using System;
	using EvbeDex.ZallaLio.Remoting;
	using RenbeRix.HelperClasses;
	using Utility = RenbeRix.HelperClasses.Misc.Utility;
	using CYBERAKT.WebControls.Navigation;
	using global::ZallaLio.RemoteInterface.DataClasses;

	/// <summary>
	/// Summary description for frmRenameFolder.
	/// </summary>
	public class frmRenameFolder : CustomPage
	{
		protected ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected EvbeDex.WebControls.ValidatedTextBox txtFolderName;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected System.Web.UI.WebControls.Label lblOldFolderName;
		
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			string foldername = Request.QueryString["folder"];
			
			// The inbox check ignores case and surrounding spaces.
			if(foldername == null || foldername.Trim().Length == 0 || foldername.Trim().ToLower() == "inbox")
				Response.Redirect("frmViewAllFolders.aspx");
			else
				lblOldFolderName.Text = System.Web.HttpUtility.HtmlEncode(foldername);
		
			// The menu is built on every request, postbacks included.
			RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			
			if(!IsPostBack)
			{
				// Characters typed here are rejected by the text box.
				txtFolderName.InvalidChars = new char[]{'/','\\',':','*','?','|'};
				try
				{
					// UrlReferrer is null when the browser sent no referrer, so ToString throws
					// and the catch falls back to the folder list.
					Referrer = Request.UrlReferrer.ToString();
				}
				catch
				{
					Referrer = "frmViewAllFolders.aspx";
				}
				Title = "Rename Folder";
				TipText = "On this page, you are changing a folder name within your mailbox. " +
					"Renaming this folder is a permanent operation. Be sure you do not have " +
					"any filtered messages set to deliver to the old folder name.";
			}
		}

		private string Referrer
		{
			get
			{
				// This reads the value stored on the first request and is what Cancel redirects
				// to.
				return ViewState["___Referrer"].ToString();
			}
			set
			{
				ViewState["___Referrer"] = value;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Wires up the designer events.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		protected System.Web.UI.WebControls.LinkButton btnOK;
		

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Stops when VerifyInput returns false.
			if(!VerifyInput())
				return;
			// The trimmed name is written back so the rename call and any error message use the
			// same text.
			txtFolderName.Text = txtFolderName.Text.Trim();
			if(txtFolderName.Text.Length == 0)
			{
				ErrorText = "Please enter the name of the folder before clicking [OK].";
				return;
			}
			bool renamed = false;
			try
			{
				// The folder is identified by the raw query value, not by the HTML-encoded label.
				RemoteWrapper.RenameFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, Request.QueryString["folder"], txtFolderName.Text);
				renamed = true;
			}
			catch(Exception ex)
			{
				// Any error message containing " already " is reported as a name clash. All other
				// failures get a generic message with the new name encoded.
				if(ex.Message.ToLower().IndexOf(" already ") != -1)
					ErrorText = "This folder already exists.  Please choose another folder name.";
				else
					ErrorText = "Failed to rename folder to '" + System.Web.HttpUtility.HtmlEncode(txtFolderName.Text) + "'.";
			}
			// The redirect sits outside the try. Response.Redirect ends the request by throwing,
			// and the catch above would otherwise report that as a failed rename.
			if(renamed)
				Response.Redirect("frmViewAllFolders.aspx");
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Response.Redirect(Referrer);
		}
	}
}
