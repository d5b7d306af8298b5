using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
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
		private static readonly int port = HostSite();
		private readonly ServerStore store;

		private static int HostSite()
		{
			// The IM server replacement that the domain admin tests start takes 17002 before the site's two-way remoting.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DomainAdminTests).TypeHandle);
			string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "003_RenbeRix", "src"));
			WebHost.SiteHost host = (WebHost.SiteHost)ApplicationHost.CreateApplicationHost(typeof(WebHost.SiteHost), "/", site);
			int free = ServerStore.FreePort();
			host.Start(free);
			return free;
		}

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

		private class Browser
		{
			private readonly CookieContainer cookies = new CookieContainer();
			public string Html;

			public Browser()
			{
				Get("login.aspx");
				Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=" + User + "@" + ServerStore.Domain, "ctl00$MPH$txtPassword=Secret-88y");
			}

			public void Get(string page)
			{
				Send(page, null);
			}

			// Posts the page last read back to itself: its hidden fields, the event target and the fields given.
			public void Post(string page, string target, params string[] fields)
			{
				Dictionary<string, string> form = new Dictionary<string, string>();
				foreach (Match input in Regex.Matches(Html, "<input type=\"hidden\"[^>]*>"))
					form[Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value] = HttpUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
				form["__EVENTTARGET"] = target;
				foreach (string field in fields)
					form[field.Substring(0, field.IndexOf('='))] = field.Substring(field.IndexOf('=') + 1);
				Send(page, Encoding.UTF8.GetBytes(string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)))));
			}

			private void Send(string page, byte[] body)
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/" + page);
				request.CookieContainer = cookies;
				if (body != null)
				{
					request.Method = "POST";
					request.ContentType = "application/x-www-form-urlencoded";
					using (Stream stream = request.GetRequestStream())
						stream.Write(body, 0, body.Length);
				}
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					Html = reader.ReadToEnd();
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
