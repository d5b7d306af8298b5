using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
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
        private static readonly int port = HostSite();
        private readonly ServerStore store;

        private static int HostSite()
        {
            // The IM server replacement that the domain admin tests start takes 17002 before the site's two-way remoting.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DomainAdminTests).TypeHandle);
            string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "003_RenbeRix", "src"));
            WebHost.SiteHost host = (WebHost.SiteHost)ApplicationHost.CreateApplicationHost(typeof(WebHost.SiteHost), "/", site);
            int free = ServerStore.FreePort();
            host.Start(free);
            return free;
        }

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

        private class Browser
        {
            private readonly CookieContainer cookies = new CookieContainer();
            public string Html;
            public string Url;

            public Browser()
            {
                Get("login.aspx");
                Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=" + User + "@" + ServerStore.Domain, "ctl00$MPH$txtPassword=Secret-88y");
            }

            public void Get(string page)
            {
                Send(page, null);
            }

            // Posts the page last read back to itself: its hidden fields, the event target and the fields given.
            public void Post(string page, string target, params string[] fields)
            {
                var form = Regex.Matches(Html, "<input type=[\"']hidden[\"'][^>]*>").Cast<Match>()
                    .Select(input => new[] { Regex.Match(input.Value, "name=[\"']([^\"']*)[\"']").Groups[1].Value, HttpUtility.HtmlDecode(Regex.Match(input.Value, "value=[\"']([^\"']*)[\"']").Groups[1].Value) })
                    .Where(f => f[0] != "__EVENTTARGET").ToList();
                form.Add(new[] { "__EVENTTARGET", target });
                form.AddRange(fields.Select(f => new[] { f.Substring(0, f.IndexOf('=')), f.Substring(f.IndexOf('=') + 1) }));
                Send(page, Encoding.UTF8.GetBytes(string.Join("&", form.Select(f => HttpUtility.UrlEncode(f[0]) + "=" + HttpUtility.UrlEncode(f[1])))));
            }

            private void Send(string page, byte[] body)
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
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    Url = response.ResponseUri.PathAndQuery;
                    Html = reader.ReadToEnd();
                }
            }
        }

        // Each form's Manage categories opens the categories popup; its OK keeps the list once per name, and the
        // form posted back when the popup closes offers the new category; a contact saved with it keeps it.
        [Fact]
        public void ManagedCategoriesReachTheContactTaskAndNoteForms()
        {
            Browser cara = new Browser();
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

        // The contact link opens the contact of an address in the book, and a new contact for one not in it.
        [Fact]
        public void ContactLinkOpensTheAddressContactOrANewOne()
        {
            Browser cara = new Browser();
            cara.Get("Main/frmContactLinkGen.aspx?email=linked@other.test&displ=Linked");
            Assert.Equal("/Main/frmContact.aspx?email=linked@other.test&displ=Linked&nc=true&inpopup=true", cara.Url);
            cara.Post(cara.Url.TrimStart('/'), "ctl00$BPH$btnSavePopup");

            cara.Get("Main/frmContactLinkGen.aspx?email=linked@other.test");
            Assert.StartsWith("/Main/frmContact.aspx?guid=", cara.Url);
            Assert.Contains("value=\"Linked\"", cara.Html);
        }

        // The recipients popup lists the contacts' addresses (a category's contacts only, once chosen) and hands
        // the checked ones back to its opener.
        [Fact]
        public void RecipientsPopupHandsBackTheCheckedAddresses()
        {
            Browser cara = new Browser();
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
