using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace ZallaLio.Tests.Web
{
	/// <summary>
	/// Jobs as a browser does them, posting every field as the page renders it (with no language file, the
	/// missing-text marker): the mobile login, Add To Outlook, an upload from the stored-files page and a
	/// rename of the file, a mobile attachment; and the web interface's own session after the service forgot it.
	/// </summary>
	[Collection("Servers")]
	public class PostsSessionFilesMobileTests : IDisposable
	{
		private const string User = "una";
		private const string Password = "Secret-88y";
		private static readonly int port = SiteBrowser.HostSite();
		private readonly ServerStore store;

		public PostsSessionFilesMobileTests(ServerStore store)
		{
			this.store = store;
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, Password, User, SecurityFlags.BasicUser, false, 0, ""));
		}

		// The free edition counts the store's users: the user goes again after each test.
		public void Dispose()
		{
			store.Mailman.DeleteUser(ServerStore.Domain, User);
		}

		// The value of the input named as the page renders it (a value holds no '<': it is encoded).
		private static string Rendered(SiteBrowser browser, string name)
		{
			return HttpUtility.HtmlDecode(Regex.Match(browser.Html, "<input(?=[^<]*name=\"" + Regex.Escape(name) + "\")[^<]*?value=\"([^\"]*)\"").Groups[1].Value);
		}

		// The login button posts its text as rendered, the missing-text marker.
		private static SiteBrowser MobileLogin()
		{
			SiteBrowser phone = new SiteBrowser(port);
			phone.Get("Mobile/Login.aspx");
			string button = Rendered(phone, "ctl00$MPH$btnLogin");
			Assert.StartsWith("<font color=red>", button);
			phone.Post("Mobile/Login.aspx", "", "ctl00$MPH$txtUserName=" + User + "@" + ServerStore.Domain, "ctl00$MPH$txtPassword=" + Password, "ctl00$MPH$btnLogin=" + button);
			return phone;
		}

		[Fact]
		public void MobileLoginPostsTheButtonsTextAsRendered()
		{
			Assert.Equal("/Mobile/Navigation.aspx?level=Root", MobileLogin().Url);
		}

		// The name typed replaces the list's name in the link; the description goes as rendered.
		[Fact]
		public void AddToOutlookLinkCarriesTheDisplayNameTyped()
		{
			SiteBrowser una = new SiteBrowser(port, User, Password);
			const string popup = "Main/frmPopupAddToOutlook.aspx?type=contacts&calname=&shareowner=" + User + "&name=";
			una.Get(popup);
			string description = Rendered(una, "ctl00$MPH$txtDescription_SettingText");
			una.Post(popup, "ctl00$BPH$btnOK", "ctl00$MPH$lstContacts_SettingDropDown=" + User + "|" + User, "ctl00$MPH$txtDescription_SettingText=" + description,
				"ctl00$MPH$txtStsDisplayName_SettingText=Una book");
			Assert.Contains("&list-name=Una%20book'", una.Html);
		}

		// After a service restart the web interface's session is unknown to the service: the background
		// job's call logs in again instead of failing.
		[Fact]
		public void InternalSessionLogsInAgainWhenTheServiceForgotIt()
		{
			FieldInfo kept = typeof(RemoteWrapper).GetField("bypassSession", BindingFlags.NonPublic | BindingFlags.Static);
			Assert.NotNull(RemoteWrapper.bypassStr);
			kept.SetValue(null, "forgotten-by-the-service");

			Assert.NotNull(RemoteWrapper.GetToastNotifications(new UserData { SessionStr = RemoteWrapper.bypassStr }));
			Assert.NotEqual("forgotten-by-the-service", RemoteWrapper.bypassStr);
		}

		// A file uploaded to the address the uploader of the storage's default page (no folder given) posts to, opened from the list and renamed
		// with public access and a password: the page opens again on the renamed file, which keeps both.
		[Fact]
		public void StoredFileUploadedFromThePageKeepsItsPasswordWhenRenamed()
		{
			SiteBrowser una = new SiteBrowser(port, User, Password);
			una.Get("Main/frmStoredFiles.aspx");
			Assert.Contains("onclick=\"UploadFiles(); return false;\"", una.Html);
			string uploader = HttpUtility.HtmlDecode(Regex.Match(una.Html, "url: '(UploadHandler\\.ashx\\?[^']*)'").Groups[1].Value);
			una.Upload("Main/" + uploader, "", "file", "figures.txt", "text/plain", "quarterly figures", "name=figures.txt");

			una.Get("Main/frmStoredFiles.aspx?path=%5C");
			string id = Regex.Match(una.Html, "\\$cb\" value=\"([^\"]*)\"").Groups[1].Value;
			string page = "Main/frmStoredFile.aspx?path=%5C&ID=" + id;
			una.Get(page);
			una.Post(page, "ctl00$BPH$btnSave", "ctl00$MPH$txtFileName_SettingText=renamed.txt", "ctl00$MPH$chkPublic_SettingCheck=on", "ctl00$MPH$txtPassword_SettingText=pw-1");

			Assert.DoesNotContain(id, una.Url);
			Assert.Equal("renamed.txt", Rendered(una, "ctl00$MPH$txtFileName_SettingText"));
			Assert.Equal("pw-1", Rendered(una, "ctl00$MPH$txtPassword_SettingText"));
			Assert.Contains("Public/downloadfile.aspx?f=", una.Html);
		}

		// The read-message page's attachment link downloads that part's bytes.
		[Fact]
		public void MobileAttachmentLinkDownloadsThePart()
		{
			byte[] data = Enumerable.Range(0, 256).Select(b => (byte)b).ToArray();
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(User + "@" + ServerStore.Domain, out mm));
			string text = "From: sender@remote.test\r\nTo: " + User + "@" + ServerStore.Domain + "\r\nSubject: Figures attached\r\nMIME-Version: 1.0\r\n"
				+ "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain\r\n\r\nSee the file.\r\n--b1\r\n"
				+ "Content-Type: application/octet-stream; name=\"data.bin\"\r\nContent-Disposition: attachment; filename=\"data.bin\"\r\n"
				+ "Content-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(data) + "\r\n--b1--\r\n";
			mm.AddMessage(ref text, "Inbox", false);

			SiteBrowser phone = MobileLogin();
			phone.Get("Mobile/Navigation.aspx?level=Messages&folderId=Inbox&name=Inbox");
			phone.Get(HttpUtility.HtmlDecode(Regex.Match(phone.Html, "href=\"/(Mobile/ViewMessage\\.aspx\\?[^\"]+)\"").Groups[1].Value));
			phone.Get(HttpUtility.HtmlDecode(Regex.Match(phone.Html, "href=\"/(Mobile/MobileAttachment\\.aspx\\?[^\"]+)\"").Groups[1].Value));

			Assert.Equal(data, Encoding.GetEncoding("iso-8859-1").GetBytes(phone.Html));
		}
	}
}
