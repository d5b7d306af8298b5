namespace ZallaLio.WebDAV.Types
{
    /// <summary>
    /// Holds Namespace strings to be used during a webdav request or response
    /// </summary>
    public class Namespaces
    {
        /// <summary>
        /// Namespace for webdav locking, collections, mounts
        /// </summary>
        public const string DAV = "DAV:";
        /// <summary>
        /// Namespace for caldav types
        /// </summary>
        public const string CalDAV = "urn:ietf:params:xml:ns:caldav";
        /// <summary>
        /// Namespace for carddav types
        /// </summary>
        public const string CardDAV = "urn:ietf:params:xml:ns:carddav";
        /// <summary>
        /// Namespace for calendarserver.org types
        /// </summary>
        public const string CalServer = "http://calendarserver.org/ns/";
        /// <summary>
        /// Namespace to support types created by apple and included in iCal and addressbook transactions
        /// </summary>
        public const string AppleICal = "http://apple.com/ns/ical/";

        /// <summary>
        /// Returns a recommend prefix for a namespace
        /// </summary>
        /// <param name="NS">Namespace you need a prefix for</param>
        /// <returns>Recommended prefix, empty if not found</returns>
        public static string GetPrefix(string NS)
        {
            // The comparison is exact and case-sensitive. Any other namespace, null included, gets
            // an empty prefix.
            switch (NS)
            {
                // These prefixes appear on every element the properties write, so changing one
                // changes the XML that clients receive but not the namespaces.
                case CalServer:
                    return "CS";
                case DAV:
                    return "D";
                case CalDAV:
                    return "C";
                case CardDAV:
                    return "B";
                case AppleICal:
                    return "A";
                default:
                    return "";
            }
        }
    }
}
