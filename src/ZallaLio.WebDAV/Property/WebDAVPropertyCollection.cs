using System;
using System.Collections.Generic;
using System.Linq;

namespace ZallaLio.WebDAV.Property
{
    /// <summary>
    /// Collection of webdav property objects, the primary data type for gettting and setting properties
    /// </summary>
    public class WebDAVPropertyCollection : List<WebDAVProperty>
    {
        /// <summary>
        /// Dirty Clone method for cloning a property collection
        /// </summary>
        public WebDAVPropertyCollection Clone()
        {
            // Each property is cloned, so changes to the result never reach the original
            // properties.
            WebDAVPropertyCollection result = new WebDAVPropertyCollection();
            foreach (WebDAVProperty prop in this)
                result.Add(prop.Clone());
            return result;
        }
        /// <summary>
        /// Indexer for list of properties.  Fetches from the property list using the name key only.
        /// </summary>
        public WebDAVProperty this[string key]
        {
            get
            {
                // Matching is on Name only, case-sensitive, with Namespace ignored. With duplicate
                // names the first in list order wins, and null means none matched.
                var props = from x in this where x.Name == key select x;
                if (props.Count() <= 0)
                    return null;
                else
                    return props.First();
            }
        }
    }
}
