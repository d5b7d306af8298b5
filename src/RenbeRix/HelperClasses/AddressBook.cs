using System;
using System.Collections;

using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Helper methods for the current user's address book.
	/// </summary>
	public class AddressBook
	{
		/// <summary>
		/// Public method that fetches the current user's address book
		/// into a local array of contacts
		/// </summary>
		public static void PopulateGlobalAddress()
		{
			
			// The list is rebuilt into a new array held only in a local, so nothing outside this
			// method sees the result.
			ArrayList a_ContactList = new ArrayList();
			ContactData[] AddressBook;

			// The address book is requested for the user's own address, built as userName@domain.
			AddressBook = RemoteWrapper.GetAddressBook(Global.CurrentUser,Global.CurrentUser.userName+"@"+Global.CurrentUser.domain);
			foreach (ContactData Contact in AddressBook)
				a_ContactList.Add(Contact);

			AddressBook=new ContactData[a_ContactList.Count];
			a_ContactList.CopyTo(0,AddressBook,0,a_ContactList.Count);

		}


	}
}
