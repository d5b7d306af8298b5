/*
 * Writes list schema XML fragments. Each writer appends its elements under a parent node supplied
 * by the caller. It creates them through the parent's OwnerDocument with an empty prefix and the
 * parent's namespace URI, so they join its default namespace. StsProviderArguments only carries
 * the lookup data, list name and app path as plain fields.
 */
using System.Collections.Generic;

using System.Xml;

using ZallaLio.Remoting;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using System.Security.AccessControl;
using System.Web;

namespace RenbeRix.Services.StsSync
{
	/// <summary>
	/// To simplify messages, fieldRefList is handle by StsFieldReference
	/// </summary>
	public class StsFieldRef
	{
		public string name = "";
		/// <summary>
		/// Pairs are applied after Name using SetAttribute, which replaces an existing attribute,
		/// so a later pair with the same key, including Name, wins.
		/// </summary>
		public List<KeyValuePair<string, string>> refAttributeList = new List<KeyValuePair<string, string>>();

		public void WriteXml(XmlElement parentNode)
		{
			XmlElement e = parentNode.OwnerDocument.CreateElement("", "FieldRef", parentNode.NamespaceURI);

			e.SetAttribute("Name", name);

			foreach (KeyValuePair<string, string> pair in refAttributeList)
			{
				e.SetAttribute(pair.Key, pair.Value);
			}

			parentNode.AppendChild(e);
		}
	}

	/// <summary>
	/// To simplify messages, choiceMapping is handle by StsChoiceMapping
	/// </summary>
	public class StsFieldReference
	{
		public string defaultValue = "";
		public List<StsFieldRef> fieldRefList = new List<StsFieldRef>();

		public void WriteXml(XmlElement parentNode)
		{
			// Children are written into the detached FieldRefs element first. An empty list still
			// yields an empty FieldRefs, and FieldRefs always comes before Default.
			XmlElement subNode = parentNode.OwnerDocument.CreateElement("", "FieldRefs", parentNode.NamespaceURI);

			foreach (StsFieldRef fieldRef in fieldRefList)
			{
				fieldRef.WriteXml(subNode);
			}

			XmlElement defaultNode = parentNode.OwnerDocument.CreateElement("", "Default", parentNode.NamespaceURI);
			defaultNode.InnerText = defaultValue;

			parentNode.AppendChild(subNode);
			parentNode.AppendChild(defaultNode);
		}
	}

	public class StsChoiceFieldMapping
	{
		public string defaultValue = "";
		/// <summary>
		/// Each pair yields one CHOICE and one MAPPING at the same position, which keeps the two
		/// lists aligned. The CHOICE has the key as text; the MAPPING has the key as text and the
		/// value in its Value attribute.
		/// </summary>
		public List<KeyValuePair<string, string>> mappingList = new List<KeyValuePair<string, string>>();

		public void WriteXml(XmlElement parentNode)
		{
			XmlElement choiceNode = parentNode.OwnerDocument.CreateElement("", "CHOICES", parentNode.NamespaceURI);
			XmlElement mappingNode = parentNode.OwnerDocument.CreateElement("", "MAPPINGS", parentNode.NamespaceURI);

			foreach (KeyValuePair<string, string> pair in mappingList)
			{
				XmlElement c = parentNode.OwnerDocument.CreateElement("", "CHOICE", parentNode.NamespaceURI);
				c.InnerText = pair.Key;
				choiceNode.AppendChild(c);

				XmlElement m = parentNode.OwnerDocument.CreateElement("", "MAPPING", parentNode.NamespaceURI);
				m.SetAttribute("Value", pair.Value);
				m.InnerText = pair.Key;
				mappingNode.AppendChild(m);
			}

			XmlElement defaultNode = parentNode.OwnerDocument.CreateElement("", "Default", parentNode.NamespaceURI);
			defaultNode.InnerText = defaultValue;

			// Siblings are appended in the order CHOICES, MAPPINGS, Default. An empty defaultValue
			// still writes an empty Default element.
			parentNode.AppendChild(choiceNode);
			parentNode.AppendChild(mappingNode);
			parentNode.AppendChild(defaultNode);
		}
	}

	public class StsProviderArguments
	{
		public ZallaLio.Config.Calendaring.CalendarLookupData lookupData;
		public string listName = "";
		public string appPath = "";
	}
}
