using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The webmail screens as the web host runs them: the site folder served by WebHost's SiteHost
	// in its own application domain, over the service's remoting hosted in this process, and a
	// user's browser session (cookies, the pages' hidden fields, post-backs).
	[Collection("Servers")]
	public class WebmailTests
	{
		private static readonly int port = HostSite();
		private readonly ServerStore store;

		// The service's remoting of the remote mail tests first, then the site.
		private static int HostSite()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
			return SiteBrowser.HostSite();
		}

		public WebmailTests(ServerStore store)
		{
			this.store = store;
			MailboxManager mm;
			foreach (string user in new[] { "wendy", "xavier" })
				if (!store.Mailman.GetMailboxManager(user + "@" + ServerStore.Domain, out mm))
					store.Mailman.AddUser(ServerStore.Domain, user, "Secret-88y", user, SecurityFlags.BasicUser, false, 0, "");
		}

		private string AddInboxMessage(string user, string subject, string attachmentName, string attachmentText)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(user + "@" + ServerStore.Domain, out mm));
			string text = "From: wendy@" + ServerStore.Domain + "\r\nTo: " + user + "@" + ServerStore.Domain + "\r\nSubject: " + subject
				+ "\r\nMessage-ID: <" + Guid.NewGuid().ToString("N") + "@" + ServerStore.Domain + ">\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b\"\r\n\r\n"
				+ "--b\r\nContent-Type: text/plain\r\n\r\nSee the file.\r\n--b\r\nContent-Type: text/plain; name=\"" + attachmentName + "\"\r\nContent-Disposition: attachment; filename=\"" + attachmentName
				+ "\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(Encoding.ASCII.GetBytes(attachmentText)) + "\r\n--b--\r\n";
			mm.AddMessage(ref text, "Inbox", false);
			return text;
		}

		private static uint[] Uids(string user, string folder)
		{
			MailboxManager mm;
			Mailman.Get().GetMailboxManager(user + "@" + ServerStore.Domain, out mm);
			Mailbox mailbox = mm.GetMailbox(folder);
			return mailbox == null ? new uint[0] : mailbox.MessageArr.Cast<MailMessage>().Where(m => !m.Flags.isDeleted).Select(m => m.Uid).ToArray();
		}

		// The message list of a folder shows each message's subject, with its attachment's name.
		[Fact]
		public void InboxListShowsMessagesWithTheirAttachment()
		{
			string subject = "List " + Guid.NewGuid().ToString("N");
			AddInboxMessage("xavier", subject, "plan.txt", "the plan");
			SiteBrowser xavier = new SiteBrowser(port, "xavier", "Secret-88y");

			xavier.Get("Main/frmMessages.aspx?folder=Inbox");

			Assert.Contains(">" + subject + "<", xavier.Html);
			Assert.Contains("title=\"plan.txt\"", xavier.Html);
		}

		// Reading a message shows its subject and a link to its attachment, which downloads the file.
		[Fact]
		public void ReadMessageDownloadsItsAttachment()
		{
			string subject = "Read " + Guid.NewGuid().ToString("N");
			AddInboxMessage("xavier", subject, "notes.txt", "quarterly numbers");
			uint uid = Uids("xavier", "Inbox").Max();
			SiteBrowser xavier = new SiteBrowser(port, "xavier", "Secret-88y");

			xavier.Get("Main/frmMessage.aspx?mode=preview&folder=Inbox&messageid=" + uid);
			Assert.Contains(subject, xavier.Html);
			string link = HttpUtility.HtmlDecode(Regex.Match(xavier.Html, "frmReadMail_Attachment.aspx\\?folder=[^\"']*partid=[^\"']*").Value);

			xavier.Get("Main/" + link);
			Assert.Equal("quarterly numbers", xavier.Html);
		}

		// A plain-text message read in the HTML view shows its text as written, markup and all.
		[Fact]
		public void PlainTextMessageShowsItsMarkupAsText()
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("xavier@" + ServerStore.Domain, out mm));
			string text = "From: wendy@" + ServerStore.Domain + "\r\nSubject: Markup\r\n\r\nTom & <b>Jerry</b>\r\n";
			mm.AddMessage(ref text, "Inbox", false);
			SiteBrowser xavier = new SiteBrowser(port, "xavier", "Secret-88y");

			xavier.Get("Main/frmMessage.aspx?mode=preview&folder=Inbox&messageid=" + Uids("xavier", "Inbox").Max());
			string view = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(Regex.Match(xavier.Html, "createHtmlView\\((\"(?:[^\"\\\\]|\\\\.)*\")\\)").Groups[1].Value);
			Assert.Contains("Tom &amp; &lt;b&gt;Jerry&lt;/b&gt;", view);
		}

		// Compose: a file uploaded through the Plupload receiver goes out attached, and a copy is kept
		// in Sent Items; with no recipient the page shows the code's error and sends nothing.
		[Fact]
		public void ComposeSendsWithAnAttachmentAndRefusesNoRecipient()
		{
			SiteBrowser wendy = new SiteBrowser(port, "wendy", "Secret-88y");
			string token = Guid.NewGuid().ToString("N");
			wendy.Get("Main/frmCompose.aspx");
			wendy.Post("Main/frmCompose.aspx", "ctl00$BPH$btnSend", "ctl00$MPH$txtTo=", "ctl00$MPH$txtSubject=" + token);
			Assert.Contains("[Main.frmCompose_ErrorNoRecipients]", wendy.Html);

			int sentItems = Uids("wendy", "Sent Items").Length;
			wendy.Get("Main/frmCompose.aspx");
			string page = wendy.Html;
			string guid = Regex.Match(page, "name=\"ctl00\\$MPH\\$HiddenGuid\" value=\"([^\"]*)\"").Groups[1].Value;
			wendy.Send("UserControls/ThirdPartyComponents/PluploadReceiver.aspx?InstanceGuid=" + guid + "&name=report.txt", "application/x-www-form-urlencoded", "numbers 42");
			wendy.Html = page;
			wendy.Post("Main/frmCompose.aspx", "ctl00$BPH$btnSend", "ctl00$MPH$txtTo=xavier@" + ServerStore.Domain, "ctl00$MPH$txtSubject=" + token, "ctl00$MPH$ckeditor=<p>Hello</p>");
			Assert.Contains("DoPopupWindowClose", wendy.Html);

			string sent = Directory.GetFiles(store.Root, "*", SearchOption.AllDirectories).Where(f => f.Contains("Spool") || f.Contains("xavier"))
				.Select(f => File.ReadAllText(f)).FirstOrDefault(t => t.Contains("Subject: " + token));
			Assert.NotNull(sent);
			Assert.Contains("filename=\"report.txt\"", sent);
			Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("numbers 42")), sent);
			Assert.Equal(sentItems + 1, Uids("wendy", "Sent Items").Length);
		}

		// The compose page still defines its delete confirmation texts after a full postback.
		[Fact]
		public void ComposeKeepsTheDeleteConfirmationTextsAfterAPostBack()
		{
			SiteBrowser wendy = new SiteBrowser(port, "wendy", "Secret-88y");
			wendy.Get("Main/frmCompose.aspx");
			wendy.Post("Main/frmCompose.aspx", "ctl00$BPH$btnSend", "ctl00$MPH$txtTo=", "ctl00$MPH$txtSubject=Draft");
			Assert.Contains("confirmationDialogKeys['@DeleteConfirm']", wendy.Html);
		}

		// With auto-save off, a draft saved twice is one draft, and sending the message removes it.
		[Fact]
		public void ManualDraftIsReplacedAndRemovedOnSend()
		{
			MailboxManager mm;
			ZallaLio.RemoteInterface.DataClasses.UserData user = RenbeRix.HelperClasses.LoginHelper.DoLogin("xavier@" + ServerStore.Domain, "Secret-88y", false, "");
			var settings = RenbeRix.HelperClasses.RemoteWrapper.GetUsersMailSettings(user, user.EmailAddress);
			int autoSave = settings.AutoSaveDraftTime;
			settings.AutoSaveDraftTime = 0;
			RenbeRix.HelperClasses.RemoteWrapper.SetUsersMailSettings(user, user.EmailAddress, settings);
			try
			{
				SiteBrowser xavier = new SiteBrowser(port, "xavier", "Secret-88y");
				string token = Guid.NewGuid().ToString("N");
				string[] fields = { "ctl00$MPH$txtTo=wendy@" + ServerStore.Domain, "ctl00$MPH$txtSubject=" + token, "ctl00$MPH$ckeditor=<p>Hello</p>" };
				Func<int> drafts = () => { store.Mailman.GetMailboxManager("xavier@" + ServerStore.Domain, out mm); return mm.GetMailbox("Drafts").MessageArr.Cast<MailMessage>().Count(m => !m.Flags.isDeleted && m.Header["Subject"] == token); };
				xavier.Get("Main/frmCompose.aspx");

				xavier.Post("Main/frmCompose.aspx", "ctl00$BPH$btnSaveAsDraft", fields);
				xavier.Post("Main/frmCompose.aspx", "ctl00$BPH$btnSaveAsDraft", fields);
				Assert.Equal(1, drafts());
				xavier.Post("Main/frmCompose.aspx", "ctl00$BPH$btnSend", fields);
				Assert.Equal(0, drafts());
			}
			finally
			{
				settings.AutoSaveDraftTime = autoSave;
				RenbeRix.HelperClasses.RemoteWrapper.SetUsersMailSettings(user, user.EmailAddress, settings);
			}
		}

		// Two files of one name, each uploaded in two chunks, go out as two whole attachments.
		[Fact]
		public void ComposeKeepsTwoChunkedUploadsOfOneNameApart()
		{
			SiteBrowser wendy = new SiteBrowser(port, "wendy", "Secret-88y");
			string token = Guid.NewGuid().ToString("N");
			wendy.Get("Main/frmCompose.aspx");
			string page = wendy.Html;
			string guid = Regex.Match(page, "name=\"ctl00\\$MPH\\$HiddenGuid\" value=\"([^\"]*)\"").Groups[1].Value;
			string receiver = "UserControls/ThirdPartyComponents/PluploadReceiver.aspx?InstanceGuid=" + guid + "&name=notes.txt&chunks=2&chunk=";
			wendy.Send(receiver + 0, "application/x-www-form-urlencoded", "alpha ");
			wendy.Send(receiver + 1, "application/x-www-form-urlencoded", "one");
			wendy.Send(receiver + 0, "application/x-www-form-urlencoded", "beta ");
			wendy.Send(receiver + 1, "application/x-www-form-urlencoded", "two");
			wendy.Html = page;
			wendy.Post("Main/frmCompose.aspx", "ctl00$BPH$btnSend", "ctl00$MPH$txtTo=xavier@" + ServerStore.Domain, "ctl00$MPH$txtSubject=" + token, "ctl00$MPH$ckeditor=<p>Hello</p>");

			string sent = Directory.GetFiles(store.Root, "*", SearchOption.AllDirectories).Where(f => f.Contains("Spool") || f.Contains("xavier"))
				.Select(f => File.ReadAllText(f)).FirstOrDefault(t => t.Contains("Subject: " + token));
			Assert.NotNull(sent);
			Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("alpha one")), sent);
			Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("beta two")), sent);
		}

		// An outgoing account mapped to one of the user's signatures: chosen as the From address, it
		// puts that signature in the message with its placeholders filled in.
		[Fact]
		public void SmtpAccountSignatureFillsItsPlaceholders()
		{
			MailboxManager mm;
			if (!store.Mailman.GetMailboxManager("vera@" + ServerStore.Domain, out mm))
				store.Mailman.AddUser(ServerStore.Domain, "vera", "Secret-88y", "vera", SecurityFlags.BasicUser, false, 0, "");
			ZallaLio.RemoteInterface.DataClasses.UserData user = RenbeRix.HelperClasses.LoginHelper.DoLogin("vera@" + ServerStore.Domain, "Secret-88y", false, "");
			var signature = new ZallaLio.Config.Signatures.SignatureConfig { guid = Guid.NewGuid().ToString("N"), name = "Outgoing", text = "Sent as #SendingEmail#" };
			RenbeRix.HelperClasses.RemoteWrapper.AddUserSignature(user, "vera@" + ServerStore.Domain, signature);
			var account = new ZallaLio.Config.SmtpAccount.SmtpAccountConfig { guid = Guid.NewGuid().ToString("N"), emailAddress = "vera.out@elsewhere.test",
				signatureOption = ZallaLio.Config.Signatures.SignatureMapOption.SignatureSpecified, signatureGuid = signature.guid };
			RenbeRix.HelperClasses.RemoteWrapper.AddUserSmtpAccount(user, "vera@" + ServerStore.Domain, account);
			SiteBrowser vera = new SiteBrowser(port, "vera", "Secret-88y");
			vera.Get("Main/frmCompose.aspx");

			vera.Post("Main/frmCompose.aspx", "ctl00$MPH$ddFromList", "ctl00$MPH$ddFromList=SmtpAccount:" + account.guid);

			Assert.Contains("ReplaceSignature('Sent as vera.out@elsewhere.test')", vera.Html);
		}

		// The primary signature, opened and saved unchanged, keeps its primary name.
		[Fact]
		public void PrimarySignatureSavedKeepsItsName()
		{
			ZallaLio.RemoteInterface.DataClasses.UserData user = RenbeRix.HelperClasses.LoginHelper.DoLogin("wendy@" + ServerStore.Domain, "Secret-88y", false, "");
			var signature = new ZallaLio.Config.Signatures.SignatureConfig { guid = Guid.NewGuid().ToString("N"), name = "--primary--", text = "Regards" };
			RenbeRix.HelperClasses.RemoteWrapper.AddUserSignature(user, user.EmailAddress, signature);
			SiteBrowser wendy = new SiteBrowser(port, "wendy", "Secret-88y");
			wendy.Get("Main/frmSignature.aspx?guid=" + signature.guid);
			string name = HttpUtility.HtmlDecode(Regex.Match(wendy.Html, "value=\"([^\"]*)\" name=\"ctl00\\$MPH\\$txtName_SettingText\"").Groups[1].Value);
			Assert.Contains("PrimarySignature", name);

			wendy.Post("Main/frmSignature.aspx?guid=" + signature.guid, "ctl00$BPH$btnSave", "ctl00$MPH$txtName_SettingText=" + name, "ctl00$MPH$ckeditor=Regards");

			Assert.Equal("--primary--", RenbeRix.HelperClasses.RemoteWrapper.GetUsersSignature(user, user.EmailAddress, signature.guid).name);
		}

		// The search bar lists the folder's messages that hold the text, and only those.
		[Fact]
		public void SearchListsOnlyMatchingMessages()
		{
			string token = Guid.NewGuid().ToString("N");
			AddInboxMessage("xavier", "Find " + token, "a.txt", "a");
			AddInboxMessage("xavier", "Other " + Guid.NewGuid().ToString("N"), "b.txt", "b");
			SiteBrowser xavier = new SiteBrowser(port, "xavier", "Secret-88y");
			xavier.Get("Main/frmMessages.aspx?folder=Inbox");

			xavier.Post("Main/frmMessages.aspx?folder=Inbox", "ctl00$SPH$searchBar$btnGo", "ctl00$SPH$searchBar$FilterBox=" + token);

			Assert.Single(Regex.Matches(xavier.Html, "data-id=\"").Cast<Match>());
			Assert.Contains("Find " + token, xavier.Html);
		}

		// A message moved to another folder leaves the Inbox; deleted there, it goes to Deleted Items
		// and the folder's other messages stay.
		[Fact]
		public void MoveToFolderThenDeleteOnlyThatMessage()
		{
			AddInboxMessage("wendy", "Move " + Guid.NewGuid().ToString("N"), "c.txt", "c");
			AddInboxMessage("wendy", "Stay " + Guid.NewGuid().ToString("N"), "d.txt", "d");
			uint moved = Uids("wendy", "Inbox").Max();
			MailboxManager mm;
			store.Mailman.GetMailboxManager("wendy@" + ServerStore.Domain, out mm);
			mm.CreateMailbox("Projects");
			SiteBrowser wendy = new SiteBrowser(port, "wendy", "Secret-88y");
			wendy.Get("Main/frmMessages.aspx?folder=Inbox");

			wendy.Post("Main/frmMessages.aspx?folder=Inbox", "ctl00$Split$GP$MPH$lnkMoveFolder", "ctl00$Split$GP$MPH$HyperGrid1$cb=Inbox*wendy*" + moved, "ctl00$Split$GP$MPH$hfSelectedFolder=Projects");
			Assert.DoesNotContain(moved, Uids("wendy", "Inbox"));
			uint[] projects = Uids("wendy", "Projects");
			Assert.Single(projects);
			int deletedBefore = Uids("wendy", "Deleted Items").Length;

			wendy.Get("Main/frmMessages.aspx?folder=Projects");
			wendy.Post("Main/frmMessages.aspx?folder=Projects", "ctl00$BPH$btnDelete", "ctl00$Split$GP$MPH$HyperGrid1$cb=Projects*wendy*" + projects[0]);

			Assert.Empty(Uids("wendy", "Projects"));
			Assert.Equal(deletedBefore + 1, Uids("wendy", "Deleted Items").Length);
			Assert.NotEmpty(Uids("wendy", "Inbox"));
		}

		// The all-folders screen: a folder renamed on its rename page, then deleted after the confirmation.
		[Fact]
		public void RenameThenDeleteAFolder()
		{
			MailboxManager mm;
			store.Mailman.GetMailboxManager("xavier@" + ServerStore.Domain, out mm);
			mm.CreateMailbox("Reports");
			SiteBrowser xavier = new SiteBrowser(port, "xavier", "Secret-88y");

			xavier.Get("Main/frmRenameFolder.aspx?folder=Reports");
			xavier.Post("Main/frmRenameFolder.aspx?folder=Reports", "ctl00$BPH$btnOK", "ctl00$MPH$txtFolderName=Archive");
			Assert.Null(mm.GetMailbox("Reports"));
			Assert.NotNull(mm.GetMailbox("Archive"));

			xavier.Get("Main/frmViewAllFolders.aspx?deletefolder=Archive");
			xavier.Post("Main/frmViewAllFolders.aspx?deletefolder=Archive", "ctl00$MPH$ctl00");
			Assert.Null(mm.GetMailbox("Archive"));
		}

		// A folder added on the folder page lands, after the save's redirect, on the all-folders view that lists it.
		[Fact]
		public void FolderAddedIsListedOnTheFoldersPage()
		{
			SiteBrowser xavier = new SiteBrowser(port, "xavier", "Secret-88y");
			xavier.Get("Main/frmFolder.aspx");
			xavier.Post("Main/frmFolder.aspx", "ctl00$BPH$SaveTextImageButton", "ctl00$MPH$txtFolderName=Invoices");
			Assert.Contains("<a href='frmMessages.aspx?folder=Invoices'>Invoices</a>", xavier.Html);
			Assert.Contains("frmFolderRename.aspx?folder=Invoices", xavier.Html);
			xavier.Post("Main/frmFolders.aspx", "deletefolder", "__EVENTARGUMENT=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Invoices")));
			Assert.DoesNotContain("folder=Invoices'", xavier.Html);
		}

		// The compose address picker lists the user's contacts; the checked one goes back to the
		// compose field the picker was opened for.
		[Fact]
		public void AddressPickerHandsTheCheckedContactToTheField()
		{
			string address = "quinn" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@elsewhere.test";
			ZallaLio.RemoteInterface.DataClasses.UserData user = RenbeRix.HelperClasses.LoginHelper.DoLogin("wendy@" + ServerStore.Domain, "Secret-88y", false, "");
			RenbeRix.HelperClasses.RemoteWrapper.AddContactToAddressBook(user, "wendy@" + ServerStore.Domain,
				new ZallaLio.RemoteInterface.DataClasses.ContactData { DisplayAs = "Quinn Picker", FirstName = "Quinn", LastName = "Picker", email = address });
			SiteBrowser wendy = new SiteBrowser(port, "wendy", "Secret-88y");

			wendy.Get("Main/frmComposeAddressesInner.aspx?cname=txtCC");
			Match row = Regex.Match(wendy.Html, "name=\"(dgContacts\\$ctl\\d+\\$chkSelect)\"(?:(?!</tr>).)*>" + Regex.Escape(address) + "<", RegexOptions.Singleline);
			Assert.True(row.Success);
			wendy.Post("Main/frmComposeAddressesInner.aspx?cname=txtCC", "", "doit=true", row.Groups[1].Value + "=on");

			Assert.Contains("Form1.txtCC.value += '; " + address + "; '", wendy.Html);
		}

		// An address with an apostrophe goes back to the compose field with it.
		[Fact]
		public void AddressPickerHandsBackAnAddressWithAnApostrophe()
		{
			string mailbox = "neil" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@elsewhere.test";
			ZallaLio.RemoteInterface.DataClasses.UserData user = RenbeRix.HelperClasses.LoginHelper.DoLogin("wendy@" + ServerStore.Domain, "Secret-88y", false, "");
			RenbeRix.HelperClasses.RemoteWrapper.AddContactToAddressBook(user, "wendy@" + ServerStore.Domain,
				new ZallaLio.RemoteInterface.DataClasses.ContactData { DisplayAs = "Neil O'Neil", FirstName = "Neil", LastName = "O'Neil", email = "o'" + mailbox });
			SiteBrowser wendy = new SiteBrowser(port, "wendy", "Secret-88y");

			wendy.Get("Main/frmComposeAddressesInner.aspx?cname=txtCC");
			Match row = Regex.Match(wendy.Html, "name=\"(dgContacts\\$ctl\\d+\\$chkSelect)\"(?:(?!</tr>).)*" + Regex.Escape(mailbox) + "<", RegexOptions.Singleline);
			Assert.True(row.Success);
			wendy.Post("Main/frmComposeAddressesInner.aspx?cname=txtCC", "", "doit=true", row.Groups[1].Value + "=on");

			Assert.Contains("Form1.txtCC.value += '; o\\'" + mailbox + "; '", wendy.Html);
		}

		// A domain admin's archive search finds an archived message, which opens from the results
		// with its attachment.
		[Fact]
		public void ArchiveSearchOpensAMessageAndItsAttachment()
		{
			string subject = "Archived " + Guid.NewGuid().ToString("N");
			store.Mailman.settings.ArchiveSettings.domainArchiveRules = new[] { new ZallaLio.Config.MessageArchive.MessageArchiveRule { domain = ServerStore.Domain, archivePath = Path.Combine(store.Root, "Archive"), incoming = true } };
			string eml = Path.Combine(store.Root, subject + ".eml");
			File.WriteAllText(eml, AddInboxMessage("wendy", subject, "minutes.txt", "decisions"));
			global::EvbeDex.ZallaLio.MailStore.MessageArchive.MessageArchive archive;
			Assert.True(global::EvbeDex.ZallaLio.MailStore.MessageArchive.MessageArchiveManager.TryGetArchive(ServerStore.Domain, out archive));
			archive.ArchiveMessage(eml, "wendy@" + ServerStore.Domain, new global::EvbeDex.ZallaLio.Mime.MimeReader(eml));
			MailboxManager mm;
			if (!store.Mailman.GetMailboxManager("yvonne@" + ServerStore.Domain, out mm))
				store.Mailman.AddUser(ServerStore.Domain, "yvonne", "Secret-88y", "yvonne", SecurityFlags.BasicDomainAdmin, false, 0, "");
			SiteBrowser yvonne = new SiteBrowser(port, "yvonne", "Secret-88y");
			yvonne.Get("Main/frmMessageArchiveSearch.aspx");

			yvonne.Post("Main/frmMessageArchiveSearch.aspx", "ctl00$BPH$btnSearch", "ctl00$MPH$txtSubject_SettingText=" + subject);
			string results = Regex.Match(yvonne.Html, "frmMessageArchiveSearchResults.aspx\\?searchGuid=\\w+").Value;
			Match row = Match.Empty;
			for (int tries = 0; tries < 50 && !row.Success; tries++, System.Threading.Thread.Sleep(200))
			{
				yvonne.Get("Main/" + results);
				row = Regex.Match(yvonne.Html, "frmMessage.aspx\\?popup=true&amp;MessageArchiveSearchGuid=\\w+&amp;MessageIndex=\\d+");
			}
			Assert.True(row.Success);
			yvonne.Get("Main/" + HttpUtility.HtmlDecode(row.Value));
			Assert.Contains(subject, yvonne.Html);
			string link = HttpUtility.HtmlDecode(Regex.Match(yvonne.Html, "frmReadMail_Attachment.aspx\\?searchGuid=[^\"']*").Value);

			yvonne.Get("Main/" + link);
			Assert.Equal("decisions", yvonne.Html);
		}

		// Folder auto-clean: with the user's own rules on, a rule added in the add popup is listed
		// on the folder auto-clean page.
		[Fact]
		public void FolderAutoCleanRuleAddedIsListed()
		{
			MailboxManager mm;
			store.Mailman.GetMailboxManager("xavier@" + ServerStore.Domain, out mm);
			string folder = "Old " + Guid.NewGuid().ToString("N").Substring(0, 8);
			mm.CreateMailbox(folder);
			SiteBrowser xavier = new SiteBrowser(port, "xavier", "Secret-88y");
			xavier.Get("Main/frmFolderAutoClean.aspx");
			xavier.Post("Main/frmFolderAutoClean.aspx", "ctl00$BPH$btnSave", "ctl00$MPH$override=OverrideOnRadio_SettingRadio");

			xavier.Get("Main/frmFolderAutoCleanAdd.aspx?level=user");
			xavier.Post("Main/frmFolderAutoCleanAdd.aspx?level=user", "ctl00$BPH$SaveTextImageButton", "ctl00$MPH$ddFolder_SettingDropDown=" + folder,
				"ctl00$MPH$drpType_SettingDropDown=size", "ctl00$MPH$txtBefore_SettingText=12", "ctl00$MPH$txtAfter_SettingText=6", "ctl00$MPH$chkEnable_SettingCheck=on");
			xavier.Get("Main/frmFolderAutoClean.aspx");

			Assert.Contains("<td>" + folder + "</td>", xavier.Html);
		}

		// The known addresses page lists an address the user wrote to (a Sent Items recipient);
		// deleted there, it is not listed again.
		[Fact]
		public void KnownAddressWrittenToIsListedUntilDeleted()
		{
			string address = "pat" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@elsewhere.test";
			MailboxManager mm;
			store.Mailman.GetMailboxManager("wendy@" + ServerStore.Domain, out mm);
			string text = "From: wendy@" + ServerStore.Domain + "\r\nTo: \"Pat Known\" <" + address + ">\r\nSubject: Hello\r\n\r\nHi.\r\n";
			mm.AddMessage(ref text, "Sent Items", false);
			SiteBrowser wendy = new SiteBrowser(port, "wendy", "Secret-88y");

			wendy.Get("Main/frmAutocomplete.aspx");
			Match row = Regex.Match(wendy.Html, "name=\"ctl00\\$MPH\\$HyperGrid1\\$cb\" value=\"([^\"]*)\"(?:(?!</tr>).)*>" + Regex.Escape(address) + "<", RegexOptions.Singleline);
			Assert.True(row.Success);
			wendy.Post("Main/frmAutocomplete.aspx", "ctl00$BPH$btnDelete", "ctl00$MPH$HyperGrid1$cb=" + HttpUtility.HtmlDecode(row.Groups[1].Value));

			Assert.DoesNotContain(address, wendy.Html);
			wendy.Get("Main/frmAutocomplete.aspx");
			Assert.DoesNotContain(address, wendy.Html);
		}
	}
}
