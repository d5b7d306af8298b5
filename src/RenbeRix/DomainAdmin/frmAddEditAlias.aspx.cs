/*
 * Adds or edits a mail alias for the current user's domain: a name plus target addresses entered
 * one per line. On first load, mode=edit in the query string fills the form from the remote alias
 * and makes the name read-only, and btnOK_Click later uses that read-only flag to choose update
 * over add. Saving forces the alias onto the current domain and checks every target. The save is
 * refused if any target is invalid, if none remain, or if a target equals the alias itself.
 * Cancel, Back and a successful save all return to frmAliasAdministration.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using RenbeRix.HelperClasses;
using EvbeDex.WebControls;
using EvbeDex.ZallaLio.Remoting;
using System.Collections;
using EvbeDex.ZallaLio.Utilities;
using System.Text;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;

namespace RenbeRix.DomainAdmin
{
	public class frmAddEditAlias : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu; 
		protected System.Web.UI.WebControls.LinkButton btnOK;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.TextBox txtEmails;
		protected System.Web.UI.WebControls.Panel pnlMain;
		protected System.Web.UI.WebControls.LinkButton btnBack;
		protected System.Web.UI.WebControls.Label lblAltMenu;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		protected EvbeDex.WebControls.ValidatedTextBox txtName;
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			// Cleared on every request so a message from an earlier request is not shown again.
			ErrorText = "";

			if (!IsPostBack)
			{
				txtName.InvalidChars = new char[]{' '};

				string mode = "Add";
				// Any mode other than "edit" (case-insensitive) falls through to adding a new
				// alias.
				if (Request.QueryString["mode"] != null)
				{
					mode = Request.QueryString["mode"];
				}

				Title = "Alias Settings";
				TipText = "From this page you can enter the alias name (email address) that will receive the message and the list of email addresses associated with the alias.  Once a message is received to this alias, it will be sent to the list provided.";

				if (mode.ToLower() == "edit")
				{
					// Query string lookups ignore case, so "Alias" here and "alias" below read the
					// same value.
					txtName.Text = Request.QueryString["Alias"];
					txtName.ReadOnly = true;
					StringBuilder sb = new StringBuilder();
					AliasData data = RemoteWrapper.GetAlias(Global.CurrentUser, Global.CurrentUser.domain, Request.QueryString["alias"]);
					// An unknown alias leaves the form disabled with OK hidden, so nothing can be
					// saved from it.
					if (data == AliasData.Empty)
					{
						ErrorText = "Unknown Alias: " + HttpUtility.HtmlEncode(Request.QueryString["alias"]);
						txtName.Text = "";
						txtName.Enabled = false;
						txtEmails.Enabled = false;
						btnOK.Visible = false;
						return;
					}

					foreach (string email in data.aliasTargetList)
					{
						// Targets are joined with CRLF and the trailing break is trimmed;
						// btnOK_Click splits on '\n' and trims, which strips the '\r'.
						sb.Append(email + "\r\n");
					}

					txtEmails.Text = sb.ToString().Trim();
				}
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("frmAliasAdministration.aspx");
		}

		private void ShowSuccess()
		{
			Response.Redirect("frmAliasAdministration.aspx");
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("frmAliasAdministration.aspx");
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				txtName.Text = txtName.Text.Split('@')[0];
				string fullAliasAddress = txtName.Text + "@" + Global.CurrentUser.domain;
				if (!Parser.VerifyEmail(fullAliasAddress))
				{
					ErrorText = "Invalid Alias Name";
					return;
				}

				try
				{
					ArrayList validAddresses = new ArrayList(), invalidAddresses = new ArrayList();

					foreach (string s in txtEmails.Text.Split('\n'))
					{
						// Each line is trimmed, and blank lines are skipped rather than counted as
						// invalid.
						string email = s.Trim();
						if (email.Length > 0)
						{
							// The self-reference check ignores case, so "Sales@…" matches an alias
							// named "sales".
							if (string.Compare(email, fullAliasAddress, true) == 0)
							{
								ErrorText = "Aliases cannot include themselves.";
								return;
							}
							if (Parser.VerifyEmail(email))
							{
								validAddresses.Add(email);
							}
							else
							{
								invalidAddresses.Add(email);
							}
						}
					}

					// Nothing is saved unless every non-blank line is a valid address.
					if (invalidAddresses.Count == 0)
					{
						if (validAddresses.Count > 0)
						{
							if (txtName.ReadOnly)
							{
								RemoteWrapper.UpdateAlias(Global.CurrentUser, Global.CurrentUser.domain, new AliasData(txtName.Text, (string[])validAddresses.ToArray(typeof(string)), false));
							}
							else
							{
								RemoteWrapper.AddAlias(Global.CurrentUser, Global.CurrentUser.domain, new AliasData(txtName.Text, (string[])validAddresses.ToArray(typeof(string)), false));
							}

							ShowSuccess();
						}
						else
						{
							ErrorText = "You must have at least one address in the list to save.";
						}
					}
					else
					{
						StringBuilder sb = new StringBuilder();
						sb.Append("The following email address are invalid:<br>");
						foreach (object o in invalidAddresses)
						{
							// Each bad entry is HTML-encoded because the message is built as
							// markup with <br> breaks.
							sb.Append(HttpUtility.HtmlEncode(o.ToString()) + "<br>");
						}
						ErrorText = sb.ToString();
					}
				}
				catch (Exception err)
				{
					// A duplicate alias is recognised only by the text "address is taken" in the
					// exception message; any other failure is logged and reported generically.
					if (err.Message.ToString().ToLower().IndexOf("address is taken") > -1)
						ErrorText = "The address of the alias you are trying to add is already taken.";
					else
					{
						Utility.LogError(err, "Failed to save an alias");
						ErrorText = "Failed to save.";
					}
				}
			}
			catch (DomainLimitExceededException)
			{
				ErrorText = "You have reached the maximum number of aliases allocated to your domain.  Please contact your system administrator.";
			}
		}
	}
}
