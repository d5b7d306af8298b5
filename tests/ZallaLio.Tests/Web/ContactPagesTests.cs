using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
    /// <summary>
    /// The contact, task and note forms' Manage categories popup and the contact link page, as the web host runs
    /// them: the site served by WebHost's SiteHost, a user's browser session posting the pages.
    /// </summary>
    [Collection("Servers")]
    public class ContactPagesTests : IDisposable
    {
        private const string User = "cara";
        private static readonly int port = SiteBrowser.HostSite();
        private readonly ServerStore store;

        public ContactPagesTests(ServerStore store)
        {
            this.store = store;
            global::EvbeDex.ZallaLio.MailStore.User user;
            if (!store.Mailman.GetUser(ServerStore.Domain, User, out user))
                Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, "Secret-88y", User, SecurityFlags.BasicUser, false, 0, ""));
        }

        // The user goes again after each test: the store's free edition counts ten users.
        public void Dispose()
        {
            store.Mailman.DeleteUser(ServerStore.Domain, User);
        }

        // Each form's Manage categories opens the categories popup; its OK keeps the list once per name, and the
        // form posted back when the popup closes offers the new category; a contact saved with it keeps it.
        [Fact]
        public void ManagedCategoriesReachTheContactTaskAndNoteForms()
        {
            SiteBrowser cara = new SiteBrowser(port, User, "Secret-88y");
            string category = null;
            foreach (string form in new[] { "Main/frmTask.aspx", "Main/frmNote.aspx", "Main/frmContact.aspx?nc=true" })
            {
                cara.Get(form);
                Assert.Contains("SpawnHyperWindow(&#39;frmPopupContactCategories.aspx&#39;", cara.Html);
                string page = cara.Html;

                category = "Cat" + Guid.NewGuid().ToString("N").Substring(0, 6);
                cara.Get("Main/frmPopupContactCategories.aspx");
                cara.Post("Main/frmPopupContactCategories.aspx", "ctl00$BPH$OKImageButton", "ctl00$MPH$txtCategories_SettingText=Work, " + category + "\nwork");
                Assert.Contains("ClosePopup();", cara.Html);
                cara.Get("Main/frmPopupContactCategories.aspx");
                Assert.Contains("Work, " + category + "</textarea>", cara.Html);

                cara.Html = page;
                cara.Post(form, "");
                Assert.Contains(category, cara.Html);
            }

            string box = Regex.Match(cara.Html, "name=\"([^\"]*chkCategories[^\"]*)\" value=\"" + category + "\"").Groups[1].Value;
            cara.Post("Main/frmContact.aspx?nc=true", "ctl00$BPH$btnSave", "ctl00$MPH$wucContactInfo$txtDisplayAs_SettingText=Cat Person", box + "=" + category);
            global::EvbeDex.ZallaLio.MailStore.User user;
            Assert.True(store.Mailman.GetUser(ServerStore.Domain, User, out user));
            Assert.Equal(new[] { category }, user.AddressBook.GetContacts().Single(c => c.Name.DisplayAs == "Cat Person").Categories);
        }

        // The grid setup's up arrow of the first column leaves it first, and the second column's then puts that one first.
        [Fact]
        public void GridSetupUpArrowOfTheFirstColumnKeepsTheOrder()
        {
            SiteBrowser cara = new SiteBrowser(port, User, "Secret-88y");
            const string page = "UserControls/Popups/frmGridSetup.aspx?type=contacts";
            cara.Get(page);
            foreach (int id in new[] { 1, 2 })
                cara.Post(page, "ctl00$MPH$lnkRefreshGrid", "__EVENTARGUMENT=ctl00_MPH_HyperGrid1_moveup," + id);
            int second = cara.Html.IndexOf("chk_column_2\"");
            Assert.True(second > 0 && second < cara.Html.IndexOf("chk_column_1\""), cara.Html);
        }

        // The contact link opens the contact of an address in the book, and a new contact for one not in it.
        [Fact]
        public void ContactLinkOpensTheAddressContactOrANewOne()
        {
            SiteBrowser cara = new SiteBrowser(port, User, "Secret-88y");
            cara.Get("Main/frmContactLinkGen.aspx?email=linked@other.test&displ=Linked");
            Assert.Equal("/Main/frmContact.aspx?email=linked@other.test&displ=Linked&nc=true&inpopup=true", cara.Url);
            cara.Post(cara.Url.TrimStart('/'), "ctl00$BPH$btnSavePopup");

            cara.Get("Main/frmContactLinkGen.aspx?email=linked@other.test");
            Assert.StartsWith("/Main/frmContact.aspx?guid=", cara.Url);
            Assert.Contains("value=\"Linked\"", cara.Html);
        }

        // An address with a plus tag, not in the book, reaches the new contact as it is.
        [Fact]
        public void ContactLinkKeepsTheAddressPlusTag()
        {
            SiteBrowser cara = new SiteBrowser(port, User, "Secret-88y");
            cara.Get("Main/frmContactLinkGen.aspx?email=" + HttpUtility.UrlEncode("ann+news@other.test") + "&displ=Ann");
            cara.Post(cara.Url.TrimStart('/'), "ctl00$BPH$btnSavePopup");
            global::EvbeDex.ZallaLio.MailStore.User user;
            Assert.True(store.Mailman.GetUser(ServerStore.Domain, User, out user));
            Assert.Contains(user.AddressBook.GetContacts(), c => c.Name.DisplayAs == "Ann" && c.EmailAddress.Contains("ann+news@other.test"));
        }

        // The recipients popup lists the contacts' addresses (a category's contacts only, once chosen) and hands
        // the checked ones back to its opener.
        [Fact]
        public void RecipientsPopupHandsBackTheCheckedAddresses()
        {
            SiteBrowser cara = new SiteBrowser(port, User, "Secret-88y");
            cara.Get("Main/frmContactLinkGen.aspx?email=picked@other.test&displ=Picked");
            cara.Post(cara.Url.TrimStart('/'), "ctl00$BPH$btnSavePopup");
            string list = "Main/frmPopupContactsList.aspx";
            cara.Get("Main/frmPopupContactCategories.aspx");
            cara.Post("Main/frmPopupContactCategories.aspx", "ctl00$BPH$OKImageButton", "ctl00$MPH$txtCategories_SettingText=Work");

            cara.Get(list);
            Assert.Contains("value=\"picked@other.test\"", cara.Html);
            cara.Post(list, "ctl00$TPH$cmboContactLists", "ctl00$TPH$cmboContactLists=1 " + Convert.ToBase64String(Encoding.UTF8.GetBytes("work")));
            Assert.DoesNotContain("picked@other.test", cara.Html);

            cara.Get(list);
            cara.Post(list, "ctl00$BPH$OKImageButton", "ctl00$TPH$cmboContactLists=0", "ctl00$MPH$HyperGrid1$cb=picked@other.test");
            Assert.Contains("ReturnData('\\\"Picked\\\" \\x3cpicked@other.test\\x3e; '); ClosePopup();", cara.Html);
        }
    }
}
