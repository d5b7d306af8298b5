/*
 * Writes one DAV response element for a resource in a PROPFIND body. Properties the resource has
 * go under a 200 propstat, and requested ones it lacks go under a 404 propstat. A property-names
 * request writes the found properties as empty elements. The writer's Log flag is off while the
 * 404 block is written and is back on before the response closes.
 */
using RenbeRix.HelperClasses.WebDAV.Property;
using RenbeRix.HelperClasses.WebDAV.Resources;
using ZallaLio.WebDAV.Types;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
    /// <summary>
    /// XML Helper methods
    /// </summary>
	public static class XmlHelper
	{
        /// <summary>
        /// Adds a Resource Item
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="requestedProperties"></param>
        /// <param name="writer"></param>
        /// <param name="requestType"></param>
		public static void AddResourceItem(WebDAVResource resource, WebDAVPropertyCollection requestedProperties, ZallaLio.Config.Logging.XmlLogWriter writer, PropFindType requestType)
		{
			var found = new WebDAVPropertyCollection();
			var notFound = new WebDAVPropertyCollection();
			// Both collections are cleared and refilled with clones, so they can be reused across
			// calls.
			resource.GetPropertyValues(requestedProperties, found, notFound);
			writer.WriteStartElement("response", "DAV:");
			writer.WriteElementString("href", "DAV:", resource.ResourcePath);
			writer.WriteStartElement("propstat", "DAV:");
			// The 200 propstat is written even when found is empty, which yields an empty prop
			// element.
			writer.WriteElementString("status", "DAV:", "HTTP/1.1 200 OK");
			writer.WriteStartElement("prop", "DAV:");
			// PropertyNames writes only prefixed element names, with no values, attributes or
			// children.
			if (requestType == PropFindType.PropertyNames)
			{
				foreach (var item in found)
				{
					item.ToXML(writer, true);
				}
			}
			else
			{
				foreach (var item in found)
				{
					item.ToXML(writer);
				}
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.Log = false;
			// With a null request list, every property comes from the resource itself, so notFound
			// stays empty and this block is skipped.
			if (notFound.Count > 0)
			{
				writer.WriteStartElement("propstat", "DAV:");
				writer.WriteElementString("status", "DAV:", "HTTP/1.1 404 Not Found");
				writer.WriteStartElement("prop", "DAV:");
				foreach (var item in notFound)
				{
					item.ToXML(writer);
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			writer.Log = true;
			writer.WriteEndElement();
		}
	}
}
