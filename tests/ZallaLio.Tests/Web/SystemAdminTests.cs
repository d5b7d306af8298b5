using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using TcpServerLib.Pooled;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The system administrator's screens as the web host serves them: the site folder hosted by
	// WebHost's SiteHost in its own application domain, talking to this process's service objects
	// over remoting, driven over HTTP as a browser posts them.
	[Collection("Servers")]
	public class SystemAdminTests
	{
		private static readonly int port = StartSite();
		private readonly ServerStore store;
		private readonly CookieContainer cookies = new CookieContainer();

		public SystemAdminTests(ServerStore store)
		{
			this.store = store;
			string login = Get("login.aspx");
			Post("login.aspx", login, "", new NameValueCollection { { "ctl00$MPH$txtUserName", "admin" }, { "ctl00$MPH$txtPassword", "admin" }, { "ctl00$MPH$btnLogin", "Login" } });
		}

		private static int StartSite()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
			string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/RenbeRix"));
			Type hostType = Assembly.LoadFrom(Path.Combine(site, "bin", "WebHost.exe")).GetType("WebHost.SiteHost");
			object host = ApplicationHost.CreateApplicationHost(hostType, "/", site);
			int free = ServerStore.FreePort();
			hostType.GetMethod("Start").Invoke(host, new object[] { free });
			return free;
		}

		private string Send(string page, byte[] body)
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
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				return reader.ReadToEnd();
		}

		private string Get(string page)
		{
			return Send(page, null);
		}

		// Posts the page's form back as a browser does: its fields as shown, the changed ones, and
		// the control that raised the postback.
		private string Post(string page, string html, string target, NameValueCollection changes)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(html, "<input type=\"(?:text|hidden|password)\"[^>]*>"))
			{
				Match name = Regex.Match(input.Value, "name=\"([^\"]+)\"");
				Match value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
				if (name.Success)
					form[name.Groups[1].Value] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : "";
			}
			foreach (Match select in Regex.Matches(html, "<select name=\"([^\"]+)\"[^>]*>\\s*(?:<option[^>]*value=\"([^\"]*)\")?"))
				if (!select.Value.Contains("multiple"))
					form[select.Groups[1].Value] = Regex.Match(select.Value + html.Substring(select.Index + select.Length), "selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
			foreach (string key in changes)
				form[key] = changes[key];
			form["__EVENTTARGET"] = target;
			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> field in form)
				body.Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value)).Append('&');
			return Send(page, Encoding.ASCII.GetBytes(body.ToString()));
		}

		private static string Notice(string html)
		{
			return Regex.Match(html, "notifier.spawn\\(\\{[^}]*text: \"([^\"]*)\"").Groups[1].Value;
		}

		[Fact]
		public void DomainIsAddedWithItsAdminAndItsPortsEdited()
		{
			string page = Get("SystemAdmin/frmDomain.aspx");
			Assert.Contains("Validation_NotBlank", Notice(Post("SystemAdmin/frmDomain.aspx", page, "ctl00$BPH$btnSave", new NameValueCollection())));

			// The free edition runs one domain: the test lifts the limit for its second one.
			int maxDomains = store.Mailman.settings.ServerSettings.maxDomains;
			store.Mailman.settings.ServerSettings.maxDomains = -1;
			try
			{
				Post("SystemAdmin/frmDomain.aspx", page, "ctl00$BPH$btnSave", new NameValueCollection
				{
					{ "ctl00$MPH$txtDomainName_SettingText", "sysadmin.test" }, { "ctl00$MPH$txtDomainPath_SettingText", Path.Combine(store.Root, "sysadmin.test") },
					{ "ctl00$MPH$txtAdminUserName_SettingText", "chief" }, { "ctl00$MPH$txtAdminPassword_SettingText", "Chief#2026pw" },
					{ "ctl00$MPH$txtPortSMTP_SettingText", "2526" }, { "ctl00$MPH$lstIPs_SettingDropDown", "127.0.0.1" }
				});
				Domain domain;
				Assert.True(store.Mailman.GetDomain("sysadmin.test", out domain));
				Assert.Equal(2526, domain.settings.smtpPort);
				Assert.Equal("chief", domain.settings.mainDomainAdmin);

				page = Get("SystemAdmin/frmDomain.aspx?domain=sysadmin.test");
				Post("SystemAdmin/frmDomain.aspx?domain=sysadmin.test", page, "ctl00$BPH$btnSave", new NameValueCollection { { "ctl00$MPH$txtPortSMTP_SettingText", "2527" } });
				Assert.Equal(2527, domain.settings.smtpPort);
			}
			finally
			{
				store.Mailman.settings.ServerSettings.maxDomains = maxDomains;
				// The free edition runs one domain: the store's other tests need it alone.
				store.Mailman.DeleteDomain("sysadmin.test", true);
			}
		}

		[Fact]
		public void DomainWizardRefusesAnEmptyNameAndAddsADomainWithItsAdmin()
		{
			const string page = "SystemAdmin/frmAddEditDomain.aspx";
			string step = Get(page);
			Assert.EndsWith("Domain Name", Notice(Post(page, step, "ctl00$MPH$btnNext", new NameValueCollection())));
			// The free edition runs one domain: the test lifts the limit for its second one.
			int maxDomains = store.Mailman.settings.ServerSettings.maxDomains;
			store.Mailman.settings.ServerSettings.maxDomains = -1;
			try
			{
				step = Post(page, step, "ctl00$MPH$btnNext", new NameValueCollection { { "ctl00$MPH$txtDomainName", "wizard.test" }, { "ctl00$MPH$txtPortSMTP", "2528" } });
				step = Post(page, step, "ctl00$MPH$btnNext", new NameValueCollection { { "ctl00$MPH$txtDomainPath", Path.Combine(store.Root, "wizard.test") }, { "ctl00$MPH$txtAdminNewUserName", "boss" }, { "ctl00$MPH$txtAdminNewPassword", "Boss#2026pw" } });
				step = Post(page, step, "ctl00$MPH$btnNext", new NameValueCollection());
				Post(page, step, "ctl00$MPH$btnSave", new NameValueCollection());
				Domain domain;
				Assert.True(store.Mailman.GetDomain("wizard.test", out domain));
				Assert.Equal(2528, domain.settings.smtpPort);
				Assert.Equal("boss", domain.settings.mainDomainAdmin);
			}
			finally
			{
				store.Mailman.settings.ServerSettings.maxDomains = maxDomains;
				store.Mailman.DeleteDomain("wizard.test", true);
			}
		}

		[Fact]
		public void DomainWizardTellsWhenItsAdminCannotBeCreated()
		{
			const string page = "SystemAdmin/frmAddEditDomain.aspx";
			int maxDomains = store.Mailman.settings.ServerSettings.maxDomains, maxUsers = store.Mailman.settings.ServerSettings.maxUsers;
			// A second domain is allowed, but no further user: the server refuses the admin.
			store.Mailman.settings.ServerSettings.maxDomains = -1;
			store.Mailman.settings.ServerSettings.maxUsers = store.Mailman.UserCount;
			try
			{
				string step = Post(page, Get(page), "ctl00$MPH$btnNext", new NameValueCollection { { "ctl00$MPH$txtDomainName", "noadmin.test" } });
				step = Post(page, step, "ctl00$MPH$btnNext", new NameValueCollection { { "ctl00$MPH$txtDomainPath", Path.Combine(store.Root, "noadmin.test") }, { "ctl00$MPH$txtAdminNewUserName", "boss" }, { "ctl00$MPH$txtAdminNewPassword", "Boss#2026pw" } });
				step = Post(page, step, "ctl00$MPH$btnNext", new NameValueCollection());
				Assert.Equal("Failed to create the admin user", Notice(Post(page, step, "ctl00$MPH$btnSave", new NameValueCollection())));
			}
			finally
			{
				store.Mailman.settings.ServerSettings.maxDomains = maxDomains;
				store.Mailman.settings.ServerSettings.maxUsers = maxUsers;
				store.Mailman.DeleteDomain("noadmin.test", true);
			}
		}

		// An emptied size box is refused before anything is saved, the blacklist entry included.
		[Fact]
		public void FileStorageBlacklistDeleteWithAnEmptySizeTellsTheFailure()
		{
			string page = Get("SystemAdmin/frmFileStorage.aspx");
			int entries = store.Mailman.settings.FileStorageSettings.FileRestriction.BlackList.Count;
			string id = Regex.Match(page, "name=\"ctl00\\$MPH\\$BlackListGrid\\$cb\" value=\"([^\"]+)\"").Groups[1].Value;
			string deleted = Post("SystemAdmin/frmFileStorage.aspx", page, "ctl00$BPH$btnDelete", new NameValueCollection { { "ctl00$MPH$MaxFileSize_SettingText", "" }, { "ctl00$MPH$BlackListGrid$cb", id } });
			Assert.Contains("FailedToSaveSettings", Notice(deleted));
			Assert.Equal(entries, store.Mailman.settings.FileStorageSettings.FileRestriction.BlackList.Count);
		}

		[Fact]
		public void DomainStatisticsReportTellsAnUnreadableDate()
		{
			const string report = "SystemAdmin/frmSystemDomainStatistics.aspx";
			Assert.Equal("Please provide valid dates or use the calendar to select a date.", Notice(Post(report, Get(report), "ctl00$MPH$btnGetReport", new NameValueCollection { { "ctl00$MPH$calStartDate$txtDate", "someday" } })));
		}

		[Fact]
		public void LogLevelSavedOnTheLoggingPageReachesTheService()
		{
			// Saving sets the service's settings and reloads them from its file: the store's other
			// tests get back the settings they set in memory.
			FieldInfo[] fields = store.Mailman.settings.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
			Dictionary<FieldInfo, object> kept = new Dictionary<FieldInfo, object>();
			foreach (FieldInfo field in fields)
				kept[field] = field.GetValue(store.Mailman.settings);
			try
			{
				string page = Get("SystemAdmin/frmLogging.aspx");
				string saved = Post("SystemAdmin/frmLogging.aspx", page, "ctl00$BPH$btnSave", new NameValueCollection { { "ctl00$MPH$lstLogLevelSMTP_SettingDropDown", "-1000" } });
				Assert.Contains("SettingsSaved", Notice(saved));
				Assert.Equal(-1000, store.Mailman.settings.LogSettings.smtpLogLevel);
			}
			finally
			{
				foreach (KeyValuePair<FieldInfo, object> field in kept)
					if (!field.Key.IsInitOnly)
						field.Key.SetValue(store.Mailman.settings, field.Value);
				store.Mailman.settings.Save();
			}
		}

		// Runs a job that saves the service's settings, then gives the store's other tests back the
		// settings they set in memory.
		private void KeepingSettings(Action job)
		{
			Dictionary<FieldInfo, object> kept = new Dictionary<FieldInfo, object>();
			foreach (FieldInfo field in store.Mailman.settings.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				kept[field] = field.GetValue(store.Mailman.settings);
			try
			{
				job();
			}
			finally
			{
				foreach (KeyValuePair<FieldInfo, object> field in kept)
					if (!field.Key.IsInitOnly)
						field.Key.SetValue(store.Mailman.settings, field.Value);
				store.Mailman.settings.Save();
				store.Mailman.settings.Load();
			}
		}

		[Fact]
		public void SmtpSettingsPageSavesSessionTimeoutAndAutoSpamNotification()
		{
			KeepingSettings(() =>
			{
				string page = Get("SystemAdmin/frmSMTPSettings.aspx");
				Assert.Contains("Your settings have been saved.", Notice(Post("SystemAdmin/frmSMTPSettings.aspx", page, "ctl00$MPH$submitImgButton", new NameValueCollection
				{
					{ "ctl00$MPH$txtSessionTimeout", "25" }, { "ctl00$MPH$chkEnableAutoSpamNotification", "on" }, { "ctl00$MPH$txtAutoSpamNotificationAddress", "watch@servers.test" },
					{ "ctl00$MPH$txtAutoSpamNotificationCountThreshold", "40" }, { "ctl00$MPH$txtAutoSpamNotificationMonitorTime", "15" }
				})));
				// The service saved the settings to its file and loaded them again.
				Assert.Equal(25, store.Mailman.settings.SMTPSettings.smtpSessionTimeout);
				Assert.Equal("watch@servers.test", store.Mailman.settings.SMTPSettings.autoSpamNotificationAddress);
				Assert.Equal(40, store.Mailman.settings.SMTPSettings.autoSpamNotificationCountThreshold);
				Assert.Contains("value=\"watch@servers.test\"", Get("SystemAdmin/frmSMTPSettings.aspx"));
			});
		}

		[Fact]
		public void GeneralSpamPageSavesVerifySenderAndReverseDns()
		{
			KeepingSettings(() =>
			{
				string page = Get("SystemAdmin/frmGeneralSpamSettings.aspx");
				Assert.Contains("Your settings have been saved.", Notice(Post("SystemAdmin/frmGeneralSpamSettings.aspx", page, "ctl00$MPH$btnSave", new NameValueCollection
				{
					{ "ctl00$MPH$chkVerifySender", "on" }, { "ctl00$MPH$chkReverseDNS", "on" }, { "ctl00$MPH$txtTimeout", "7" }
				})));
				Assert.True(store.Mailman.settings.SpamCheckSettings.verifySenderEnabled);
				Assert.True(store.Mailman.settings.spamCheckReverseDns.Enabled);
				Assert.Equal(7, store.Mailman.settings.DeliverySettings.spamCheckTimeout);
			});
		}

		[Fact]
		public void SpamLevelOfTheSpamOptionsPageIsKept()
		{
			KeepingSettings(() =>
			{
				string page = Get("SystemAdmin/frmSpamOptions.aspx");
				Post("SystemAdmin/frmSpamOptions.aspx", page, "ctl00$MPH$Skintextimagebutton1", new NameValueCollection
				{
					{ "ctl00$MPH$WeightLow", "12" }, { "ctl00$MPH$DropDownListLow", "PrefixSubject" }, { "ctl00$MPH$TextBoxLow", "[LOW]" }
				});
				Assert.Equal(12, store.Mailman.settings.SpamCheckSettings.spamLevelLowWeight);
				Assert.Equal("[LOW]", store.Mailman.settings.SpamCheckSettings.spamLevelLowAction.argument);
			});
		}

		[Fact]
		public void SpamListAddedOnTheSpamListPageIsListed()
		{
			KeepingSettings(() =>
			{
				string page = Get("SystemAdmin/frmSpamListAdministration.aspx");
				string listed = Post("SystemAdmin/frmSpamListAdministration.aspx", page, "ctl00$MPH$btnAddIP4R", new NameValueCollection
				{
					{ "ctl00$MPH$txtName", "LocalList" }, { "ctl00$MPH$txtDomainLookup", "bl.servers.test" }, { "ctl00$MPH$txtNewDescription", "a list" }
				});
				Assert.Contains("<option value=\"LocalList\">LocalList (bl.servers.test)</option>", listed);
				Assert.Contains(store.Mailman.settings.SpamCheckSettings.spamIp4rLookups, l => l.lookupDomain == "bl.servers.test");
			});
		}

		[Fact]
		public void IntrusionRuleOfThePopupIsKeptWithItsActionAndListed()
		{
			KeepingSettings(() =>
			{
				const string popup = "SystemAdmin/frmIntrusionDetectionAdd.aspx";
				string page = Post(popup, Get(popup), "ctl00$MPH$ddAbuseDetectionTypes$SettingDropDown", new NameValueCollection { { "ctl00$MPH$ddAbuseDetectionTypes_SettingDropDown", "2" } });
				Post(popup, page, "ctl00$BPH$btnSave", new NameValueCollection
				{
					{ "ctl00$MPH$ddActionType_SettingDropDown", "Tarpit" }, { "ctl00$MPH$txtTimeFrame_SettingText", "10" }, { "ctl00$MPH$txtTriggerItemCount_SettingText", "50" },
					{ "ctl00$MPH$txtBlockTime_SettingText", "30" }, { "ctl00$MPH$txtNotifyEmail_SettingText", "watch@servers.test" }, { "ctl00$MPH$txtDescription_SettingText", "outbound spam" }
				});
				TemporaryIPBlocking rule = Array.Find(store.Mailman.settings.TempBlocking_InternalSpam, r => r.description == "outbound spam");
				Assert.Equal(50, rule.tempBlockConnectionThreshold);
				Assert.Equal("watch@servers.test", rule.notifyEmail);
				Assert.Equal(global::ZallaLio.RemoteInterface.DataClasses.IntrusionDetectionActionType.Tarpit, rule.action);
				Assert.Contains("frmIntrusionDetectionAdd.aspx?id=" + rule.guid, Get("SystemAdmin/frmIntrusionDetection.aspx"));
			});
		}

		[Fact]
		public void SenderWithTooManyBadSessionsIsRefusedBySmtpUntilRemoved()
		{
			KeepingSettings(() =>
			{
				string page = Get("SystemAdmin/frmSmtpKillList.aspx");
				Assert.Contains("Your settings have been saved.", Notice(Post("SystemAdmin/frmSmtpKillList.aspx", page, "ctl00$MPH$btnSave", new NameValueCollection
				{
					{ "ctl00$MPH$txtMaxBadSmtpSessions", "1" }, { "ctl00$MPH$txtBadSenderWatchPeriod", "10" }, { "ctl00$MPH$txtBadSenderBlockPeriod", "10" }
				})));
				store.Mailman.settings.SMTPSettings.MaxBadConsecutiveRecipients = 1;
				int smtpPort = ServerStore.FreePort();
				PooledSMTPServer server = new PooledSMTPServer(new PooledTcpServerSettings { name = "smtp", processingThreads = 2, logFilePath = Path.Combine(store.Mailman.settings.PathSettings.logPath, "smtpLog.log") });
				server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, smtpPort));
				server.Start();
				try
				{
					ServerStore.WaitUntil(() => server.IsRunning);
					// Two sessions end for unknown recipients: more than the one allowed.
					for (int session = 0; session < 2; session++)
						using (LineClient client = new LineClient(smtpPort))
						{
							client.SmtpReply();
							client.Command("HELO spammer.test");
							Assert.StartsWith("250", client.Command("MAIL FROM:<spam@bad.test>"));
							client.Command("RCPT TO:<nobody1@" + ServerStore.Domain + ">");
							client.Command("RCPT TO:<nobody2@" + ServerStore.Domain + ">");
							Assert.Equal("550 Too many bad consecutive recipients.", client.ReadLine());
						}
					using (LineClient client = new LineClient(smtpPort))
					{
						client.SmtpReply();
						client.Command("HELO spammer.test");
						Assert.Equal("550 Sender is temporarily blocked.", client.Command("MAIL FROM:<spam@bad.test>"));
					}
					Assert.Contains("removeSender=spam@bad.test", Get("SystemAdmin/frmCurrentlyBlockedIPs.aspx"));
					Get("SystemAdmin/frmCurrentlyBlockedIPs.aspx?removeSender=spam@bad.test");
					using (LineClient client = new LineClient(smtpPort))
					{
						client.SmtpReply();
						client.Command("HELO spammer.test");
						Assert.StartsWith("250", client.Command("MAIL FROM:<spam@bad.test>"));
					}
				}
				finally
				{
					server.Stop();
				}
			});
		}

		// The blacklist page's list, asked for once the admin's session has timed out: the wrapper
		// logs in again and gives the list.
		[Fact]
		public void IpAccessListIsReadAfterTheSessionTimedOut()
		{
			ZallaLio.RemoteInterface.DataClasses.UserData admin = RenbeRix.HelperClasses.LoginHelper.DoLogin("admin", "admin", false, "");
			admin.SessionStr = Guid.NewGuid().ToString("N");

			Assert.NotNull(RenbeRix.HelperClasses.RemoteWrapper.GetIpAccessList(admin, false));
		}

		[Fact]
		public void BlockedIpIsRefusedByTheSmtpListener()
		{
			string page = Get("SystemAdmin/frmBlackListAdd.aspx?add=blacklist");
			Post("SystemAdmin/frmBlackListAdd.aspx?add=blacklist", page, "ctl00$BPH$SaveTextImageButton", new NameValueCollection
			{
				{ "ctl00$MPH$AddIPAddress_SettingText", "127.0.0.2" }, { "ctl00$MPH$AddSMTPBox_SettingCheck", "on" }
			});
			int smtpPort = ServerStore.FreePort();
			PooledSMTPServer server = new PooledSMTPServer(new PooledTcpServerSettings { name = "smtp", processingThreads = 2, logFilePath = Path.Combine(store.Mailman.settings.PathSettings.logPath, "smtpLog.log") });
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, smtpPort));
			server.Start();
			try
			{
				ServerStore.WaitUntil(() => server.IsRunning);
				using (TcpClient blocked = new TcpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0)))
				{
					blocked.Connect(IPAddress.Loopback, smtpPort);
					blocked.ReceiveTimeout = 15000;
					Assert.Null(new StreamReader(blocked.GetStream()).ReadLine());
				}
				using (LineClient allowed = new LineClient(smtpPort))
					Assert.StartsWith("220", allowed.ReadLine());
			}
			finally
			{
				server.Stop();
				store.Mailman.settings.smtpIPAccessList.Clear();
				store.Mailman.settings.Save();
			}
		}

		// Adding an address again with a service unchecked takes it off that service's list.
		[Fact]
		public void UncheckedServiceOfTheBlacklistPopupLosesTheAddress()
		{
			const string popup = "SystemAdmin/frmBlackListAdd.aspx?add=blacklist";
			try
			{
				Post(popup, Get(popup), "ctl00$BPH$SaveTextImageButton", new NameValueCollection { { "ctl00$MPH$AddIPAddress_SettingText", "127.0.0.9" }, { "ctl00$MPH$AddSMTPBox_SettingCheck", "on" }, { "ctl00$MPH$AddPOPBox_SettingCheck", "on" } });
				Assert.Single(store.Mailman.settings.popIPAccessList);
				Post(popup, Get(popup), "ctl00$BPH$SaveTextImageButton", new NameValueCollection { { "ctl00$MPH$AddIPAddress_SettingText", "127.0.0.9" }, { "ctl00$MPH$AddSMTPBox_SettingCheck", "on" } });
				Assert.Empty(store.Mailman.settings.popIPAccessList);
				Assert.Single(store.Mailman.settings.smtpIPAccessList);
			}
			finally
			{
				store.Mailman.settings.smtpIPAccessList.Clear();
				store.Mailman.settings.popIPAccessList.Clear();
				store.Mailman.settings.Save();
			}
		}

		[Fact]
		public void AttackLimitOfTheIpAccessPageBlocksAnAddressUntilItIsRemoved()
		{
			TemporaryIPBlocking[] rules = store.Mailman.settings.TempBlocking_DosSmtp;
			string page = Get("SystemAdmin/frmIPBlackListWhiteList.aspx");
			Assert.Contains("Your settings have been saved.", Notice(Post("SystemAdmin/frmIPBlackListWhiteList.aspx", page, "ctl00$MPH$btnSave", new NameValueCollection
			{
				{ "ctl00$MPH$txtSmtpAttackNumber", "1" }, { "ctl00$MPH$txtSmtpAttackLength", "5" }, { "ctl00$MPH$txtSmtpAttackBlock", "5" }
			})));
			AccessManager smtp = store.Mailman.settings.AccessManagers_Smtp;
			try
			{
				Assert.False(smtp.IsBlackListed("127.0.0.3"));
				Assert.True(smtp.IsBlackListed("127.0.0.3"));
				Assert.Contains("<td class=\"datagriditem\">127.0.0.3</td><td class=\"datagriditem\">2</td>", Get("SystemAdmin/frmCurrentlyBlockedIPs.aspx"));
				Get("SystemAdmin/frmCurrentlyBlockedIPs.aspx?servertype=smtp&remove=127.0.0.3");
				Assert.False(smtp.IsBlackListedNoIncrement("127.0.0.3"));
			}
			finally
			{
				store.Mailman.settings.TempBlocking_DosSmtp = rules;
				store.Mailman.settings.TempBlocking_DosPop = store.Mailman.settings.TempBlocking_DosImap = new TemporaryIPBlocking[0];
				store.Mailman.settings.Save();
				store.Mailman.settings.Load();
			}
		}

		[Fact]
		public void QueuedMessageIsListedInTheSpoolAndDeleted()
		{
			SpoolMessage.AddMessageToSpool(store.Mailman.settings.PathSettings.spoolPath, "queued@remote.test", new[] { "someone@remote.example" }, "Subject: queued\r\n\r\nqueued\r\n");
			int interval = store.Mailman.settings.DeliverySettings.relayInterval;
			store.Mailman.settings.DeliverySettings.relayInterval = 600000;
			DeliveryManager delivery = DeliveryManager.Get();
			delivery.Start();
			try
			{
				ServerStore.WaitUntil(() => delivery.SpoolMessages.Length == 1);
				string page = Get("SystemAdmin/frmSpool.aspx");
				Assert.Contains("<td>queued@remote.test</td>", page);
				string id = Regex.Match(page, "data-id=\"(\\d+)\"").Groups[1].Value;
				string view = Get(HttpUtility.HtmlDecode(Regex.Match(page, "data-url=\"/([^\"]+)\"").Groups[1].Value));
				Assert.Contains("<div class='PreviewPrimary'>queued</div>", view);
				Post("SystemAdmin/frmSpool.aspx", page, "ctl00$BPH$btnDelete", new NameValueCollection { { "ctl00$MPH$HyperGrid1$cb", id } });
				ServerStore.WaitUntil(() => delivery.SpoolMessages.Length == 0);
			}
			finally
			{
				delivery.Stop();
				store.Mailman.settings.DeliverySettings.relayInterval = interval;
			}
		}

		[Fact]
		public void ForcedMessageOfTheOlderSpoolPageStaysQueuedAndIsDue()
		{
			SpoolMessage.AddMessageToSpool(store.Mailman.settings.PathSettings.spoolPath, "forced@remote.test", new[] { "someone@remote.example" }, "Subject: forced\r\n\r\nforced\r\n");
			int interval = store.Mailman.settings.DeliverySettings.relayInterval;
			store.Mailman.settings.DeliverySettings.relayInterval = 600000;
			DeliveryManager delivery = DeliveryManager.Get();
			delivery.Start();
			try
			{
				ServerStore.WaitUntil(() => delivery.SpoolMessages.Length == 1);
				string page = Get("frmManageSpool.aspx");
				Post("frmManageSpool.aspx", page, "ctl00$MPH$btnDoAction", new NameValueCollection { { Regex.Match(page, "name=\"([^\"]+chkSelect)\"").Groups[1].Value, "on" }, { "ctl00$MPH$lstActions", "force" } });
				SpoolMessage forced = delivery.SpoolMessages[0];
				Assert.False(forced.Kill);
				Assert.True(forced.BypassThrottling);
				forced.Kill = true;
				ServerStore.WaitUntil(() => delivery.SpoolMessages.Length == 0);
			}
			finally
			{
				delivery.Stop();
				store.Mailman.settings.DeliverySettings.relayInterval = interval;
			}
		}

		[Fact]
		public void TrustedSenderIsAddedListedAndDeleted()
		{
			KeepingSettings(() =>
			{
				const string popup = "SystemAdmin/frmTrustedSender.aspx";
				Post(popup, Get(popup), "ctl00$BPH$SaveButton", new NameValueCollection { { "ctl00$MPH$ValueSetting_SettingText", "Friend@Trusted.test" } });
				Assert.True(store.Mailman.settings.emailWhitelist.IsWhitelisted("friend@trusted.test"));
				string list = Get("SystemAdmin/frmTrustedSenders.aspx");
				string id = Regex.Match(list, "frmTrustedSender.aspx\\?id=([0-9a-f]+)").Groups[1].Value;
				Assert.Contains("value=\"friend@trusted.test\"", Get(popup + "?id=" + id));
				Post("SystemAdmin/frmTrustedSenders.aspx", list, "ctl00$BPH$btnDelete", new NameValueCollection { { "ctl00$MPH$HyperGrid1$cb", id } });
				Assert.False(store.Mailman.settings.emailWhitelist.IsWhitelisted("friend@trusted.test"));
			});
		}

		[Fact]
		public void PublishedDomainDefaultsReachTheDomain()
		{
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			int users = domain.settings.maxUsers, defaultUsers = store.Mailman.settings.domainDefaultSettings.MaxUsers;
			bool calendar = domain.settings.showCalendar, defaultCalendar = store.Mailman.settings.domainDefaultSettings.ShowCalendar;
			try
			{
				store.Mailman.settings.domainDefaultSettings.MaxUsers = 77;
				store.Mailman.settings.domainDefaultSettings.ShowCalendar = !calendar;
				const string page = "SystemAdmin/frmPublishDomainDefaults.aspx";
				Post(page, Get(page), "ctl00$BPH$btnPropagate", new NameValueCollection { { "ctl00$MPH$MaxUsers_SettingCheck", "on" }, { "ctl00$MPH$EnableCalendar_SettingCheck", "on" } });
				ServerStore.WaitUntil(() => domain.settings.maxUsers == 77 && domain.settings.showCalendar != calendar);
			}
			finally
			{
				store.Mailman.settings.domainDefaultSettings.MaxUsers = defaultUsers;
				store.Mailman.settings.domainDefaultSettings.ShowCalendar = defaultCalendar;
				domain.settings.maxUsers = users;
				domain.settings.showCalendar = calendar;
				domain.SaveSettings();
			}
		}

		[Fact]
		public void TrafficReportComesBackWithAChart()
		{
			Assert.Contains("<img class='reportChart'", Get("SystemAdmin/frmTrafficDashboard.aspx"));
		}
	}
}
