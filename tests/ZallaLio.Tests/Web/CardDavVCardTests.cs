using System.Linq;
using EvbeDex.Standards.Contacts;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
    // The vCard text the CardDAV provider reads (PUT: ContactData.FromVCard(VCard.Parse(body)))
    // and writes (GET/REPORT: contact.ToVCard(..).ToString(), the text tests of addressbook-query).
    [Collection("Servers")]
    public class CardDavVCardTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
        private readonly string email = "paul@" + ServerStore.Domain;

        private const string ClientCard =
            "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Doe;Jane;;Dr.;\r\nFN:Jane Doe\r\nORG:Acme\\, Inc.;Sales\r\n" +
            "item1.EMAIL;type=INTERNET;type=WORK:jane@acme.example\r\nTEL;TYPE=CELL,VOICE:+1 555 0100\r\n" +
            "ADR;TYPE=HOME:;;1 Long Road;Springfield;IL;62701;USA\r\nNOTE:first line\\nsecond line that is long enough to be fol\r\n ded by the client\r\nEND:VCARD\r\n";

        public CardDavVCardTests(ServerStore store)
        {
        }

        [Fact]
        public void ClientCardIsStoredAndServedBackAsVCard30()
        {
            ContactData contact = ContactData.FromVCard(VCard.Parse(ClientCard));
            contact.Guid = "DAV-CONTACT-1";
            Mail mail = new Mail();
            mail.AddContactToAddressBook(session, email, contact);

            ContactData[] contacts;
            ContactGroupData[] groups;
            ContactGroupData favorites;
            mail.GetAddressBook(session, email, out contacts, out groups, out favorites);
            ContactData stored = contacts.Single(c => c.Guid == "DAV-CONTACT-1");
            Assert.Equal("jane@acme.example", stored.email);
            Assert.Equal("+1 555 0100", stored.mobilePhone);
            Assert.Equal("Springfield", stored.homeCity);

            VCard card = stored.ToVCard();
            card.Version = "3.0";
            string text = card.ToString();
            Assert.Contains("VERSION:3.0\r\n", text);
            Assert.Contains("TEL;TYPE=CELL,PREF:+1 555 0100\r\n", text);
            Assert.Contains("ORG:Acme\\, Inc.;Sales\r\n", text);
            Assert.Contains("first line\\nsecond line that is long enough to be folded by the client", text.Replace("\r\n ", ""));
            Assert.True(text.Split(new[] { "\r\n" }, System.StringSplitOptions.None).All(l => l.Length <= 75));
        }

        [Fact]
        public void OfficeAndDepartmentComeBackFromTheExportedCard()
        {
            ContactData contact = new ContactData { FirstName = "Jane", company = "Acme", CompanyDepartment = "Sales", CompanyOffice = "Room 12" };
            ContactData read = ContactData.FromVCard(VCard.Parse(contact.ToVCard("3.0").ToString()));
            Assert.Equal("Sales", read.CompanyDepartment);
            Assert.Equal("Room 12", read.CompanyOffice);
        }

        [Fact]
        public void TextMatchFollowsMatchTypeAndParameter()
        {
            VCard card = VCard.Parse(ClientCard);
            Assert.True(card.DAVSearch("EMAIL", null, "ends-with", "@ACME.example"));
            Assert.False(card.DAVSearch("EMAIL", null, "equals", "jane"));
            Assert.True(card.DAVSearch("FN", null, "contains", "ne D"));
            Assert.True(card.DAVSearch("TEL", "TYPE", "equals", "cell"));
            Assert.True(card.DAVSearchExists("ADR", "TYPE"));
            Assert.False(card.DAVSearchExists("PHOTO", null));
        }

        [Fact]
        public void VCard21BareTypesAndQuotedPrintableAreRead()
        {
            VCard card = VCard.Parse("BEGIN:VCARD\r\nVERSION:2.1\r\n" +
                "N;ENCODING=QUOTED-PRINTABLE;CHARSET=UTF-8:M=C3=BCller;Hans\r\nTEL;WORK;FAX:123\r\nEND:VCARD\r\n");
            Assert.Equal("Müller", card.Name.FamilyName);
            Assert.Equal("123", card.AllTelephones.GetTelephone("WORK", "FAX").TelephoneNumber);
            Assert.Contains("TEL;WORK;FAX:123\r\n", card.ToString());
        }
    }
}
