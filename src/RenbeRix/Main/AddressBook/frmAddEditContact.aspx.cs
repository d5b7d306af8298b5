/*
 * Shows a form for adding one contact or editing an existing one, and writes the whole address
 * book back through RemoteWrapper.SetAddressBook. A non-empty guid query value selects edit mode:
 * Page_Load hides the Add button, and PopulateEdit copies the matching entry of the cached
 * Global.AddressBook array into the text boxes. Without that value the Save button is hidden
 * instead. On postback, btnSave_Click rebuilds the contact from the form and replaces the matching
 * entry, while btnAdd_Click appends a new one; both then redirect to frmViewContacts.aspx. Marking
 * a contact as a favorite requires an email address that passes the ValidatedTextBox check.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;

using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;


namespace RenbeRix.Main
{
	public class frmAddEditContact : CustomPage
	{
        #region Controls
        protected System.Web.UI.WebControls.CheckBox chkFavorite;
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.LinkButton btnAdd;
		protected System.Web.UI.WebControls.LinkButton btnSave;		
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.TextBox txtFirstName;
		protected System.Web.UI.WebControls.TextBox txtLastName;
		protected System.Web.UI.WebControls.TextBox txtJobTitle;
		protected System.Web.UI.WebControls.TextBox txtCompanyName;
        protected System.Web.UI.WebControls.TextBox txtBusinessPhone;
		protected System.Web.UI.WebControls.TextBox txtHomePhone;
		protected System.Web.UI.WebControls.TextBox txtMobilePhone;
		protected EvbeDex.WebControls.ValidatedTextBox txtEmailAddress;
        protected System.Web.UI.WebControls.TextBox txtIm;
		protected System.Web.UI.WebControls.TextBox txtWebPage;			
        protected System.Web.UI.WebControls.TextBox txtBirthDate;
        protected System.Web.UI.WebControls.TextBox txtHomeCountry;
        protected System.Web.UI.WebControls.TextBox txtHomeCity;
        protected System.Web.UI.WebControls.TextBox txtHomeStreet;
        protected System.Web.UI.WebControls.TextBox txtHomeZip;

        protected System.Web.UI.WebControls.TextBox txtBusinessCountry;
        protected System.Web.UI.WebControls.TextBox txtBusinessCity;
        protected System.Web.UI.WebControls.TextBox txtBusinessStreet;
        protected System.Web.UI.WebControls.TextBox txtBusinessZip;
        protected System.Web.UI.WebControls.Label label2;
        protected System.Web.UI.WebControls.Label Label4;
        protected System.Web.UI.WebControls.Label Label5;
        protected System.Web.UI.WebControls.Label Label14;
        protected System.Web.UI.WebControls.Label Label10;
        protected System.Web.UI.WebControls.Label lblAltMenu;
        #endregion
        
        protected System.Web.UI.WebControls.TextBox txtHomeState;
		protected System.Web.UI.WebControls.TextBox txtBusinessState;

		/// <summary>
		/// Set from the guid query value only during the first load; a private field is not kept
		/// across postbacks, so btnSave_Click reads the query string again.
		/// </summary>
		private string guid = string.Empty;

		private void Page_Load(object sender, System.EventArgs e)
		{
			//Build the Menu
			MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref this.lblAltMenu);

			if (!this.IsPostBack)
			{
				Title = "Edit Contact";
				TipText = "From this page you can add or edit contact information.  When you mark a contact as a Favorite, it will then display in the Address Book menu.";
                
				// The title is set before the mode check, so an edit request that also carries
				// hidecancel=true still shows the Add Contact title and no Cancel button.
				if (Request.QueryString["hidecancel"] == "true")
				{
					this.btnCancel.Visible = false;		
					Title = "Add Contact";
				}

				//default to editing the contact
				this.guid = Request.QueryString["guid"];
				// A missing or empty guid means add mode, where only Add stays visible; any other
				// value means edit mode, where only Save stays visible.
				if (guid == null || guid.Length == 0)
				{
					this.btnSave.Visible = false;
				}
				else
				{
					this.btnAdd.Visible = false;
					PopulateEdit(guid);
				}

				// Fills the shared cache from the user's address book only when nothing is cached
				// yet, so the favorite count below has contacts to look at.
				if(Global.AddressBook == null) Global.AddressBook = Global.GetUserAddressBook().GetContacts();

                //count the number of existing favorites
                int faves = 0;
                foreach (ContactData cur in Global.AddressBook)
				{
                    // A contact counts as a favorite when its rating is above zero, the same test
                    // PopulateEdit and frmViewContacts use.
                    if (cur.favoriteRating > 0) faves++;
                }
                
                //too many? Remove the favorites checkbox
                if (guid == null || guid.Length == 0)
                {
                    // The favorite checkbox is hidden only in add mode, and only when more than 10
                    // favorites exist: 11 favorites hides it, while exactly 10 keeps it.
                    if (faves > 10) this.chkFavorite.Visible = false;
                }
			}			
		}

		/// <summary>
		/// Scans the cached array for entries whose guid equals the argument and copies each field
		/// into its text box. Because the loop does not stop at the first match, the last matching
		/// entry wins; with no match the form stays blank.
		/// </summary>
		private void PopulateEdit(string guid)
		{
			ContactData[] contactData = Global.AddressBook;

			foreach (ContactData ContactInfo in contactData)
			{				
				if(ContactInfo.guid == guid)
				{	
					txtFirstName.Text = ContactInfo.FirstName;
					txtLastName.Text = ContactInfo.LastName;
					txtJobTitle.Text = ContactInfo.jobTitle;
					txtCompanyName.Text = ContactInfo.company;

					txtBusinessPhone.Text = ContactInfo.busPhone;
					txtHomePhone.Text = ContactInfo.homePhone;
					txtMobilePhone.Text = ContactInfo.mobilePhone;
					txtEmailAddress.Text = ContactInfo.email;
					txtIm.Text = ContactInfo.im;
					txtWebPage.Text = ContactInfo.webPage;

					txtBirthDate.Text = ContactInfo.birthDate;
					txtHomeCountry.Text = ContactInfo.homeCountry;
					txtHomeCity.Text = ContactInfo.homeCity;
					txtHomeStreet.Text= ContactInfo.homeStreet;
					txtHomeZip.Text = ContactInfo.homeZip;

					txtBusinessCountry.Text = ContactInfo.busCountry;
					txtBusinessCity.Text = ContactInfo.busCity;
					txtBusinessStreet.Text = ContactInfo.busStreet;
					txtBusinessZip.Text = ContactInfo.busZip;

					// The checkbox is only ever set to true here, so a rating of 0 or below leaves
					// it in its markup default state.
					if( ContactInfo.favoriteRating > 0)
						chkFavorite.Checked = true;

					txtHomeState.Text = ContactInfo.homeState;
					txtBusinessState.Text = ContactInfo.busState;



				}
			}

		}

		private void SelectHomeState_old()
		{
			ArrayList ListInfo = new ArrayList();

			ContactData[] contactData = Global.AddressBook;

			foreach (ContactData ContactInfo in contactData)
			{				
				if(ContactInfo.guid == guid)
				{		
					txtHomeState.Text = ContactInfo.homeState;
				}
			}
		}

		private void SelectWorkState_old()
		{
			ArrayList ListInfo = new ArrayList();

			ContactData[] contactData = Global.AddressBook;

			foreach (ContactData ContactInfo in contactData)
			{				
				if(ContactInfo.guid == guid)
				{		
					txtBusinessState.Text = ContactInfo.busState;
				}
			}
		}

		#region "Web Form Designer generated code"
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
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region events

		private void btnSave_Click(object sender, System.EventArgs e)
		{			
            // Returns before anything is built or saved; an unchecked favorite box lets any email
            // text through.
            if (this.chkFavorite.Checked && !this.txtEmailAddress.Validate())
            {
                this.ErrorText = "For a contact to be marked as a favorite, you must enter a valid email address.";
                return;
            }
			// Re-read from the query string because the guid field is empty on this postback.
			string guid = Request.QueryString["guid"];
			ArrayList AB = new ArrayList();

			// This is the same array object as Global.AddressBook, so replacing an element below
			// changes the cached array in place even before the remote save.
			ContactData[] contactData = Global.AddressBook;

			// The replacement is a fresh ContactData, so only the fields assigned below are set on
			// the entry that goes back into the array.
			ContactData oldAB = new ContactData();
			oldAB.guid = guid;
			oldAB.LastName = txtLastName.Text;
			oldAB.FirstName = txtFirstName.Text;
			oldAB.email = txtEmailAddress.Text;
			
			oldAB.birthDate = txtBirthDate.Text;
			oldAB.busState = txtBusinessState.Text;
			oldAB.busCity = txtBusinessCity.Text;
			oldAB.busCountry = txtBusinessCountry.Text;
			oldAB.busPhone = txtBusinessPhone.Text;
			oldAB.busStreet = txtBusinessStreet.Text;
			oldAB.busZip = txtBusinessZip.Text;
			oldAB.company = txtCompanyName.Text;
			oldAB.homeState = txtHomeState.Text;
			oldAB.homeCity = txtHomeCity.Text;
			oldAB.homeCountry = txtHomeCountry.Text;
			oldAB.homePhone = txtHomePhone.Text;
			oldAB.homeStreet = txtHomeStreet.Text;
			oldAB.homeZip = txtHomeZip.Text;
			oldAB.im = txtIm.Text;
			oldAB.jobTitle = txtJobTitle.Text;
			oldAB.mobilePhone = txtMobilePhone.Text;
			oldAB.webPage = txtWebPage.Text;
			
			// Checked stores a rating of 1; unchecked leaves favoriteRating unassigned on the new
			// object.
			if( chkFavorite.Checked )
				oldAB.favoriteRating = 1;

			//change the specified contact
			for (int i=0; i < contactData.Length; i++)
			{
				// Only the first entry with a matching guid is replaced; if none matches, the
				// array is saved unchanged.
				if(contactData[i].guid == guid)
				{
					contactData[i] = oldAB;
					break;
				}
			}
		
			//save the address book
			RemoteWrapper.SetAddressBook( Global.CurrentUser, Global.CurrentUser.userName + "@" + Global.CurrentUser.domain, contactData );

			// Set a new Address Global, so the changes will show up immeadiately
			Global.AddressBook = contactData;

			Response.Redirect("frmViewContacts.aspx");
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
            // Both names are trimmed first, so a first name of "  " and an empty last name are
            // rejected, while a last name alone is accepted.
            if (this.txtFirstName.Text.Trim().Length == 0 && this.txtLastName.Text.Trim().Length == 0)
            {
                this.ErrorText = "Please fill out either the first or last name before continuing.";
                return;
            }
            if (this.chkFavorite.Checked && !this.txtEmailAddress.Validate())
            {
                this.ErrorText = "For a contact to be marked as a favorite, you must enter a valid email address.";
                return;
            }
            ContactData[] contactData = Global.AddressBook;
			ArrayList AB = new ArrayList();
						
			
			contactData = Global.AddressBook;


			// Copies the cached contacts into a growable list so the new one can be appended; with
			// an empty array the loop simply adds nothing.
			if (contactData.Length >= 1)
			{
				foreach(ContactData ab in contactData)
				{
					AB.Add(ab);
				}
			}

			ContactData oldAB = new ContactData();
			// The new contact's index is the count before it is added; with 3 existing contacts it
			// gets index 3 and sits last in the saved array. No guid is assigned here.
			oldAB.index = AB.Count;

			oldAB.LastName = txtLastName.Text;
			oldAB.FirstName = txtFirstName.Text;
			oldAB.email = txtEmailAddress.Text;
			
			oldAB.birthDate = txtBirthDate.Text;
			oldAB.busState = txtBusinessState.Text;
			oldAB.busCity = txtBusinessCity.Text;
			oldAB.busCountry = txtBusinessCountry.Text;
			oldAB.busPhone = txtBusinessPhone.Text;
			oldAB.busStreet = txtBusinessStreet.Text;
			oldAB.busZip = txtBusinessZip.Text;
			oldAB.company = txtCompanyName.Text;
			oldAB.homeState = txtHomeState.Text;
			oldAB.homeCity = txtHomeCity.Text;
			oldAB.homeCountry = txtHomeCountry.Text;
			oldAB.homePhone = txtHomePhone.Text;
			oldAB.homeStreet = txtHomeStreet.Text;
			oldAB.homeZip = txtHomeZip.Text;
			oldAB.im = txtIm.Text;
			oldAB.jobTitle = txtJobTitle.Text;
			oldAB.mobilePhone = txtMobilePhone.Text;
			oldAB.webPage = txtWebPage.Text;
			
			if( chkFavorite.Checked )
				oldAB.favoriteRating = 1;

			AB.Add(oldAB);
			
			RemoteWrapper.SetAddressBook( Global.CurrentUser, Global.CurrentUser.userName + "@" + Global.CurrentUser.domain, (ContactData[])AB.ToArray( typeof(ContactData) ));

			Response.Redirect("frmViewContacts.aspx");
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
            // Leaves without saving anything; the form values are discarded.
            Response.Redirect("frmViewContacts.aspx");
		}
		#endregion

	}
}
