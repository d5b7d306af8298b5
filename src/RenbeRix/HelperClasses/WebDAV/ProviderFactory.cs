/*
 * Chooses a WebDAV resource provider from a request path. The last segment is cut off, and the
 * remaining folder is matched against fixed contact, calendar and root paths. Empty or .well-known
 * paths go to autodiscovery, a GUID second segment selects calendars, and anything else throws.
 */
using System;
using System.Web;
using ZallaLio.WebDAV.Exceptions;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Providers;

namespace RenbeRix.HelperClasses.WebDAV
{
	public class ProviderFactory
	{
		public static ResourceProviderBase GetProvider(string path, HttpApplication Context, RequestSettings RequestSettings)
		{
			// Example: "/webdav/cal/event.ics" becomes "webdav/cal"; a path with no slash is left
			// as it is.
			int fragString = path.LastIndexOf('/');
			if(fragString >= 0)
				path = path.Substring(0, fragString).Trim('/');

			if(path.EqualsInvariant("webdav/ab"))
				return new ContactProvider(Context, RequestSettings);

			if (path.EqualsInvariant("webdav/cal") || path.EqualsInvariant("webdav/.well-known/caldav"))
				return new CalendarProvider(Context, RequestSettings);

			if (path.EqualsInvariant("webdav") || path.EqualsInvariant("webdav/principal") || path.EqualsInvariant("webdav/principals"))
				return new RootProvider(Context, RequestSettings);

			if (path.IsNullOrEmpty() || path.StartsWith(".well-known") || path.EndsWith(".well-known")) //Windows Mobile auto discover doesn't use full .well-known path, so account for that
				return new AutoDiscoverProvider(Context, RequestSettings);

			var fragments = path.Split('/');
			Guid calGuid;
			if(fragments.Length > 1 && Guid.TryParse(fragments[1], out calGuid))
				return new CalendarProvider(Context, RequestSettings);

			throw new WebDAVInvalidPathException("Path not found");
		}
	}
}
