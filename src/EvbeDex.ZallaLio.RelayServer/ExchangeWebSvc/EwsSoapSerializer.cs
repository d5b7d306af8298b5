using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using EWS;

namespace EvbeDex.ZallaLio.RelayServer.ExchangeWebSvc
{
	/// <summary>
	/// Writes the EWS schema classes (namespace EWS) as EWS XML and reads EWS XML back into them,
	/// by their property names: a property is an element of its name (a trailing "1" dropped),
	/// Id, ChangeKey, Key and Traversal are attributes, and a choice property (Item, Item1, Items)
	/// is named after the class it holds (MessageType as Message). XSpecified false leaves X out.
	/// </summary>
	public static class EwsSoapSerializer
	{
		public const string TypesNs = "http://schemas.microsoft.com/exchange/services/2006/types";
		public const string MessagesNs = "http://schemas.microsoft.com/exchange/services/2006/messages";

		static readonly string[] attributeNames = { "Id", "ChangeKey", "Key", "Traversal" };

		// Element names that are not the class name less "Type".
		static readonly Dictionary<string, Type> elementTypes = new Dictionary<string, Type>
		{
			{ "Contact", typeof(ContactItemType) },
			{ "Create", typeof(SyncFolderHierarchyCreateOrUpdateType) },
			{ "Update", typeof(SyncFolderHierarchyCreateOrUpdateType) },
			{ "Items", typeof(ArrayOfRealItemsType) },
			{ "GetItemResponseMessage", typeof(ItemInfoResponseMessageType) },
		};

		public static string ElementName(Type type)
		{
			foreach (KeyValuePair<string, Type> pair in elementTypes)
				if (pair.Value == type)
					return pair.Key;
			if (type == typeof(string))
				return "String";
			if (type.Name.EndsWith("DictionaryEntryType"))
				return "Entry";
			return type.Name.EndsWith("Type") ? type.Name.Substring(0, type.Name.Length - 4) : type.Name;
		}

		public static Type ElementType(string name)
		{
			Type type;
			if (elementTypes.TryGetValue(name, out type))
				return type;
			return typeof(ItemType).Assembly.GetType("EWS." + name + "Type");
		}

		/// <summary>
		/// Writes obj as the element name in namespace ns, its properties in childNs (an operation's
		/// own elements are in the messages namespace, the rest in the types namespace).
		/// </summary>
		public static void Write(XmlWriter writer, string name, string ns, object obj, string childNs = TypesNs)
		{
			writer.WriteStartElement(name, ns);
			if (IsSimple(obj.GetType()))
			{
				writer.WriteString(ToText(obj));
				writer.WriteEndElement();
				return;
			}
			List<PropertyInfo> properties = Properties(obj.GetType(), obj).ToList();
			foreach (PropertyInfo property in properties.Where(p => attributeNames.Contains(p.Name)))
				writer.WriteAttributeString(property.Name, ToText(property.GetValue(obj, null)));
			foreach (PropertyInfo property in properties.Where(p => !attributeNames.Contains(p.Name)))
			{
				object value = property.GetValue(obj, null);
				if (property.Name == "Value" && IsSimple(property.PropertyType))
					writer.WriteString(ToText(value));
				else if (property.Name == "Items" && value is Array)
					foreach (object entry in (Array)value)
						Write(writer, ElementName(entry.GetType()), TypesNs, entry);
				else if (property.Name == "Item" || property.Name == "Item1")
					Write(writer, ElementName(value.GetType()), TypesNs, value);
				else if (value is Array && !(value is byte[]))
				{
					writer.WriteStartElement(property.Name, childNs);
					foreach (object entry in (Array)value)
						Write(writer, ElementName(entry.GetType()), TypesNs, entry);
					writer.WriteEndElement();
				}
				else
					Write(writer, property.Name.TrimEnd('1'), childNs, value);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// The properties to write: set, and not left out by their XSpecified.
		/// </summary>
		static IEnumerable<PropertyInfo> Properties(Type type, object obj)
		{
			foreach (PropertyInfo property in type.GetProperties())
			{
				if (property.Name.EndsWith("Specified") || property.Name == "ItemsElementName" || property.GetValue(obj, null) == null)
					continue;
				PropertyInfo specified = type.GetProperty(property.Name + "Specified");
				if (specified != null && !(bool)specified.GetValue(obj, null))
					continue;
				yield return property;
			}
		}

		/// <summary>
		/// Reads the element into a new instance of type, or of the subclass its name gives.
		/// </summary>
		public static object Read(XElement element, Type type)
		{
			if (IsSimple(type))
				return FromText(element.Value, type);
			object obj = Activator.CreateInstance(type);
			foreach (XAttribute attribute in element.Attributes())
				Set(obj, Property(type, attribute.Name.LocalName), attribute.Value);
			if (!element.HasElements && type.GetProperty("Value") != null)
				Set(obj, type.GetProperty("Value"), element.Value);
			PropertyInfo items = type.GetProperty("Items");
			List<object> itemList = new List<object>();
			foreach (XElement child in element.Elements())
			{
				PropertyInfo property = Property(type, child.Name.LocalName);
				if (property != null && property.Name != "Item" && !(property.Name == "Items" && property.PropertyType.IsArray))
				{
					if (property.PropertyType.IsArray && property.PropertyType != typeof(byte[]))
					{
						Type entryType = property.PropertyType.GetElementType();
						IList list = child.Elements().Select(e => Read(e, Resolve(e.Name.LocalName, entryType))).ToList();
						Array array = Array.CreateInstance(entryType, list.Count);
						list.CopyTo(array, 0);
						property.SetValue(obj, array, null);
					}
					else if (IsSimple(property.PropertyType))
						Set(obj, property, child.Value);
					else
						property.SetValue(obj, Read(child, Resolve(child.Name.LocalName, property.PropertyType)), null);
				}
				else if (items != null && items.PropertyType.IsArray)
					itemList.Add(Read(child, ElementType(child.Name.LocalName)));
				else if (type.GetProperty("Item") != null)
					type.GetProperty("Item").SetValue(obj, Read(child, ElementType(child.Name.LocalName)), null);
			}
			if (itemList.Count > 0)
			{
				Array array = Array.CreateInstance(items.PropertyType.GetElementType(), itemList.Count);
				((IList)itemList).CopyTo(array, 0);
				items.SetValue(obj, array, null);
			}
			return obj;
		}

		static Type Resolve(string name, Type baseType)
		{
			Type type = IsSimple(baseType) ? null : ElementType(name);
			return type != null && baseType.IsAssignableFrom(type) ? type : baseType;
		}

		static PropertyInfo Property(Type type, string name)
		{
			return type.GetProperty(name) ?? type.GetProperty(name + "1");
		}

		static void Set(object obj, PropertyInfo property, string text)
		{
			if (property == null || !property.CanWrite)
				return;
			property.SetValue(obj, FromText(text, property.PropertyType), null);
			PropertyInfo specified = obj.GetType().GetProperty(property.Name + "Specified");
			if (specified != null)
				specified.SetValue(obj, true, null);
		}

		static bool IsSimple(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(byte[]);
		}

		static string ToText(object value)
		{
			if (value is DateTime)
				return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
			if (value is bool)
				return XmlConvert.ToString((bool)value);
			if (value is byte[])
				return Convert.ToBase64String((byte[])value);
			return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		static object FromText(string text, Type type)
		{
			if (type == typeof(string))
				return text;
			if (type.IsEnum)
				return Enum.Parse(type, text);
			if (type == typeof(DateTime))
				return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
			if (type == typeof(bool))
				return XmlConvert.ToBoolean(text);
			if (type == typeof(byte[]))
				return Convert.FromBase64String(text);
			return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
