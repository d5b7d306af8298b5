using System;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Contacts;
using EvbeDex.HyperControls;

namespace RenbeRix.Main
{
    public class frmContactLinkGen : CustomPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
			Response.Redirect(GetRedirectLink());
        }

		/// <summary>
		/// Gets the url to redirect to
		/// </summary>
		/// <returns></returns>
		private string GetRedirectLink()
		{
			string displ = Request.QueryString["displ"] ?? "";
			
			if (Request.QueryString["email"] == null)
				return string.Format("{0}Main/frmContact.aspx?inpopup=true", EvbeDex.Web.WebPath.VirtualAppPath);

			string email = Request.QueryString["email"];

			string guid = HelperClasses.Contacts.AddressBook.LoadUserAddressBook(Global.CurrentUser.EmailAddress).GetUIDFromEmail(email);
			
			// The values are encoded for the query; the address's "@" is kept as it is.
			if (string.IsNullOrEmpty(guid))
				return string.Format("{1}Main/frmContact.aspx?email={0}&displ={2}&nc=true&inpopup=true", Server.UrlEncode(email).Replace("%40", "@"), EvbeDex.Web.WebPath.VirtualAppPath, Server.UrlEncode(displ));

			return string.Format("{1}Main/frmContact.aspx?guid={0}&inpopup=true", guid, EvbeDex.Web.WebPath.VirtualAppPath);
		}
	}
}
