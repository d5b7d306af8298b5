/*
 * Lists contacts in a sortable checkbox grid inside a popup and sends the checked addresses back
 * to the opening window. The type query value picks the source through the lazy ContactList
 * property: the user's address book, its contacts in one category, the domain's global list, or an
 * address book shared under a friendly name. GetAndBindData turns that list into a DataTable
 * through GetInfo and binds it sorted by SortString. On submit, or on a postback carrying
 * doit=true, btnSubmit_Click joins the checked rows' addresses and writes a script that passes
 * them to the opener.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using EvbeDex.Web;
using EvbeDex.Web.Controls;

using EvbeDex.ZallaLio;

using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Contacts;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
	/// <summary>
	/// Summary description for frmPopupContactsListInner.
	/// </summary>
	public class frmPopupContactsListInner : CustomPage
	{
		protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;
		protected System.Web.UI.WebControls.LinkButton btnSubmit;

        public frmPopupContactsListInner()
        {
            this.SkinPart = "Plain";
        }

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				SetLinks();
				GetAndBindData();
			}
			else
			{
				// Request[] searches the query string, form, cookies and server variables, so
				// doit=true in any of them triggers the submit without a button click. The grid is
				// not rebound on postback, so the submit reads the rows restored from view state.
				if (this.Request["doit"] == "true")
				{
					this.btnSubmit_Click(this, EventArgs.Empty);
				}
			}
		}

		private AddressBook contactList = null;
		private AddressBook ContactList
		{
			get
			{
				// Built once per page instance and then reused. A missing type, or a value such as
				// 7, falls back to the user's own address book.
				if (contactList == null)
				{
					string type = Request.QueryString["type"];

					if (type == null) { type = "0"; }
					switch (type.Trim().ToLower())
					{
						case "0":
							contactList = Global.GetUserAddressBook();
							break;

						case "1":
							// The category query value must be present: a null value throws at
							// Trim inside the helper.
							string category = Request.QueryString["category"];
							contactList = this.GetUserContactsMatchingCategory(category);
							break;

						case "2":
							contactList = this.GetGlobalContactList();
							break;

						case "3":
							string friendlyName = Request.QueryString["friendlyName"];
							contactList = this.GetSharedContactList(friendlyName);
							break;
                        default:
                            contactList = Global.GetUserAddressBook();
                            break;
					}
				}

				return contactList;
			}
		}

		private AddressBook GetUserContactsMatchingCategory(string category)
		{
			AddressBook ucl = Global.GetUserAddressBook();
			AddressBook cList = new AddressBook(Global.CurrentUser.userName);

			// Matching ignores case and surrounding spaces, so a category of ' Work' matches a
			// stored 'work '.
			string searchCategory = category.Trim().ToLower();

			ContactData[] contacts = ucl.GetContacts();
			foreach (ContactData contact in contacts)
			{
                // Contacts with an empty category list are skipped without a lookup.
                if (contact.categories.Length > 0)
                {
                    if (ContactMatchesCategory(contact, searchCategory))
                        cList.AddContact(contact);
                }
			}

			return cList;
		}

		private bool ContactMatchesCategory(ContactData contact, string category)
		{
			foreach (string cat in contact.categories)
			{
				if (cat.Trim().ToLower() == category)
					return true;
			}
			return false;
		}

		private AddressBook GetSharedContactList(string friendlyName)
		{
			AddressBook cList = null;
			try
			{
				// A missing friendlyName throws here and, like any failure in the remote call, is
				// swallowed; the finally block then substitutes the user's own address book.
				string searchFriendlyName = friendlyName.Trim().ToLower();
				ZallaLio.RemoteInterface.Sharing.ShareConnectorData[] shareList = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);

				foreach (ZallaLio.RemoteInterface.Sharing.ShareConnectorData share in shareList)
				{
					// The first address-book share whose friendly name matches, ignoring case and
					// whitespace, wins. The owner's book is loaded from the owner name at the
					// current user's domain.
					if (share.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook &&
						share.FriendlyName.Trim().ToLower() == searchFriendlyName)
					{
						string emailAddy = share.OwnerUsername + "@" + Global.CurrentUser.domain;
						cList = AddressBook.LoadUserAddressBook(emailAddy);
						break;
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (cList == null)
				{
					/* Probably ended up here by accident, just give the 
					 * user the default list */
					cList = Global.GetUserAddressBook();
				}
			}
			return cList;
		}

		private AddressBook GetGlobalContactList()
		{
			AddressBook gal = new AddressBook(Global.CurrentUser.userName);

			ZallaLio.RemoteInterface.DataClasses.GALCache localGAL = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);
			foreach (ZallaLio.RemoteInterface.DataClasses.GALUser user in localGAL.RawUserList)
			{
				// Entries flagged HideFromLdap are left out; only the display name and address are
				// copied into each new contact.
				if (!user.HideFromLdap)
				{
					ContactData contact = new ContactData();
					contact.DisplayAs = user.DisplayAs;
					contact.email = user.email;

					gal.AddContact(contact);
				}
			}

			return gal;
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
			this.HoverGridResults.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.HoverGridResults_SortCommand);
			this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		public void SetLinks()
		{
			btnSubmit.Text = ResourceManager.GetGlobalResourceString(GLOBAL_OK);
			// Raw HTML header: a checkbox whose client onclick calls SetChecked to toggle the row
			// checkboxes.
			this.HoverGridResults.Columns[0].HeaderText = "<input type=\"checkbox\" id=\"allbox\" name=\"allbox\" onclick=\"SetChecked(this.checked, allbox)\">";
			this.HoverGridResults.Columns[1].HeaderText = GlobalString("@DisplayName");
			this.HoverGridResults.Columns[2].HeaderText = GlobalString(GLOBAL_EmailAddress);
		}
		
		private void GetAndBindData()
		{
			DataTable dt = GetInfo();
			// Counted before sorting; the footer receives this count through the first placeholder
			// of the GLOBAL_RowCounter format string.
			int iCount = dt.Rows.Count;

			DataView dv = dt.DefaultView;
			// DataView resolves the lowercase sort names against the fullName and email columns
			// ignoring case.
			dv.Sort = SortString;

			this.HoverGridResults.DataSource = dv;

			this.HoverGridResults.Columns[1].FooterText = string.Format(ResourceManager.GetGlobalResourceString(GLOBAL_RowCounter), iCount);
			this.HoverGridResults.DataBind();
		}

		/// <summary>
		/// Get the information from the DB then build and return a data
		/// table that can be placed in the hover grid.
		/// </summary>
		/// <returns>A datatable that contains some user information</returns>
		private DataTable GetInfo()
		{
			ContactData[] contacts = this.ContactList.GetContacts();

			DataTable groupedResults = new DataTable("data");
			groupedResults.Columns.Add("fullName");
			groupedResults.Columns.Add("email");

			foreach (ContactData contact in contacts)
			{
                DataRow r = groupedResults.NewRow();
                r["fullName"] = contact.DisplayAs;
                r["email"] = contact.email;
                groupedResults.Rows.Add(r);
			}

			return groupedResults;
		}


		private void HoverGridResults_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			this.SortString = e.SortExpression;
			GetAndBindData();
		}

		#region Properties

		private void btnSubmit_Click(object sender, System.EventArgs e)
		{
			// The script calls the opener's UpdateContactPopupTarget with the joined list and then
			// closes the parent window hosting this frame.
			string strScript = @"<script language=javascript>top.opener.UpdateContactPopupTarget('{0}'); window.parent.close();</script>";

			StringBuilder to = new StringBuilder();

			bool blnAddressFound = false;
			foreach (DataGridItem dgi in HoverGridResults.Items)
			{
				// Controls[1] of the first cell is taken as the row's CheckBox, and the address
				// comes from the third cell's text. Two checked rows a@x and b@x give a@x; b@x.
				if (((CheckBox)dgi.Cells[0].Controls[1]).Checked)
				{
					blnAddressFound = true;
					if (to.Length > 0)
						to.Append("; ");
					to.AppendFormat("{0}", dgi.Cells[2].Text);
				}
			}

			if (blnAddressFound)
			{
				// JavaScriptStringEncode escapes the list for the single-quoted literal that
				// replaces {0}.
				this.Response.Write(strScript.Replace("{0}", HttpUtility.JavaScriptStringEncode(to.ToString())));
			}
			else
			{
				this.Response.Write(@"<script language=javascript>window.parent.close();</script>");
			}
		}

		/// <summary>
		/// This determines the sorting for the data grid.
		/// </summary>
		private string SortString
		{
			get
			{
				object o = ViewState["___sortstring"];
				if (o != null)
					return (string)o;
				else
					return "fullname";
			}
			set
			{
				// Stores the value in lowercase and adds desc on a repeat: with fullname stored,
				// setting FullName gives fullname desc, and setting FullName again gives fullname.
				if (this.SortString.ToLower() == value.ToLower())
					ViewState["___sortstring"] = value.ToLower() + " desc";
				else
					ViewState["___sortstring"] = value.ToLower();
			}
		}
		#endregion
	}
}
