using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using EvbeDex.Standards.Contacts;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using RenbeRix.HelperClasses.WebDAV.Resources;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.Types;

namespace RenbeRix.HelperClasses.WebDAV.Providers
{
    /// <summary>
    /// The logged-in user's address book as a CardDAV address book collection (webdav/ab). Each
    /// contact is the file GUID.vcf (vCard 3.0).
    /// </summary>
    public class ContactProvider : ResourceProviderBase
    {
        private UserData _user;
        private ContactData[] _contacts;

        public ContactProvider(HttpApplication context, RequestSettings requestSettings)
            : base(context, requestSettings)
        {
        }

        public override string DisplayName
        {
            get { return "Contacts"; }
        }

        /// <summary>
        /// The user of the request's login
        /// </summary>
        protected UserData User
        {
            get
            {
                if (_user == null)
                    _user = RemoteWrapper.Login(RequestSettings.AuthenticationInfo.UserName, RequestSettings.AuthenticationInfo.Password, false);
                return _user;
            }
        }

        /// <summary>
        /// The address book's contacts, read once per request
        /// </summary>
        protected ContactData[] Contacts
        {
            get
            {
                if (_contacts == null)
                {
                    ContactGroupData[] groups;
                    ContactGroupData favorites;
                    RemoteWrapper.GetAddressBook(User, User.EmailAddress, out _contacts, out groups, out favorites);
                }
                return _contacts;
            }
        }

        public override CommandResult Get(string path)
        {
            ContactData contact = FindContact(path);
            if (contact == null)
                return new CommandResult() { ResultCode = 404, ResultError = "Not Found" };
            Context.Response.ContentType = "text/vcard";
            Context.Response.AppendHeader("ETag", "\"" + new ContactResource(contact, VirtualPath).ETag + "\"");
            return new CommandResult() { ResultCode = 200, ResultText = contact.ToVCard("3.0").ToString() };
        }

        public override CommandResult Put(string path, string Content, bool create, string ifExistsETag)
        {
            string guid = FileGuid(path);
            if (!guid.HasValue())
                return new CommandResult() { ResultCode = 400, ResultError = "Bad command" };
            ContactData contact = ContactData.FromVCard(VCard.Parse(Content));
            if (contact == ContactData.Empty)
                return new CommandResult() { ResultCode = 415, ResultError = "Unsupported Media Type" };

            ContactData existing = FindContact(path);
            if (existing != null && create)
                return new CommandResult() { ResultCode = 204 };
            if (existing != null && ifExistsETag != null && ifExistsETag != new ContactResource(existing, VirtualPath).ETag)
                return new CommandResult() { ResultCode = 412, ResultError = "Precondition Failed" };

            // The file name is the contact's id, so the same path reads it back; the store
            // replaces the contact of that id.
            contact.Guid = guid;
            contact.LastModifiedUtc = DateTime.UtcNow;
            RemoteWrapper.AddContactToAddressBook(User, User.EmailAddress, contact);
            Context.Response.AppendHeader("ETag", "\"" + new ContactResource(contact, VirtualPath).ETag + "\"");
            return new CommandResult() { ResultCode = existing == null ? 201 : 204 };
        }

        public override CommandResult Delete(string path)
        {
            ContactData contact = FindContact(path);
            if (contact == null)
                return new CommandResult() { ResultCode = 404, ResultError = "Not Found" };
            RemoteWrapper.DeleteContact(User, User.EmailAddress, contact.Guid);
            return new CommandResult() { ResultCode = 204 };
        }

        protected override void EnsureFileResources()
        {
            if (_fileResources == null)
            {
                _fileResources = new List<WebDAVResource>();
                foreach (ContactData contact in Contacts)
                    _fileResources.Add(new ContactResource(contact, VirtualPath));
            }
        }

        /// <summary>
        /// The address book collection's properties (RFC 6352 6.2); getctag changes whenever a
        /// contact does.
        /// </summary>
        protected override WebDAVResource BuildSelfCollection(WebDAVResource thisCollection)
        {
            var resourceType = new WebDAVProperty("resourcetype", Namespaces.DAV, "");
            resourceType.SubProperties.Add(new WebDAVProperty("collection", Namespaces.DAV, ""));
            resourceType.SubProperties.Add(new WebDAVProperty("addressbook", Namespaces.CardDAV, ""));
            thisCollection.Properties.Add(resourceType);
            var etags = new StringBuilder();
            foreach (ContactData contact in Contacts)
                etags.Append(contact.Guid).Append(contact.LastModifiedUtc.ToBinary());
            thisCollection.Properties.Add(new WebDAVProperty("getctag", Namespaces.CalServer, CalendarResource.GetETag(etags.ToString())));
            return base.BuildSelfCollection(thisCollection);
        }

        /// <summary>
        /// The contact the path's file name ("GUID.vcf") names, or null
        /// </summary>
        private ContactData FindContact(string path)
        {
            string guid = FileGuid(path);
            if (!guid.HasValue())
                return null;
            return Contacts.FirstOrDefault(contact => guid.EqualsInvariant(contact.Guid));
        }

        private static string FileGuid(string path)
        {
            string name = HttpUtility.UrlDecode(path.Substring(path.LastIndexOf('/') + 1));
            return name.EndsWith(".vcf", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
        }
    }
}
