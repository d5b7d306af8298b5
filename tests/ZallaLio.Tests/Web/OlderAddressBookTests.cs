using System;
using System.Text.RegularExpressions;
using System.Web;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The older address-book pages (the older menu's View Contacts and Add Contact) as the web host runs
	// them: the site served by WebHost's SiteHost over the service's remoting in this process, a user's
	// browser session posting the pages.
	[Collection("Servers")]
	public class OlderAddressBookTests : IDisposable
	{
		private const string User = "olga";
		private const string Field = "ctl00$MPH$";
		private static readonly int port = SiteBrowser.HostSite();
		private readonly ServerStore store;

		public OlderAddressBookTests(ServerStore store)
		{
			this.store = store;
			global::EvbeDex.ZallaLio.MailStore.User user;
			if (!store.Mailman.GetUser(ServerStore.Domain, User, out user))
				Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, "Secret-88y", User, SecurityFlags.BasicUser, false, 0, ""));
		}

		// The user goes again after each test: the store's free edition counts ten users.
		public void Dispose()
		{
			store.Mailman.DeleteUser(ServerStore.Domain, User);
		}

		private class Browser : SiteBrowser
		{
			public Browser() : base(port, User, "Secret-88y")
			{
			}

			// The list's row of the address: its cells' texts.
			public string Row(string email)
			{
				Match row = Regex.Match(Html, "<tr[^>]*>(?:(?!</tr>).)*>" + Regex.Escape(email) + "<(?:(?!</tr>).)*</tr>", RegexOptions.Singleline);
				return row.Success ? Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(row.Value, "<[^>]*>", " ")), "\\s+", " ").Trim() : null;
			}

			public string Guid(string email)
			{
				return Regex.Match(Html, ">" + Regex.Escape(email) + "<(?:(?!</tr>).)*deletecontactguid=([^\"]+)\"", RegexOptions.Singleline).Groups[1].Value;
			}
		}

		private const string Add = "Main/AddressBook/frmAddEditContact.aspx";
		private const string List = "Main/AddressBook/frmViewContacts.aspx";

		// A contact with no name is refused with the page's error; one added as a favorite is listed as one, is
		// edited (no longer a favorite), and is deleted after the confirmation.
		[Fact]
		public void ContactAddedEditedAndDeletedOnTheOlderPages()
		{
			Browser olga = new Browser();
			olga.Get(Add);
			olga.Post(Add, "ctl00$BPH$btnAdd", Field + "txtEmailAddress=nameless@other.test");
			Assert.Contains("Please fill out either the first or last name before continuing.", olga.Html);

			olga.Get(Add);
			olga.Post(Add, "ctl00$BPH$btnAdd", Field + "txtFirstName=Ann", Field + "txtLastName=Lee", Field + "txtEmailAddress=ann@other.test", Field + "chkFavorite=on", Field + "txtHomeCity=Oslo");
			Assert.Equal("True Ann Lee ann@other.test Edit Delete", olga.Row("ann@other.test"));
			string guid = olga.Guid("ann@other.test");

			string edit = Add + "?guid=" + guid;
			olga.Get(edit);
			Assert.Contains("value=\"Oslo\"", olga.Html);
			olga.Post(edit, "ctl00$BPH$btnSave", Field + "txtFirstName=Ann", Field + "txtLastName=Berg", Field + "txtEmailAddress=ann@other.test");
			Assert.Equal("False Ann Berg ann@other.test Edit Delete", olga.Row("ann@other.test"));

			string delete = List + "?deletecontactguid=" + guid;
			olga.Get(delete);
			Assert.Contains("Ann Berg", olga.Html);
			olga.Post(delete, "ctl00$MPH$ctl00");
			Assert.Null(olga.Row("ann@other.test"));
		}

		// A favorite is kept in the store's address book (its favorites group), so a new login lists it as
		// one; the list's name search finds it among the others.
		[Fact]
		public void FavoriteSurvivesANewLoginAndTheSearchFindsIt()
		{
			Browser olga = new Browser();
			olga.Get(Add);
			olga.Post(Add, "ctl00$BPH$btnAdd", Field + "txtFirstName=Fay", Field + "txtEmailAddress=fay@other.test", Field + "chkFavorite=on");
			olga.Get(Add);
			olga.Post(Add, "ctl00$BPH$btnAdd", Field + "txtFirstName=Gus", Field + "txtEmailAddress=gus@other.test");

			olga = new Browser();
			olga.Get(List);
			Assert.StartsWith("True Fay", olga.Row("fay@other.test"));
			Assert.StartsWith("False Gus", olga.Row("gus@other.test"));

			olga.Post(List, "ctl00$SPH$btnGo", "ctl00$SPH$lstSearchTypes=Name", "ctl00$SPH$txtSearch=fa*");
			Assert.NotNull(olga.Row("fay@other.test"));
			Assert.Null(olga.Row("gus@other.test"));
		}
	}
}
