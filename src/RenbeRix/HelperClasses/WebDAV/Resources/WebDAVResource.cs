/*
 * Base resource that holds a property collection. Its path is read from the resourcepath property,
 * or is empty when that property is absent. The ETag defaults to empty, and both query-filter
 * checks accept everything unless a subclass overrides them.
 */
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.WebDAV.Resources
{
	public class WebDAVResource
	{
		public WebDAVResource()
		{
			Properties = new WebDAVPropertyCollection();
		}

		public WebDAVPropertyCollection Properties { get; set; }

		public string ResourcePath
		{
			get
			{
				WebDAVProperty webDavProperty = Properties["resourcepath"];
				if (webDavProperty != null)
				{
					return webDavProperty.Value;
				}
				return "";
			}
		}

		public virtual string ETag
		{
			get
			{
				return "";
			}
		}

		public virtual bool MeetsCalQueryFilter(CalQueryFilter filter)
		{
			return true;
		}

		public virtual bool MeetsABQueryFilter(ABQueryFilter filter)
		{
			return true;
		}

		public void GetPropertyValues(WebDAVPropertyCollection requested, WebDAVPropertyCollection found, WebDAVPropertyCollection notFound)
		{
			found.Clear();
			notFound.Clear();
			// A null request means all of the resource's own properties. Iterating a clone and
			// adding further clones keeps later edits to found or notFound away from Properties.
			foreach (var webDavProperty1 in requested != null ? requested.Clone() : Properties.Clone())
			{
				var propertyName = webDavProperty1.Name;
				var webDavProperty2 = Properties[propertyName];
				if (webDavProperty2 == null)
				{
					// Adds the requested entry itself, so the 404 list echoes what the client
					// asked for.
					notFound.Add(webDavProperty1.Clone());
				}
				else
				{
					found.Add(webDavProperty2.Clone());
				}
			}
		}
	}
}
