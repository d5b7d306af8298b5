/*
 * Models one WebDAV property as a namespaced name with a text value, attributes and nested child
 * properties, and serializes itself as XML. Clone gives the copy its own attribute map and child
 * tree, so edits to either side do not reach the other.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZallaLio.WebDAV.Types;

namespace RenbeRix.HelperClasses.WebDAV.Property
{
	public class WebDAVProperty
	{
		private Dictionary<string, string> _attributes = new Dictionary<string, string>();
		private WebDAVPropertyCollection _subProperties = new WebDAVPropertyCollection();

		public WebDAVProperty(string name, string ns, string value)
		{
			Protected = false;
			Name = name;
			Namespace = ns;
			Value = value;
		}

		public WebDAVPropertyCollection SubProperties
		{
			get
			{
				return _subProperties;
			}
		}

		public string Name { get; set; }

		public string Namespace { get; set; }

		public string Value { get; set; }

		public bool Protected { get; set; }

		public bool VisibleInAllProps { get; set; }

		public Dictionary<string, string> Attributes
		{
			get
			{
				return _attributes;
			}
		}

		public override string ToString()
		{
			// The namespace and name are joined with no separator: "DAV:", "getetag" and "42" give
			// "DAV:getetag = 42".
			return string.Concat(new string[]
			{
				Namespace,
				Name,
				" = ",
				Value
			});
		}

		public void ToXML(XmlTextWriter writer, bool nameOnly)
		{
			// Writes an empty element carrying only the prefix, name and namespace, with no
			// attributes or children.
			writer.WriteElementString(Namespaces.GetPrefix(Namespace), Name, Namespace, "");
		}

		public void ToXML(XmlTextWriter writer)
		{
			writer.WriteStartElement(Namespaces.GetPrefix(Namespace), Name, Namespace);
			foreach (string key in Attributes.Keys)
			{
				writer.WriteAttributeString(key, Attributes[key]);
			}
			// Text is written only when HasValue holds for Value; otherwise the element closes
			// with just its attributes and children.
			if (Value.HasValue())
			{
				writer.WriteString(Value);
			}
			// Children serialize recursively inside this element, before its end tag.
			foreach (WebDAVProperty item in SubProperties)
			{
				item.ToXML(writer);
			}
			writer.WriteEndElement();
		}

		public WebDAVProperty Clone()
		{
			// MemberwiseClone copies the strings and flags. The two collections are then replaced,
			// because otherwise the copy would share them with the original.
			var result = (WebDAVProperty)MemberwiseClone();
			result._subProperties = SubProperties.Clone();
			result._attributes = new Dictionary<string, string>(Attributes);
			return result;
		}
	}
}
