/*
 * Lets a domain administrator list, add and delete aliases of the signed-in user's domain through
 * RemoteWrapper calls. After each add or delete that does not throw, the list box is refilled from
 * the server, so it shows stored data rather than local edits. Adding first validates the input
 * and lifts domain limits for system administrators. It then turns server failures into user
 * messages by matching the exception text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.WebControls;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;

namespace RenbeRix.DomainAdmin
{
	public class frmDomainAliasAdministration : CustomPage
	{
		#region Controls

		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.ListBox lbDomainAliases;
		protected ValidatedTextBox txtAddDomainAlias;
		protected System.Web.UI.WebControls.LinkButton btnDelete;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected System.Web.UI.WebControls.LinkButton btnAdd;

		#endregion

		#region Event Handling

		protected override void OnInit(System.EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
            MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);

			// Title, tip text and the alias list are set only on the first request; after that,
			// the list is refreshed explicitly after each change.
			if (!IsPostBack)
			{
				Title = "Domain Alias Administration";
				TipText = "From this page, you can add additional Domain Aliases.  All email addresses for your original domain will be " +
					"similar to “test@domain.com”.  If you add a domain alias of “a-new-domain.com” then not only will “test@domain.com” " +
					"be valid, but the same mailbox will also work with the “test@a-new-domain.com”.  If one email went to both " +
					"domains/emails then the “test” mailbox would get two copies of the emails.  A user cannot log into the Web Interface " +
					"under a domain alias, just the original domain.";

				txtAddDomainAlias.RequiredChars = new char[] {'.'};

				PopulateAliases();
			}
		}

		#endregion

		#region Methods

		private void PopulateAliases()
		{
            // Aliases are fetched for Global.CurrentUser.domain on every call, so the list always
            // belongs to the signed-in user's domain.
            DomainAliasData[] aliases = RemoteWrapper.GetDomainAliases(Global.CurrentUser, Global.CurrentUser.domain);

			lbDomainAliases.Items.Clear();
            // Each item is added by name only, so its text and value are both the alias name, and
            // btnDelete_Click passes that value to the server.
            foreach (DomainAliasData dad in aliases)
				lbDomainAliases.Items.Add(dad.Name);
		}

		#endregion

		#region Event Handling 2

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			if (!VerifyInput())
				return;
	
			try
			{
				if (Global.CurrentAdmin != null && Global.CurrentAdmin.securityFlags.IsSystemAdmin)	// If admin, don't restrict limits.
                    RemoteWrapper.AddDomainAlias(Global.CurrentUser, txtAddDomainAlias.Text, Global.CurrentUser.domain, false);
				else
                    RemoteWrapper.AddDomainAlias(Global.CurrentUser, txtAddDomainAlias.Text, Global.CurrentUser.domain);
				// The box is cleared and the list reloaded only when the add call returned without
				// throwing, so a failed alias stays in the box for correction.
				txtAddDomainAlias.Text = string.Empty;
				PopulateAliases();
			}
            catch (DomainLimitExceededException)
            {
                ErrorText = "The limits for this domain have been exceeded.";
            }
			catch (Exception ex)
			{
				// Messages are lowercased before the substring checks, so the matching ignores
				// case. Only a message that matches neither check is logged, together with the
				// alias text and domain.
				if (ex.Message.ToLower().IndexOf(" already ") > -1)
					ErrorText = "That domain name is already taken.";    
				else if (ex.Message.ToLower().IndexOf("mx record") > -1)
					ErrorText = "The MX record for the domain alias you attempted to create does not point to this machine.  You will need to update the MX record in DNS before you can create this domain alias.";
				else
				{
					ErrorText = "Failed to add domain alias";
                    Utility.LogError(ex, "Failed to add domain alias (" + txtAddDomainAlias.Text + ") for the domain " + Global.CurrentUser.domain);
				}
			}
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// With no alias selected, nothing happens and no message is shown.
			if (lbDomainAliases.SelectedItem != null)
			{
                RemoteWrapper.DeleteDomainAlias(Global.CurrentUser, lbDomainAliases.SelectedValue);
				PopulateAliases();
			}
		}
		

		#endregion
	}
}
