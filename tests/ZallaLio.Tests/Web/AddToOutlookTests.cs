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
	/// <summary>
	/// The Add To Outlook popup as the web host runs it. The free edition hides the pages' Outlook buttons,
	/// so the user opens the popup by its URL; what it connects is read back as Outlook reads it, over the
	/// SharePoint list service.
	/// </summary>
	[Collection("Servers")]
	public class AddToOutlookTests : IDisposable
	{
		private const string User = "otto";
		private const string Password = "Secret-88y";
		private static readonly int port = HostSite();
		private readonly ServerStore store;

		private static int HostSite()
		{
			// The IM server replacement of the domain admin tests takes 17002 before the site's two-way remoting.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DomainAdminTests).TypeHandle);
			string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "003_RenbeRix", "src"));
			WebHost.SiteHost host = (WebHost.SiteHost)ApplicationHost.CreateApplicationHost(typeof(WebHost.SiteHost), "/", site);
			int free = ServerStore.FreePort();
			host.Start(free);
			return free;
		}

		public AddToOutlookTests(ServerStore store)
		{
			this.store = store;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, Password, User, SecurityFlags.BasicUser, false, 0, ""));
		}

		// The free edition counts the store's users: the user goes again after the test.
		public void Dispose()
		{
			store.Mailman.DeleteUser(ServerStore.Domain, User);
		}

		private readonly CookieContainer cookies = new CookieContainer();
		private string html;

		// Posts the page last read back to itself: its hidden fields, the event target and the fields given.
		private void Post(string page, string target, params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(html, "<input type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
				form[input.Groups[1].Value] = HttpUtility.HtmlDecode(input.Groups[2].Value);
			form["__EVENTTARGET"] = target;
			foreach (string field in fields)
				form[field.Substring(0, field.IndexOf('='))] = field.Substring(field.IndexOf('=') + 1);
			Send(page, "application/x-www-form-urlencoded", string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
		}

		private void Send(string page, string contentType = null, string body = null, string soapAction = null)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/" + page);
			request.CookieContainer = cookies;
			if (soapAction != null)
				request.Headers["SOAPAction"] = soapAction;
			if (body != null)
			{
				request.Method = "POST";
				request.ContentType = contentType;
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				using (Stream stream = request.GetRequestStream())
					stream.Write(bytes, 0, bytes.Length);
			}
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				html = reader.ReadToEnd();
		}

		// A contact saved, the popup connects the user's address book: OK stores the list (listed with its
		// description among the user's connections) and hands its stssync:// link on, and the list service gives
		// the contact under the link's guid.
		[Fact]
		public void AddressBookConnectedByThePopupIsServedToOutlook()
		{
			Send("login.aspx");
			Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=" + User + "@" + ServerStore.Domain, "ctl00$MPH$txtPassword=" + Password);
			Send("Main/frmContact.aspx?nc=true");
			Post("Main/frmContact.aspx?nc=true", "ctl00$BPH$btnSave", "ctl00$MPH$wucContactInfo$txtDisplayAs_SettingText=Olga Outlook",
				"ctl00$MPH$wucContactInfo$txtEmail_SettingText=olga@other.test");

			const string popup = "Main/frmPopupAddToOutlook.aspx?type=contacts&calname=&shareowner=" + User + "&name=";
			Send(popup);
			Assert.Contains("value=\"" + User + "|" + User + "\"", html);
			Post(popup, "ctl00$BPH$btnOK", "ctl00$MPH$lstContacts_SettingDropDown=" + User + "|" + User, "ctl00$MPH$txtDescription_SettingText=Otto book");
			Match link = Regex.Match(html, "stssync://sts/\\?ver=3\\.0&type=contacts&cmd=add-folder&[^']*guid=%7b([0-9a-f%D]+)%7d");
			Assert.True(link.Success, html);
			string guid = "{" + link.Groups[1].Value.Replace("%2D", "-") + "}";

			Send("Main/Calendar/_vti_bin/lists.asmx", "text/xml", "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<GetListItemChangesSinceToken xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><listName>" + guid + "</listName><changeToken />"
				+ "</GetListItemChangesSinceToken></soap:Body></soap:Envelope>", "\"http://schemas.microsoft.com/sharepoint/soap/GetListItemChangesSinceToken\"");
			Assert.Contains("ows_Email=\"olga@other.test\"", html);
			Send("Main/frmSyncMLList.aspx");
			Assert.Contains("Otto book", html);
		}
	}
}
