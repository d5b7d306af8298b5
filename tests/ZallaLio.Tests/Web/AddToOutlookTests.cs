using System;
using System.Text.RegularExpressions;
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
		private static readonly int port = SiteBrowser.HostSite();
		private readonly ServerStore store;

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

		// A contact saved, the popup connects the user's address book: OK stores the list (listed with its
		// description among the user's connections) and hands its stssync:// link on, and the list service gives
		// the contact under the link's guid.
		[Fact]
		public void AddressBookConnectedByThePopupIsServedToOutlook()
		{
			SiteBrowser otto = new SiteBrowser(port, User, Password);
			otto.Get("Main/frmContact.aspx?nc=true");
			otto.Post("Main/frmContact.aspx?nc=true", "ctl00$BPH$btnSave", "ctl00$MPH$wucContactInfo$txtDisplayAs_SettingText=Olga Outlook",
				"ctl00$MPH$wucContactInfo$txtEmail_SettingText=olga@other.test");

			const string popup = "Main/frmPopupAddToOutlook.aspx?type=contacts&calname=&shareowner=" + User + "&name=";
			otto.Get(popup);
			Assert.Contains("value=\"" + User + "|" + User + "\"", otto.Html);
			otto.Post(popup, "ctl00$BPH$btnOK", "ctl00$MPH$lstContacts_SettingDropDown=" + User + "|" + User, "ctl00$MPH$txtDescription_SettingText=Otto book");
			Match link = Regex.Match(otto.Html, "stssync://sts/\\?ver=3\\.0&type=contacts&cmd=add-folder&[^']*guid=%7b([0-9a-f%D]+)%7d");
			Assert.True(link.Success, otto.Html);
			string guid = "{" + link.Groups[1].Value.Replace("%2D", "-") + "}";

			otto.Send("Main/Calendar/_vti_bin/lists.asmx", "text/xml", "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<GetListItemChangesSinceToken xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><listName>" + guid + "</listName><changeToken />"
				+ "</GetListItemChangesSinceToken></soap:Body></soap:Envelope>", "\"http://schemas.microsoft.com/sharepoint/soap/GetListItemChangesSinceToken\"");
			Assert.Contains("ows_Email=\"olga@other.test\"", otto.Html);
			otto.Get("Main/frmSyncMLList.aspx");
			Assert.Contains("Otto book", otto.Html);
		}
	}
}
