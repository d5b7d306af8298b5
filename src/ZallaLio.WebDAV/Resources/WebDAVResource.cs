using System.Linq;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Property;

namespace ZallaLio.WebDAV.Resources
{
    /// <summary>
    /// Defines a resource for custom use
    /// </summary>
    public class WebDAVResource
    {
        /// <summary>
        /// Collection of properties for this resource
        /// </summary>
        public WebDAVPropertyCollection Properties { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public WebDAVResource()
        {
            this.Properties = new WebDAVPropertyCollection();
        }

        /// <summary>
        /// URI for resource
        /// </summary>
        public string ResourcePath
        {
            get
            {
                // The indexer matches on Name only and returns null when no property has that
                // name, so a resource without "resourcepath" reports an empty path.
                WebDAVProperty prop = this.Properties["resourcepath"];
                if (prop != null)
                    return prop.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// Base64 encoded MD5 hash of the file for storage verification, also use quotes ({0})
        /// </summary>
        public virtual string ETag
        {
            get { return ""; }
        }

        /// <summary>
        /// Calendar Query Filter implementation
        /// </summary>
        /// <param name="filter">Calendar Query Filter from request body</param>
        /// <returns>True if resource meets filter</returns>
        public virtual bool MeetsCalQueryFilter(CalQueryFilter filter)
        {
            // The base resource passes every filter; subclasses override this to narrow query
            // results.
            return true;
        }

        /// <summary>
        /// Addressbook Query Filter implementation
        /// </summary>
        /// <param name="filter">Addressbook(Contact) Query Filter from request body</param>
        /// <returns>True if resource meet filter</returns>
        public virtual bool MeetsABQueryFilter(ABQueryFilter filter)
        {
            return true;
        }

        /// <summary>
        /// Return the property values for properties specific to this resource type
        /// </summary>
        public void GetPropertyValues(WebDAVPropertyCollection requested, WebDAVPropertyCollection found, WebDAVPropertyCollection notFound)
        {
            // Both output collections are emptied first, so they hold only the results of this
            // call.
            found.Clear();
            notFound.Clear();

            // A null request stands for all properties, so every property of the resource ends up
            // in found. Working on a clone keeps the loop from handing out the resource's own
            // objects.
            WebDAVPropertyCollection props = requested == null ? this.Properties.Clone() : requested.Clone();
            foreach (WebDAVProperty cur in props)
            {
                string l_name = cur.Name;
                // Matching is by name alone, so found gets the resource's copy, carrying its
                // namespace and value rather than the requested one's.
                WebDAVProperty propval = this.Properties[l_name];
                if (propval == null)
                    notFound.Add(cur.Clone());
                else
                    found.Add(propval.Clone());
            }
        }
    }
}
