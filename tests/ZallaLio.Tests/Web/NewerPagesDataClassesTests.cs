using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.Messages;
using ZallaLio.Config.Throttling;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Web
{
    /// <summary>
    /// The newer web pages' names on the remoting data classes reach the mail store.
    /// </summary>
    [Collection("Servers")]
    public class NewerPagesDataClassesTests
    {
        private readonly ServerStore store;
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public NewerPagesDataClassesTests(ServerStore store)
        {
            this.store = store;
        }

        [Fact]
        public void DomainThrottleSetThroughThrottleSettingsIsStoredAsOnOff()
        {
            Mail mail = new Mail();
            Domain domain;
            Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
            DomainSettings stored = domain.settings;
            int oldLimit = stored.maxMessagesPerHour;
            bool oldEnabled = stored.maxMessagesPerHourEnabled;
            try
            {
                DomainSettingsData data = mail.GetDomainSettings(session, ServerStore.Domain);
                data.ThrottleSettings.messagesPerHour = 77;
                data.ThrottleSettings.messagesAction = ThrottlingActions.Reject;
                mail.SetDomainSettings(session, ServerStore.Domain, data);

                Assert.Equal(77, stored.maxMessagesPerHour);
                Assert.True(stored.maxMessagesPerHourEnabled);
                // The store only delays over a limit, so the action read back is Delay.
                Assert.Equal(ThrottlingActions.Delay, mail.GetDomainSettings(session, ServerStore.Domain).ThrottleSettings.messagesAction);

                data.ThrottleSettings.messagesAction = ThrottlingActions.Disabled;
                mail.SetDomainSettings(session, ServerStore.Domain, data);
                Assert.False(stored.maxMessagesPerHourEnabled);
            }
            finally
            {
                stored.maxMessagesPerHour = oldLimit;
                stored.maxMessagesPerHourEnabled = oldEnabled;
            }
        }

        [Fact]
        public void UserThrottleKeepsTheOlderFieldsWhenThrottleSettingsIsUnchanged()
        {
            Mail mail = new Mail();
            string email = "ivy@" + ServerStore.Domain;

            UserMailSettingsData older = mail.GetUsersMailSettings(session, email);
            older.maxMessagesSentPerHour = 250;
            older.maxMessagesSentPerHourEnabled = true;
            mail.SetUsersMailSettings(session, email, older);
            UserMailSettingsData back = mail.GetUsersMailSettings(session, email);
            Assert.Equal(250, back.ThrottleSettings.messagesPerHour);
            Assert.Equal(ThrottlingActions.Delay, back.ThrottleSettings.messagesAction);

            back.ThrottleSettings.messagesAction = ThrottlingActions.Notification;
            mail.SetUsersMailSettings(session, email, back);
            Assert.False(mail.GetUsersMailSettings(session, email).maxMessagesSentPerHourEnabled);
        }

        [Fact]
        public void HostNameMapAndDefaultThrottleChangedByThePagesAreSaved()
        {
            Mail mail = new Mail();
            global::ZallaLio.Config.GlobalMailSettingsData settings = mail.GetGlobalMailSettings(session);
            int oldLimit = settings.domainDefaultSettings.MaxMessagesPerHour;
            bool oldEnabled = settings.domainDefaultSettings.MaxMessagesPerHourEnabled;
            try
            {
                settings.ServerSettings.hostNameMap["127.0.0.9"] = "mx9.servers.test";
                settings.DomainDefaultSettings.ThrottleSettings.messagesPerHour = 321;
                settings.DomainDefaultSettings.ThrottleSettings.messagesAction = ThrottlingActions.Delay;
                mail.SetGlobalMailSettings(session, settings);

                Assert.Equal("mx9.servers.test", store.Mailman.settings.GetHostName("127.0.0.9:25"));
                Assert.Equal(321, store.Mailman.settings.domainDefaultSettings.MaxMessagesPerHour);
                Assert.True(store.Mailman.settings.domainDefaultSettings.MaxMessagesPerHourEnabled);
            }
            finally
            {
                settings = mail.GetGlobalMailSettings(session);
                settings.ServerSettings.hostNameMap.Remove("127.0.0.9");
                settings.domainDefaultSettings.MaxMessagesPerHour = oldLimit;
                settings.domainDefaultSettings.MaxMessagesPerHourEnabled = oldEnabled;
                mail.SetGlobalMailSettings(session, settings);
            }
            Assert.DoesNotContain("127.0.0.9=mx9.servers.test", store.Mailman.settings.ServerSettings.ipHostnameMaps);
        }

        [Fact]
        public void DomainDataCountsTheDomainsUsers()
        {
            DomainData data = new Mail().GetDomain(session, ServerStore.Domain);
            Domain domain;
            Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));

            Assert.Equal(domain.UserCount, data.UserCount);
            Assert.True(data.UserCount >= 5);
        }

        [Fact]
        public void XmlLogWriterLeavesOutOfTheLogWhatIsWrittenWithLogOff()
        {
            System.IO.StringWriter answer = new System.IO.StringWriter();
            global::ZallaLio.Config.Logging.XmlLogWriter writer = new global::ZallaLio.Config.Logging.XmlLogWriter(answer);
            writer.WriteStartElement("multistatus", "DAV:");
            writer.WriteElementString("href", "DAV:", "/a");
            writer.Log = false;
            writer.WriteElementString("status", "DAV:", "HTTP/1.1 404 Not Found");
            writer.Log = true;
            writer.WriteEndElement();
            writer.Flush();

            Assert.Contains("404", answer.ToString());
            Assert.Contains("/a", writer.LogText);
            Assert.DoesNotContain("404", writer.LogText);
        }

        [Fact]
        public void CalendarPartIsFoundBelowTheMainPart()
        {
            MessageData message = new MessageData();
            MessagePartData text = new MessagePartData { type = "text", subType = "plain" };
            MessagePartData calendar = new MessagePartData { type = "TEXT", subType = "Calendar" };
            message.mainPart.type = "multipart";
            message.mainPart.MessageParts.Add(text);
            message.mainPart.MessageParts.Add(calendar);

            Assert.Same(calendar, message.FindCalendarSubPart(message.mainPart));
            Assert.Null(message.FindCalendarSubPart(text));
        }
    }
}
