using System.Web;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using RenbeRix.HelperClasses.WebDAV.Resources;
using ZallaLio.WebDAV.Types;

namespace RenbeRix.HelperClasses.WebDAV.Providers
{
    /// <summary>
    /// The service discovery addresses (/.well-known/caldav, /.well-known/carddav, RFC 6764) and the
    /// site root: answered like the root, under the address asked for, so a client finds the
    /// principal, the calendar and the address book from there.
    /// </summary>
    public class AutoDiscoverProvider : RootProvider
    {
        public AutoDiscoverProvider(HttpApplication context, RequestSettings requestSettings)
            : base(context, requestSettings)
        {
        }

        protected override WebDAVResource BuildSelfCollection(WebDAVResource thisCollection)
        {
            // Added first, so it is the resourcepath the collection reports (the base adds the
            // directory's path after it).
            thisCollection.Properties.Add(new WebDAVProperty("resourcepath", Namespaces.DAV, Context.Request.Path));
            return base.BuildSelfCollection(thisCollection);
        }
    }
}
