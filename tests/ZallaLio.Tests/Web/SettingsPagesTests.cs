using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using ZallaLio.Tests.Relay;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The user's settings screens as the web host runs them (WebHost's SiteHost over the service's
	// remoting in this process), each job through a browser session, and the mail it acts on
	// through the delivery engine.
	[Collection("Servers")]
	public class SettingsPagesTests : IDisposable
	{
		private const string User = "settings";
		private const string Password = "Secret-88y";
		private static readonly int port = SiteBrowser.HostSite();
		private readonly ServerStore store;

		public SettingsPagesTests(ServerStore store)
		{
			this.store = store;
			global::EvbeDex.ZallaLio.MailStore.User user;
			if (!store.Mailman.GetUser(ServerStore.Domain, User, out user))
				Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, Password, User, SecurityFlags.BasicUser, false, 0, ""));
		}

		// The user goes again after each test: the store's free edition counts ten users.
		public void Dispose()
		{
			store.Mailman.DeleteUser(ServerStore.Domain, User);
		}

		private class Browser : SiteBrowser
		{
			public Browser(string password = Password, string user = User) : base(port, user, password)
			{
			}

			// The path of the page last read, without its query.
			public new string Url
			{
				get { return base.Url.Split('?')[0]; }
			}
		}

		private MailboxManager Mailbox(string name)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(name + "@" + ServerStore.Domain, out mm));
			return mm;
		}

		private static bool HasSubject(Mailbox mailbox, string subject)
		{
			if (mailbox == null)
				return false;
			// Read under the list's own lock: the delivery engine adds to it while the test polls.
			lock (mailbox.MessageArr)
				return mailbox.MessageArr.Cast<MailMessage>().Any(m => m.Header["subject"].Contains(subject));
		}

		// A message spooled as the SMTP listener spools it, and the delivery engine run until done.
		private void Deliver(string from, string to, string subject, Func<bool> done)
		{
			SpoolMessage.AddMessageToSpool(store.Mailman.settings.PathSettings.spoolPath, from, new[] { to },
				"From: " + from + "\r\nTo: " + to + "\r\nSubject: " + subject + "\r\n\r\nhello\r\n");
			store.Mailman.settings.DeliverySettings.relayInterval = 100;
			DeliveryManager delivery = DeliveryManager.Get();
			delivery.Start();
			try
			{
				for (int i = 0; i < 300 && !done(); i++)
					Thread.Sleep(100);
				Assert.True(done());
			}
			finally
			{
				delivery.Stop();
			}
		}

		[Fact]
		public void MySettingsKeepDisplayNameAndTimeZoneForTheNextLogin()
		{
			const string field = "ctl00$MPH$wucUserSettings$";
			Browser browser = new Browser();
			browser.Get("Main/frmMySettings.aspx");
			browser.Post("Main/frmMySettings.aspx", "ctl00$BPH$btnSave", field + "txtDisplayName_SettingText=Set Tings", field + "ddTimeZone_SettingDropDown=4",
				field + "ddComposeAs_SettingDropDown=text", field + "ddDisplayMessagesAs_SettingDropDown=html", field + "txtReplyIndicator_SettingText=|");
			Assert.Contains("[@SettingsSaved]", browser.Html);

			browser = new Browser();
			browser.Get("Main/frmMySettings.aspx");
			Assert.Contains("value=\"Set Tings\" name=\"" + field + "txtDisplayName_SettingText\"", browser.Html);
			Assert.Contains("selected=\"selected\" value=\"4\"", browser.Html);
			Assert.Contains("value=\"|\" name=\"" + field + "txtReplyIndicator_SettingText\"", browser.Html);
		}

		[Fact]
		public void AutoResponderAnswersAndForwardSendsOnAMessage()
		{
			const string field = "ctl00$MPH$wucUserSettings$";
			Browser browser = new Browser();
			browser.Get("Main/frmMyAutoResponder.aspx");
			browser.Post("Main/frmMyAutoResponder.aspx", "ctl00$BPH$btnSave", "ctl00$MPH$chkEnabled_SettingCheck=on", "ctl00$MPH$txtSubject_SettingText=Away this week",
				"ctl00$MPH$drpOptions_SettingDropDown=text", "ctl00$MPH$txtBody=Back soon.");
			Assert.Contains("[@SettingsSaved]", browser.Html);
			browser.Get("Main/frmMySettings.aspx");
			browser.Post("Main/frmMySettings.aspx", "ctl00$BPH$btnSave", field + "txtForwardingAddress_SettingText=carol@" + ServerStore.Domain, field + "ddTimeZone_SettingDropDown=4",
				field + "ddComposeAs_SettingDropDown=html", field + "ddDisplayMessagesAs_SettingDropDown=html");
			Assert.Contains("[@SettingsSaved]", browser.Html);

			string subject = "answer me " + Guid.NewGuid().ToString("N");
			Deliver("carol@" + ServerStore.Domain, User + "@" + ServerStore.Domain, subject,
				() => HasSubject(Mailbox("carol").Inbox, "Away this week") && HasSubject(Mailbox("carol").Inbox, subject));
		}

		[Fact]
		public void ContentFilterRuleMovesAMatchingMessageToItsFolder()
		{
			MailboxManager mm = Mailbox(User);
			if (mm.GetMailbox("Filed") == null)
				mm.CreateMailbox("Filed");
			const string rule = "Main/frmaddeditcontentfilteringrule.aspx";
			Browser browser = new Browser();
			browser.Get("Main/frmMyContentFiltering.aspx");
			browser.Post("Main/frmMyContentFiltering.aspx", "ctl00$MPH$btnAddRule");
			Assert.Equal("/" + rule, browser.Url);
			browser.Post(rule, "crbMain$btnNext", "crbMain$lstRuleType=Subject");
			browser.Post(rule, "crbMain$btnNext", "crbMain$txtText=file-me");
			browser.Post(rule, "crbMain$btnNext", "crbMain$lstCondition=Contains");
			browser.Post(rule, "crbMain$lstActions", "crbMain$lstActions=Move to Folder");
			browser.Post(rule, "crbMain$btnAdd", "crbMain$lstActions=Move to Folder", "crbMain$lstFolders=Filed");
			Assert.Contains("then move to Filed", browser.Html);

			string subject = "please file-me " + Guid.NewGuid().ToString("N");
			Deliver("carol@" + ServerStore.Domain, User + "@" + ServerStore.Domain, subject, () => HasSubject(mm.GetMailbox("Filed"), subject));
			Assert.False(HasSubject(mm.Inbox, subject));
		}

		[Fact]
		public void PopRetrievalAccountFetchesFromAPop3Server()
		{
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.enablePopRetrieval = true;
			global::EvbeDex.ZallaLio.MailStore.User user;
			Assert.True(store.Mailman.GetUser(ServerStore.Domain, User, out user));
			user.enablePopRetrieval = true;
			store.Mailman.settings.PathSettings.popRetrievalDownloadPath = Path.Combine(store.Root, "PopDownload");
			const string field = "ctl00$MPH$";
			using (ScriptedServer pop = new ScriptedServer("+OK ready", command =>
			{
				if (command == "UIDL")
					return "+OK\r\n1 settings-uid-1\r\n.";
				if (command.StartsWith("RETR 1"))
					return "+OK\r\nFrom: far@remote.test\r\nSubject: fetched for settings\r\n\r\nbody\r\n.";
				return command == "QUIT" ? "+OK bye" : "+OK";
			}))
			{
				Browser browser = new Browser();
				browser.Get("Main/frmMessageRetrieval.aspx");
				Assert.Equal("/Main/frmMessageRetrieval.aspx", browser.Url);
				browser.Post("Main/frmMessageRetrieval.aspx", "ctl00$BPH$btnSave", field + "ddRetrievalType_SettingDropDown=POP", field + "txtServerAddress_SettingText=",
					field + "txtPort_SettingText=" + pop.Port, field + "txtUserName_SettingText=far", field + "txtPassword_SettingText=secret", field + "ddRetrievalMethod_SettingDropDown=Manual", field + "ddFolders_SettingDropDown=Inbox");
				Assert.Contains("Validation_NotBlank", browser.Html);

				browser.Post("Main/frmMessageRetrieval.aspx", "ctl00$BPH$btnSave", field + "ddRetrievalType_SettingDropDown=POP", field + "txtServerAddress_SettingText=127.0.0.1",
					field + "txtPort_SettingText=" + pop.Port, field + "txtUserName_SettingText=far", field + "txtPassword_SettingText=secret", field + "ddRetrievalMethod_SettingDropDown=Manual", field + "ddFolders_SettingDropDown=Inbox");
				Assert.Equal("/Main/frmMessageRetrievals.aspx", browser.Url);
				string guid = Regex.Match(browser.Html, "data-id=\"(\\w+)\"").Groups[1].Value;
				browser.Post("Main/frmMessageRetrievals.aspx", "ctl00$BPH$btnRetrieve", "ctl00$MPH$HyperGrid1$cb=" + guid);

				for (int i = 0; i < 300 && !HasSubject(Mailbox(User).Inbox, "fetched for settings"); i++)
					Thread.Sleep(100);
				Assert.Contains("RETR 1", pop.Received);
				Assert.True(HasSubject(Mailbox(User).Inbox, "fetched for settings"));
				browser.Post("Main/frmMessageRetrievals.aspx", "ctl00$BPH$btnDelete", "ctl00$MPH$HyperGrid1$cb=" + guid);
			}
		}

		// Edit with an account checked opens that account's settings, not a new blank account.
		[Fact]
		public void EditOpensTheCheckedRetrievalAccount()
		{
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.enablePopRetrieval = true;
			global::EvbeDex.ZallaLio.MailStore.User user;
			Assert.True(store.Mailman.GetUser(ServerStore.Domain, User, out user));
			user.enablePopRetrieval = true;
			const string field = "ctl00$MPH$";
			Browser browser = new Browser();
			browser.Get("Main/frmMessageRetrieval.aspx");
			browser.Post("Main/frmMessageRetrieval.aspx", "ctl00$BPH$btnSave", field + "ddRetrievalType_SettingDropDown=POP", field + "txtServerAddress_SettingText=127.0.0.1",
				field + "txtPort_SettingText=110", field + "txtUserName_SettingText=edited", field + "txtPassword_SettingText=secret", field + "ddRetrievalMethod_SettingDropDown=Manual", field + "ddFolders_SettingDropDown=Inbox");
			string guid = Regex.Match(browser.Html, "data-id=\"(\\w+)\"").Groups[1].Value;
			browser.Post("Main/frmMessageRetrievals.aspx", "ctl00$BPH$btnEdit", "ctl00$MPH$HyperGrid1$cb=" + guid);
			Assert.Contains("value=\"edited\"", browser.Html);
		}

		// The alerts of an event group whose name holds '&' link their New page to that whole group.
		[Fact]
		public void AlertsOfAGroupLinkTheNewAlertToTheGroup()
		{
			Browser browser = new Browser();
			browser.Get("Main/Alerts/frmAlerts.aspx?level=user&bygroup=Sales+%26+Support");
			Assert.Matches("frmAlert\\.aspx\\?level=user(&amp;|&)bygroup=Sales\\+%26\\+Support\"", browser.Html);
		}

		[Fact]
		public void AlertCreatedWithAConditionAndAnAction()
		{
			const string page = "Main/Alerts/frmAlert.aspx?level=user", field = "ctl00$MPH$";
			string owner = User + "@" + ServerStore.Domain;
			Browser browser = new Browser();
			browser.Get(page);
			browser.Post(page, "ctl00$BPH$btnSave", field + "txtHookName_SettingText=From carol", field + "ddEventType_SettingDropDown=30000",
				field + "enabled_fromaddress=on", field + "conditiontype_fromaddress=Contains", field + "condition_fromaddress=carol", field + "chkHookEnabled_SettingCheck=on");
			Assert.Equal("/Main/Alerts/frmAlerts.aspx", browser.Url);
			Assert.Contains("From carol", browser.Html);
			global::EvbeDex.Events.EventHook hook = store.Mailman.eventManager.GetHooksByOwner(owner).Single(h => h.Name == "From carol");
			try
			{
				Assert.Equal(30000, hook.EventGuid);
				Assert.Equal("Contains", hook.ConditionsByKey["fromaddress"].Operator);

				string action = "Main/Alerts/frmAlertAction.aspx?level=user&eventGuid=" + hook.Guid;
				browser.Get(action);
				browser.Post(action, "ctl00$BPH$btnSave", field + "ddAction_SettingDropDown=AlertUserAction", field + "ddlFrequency_SettingDropDown=0",
					field + "input_alertsubject=Mail from carol");
				Assert.Contains("ClosePopup", browser.Html);
				hook = store.Mailman.eventManager.GetHooksByOwner(owner).Single(h => h.Name == "From carol");
				Assert.Equal("Mail from carol", global::EvbeDex.Events.ActionInput.GetValue(hook.Actions.Single().Inputs, "alertsubject"));
			}
			finally
			{
				store.Mailman.eventManager.UnhookEvent(hook.Guid);
			}
		}

		// The user's default alert profile shows popups: a delivered message that meets the alert's
		// condition lists the action's subject on the user's popup alerts page.
		[Fact]
		public void AlertFiresOnADeliveredMessage()
		{
			const string page = "Main/Alerts/frmAlert.aspx?level=user", field = "ctl00$MPH$";
			Browser browser = new Browser();
			browser.Get(page);
			browser.Post(page, "ctl00$BPH$btnSave", field + "txtHookName_SettingText=Urgent", field + "ddEventType_SettingDropDown=30000",
				field + "enabled_subject=on", field + "conditiontype_subject=Contains", field + "condition_subject=urgent", field + "chkHookEnabled_SettingCheck=on");
			global::EvbeDex.Events.EventHook hook = store.Mailman.eventManager.GetHooksByOwner(User + "@" + ServerStore.Domain).Single(h => h.Name == "Urgent");
			try
			{
				string action = "Main/Alerts/frmAlertAction.aspx?level=user&eventGuid=" + hook.Guid;
				browser.Get(action);
				browser.Post(action, "ctl00$BPH$btnSave", field + "ddAction_SettingDropDown=AlertUserAction", field + "ddlFrequency_SettingDropDown=0",
					field + "input_alertsubject=Urgent mail came");
				string subject = "urgent " + Guid.NewGuid().ToString("N");
				Deliver("carol@" + ServerStore.Domain, User + "@" + ServerStore.Domain, subject, () => HasSubject(Mailbox(User).Inbox, subject));
				browser.Get("Main/Alerts/frmAlertPopup.aspx");
				Assert.Contains("Urgent mail came", browser.Html);
			}
			finally
			{
				store.Mailman.eventManager.UnhookEvent(hook.Guid);
			}
		}

		// The sign-in service's token endpoint, where the site's ConnectedServicesSignInUrl setting points.
		[Fact]
		public void ConnectedServiceAccountAddedAfterSignInAndRemoved()
		{
			TcpListener signIn = new TcpListener(IPAddress.Loopback, 17080);
			signIn.Start();
			try
			{
				string request = "";
				// A run that never reaches the endpoint ends its wait when the listener stops.
				Thread server = new Thread(() =>
				{
					try
					{
						using (TcpClient client = signIn.AcceptTcpClient())
						using (NetworkStream stream = client.GetStream())
						{
							byte[] buffer = new byte[8192];
							while (!Regex.IsMatch(request, "\r\n\r\n.*code=\\w+", RegexOptions.Singleline))
								request += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
							string json = request.Contains("code=granted") ? "{\"access_token\":\"token-1\",\"refresh_token\":\"refresh-1\"}" : "{}";
							byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + json.Length + "\r\nConnection: close\r\n\r\n" + json);
							stream.Write(answer, 0, answer.Length);
						}
					}
					catch (SocketException)
					{
					}
				}) { IsBackground = true };
				server.Start();

				Browser browser = new Browser();
				browser.Get("Main/frmAddDropbox.aspx?code=granted");
				browser.Post("Main/frmAddDropbox.aspx?code=granted", "ctl00$BPH$btnSave", "ctl00$MPH$txtDisplayName_SettingText=Team files");
				Assert.Contains("ClosePopup", browser.Html);
				Assert.Contains("POST /dropbox/oauth2/token", request);
			}
			finally
			{
				signIn.Stop();
			}

			Browser list = new Browser();
			list.Get("Main/frmConnectedServices.aspx");
			Assert.Contains("Team files", list.Html);
			global::EvbeDex.ZallaLio.MailStore.User user;
			Assert.True(store.Mailman.GetUser(ServerStore.Domain, User, out user));
			global::ZallaLio.Common.Config.ConnectedServices.ConnectedServiceAccount account = user.Settings.connectedServiceAccounts.Single();
			Assert.Equal("token-1", account.OAuthRefreshToken);

			list.Post("Main/frmConnectedServices.aspx", "ctl00$BPH$btnDelete", "ctl00$MPH$HyperGrid1$cb=" + account.ID);
			Assert.DoesNotContain("Team files", list.Html);
			Assert.Empty(user.Settings.connectedServiceAccounts);
		}

		[Fact]
		public void RenameUserPopupGivesTheUserANewLoginName()
		{
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "settingsadmin", Password, "Admin", SecurityFlags.BasicDomainAdmin, false, 0, ""));
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "oldname", Password, "Old", SecurityFlags.BasicUser, false, 0, ""));
			try
			{
				const string page = "UserControls/Popups/frmRenameUser.aspx?User=oldname";
				Browser admin = new Browser(Password, "settingsadmin");
				admin.Get(page);
				admin.Post(page, "ctl00$BPH$btnOK", "ctl00$MPH$txtNewUserName_SettingText=newname");
				Assert.Contains("CloseAndUpdateUser", admin.Html);

				global::EvbeDex.ZallaLio.MailStore.User user;
				Assert.False(store.Mailman.GetUser(ServerStore.Domain, "oldname", out user));
				Assert.True(store.Mailman.GetUser(ServerStore.Domain, "newname", out user));
				Assert.Equal("/Default.aspx", new Browser(Password, "newname").Url);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "settingsadmin");
				store.Mailman.DeleteUser(ServerStore.Domain, "oldname");
				store.Mailman.DeleteUser(ServerStore.Domain, "newname");
			}
		}

		[Fact]
		public void TemporaryPasswordLetsTheUserLogInUntilRevoked()
		{
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "settingsadmin", Password, "Admin", SecurityFlags.BasicDomainAdmin, false, 0, ""));
			try
			{
				string page = "UserControls/Popups/frmManageTempPassword.aspx?emailAddress=" + User + "@" + ServerStore.Domain;
				Browser admin = new Browser(Password, "settingsadmin");
				admin.Get(page);
				admin.Post(page, "ctl00$BPH$btnGenerate");
				string temporary = Regex.Match(admin.Html, "lblTempPassword_ReadOnlyLabel\">(\\w+)<").Groups[1].Value;
				Assert.NotEmpty(temporary);
				Assert.Equal("/Default.aspx", new Browser(temporary).Url);

				admin.Post(page, "ctl00$BPH$btnRevoke");
				Assert.Equal("/login.aspx", new Browser(temporary).Url);
				Browser user = new Browser();
				user.Get(page);
				Assert.Equal("/frmError.aspx", user.Url);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "settingsadmin");
			}
		}

		[Fact]
		public void DisposableAddressDeliversToTheUserUntilRevoked()
		{
			const string page = "UserControls/Popups/frmNewDisposableAddress.aspx";
			Browser browser = new Browser();
			browser.Get(page);
			browser.Post(page, "ctl00$BPH$NextButton", "ctl00$MPH$numTime_SettingText=4", "ctl00$MPH$drpFolderParent_SettingDropDown=Inbox");
			string name = Regex.Match(browser.Html, "txtDisposableAddress_ReadOnlyLabel\">(\\w+)@").Groups[1].Value;
			Assert.NotEmpty(name);

			string subject = "disposable " + Guid.NewGuid().ToString("N");
			Deliver("carol@" + ServerStore.Domain, name + "@" + ServerStore.Domain, subject, () => HasSubject(Mailbox(User).Inbox, subject));

			browser.Post(page, "ctl00$BPH$RevokeButton");
			global::EvbeDex.ZallaLio.MailStore.Alias alias;
			Assert.False(store.Mailman.GetAlias(ServerStore.Domain, name, out alias));
		}

		[Fact]
		public void PasswordChangeRefusesAWeakPasswordAndTakesAStrongOne()
		{
			const string field = "ctl00$MPH$";
			Browser browser = new Browser();
			browser.Get("Main/frmChangePasswordWizard.aspx");
			browser.Post("Main/frmChangePasswordWizard.aspx", "ctl00$MPH$SaveTextImageButton", field + "txtOldPassword_SettingText=" + Password,
				field + "txtNewPassword_SettingText=a", field + "txtConfNewPassword_SettingText=a");
			Assert.Contains("type: \"error\", text: \"[@PasswordLength]\"", browser.Html);

			try
			{
				browser.Post("Main/frmChangePasswordWizard.aspx", "ctl00$MPH$SaveTextImageButton", field + "txtOldPassword_SettingText=" + Password,
					field + "txtNewPassword_SettingText=Renewed-55q", field + "txtConfNewPassword_SettingText=Renewed-55q");
			}
			catch (WebException)
			{
				// The start page it goes on to (Main/frmWelcome.aspx) has no markup.
			}
			Assert.Equal("/Default.aspx", new Browser("Renewed-55q").Url);
			Assert.Equal("/login.aspx", new Browser(Password).Url);
		}
	}
}
