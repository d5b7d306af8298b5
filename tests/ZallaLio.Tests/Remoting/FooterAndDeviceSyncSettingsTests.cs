using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Remoting
{
    // What the domain admin's footer page and the user's device sync popup save comes back after
    // the store reads the domain's and the user's files again.
    [Collection("Servers")]
    public class FooterAndDeviceSyncSettingsTests
    {
        private readonly ServerStore store;
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public FooterAndDeviceSyncSettingsTests(ServerStore store)
        {
            this.store = store;
        }

        [Fact]
        public void DomainFooterIsReadBackFromTheDomainsFile()
        {
            Mail mail = new Mail();
            DomainSettingsData settings = mail.GetDomainSettings(session, ServerStore.Domain);
            try
            {
                settings.FooterSettings.FooterText = "<p>Sent by <b>servers</b> &amp; co</p>";
                settings.FooterSettings.Enabled = true;
                settings.FooterSettings.ApplyToMailingLists = true;
                settings.FooterSettings.AllowOverride = true;
                mail.SetDomainSettings(session, ServerStore.Domain, settings);
                store.Mailman.ReloadDomain(ServerStore.Domain);

                var back = mail.GetDomainSettings(session, ServerStore.Domain).FooterSettings;
                Assert.Equal(new object[] { "<p>Sent by <b>servers</b> &amp; co</p>", true, true, true },
                    new object[] { back.FooterText, back.Enabled, back.ApplyToMailingLists, back.AllowOverride });
            }
            finally
            {
                settings.FooterSettings = new global::ZallaLio.Config.GlobalSettings.FooterSettings();
                mail.SetDomainSettings(session, ServerStore.Domain, settings);
            }
        }

        [Fact]
        public void ShowDeviceSyncAtLoginIsReadBackFromTheUsersFile()
        {
            string email = "ivy@" + ServerStore.Domain;
            Mail mail = new Mail();
            UserMailSettingsData data = mail.GetUsersMailSettings(session, email);
            try
            {
                data.showSUSC = true;
                mail.SetUsersMailSettings(session, email, data);

                store.Mailman.ReloadDomain(ServerStore.Domain);

                Assert.True(mail.GetUsersMailSettings(session, email).showSUSC);
            }
            finally
            {
                data.showSUSC = false;
                mail.SetUsersMailSettings(session, email, data);
            }
        }
    }
}
