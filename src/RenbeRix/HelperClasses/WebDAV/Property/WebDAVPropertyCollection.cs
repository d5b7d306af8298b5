/*
 * Property list with lookup and removal by name through EqualsInvariant. When names repeat, the
 * indexer returns the first match and Remove deletes only the first. Clone copies each property,
 * including its nested children.
 */
using System.Collections.Generic;
using System.Linq;

namespace RenbeRix.HelperClasses.WebDAV.Property
{
	public class WebDAVPropertyCollection : System.Collections.ObjectModel.Collection<WebDAVProperty>
	{
		public WebDAVProperty this[string propertyName]
		{
			get
			{
				// Returns null when no name matches; WebDAVResource relies on this to sort
				// properties into found and not-found.
				return Items.FirstOrDefault(item => item.Name.EqualsInvariant(propertyName));
			}
		}

		public void Remove(string propertyName)
		{
			for (var i = 0; i < Count; i++)
			{
				if (base[i].Name.EqualsInvariant(propertyName))
				{
					RemoveAt(i);
					return;
				}
			}
		}

		public List<string> GetPropertyNames()
		{
			return Items.Select(item => item.Name).ToList();
		}

		public WebDAVPropertyCollection Clone()
		{
			var webDavPropertyCollection = new WebDAVPropertyCollection();
			foreach (WebDAVProperty webDavProperty in this)
			{
				webDavPropertyCollection.Add(webDavProperty.Clone());
			}
			return webDavPropertyCollection;
		}
	}
}
