using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// Compose's cloud file pickers as the web host runs them, over the cloud storage replacement at the site's
	// ConnectedServicesSignInUrl (127.0.0.1:17080).
	[Collection("Servers")]
	public class CloudFilePickersTests : IDisposable
	{
		private const string User = "cloudfiles";
		private const string Password = "Secret-88y";
		private static readonly int port = SiteBrowser.HostSite();
		private readonly ServerStore store;

		public CloudFilePickersTests(ServerStore store)
		{
			this.store = store;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, Password, User, SecurityFlags.BasicUser, false, 0, ""));
		}

		public void Dispose()
		{
			store.Mailman.DeleteUser(ServerStore.Domain, User);
		}

		// The user signs in to Dropbox on the connected services' add page; compose's link popup offers the account,
		// its picker lists the folder's file, and the shared link it hands back serves the file's bytes. With the
		// service stopped the picker shows that the account is not connected.
		[Fact]
		public void DropboxPickerListsTheFolderAndLinksAFile()
		{
			string folder = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string content = "numbers " + Guid.NewGuid().ToString("N");
			File.WriteAllText(Path.Combine(folder, "report.txt"), content);
			CloudStorage.Service service = new CloudStorage.Service(folder, "http://127.0.0.1:17080/");
			service.Start();
			SiteBrowser browser = new SiteBrowser(port, User, Password);
			string picker;
			try
			{
				browser.Get("Main/frmAddDropbox.aspx");
				browser.Post(browser.Url, "ctl00$BPH$btnSave", "ctl00$MPH$txtDisplayName_SettingText=Team files");
				Assert.Contains("ClosePopup", browser.Html);

				browser.Get("Main/frmPopupLinkFrom.aspx");
				picker = Regex.Match(browser.Html, "href='(frmPopupDropbox.aspx\\?id=[^']*)'").Groups[1].Value;
				Assert.NotEqual("", picker);
				browser.Get("Main/" + picker);
				string id = Regex.Match(browser.Html, "<li id=\"([^\"]*)\" class=\"htvNode\"><a [^>]*>report.txt<").Groups[1].Value;
				Assert.NotEqual("", id);

				browser.Post("Main/" + picker, "ctl00$BPH$OkButton", "ctl00$MPH$hiddenField2=" + id, "ctl00$MPH$hiddenField3=report.txt");
				string link = Regex.Match(browser.Html, "ReportFile\\('([^']*)','report.txt'\\)").Groups[1].Value;
				Assert.StartsWith("http://127.0.0.1:17080/", link);
				SiteBrowser other = new SiteBrowser(port);
				other.Get(link);
				Assert.Equal(content, other.Html);
			}
			finally
			{
				service.Stop();
				Directory.Delete(folder, true);
			}

			browser.Get("Main/" + picker);
			Assert.Contains("[@WarnDropboxNotConnected]", browser.Html);
			Assert.DoesNotContain("OkButton", browser.Html);
		}
	}
}
