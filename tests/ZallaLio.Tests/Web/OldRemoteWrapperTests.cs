using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.Smarthost;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Web
{
    // What the older web generation (EvbeDex.ZallaLio.Remoting.RemoteWrapper) needs of the
    // service: its login, whose user name and password go encrypted with CryptographyHelper's
    // instance API keyed by new Random(key.GetHashCode()) (the key is the characters of
    // InitializeSession's base64 string), and the members only it calls (008's
    // RemoteMail.WebServices.cs over remoting, src/EvbeDex.ZallaLio's Mail.WebServices.cs in process).
    [Collection("Servers")]
    public class OldRemoteWrapperTests
    {
        private readonly string email = "ivy@" + ServerStore.Domain;
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public OldRemoteWrapperTests(ServerStore store)
        {
            // RemoteMailTests hosts the service's remoting objects once for the whole collection.
            RuntimeHelpers.RunClassConstructor(typeof(RemoteMailTests).TypeHandle);
        }

        // RemoteWrapper.Encrypt, as the wrapper does it.
        private static byte[] Encrypt(string key, string text)
        {
            CryptographyHelper cryptHelper = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            Random rnd = new Random(key.GetHashCode());
            cryptHelper.SetKey(ref rnd);
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
                bytes[i] = (byte)text[i];
            return cryptHelper.Encode(bytes);
        }

        private static UserData Login(Mail mail, string user, string password)
        {
            string sessionStr = mail.InitializeSession();
            string key = "";
            foreach (byte b in Convert.FromBase64String(sessionStr))
                key += (char)b;
            return mail.Login(sessionStr, Encrypt(key, user), Encrypt(key, password), true, false);
        }

        [Fact]
        public void ServiceAcceptsTheOlderWebsEncryptedLogin()
        {
            Mail mail = new Mail();
            UserData user = Login(mail, email, "ivy-pw");

            Assert.Equal(email, user.EmailAddress);
            Assert.Equal("ivy Example", mail.GetUser(user.sessionStr, email).fullName);
        }

        [Fact]
        public void HelpersSeededAlikeDecodeWhatTheOtherEncoded()
        {
            // SetSysAdminLogin / GetSysAdminLogin rebuild the helper from the same seed.
            CryptographyHelper a = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            CryptographyHelper b = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            Random ra = new Random(42), rb = new Random(42), rc = new Random(43);
            a.SetKey(ref ra);
            b.SetKey(ref rb);
            byte[] secret = { 97, 100, 109, 105, 110 };
            byte[] encoded = a.Encode(secret);

            Assert.NotEqual(secret, encoded);
            Assert.Equal(secret, b.Decode(encoded));
            CryptographyHelper other = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            other.SetKey(ref rc);
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => other.Decode(encoded));
        }

        [Fact]
        public void CalendarLookupIsReplacedAsAWholeAndSaved()
        {
            Mail mail = new Mail();
            CalendarLookup lookup = new CalendarLookup();
            lookup.Add(new CalendarLookupData { guid = "h2a-first", userName = email, calendarName = "Work" });
            mail.UpdateCalendarLookup(lookup);

            lookup = new CalendarLookup();
            lookup.Add(new CalendarLookupData { guid = "h2a-second", userName = email, calendarName = "Home" });
            mail.UpdateCalendarLookup(lookup);

            List<CalendarLookupData> entries = mail.GetCalendarLookup().CalendarLookupDataList;
            Assert.DoesNotContain(entries, d => d.guid == "h2a-first");
            Assert.Contains(entries, d => d.guid == "h2a-second" && d.calendarName == "Home");
            Assert.Contains("h2a-second", File.ReadAllText(Path.Combine(mail.GetCalendarLookup().directory, "calendarLookup.xml")));
            mail.UpdateCalendarLookup(new CalendarLookup());
        }

        [Fact]
        public void OlderMailingListCallsWorkByTheListsAddress()
        {
            string address = "h2alist@" + ServerStore.Domain;
            RemoteMail.AddMailList(session, ServerStore.Domain, "h2alist", "carol@" + ServerStore.Domain, "Older API list");
            try
            {
                MailListBaseSettings settings = RemoteMail.GetMailListMainSettings(session, address);
                Assert.Equal("Older API list", settings.description);
                settings.postingPermissions = MailListPostOptions.Anyone;
                settings.subject = "[h2a]";
                RemoteMail.SetMailListMainSettings(session, address, settings);
                RemoteMail.SetMailListSubscribers(session, address, new[] { "reader@remote.test" });
                RemoteMail.SetMailListPosterList(session, address, new[] { "poster@remote.test" });

                settings = RemoteMail.GetMailListMainSettings(session, address);
                Assert.Equal(MailListPostOptions.Anyone, settings.postingPermissions);
                Assert.Equal("[h2a]", settings.subject);
                Assert.Equal(new[] { "reader@remote.test" }, RemoteMail.GetMailListSubscribers(session, address));
                Assert.Equal(new[] { "poster@remote.test" }, RemoteMail.GetMailListPosterList(session, address));
                Assert.Empty(RemoteMail.GetMailListKillList(session, address));
            }
            finally
            {
                RemoteMail.DeleteMailList(session, address);
            }
            Assert.DoesNotContain(RemoteMail.GetMailListNames(session, ServerStore.Domain), i => i.name == "h2alist");
        }

        [Fact]
        public void DomainForwardingBlocksAreTheDomainForwardSmartHosts()
        {
            List<SmartHost> before = RemoteMail.GetSmarthostServers(session);
            SmartHost backup = new SmartHost();
            backup.Address = "backup.remote.test";
            RemoteMail.SetSmarthostServers(session, new List<SmartHost> { backup });
            try
            {
                RemoteMail.AddDomainForwardingBlock(session, "relay.remote.test", new[] { "a.test", "b.test" });
                DomainForwardingData data = RemoteMail.GetDomainForwarding(session, true);
                Assert.Single(data.blocks);
                Assert.Equal(new[] { "a.test", "b.test" }, data.blocks[0].domains);
                Assert.Empty(RemoteMail.GetDomainForwarding(session, false).blocks[0].domains);

                RemoteMail.SetDomainForwardingBlock(session, data.blocks[0].blockID, "other.remote.test", new[] { "c.test" });
                DomainForwardingBlockData block = RemoteMail.GetDomainForwardingBlock(session, 0);
                Assert.Equal("other.remote.test", block.targetAddress);
                Assert.Equal(new[] { "c.test" }, block.domains);

                RemoteMail.DeleteDomainForwardingBlock(session, 0);
                Assert.Empty(RemoteMail.GetDomainForwarding(session, true).blocks);
                Assert.Null(RemoteMail.GetDomainForwardingBlock(session, 0));
                Assert.Contains(RemoteMail.GetSmarthostServers(session), h => h.Address == "backup.remote.test" && h.Type == SmartHostType.BackupMX);
            }
            finally
            {
                RemoteMail.SetSmarthostServers(session, before);
            }
        }
    }
}
