/*
 * Form for creating a mail folder: it checks and trims the entered name, asks the remote service
 * to add it, and goes to the all-folders page, or shows an error text on failure. The page that
 * linked here is kept in view state so Cancel can return to it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using ASPnetMenu=CYBERAKT.WebControls.Navigation.ASPnetMenu;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix
{
	/// <summary>
	/// Summary description for frmAddFolder.
	/// </summary>
	public class frmAddFolder : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.Label lblAltMenu;

		private void Page_Load(object sender, System.EventArgs e)
		{
      MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);

			if(!IsPostBack)
			{
				// The validated text box is told to need at least one character and to reject the
				// listed path and wildcard characters.
				this.txtFolderName.MinTextLength = 1;
				this.txtFolderName.InvalidChars = new Char[]{'/','\\', ':', '*', '?', '|'};

        // With no referrer, UrlReferrer is null and ToString throws, so the catch falls back to
        // the folder list page; an empty referrer gets the same default below.
        try
        {
          Referrer = Request.UrlReferrer.ToString();
        }
        catch{
          Referrer = "frmViewAllFolders.aspx";
        }

        if(Referrer.Length == 0)
          Referrer = "frmViewAllFolders.aspx";

        Title = "Add Folder";
        TipText = "On this page, you are adding a new folder.  This folder can be used to hold specific messages and to help organize your mailbox.";
      }

		}
    /// <summary>
    /// Referrer
    /// </summary>
    private string Referrer
    {
      get
      {
        // Relies on Page_Load having stored a value on the first request.
        return ViewState["___Referrer"].ToString();
      }
      set
      {
        ViewState["___Referrer"] = value;
      }
    }
		override protected void OnInit(EventArgs e)
		{
      InitializeComponent();
      base.OnInit(e);
		}

		//--------------------------------------------------------------------------------------------
		//	Initialize Comp
		//--------------------------------------------------------------------------------------------
		private void InitializeComponent()
		{
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#region Button click events
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if(!VerifyInput())
				return;

			// A name such as three spaces trims to empty and is reported by the check below
			// instead of being sent to the server.
			txtFolderName.Text = txtFolderName.Text.Trim();

			if(txtFolderName.Text.Length == 0)
			{
				this.ErrorText = "Please enter the name of the folder you want to create before clicking 'OK'";
				return;
			}

			//Attempt to add folder
			try 
			{
				RemoteWrapper.AddFolder(Global.CurrentUser,Global.CurrentUser.EmailAddress,txtFolderName.Text);
				Response.Redirect("frmViewAllFolders.aspx");
			}
			catch(Exception ex) 
			{
				// The remote error is matched on its message text, case-insensitively, to tell a
				// duplicate name apart from other failures.
				if (ex.Message.ToLower().IndexOf(" already exists") > -1) 
            this.ErrorText = "This folder already exists.  Please choose another folder name.";
          else
            this.ErrorText = "Failed to add folder '" + txtFolderName.Text + "'.";
			}
		}
		
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
      // Cancel returns to the page stored on the first request, or to the folder list when none
      // was known.
      Response.Redirect(Referrer );
		}

		#endregion

		protected EvbeDex.WebControls.ValidatedTextBox txtFolderName;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.LinkButton btnOK;
	}
}
