using System;
using System.Linq;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
    /// <summary>
    /// The webmail's move-to-folder popup (frmMoveMessage), opened as frmMessages opens it and posted as a browser does.
    /// </summary>
    [Collection("Servers")]
    public class MoveMessagePopupTests : IDisposable
    {
        private const string Password = "Secret-88y";
        private static readonly int port = SiteBrowser.HostSite();
        private readonly ServerStore store;
        private readonly string user = "mov" + Guid.NewGuid().ToString("N").Substring(0, 6);

        public MoveMessagePopupTests(ServerStore store)
        {
            this.store = store;
            Assert.True(store.Mailman.AddUser(ServerStore.Domain, user, Password, user, SecurityFlags.BasicUser, false, 0, ""));
        }

        // The free edition counts the store's users.
        public void Dispose()
        {
            store.Mailman.DeleteUser(ServerStore.Domain, user);
        }

        // Cancel closes the popup, and the list posts no move for a popup closed with nothing handed back; the page's
        // script puts the clicked node's folder (the selected one's on load) in selectedFolder, which OK hands back and
        // frmMessages moves the message to.
        [Fact]
        public void ClickedFolderIsHandedBackAndTheMessageMovedThereCancelCloses()
        {
            store.AddInboxMessage(user, "Move me", "Now.");
            MailboxManager mm;
            Assert.True(store.Mailman.GetMailboxManager(user + "@" + ServerStore.Domain, out mm));
            mm.CreateMailbox("Projects");
            SiteBrowser browser = new SiteBrowser(port, user, Password);
            browser.Get("Main/frmMoveMessage.aspx");
            Assert.Contains("id=\"ctl00_BPH_btnClose\" class=\"button \" href=\"#\" onclick=\"ClosePopup(); return false;\"", browser.Html);
            Assert.Contains("getElementById('ctl00_MPH_treeFolders'), field = document.getElementById('ctl00_MPH_selectedFolder')", browser.Html);
            Assert.Contains("field.value = node.getAttribute('folder')", browser.Html);

            string folder = Regex.Match(browser.Html, "<li [^>]*folder=\"([^\"]*)\" name=\"Projects\"").Groups[1].Value;
            browser.Post("Main/frmMoveMessage.aspx", "ctl00$BPH$btnOK", "ctl00$MPH$selectedFolder=" + folder);
            string picked = Regex.Match(browser.Html, "ReturnData\\('([^']*)'\\); ClosePopup\\(\\);").Groups[1].Value;
            uint uid = mm.GetMailbox("Inbox").MessageArr.Cast<MailMessage>().Single().Uid;
            browser.Get("Main/frmMessages.aspx?folder=Inbox");
            Assert.Contains("function (folder) { if (folder == null) return;", browser.Html);
            browser.Post("Main/frmMessages.aspx?folder=Inbox", "ctl00$Split$GP$MPH$lnkMoveFolder", "ctl00$Split$GP$MPH$HyperGrid1$cb=Inbox*" + user + "*" + uid,
                "ctl00$Split$GP$MPH$hfSelectedFolder=" + picked);
            Assert.Single(mm.GetMailbox("Projects").MessageArr);
        }
    }
}
