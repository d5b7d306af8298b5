using System.Collections.Generic;
using System.Web;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using RenbeRix.HelperClasses.WebDAV.Resources;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.Types;

namespace RenbeRix.HelperClasses.WebDAV.Providers
{
    /// <summary>
    /// The WebDAV root (webdav, webdav/principal): the user's principal, which is also the home of
    /// the calendar (webdav/cal) and the address book (webdav/ab) listed as its collections.
    /// It holds no files.
    /// </summary>
    public class RootProvider : ResourceProviderBase
    {
        public RootProvider(HttpApplication context, RequestSettings requestSettings)
            : base(context, requestSettings)
        {
        }

        public override string DisplayName
        {
            get { return RequestSettings.AuthenticationInfo.UserName; }
        }

        /// <summary>
        /// The principal's address: the WebDAV root of the application
        /// </summary>
        protected string PrincipalPath
        {
            get { return Context.VirtualAppPath() + "WebDAV/"; }
        }

        public override CommandResult Get(string path)
        {
            return new CommandResult() { ResultCode = 405, ResultError = "Method Not Allowed" };
        }

        public override CommandResult Put(string path, string Content, bool create, string ifExistsETag)
        {
            return new CommandResult() { ResultCode = 405, ResultError = "Method Not Allowed" };
        }

        public override CommandResult Delete(string path)
        {
            return new CommandResult() { ResultCode = 405, ResultError = "Method Not Allowed" };
        }

        protected override void EnsureFileResources()
        {
            if (_fileResources == null)
                _fileResources = new List<WebDAVResource>();
        }

        protected override void EnsureCollectionResources()
        {
            if (_collectionResources == null)
            {
                base.EnsureCollectionResources();

                var calendar = new CollectionResource();
                calendar.Properties.Add(new WebDAVProperty("resourcepath", Namespaces.DAV, PrincipalPath + "cal/"));
                calendar.Properties.Add(new WebDAVProperty("displayname", Namespaces.DAV, "Calendar"));
                calendar.Properties.Add(ResourceType(new WebDAVProperty("calendar", Namespaces.CalDAV, "")));
                var components = new WebDAVProperty("supported-calendar-component-set", Namespaces.CalDAV, "");
                var component = new WebDAVProperty("comp", Namespaces.CalDAV, "");
                component.Attributes["name"] = "VEVENT";
                components.SubProperties.Add(component);
                calendar.Properties.Add(components);
                calendar.Properties.Add(CreatePrivilegeSet());
                _collectionResources.Add(calendar);

                var addressBook = new CollectionResource();
                addressBook.Properties.Add(new WebDAVProperty("resourcepath", Namespaces.DAV, PrincipalPath + "ab/"));
                addressBook.Properties.Add(new WebDAVProperty("displayname", Namespaces.DAV, "Contacts"));
                addressBook.Properties.Add(ResourceType(new WebDAVProperty("addressbook", Namespaces.CardDAV, "")));
                addressBook.Properties.Add(CreatePrivilegeSet());
                _collectionResources.Add(addressBook);
            }
        }

        /// <summary>
        /// The principal properties (RFC 3744, RFC 4791 6.2.1, RFC 6352 7.1.1) clients look for
        /// to find the calendar and the address book.
        /// </summary>
        protected override WebDAVResource BuildSelfCollection(WebDAVResource thisCollection)
        {
            thisCollection.Properties.Add(ResourceType(new WebDAVProperty("principal", Namespaces.DAV, "")));
            thisCollection.Properties.Add(Href("current-user-principal", Namespaces.DAV, PrincipalPath));
            thisCollection.Properties.Add(Href("principal-URL", Namespaces.DAV, PrincipalPath));
            thisCollection.Properties.Add(Href("owner", Namespaces.DAV, PrincipalPath));
            thisCollection.Properties.Add(Href("calendar-home-set", Namespaces.CalDAV, PrincipalPath));
            thisCollection.Properties.Add(Href("addressbook-home-set", Namespaces.CardDAV, PrincipalPath));
            thisCollection.Properties.Add(Href("calendar-user-address-set", Namespaces.CalDAV, "mailto:" + RequestSettings.AuthenticationInfo.UserName));
            return base.BuildSelfCollection(thisCollection);
        }

        /// <summary>
        /// A resourcetype property: a collection, of the given kind
        /// </summary>
        protected static WebDAVProperty ResourceType(WebDAVProperty kind)
        {
            var resourceType = new WebDAVProperty("resourcetype", Namespaces.DAV, "");
            resourceType.SubProperties.Add(new WebDAVProperty("collection", Namespaces.DAV, ""));
            if (kind != null)
                resourceType.SubProperties.Add(kind);
            return resourceType;
        }

        /// <summary>
        /// A property whose value is one href
        /// </summary>
        protected static WebDAVProperty Href(string name, string ns, string href)
        {
            var property = new WebDAVProperty(name, ns, "");
            property.SubProperties.Add(new WebDAVProperty("href", Namespaces.DAV, href));
            return property;
        }
    }
}
