/*
 * Builds SharePoint-style list XML for syncing calendars and contacts to Outlook. The static
 * GetListDescription produces a standalone List document with its field schema, and it needs no
 * instance. An instance owns one XmlDocument whose root listitems element is created in the
 * constructor. AddEvent and AddContacts build z:row elements but only queue them in _events;
 * FinishXml later attaches them inside rs:data containers and returns the document. So rows appear
 * in the output only if they are added before FinishXml runs. The private AddAttribute and
 * AddFieldElement helpers do all attribute and Field element creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Services
{
	/// <summary>
	/// This class builds the list responses used when syncing calendars and contacts to Outlook.
	/// </summary>
	public class WssListResponse
	{
		/// <summary>
		/// Namespace of the listitems and List root elements and of every Field element.
		/// </summary>
		private const string _wssns = "http://schemas.microsoft.com/sharepoint/soap/";
		/// <summary>
		/// Reserved namespace URI that XmlDocument requires for attributes with the xmlns prefix.
		/// Without it, the constructor's prefix declarations would be rejected.
		/// </summary>
		private const string _xmlns = "http://www.w3.org/2000/xmlns/";
		private XmlDocument _doc;
		private XmlElement _listItemsNode;
		/// <summary>
		/// Rows built by AddEvent and AddContacts, in call order. They stay detached from _doc
		/// until FinishXml appends them.
		/// </summary>
		private List<XmlElement> _events;
		
		/// <summary>
		/// Creates the main XML document and <code>listitems</code> node
		/// </summary>
		public WssListResponse()
		{
			_events = new List<XmlElement>();
			_doc = new XmlDocument();
			// The root element is appended to the document first. The xmlns declarations that
			// follow let the serialized output use the s, dt, rs and z prefixes.
			_listItemsNode = _doc.CreateElement(null, "listitems", _wssns);
			_doc.AppendChild(_listItemsNode);
			AddAttribute(_listItemsNode, "xmlns", "s", _xmlns, "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
			AddAttribute(_listItemsNode, "xmlns", "dt", _xmlns, "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
			AddAttribute(_listItemsNode, "xmlns", "rs", _xmlns, "urn:schemas-microsoft-com:rowset");
			AddAttribute(_listItemsNode, "xmlns", "z", _xmlns, "#RowsetSchema");
			AddAttribute(_listItemsNode, "xmlns", "s", _xmlns, "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
			// TimeStamp is the current UTC time in sortable format with a literal Z appended,
			// giving yyyy-MM-ddTHH:mm:ss followed by Z. It is fixed when the object is
			// constructed, not when FinishXml runs.
			AddAttribute(_listItemsNode, null, "TimeStamp", null, DateTime.UtcNow.ToString("s") + "Z");
		}
		
		/// <summary>
		/// Creates an <code>XmlDocument</code> containing the description of the calendar or contacts list. This 
		/// is used to inform let Outlook know how to sync the data.
		/// </summary>
		/// <param name="title">Calendar or contact list title</param>
		/// <param name="id">Calendar or contact list ID</param>
		/// <param name="isCalendar">True of the document being created is for a calendar, false if it is for contacts.</param>
		/// <returns>The description document.</returns>
		public static XmlNode GetListDescription(string title, Guid id, bool isCalendar)
		{
			// Each call builds a new document, separate from any instance's _doc, so it works
			// without constructing a WssListResponse.
			XmlDocument doc = new XmlDocument();
			XmlNode resultsNode = doc.CreateElement(null, "List", _wssns);
			doc.AppendChild(resultsNode);
			AddAttribute(resultsNode, null, "DocTemplateUrl", null, "");
			// The id is written in two formats. URLs and Name use the N format (32 hex digits, no
			// hyphens or braces); ID uses the B format (hyphenated, in braces).
			AddAttribute(resultsNode, null, "DefaultViewUrl", null, "/Lists/" + id.ToString("N") + "/AllItems.aspx");
			AddAttribute(resultsNode, null, "ID", null, id.ToString("B"));
			AddAttribute(resultsNode, null, "Title", null, title);
			AddAttribute(resultsNode, null, "Description", null, title);
			AddAttribute(resultsNode, null, "ImageUrl", null, "/_layouts/images/itevent.gif");
			AddAttribute(resultsNode, null, "Name", null, id.ToString("N"));
			AddAttribute(resultsNode, null, "BaseType", null, "0");
			AddAttribute(resultsNode, null, "ServerTemplate", null, "106");
			// Created, Modified and LastDeleted are fixed values, not real times. new DateTime()
			// is DateTime.MinValue, so these fall two or three days after it, in sortable format
			// with the T replaced by a space to give yyyy-MM-dd HH:mm:ss.
			AddAttribute(resultsNode, null, "Created", null, new DateTime().AddDays(2).ToString("s").Replace("T", " "));
			AddAttribute(resultsNode, null, "Modified", null, new DateTime().AddDays(3).ToString("s").Replace("T", " "));
			AddAttribute(resultsNode, null, "LastDeleted", null, new DateTime().AddDays(3).ToString("s").Replace("T", " "));
			AddAttribute(resultsNode, null, "Version", null, "0");
			AddAttribute(resultsNode, null, "Direction", null, "none");
			AddAttribute(resultsNode, null, "ThumbnailSize", null, "");
			AddAttribute(resultsNode, null, "WebImageWidth", null, "");
			AddAttribute(resultsNode, null, "WebImageHeight", null, "");
			AddAttribute(resultsNode, null, "Flags", null, "4096");
			AddAttribute(resultsNode, null, "ItemCount", null, "1");
			AddAttribute(resultsNode, null, "AnonymousPermMask", null, "");
			AddAttribute(resultsNode, null, "RootFolder", null, "/Lists/" + id.ToString("N"));
			AddAttribute(resultsNode, null, "ReadSecurity", null, "1");
			AddAttribute(resultsNode, null, "WriteSecurity", null, "1");
			AddAttribute(resultsNode, null, "Author", null, "1");
			AddAttribute(resultsNode, null, "AnonymousPermMask", null, "");
			AddAttribute(resultsNode, null, "EventSinkAssembly", null, "");
			AddAttribute(resultsNode, null, "EventSinkClass", null, "");
			AddAttribute(resultsNode, null, "EventSinkData", null, "");
			AddAttribute(resultsNode, null, "EmailInsertsFolder", null, "");
			AddAttribute(resultsNode, null, "AllowDeletion", null, "TRUE");
			AddAttribute(resultsNode, null, "AllowMultiResponses", null, "FALSE");
			AddAttribute(resultsNode, null, "EnableAttachments", null, "TRUE");
			AddAttribute(resultsNode, null, "EnableModeration", null, "FALSE");
			AddAttribute(resultsNode, null, "EnableVersioning", null, "FALSE");
			AddAttribute(resultsNode, null, "Hidden", null, "FALSE");
			AddAttribute(resultsNode, null, "MultipleDataList", null, "FALSE");
			AddAttribute(resultsNode, null, "Ordered", null, "FALSE");
			AddAttribute(resultsNode, null, "ShowUser", null, "TRUE");

			// Fields holds the column schema. The eight fields written before the branch appear
			// for both list kinds, in this order.
			XmlElement fields = doc.CreateElement(null, "Fields", _wssns);
			resultsNode.AppendChild(fields);

			// AddFieldElement returns the new Field, so extra attributes are chained onto its
			// result. Its three booleans add ReadOnly, Hidden and FromBaseType only when true.
			AddFieldElement(doc, fields, "Counter", "tp_ID", "ID", "ID", true, false, true);
			AddFieldElement(doc, fields, "Text", "nvarchar1", "Title", "Title", false, false, true);
			AddAttribute(AddFieldElement(doc, fields, "DateTime", "tp_Modified", "Modified", "Modified", true, false, true), null, "StorageTZ", null, "TRUE");
			AddAttribute(AddFieldElement(doc, fields, "DateTime", "tp_Created", "Created", "Created", true, false, true), null, "StorageTZ", null, "TRUE");
			AddAttribute(AddFieldElement(doc, fields, "User", "tp_Author", "Author", "Created By", true, false, true), null, "List", null, "UserInfo");
			AddAttribute(AddFieldElement(doc, fields, "User", "tp_Editor", "Editor", "Modified By", true, false, true), null, "List", null, "UserInfo");
			AddAttribute(AddFieldElement(doc, fields, "Integer", "tp_Version", "owshiddenversion", "owshiddenversion", true, true, true), null, "SetAs", null, "owshiddenversion");
			AddFieldElement(doc, fields, "Guid", "tp_Guid", "GUID", "GUID", true, true, true);

			// false selects the contact columns and true selects the event columns. Each event
			// value that AddEvent writes (EventDate, EndDate, Description, Location, fRecurrence,
			// EventType, Duration) has a column here.
			if (isCalendar == false)
			{
				AddFieldElement(doc, fields, "Text", "nvarchar3", "FirstName", "First Name", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar5", "FullName", "Full Name", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar6", "Email", "E-mail Address", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar8", "Company", "Company", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar9", "JobTitle", "Job Title", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar10", "WorkPhone", "Work Phone", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar11", "HomePhone", "Home Phone", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar12", "CellPhone", "Mobile Phone", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar13", "WorkFax", "Fax Number", false, false, false);
				// Fields that need more than the standard attributes are kept in a local variable
				// so several attributes can be added to them.
				XmlElement elWorkAddress = AddFieldElement(doc, fields, "Note", "ntext2", "WorkAddress", "Address", false, false, false);
				AddAttribute(elWorkAddress, null, "NumLines", null, "2");
				AddAttribute(elWorkAddress, null, "Sortable", null, "FALSE");
				AddFieldElement(doc, fields, "Text", "nvarchar14", "WorkCity", "City", false, false, false);
				XmlElement elWorkState = AddFieldElement(doc, fields, "Text", "nvarchar15", "WorkState", "State", false, false, false);
				AddAttribute(elWorkState, null, "NumLines", null, "2");
				AddAttribute(elWorkState, null, "Sortable", null, "TRUE");
				AddFieldElement(doc, fields, "Text", "nvarchar16", "WorkZip", "Postal Code", false, false, false);
				AddFieldElement(doc, fields, "Text", "nvarchar17", "WorkCountry", "Country", false, false, false);
				AddAttribute(AddFieldElement(doc, fields, "URL", "nvarchar18", "WebPage", "Web Page", false, false, false), null, "ColName2", null, "nvarchar19");
				AddAttribute(AddFieldElement(doc, fields, "Note", "ntext3", "Comments", "Notes", false, false, false), null, "Sortable", null, "FALSE");
			}
			else
			{
				// EventDate is the only field in either branch marked Required.
				XmlElement elDateTime1 = AddFieldElement(doc, fields, "DateTime", "datetime1", "EventDate", "Begin", false, false, true);
				AddAttribute(elDateTime1, null, "Format", null, "DateTime");
				AddAttribute(elDateTime1, null, "Sealed", null, "TRUE");
				AddAttribute(elDateTime1, null, "Required", null, "TRUE");
				AddAttribute(elDateTime1, null, "Filterable", null, "FALSE");
				AddAttribute(elDateTime1, null, "FilterableNoRecurrence", null, "TRUE");

				XmlElement elDateTime2 = AddFieldElement(doc, fields, "DateTime", "datetime2", "EndDate", "End", false, false, true);
				AddAttribute(elDateTime2, null, "Format", null, "DateTime");
				AddAttribute(elDateTime2, null, "Sealed", null, "TRUE");
				AddAttribute(elDateTime2, null, "Filterable", null, "FALSE");
				AddAttribute(elDateTime2, null, "FilterableNoRecurrence", null, "TRUE");

				XmlElement elNtext2 = AddFieldElement(doc, fields, "Note", "ntext2", "Description", "Description", false, false, false);
				AddAttribute(elNtext2, null, "Sealed", null, "TRUE");
				AddAttribute(elNtext2, null, "Sortable", null, "False");

				AddAttribute(AddFieldElement(doc, fields, "Text", "nvarchar", "Location", "Location", false, false, false), null, "Sealed", null, "TRUE");
				
				XmlElement elRecurrence = AddFieldElement(doc, fields, "Recurrence", "bit1", "fRecurrence", "Recurrence", false, false, false);
				AddAttribute(elRecurrence, null, "DisplayImage", null, "recur.gif");
				AddAttribute(elRecurrence, null, "HeaderImage", null, "recur.gif");
				AddAttribute(elRecurrence, null, "ClassInfo", null, "Icon");
				AddAttribute(elRecurrence, null, "Sealed", null, "TRUE");
				AddAttribute(elRecurrence, null, "NoEditFormBreak", null, "TRUE");

				AddAttribute(AddFieldElement(doc, fields, "Integer", "int1", "EventType", "Event Type", false, true, false), null, "Sealed", null, "TRUE");
				AddAttribute(AddFieldElement(doc, fields, "Guid", "uniqueidentifier1", "UID", "UID", false, true, false), null, "Sealed", null, "TRUE");

				XmlElement elDatetime3 = AddFieldElement(doc, fields, "DateTime", "datetime3", "RecurrenceID", "Recurrence ID", false, true, false);
				AddAttribute(elDatetime3, null, "Sealed", null, "TRUE");
				AddAttribute(elDatetime3, null, "CalType", null, "1");
				AddAttribute(elDatetime3, null, "Format", null, "ISO8601Gregorian");

				AddAttribute(AddFieldElement(doc, fields, "Boolean", "bit3", "EventCanceled", "Event Canceled", false, true, false), null, "Sealed", null, "TRUE");
				AddAttribute(AddFieldElement(doc, fields, "Integer", "int2", "Duration", "Duration", false, true, false), null, "Sealed", null, "TRUE");
				AddAttribute(AddFieldElement(doc, fields, "Note", "ntext3", "RecurrenceData", "RecurrenceData", false, true, false), null, "Sealed", null, "TRUE");
				AddAttribute(AddFieldElement(doc, fields, "Integer", "int3", "TimeZone", "TimeZone", false, true, false), null, "Sealed", null, "TRUE");
				AddAttribute(AddFieldElement(doc, fields, "Note", "ntext4", "XMLTZone", "XMLTZone", false, true, false), null, "Sealed", null, "TRUE");
			}

			// The XmlDocument itself is returned, typed as XmlNode.
			return doc;
		}

		/// <summary>
		/// Creates the attribute through the node's OwnerDocument, so node must be a node inside a
		/// document, not the XmlDocument itself, whose OwnerDocument is null. value must be
		/// non-null because ToString is called on it; every string passed through here, such as a
		/// title, is subject to that. Append places the attribute at the end of the collection, so
		/// attributes serialize in the order they are added.
		/// </summary>
		private static void AddAttribute(XmlNode node, string prefix, string name, string ns, object value)
		{
			XmlAttribute attr = node.OwnerDocument.CreateAttribute(prefix, name, ns);
			attr.Value = value.ToString();
			node.Attributes.Append(attr);
		}

		/// <summary>
		/// Adds an event node to the response document
		/// </summary>
		/// <param name="id">Integer version of the event ID</param>
		/// <param name="title">Title of the event</param>
		/// <param name="description">Description of the event</param>
		/// <param name="location">Location of the event</param>
		/// <param name="author">User who created the event</param>
		/// <param name="start">Beginning date of the event</param>
		/// <param name="end">End date of the event</param>
		public void AddEvent(int id, string title, string description, string location, string author, DateTime start, DateTime end)
		{
			// Rows use prefix z in the #RowsetSchema namespace declared on the root, so they
			// serialize as z:row.
			XmlElement eventItem = _doc.CreateElement("z", "row", "#RowsetSchema");
			// Author gets a 1;# prefix, so abc becomes 1;#abc. The same value fills ows_Editor.
			author = "1;#" + author;

			AddAttribute(eventItem, null, "ows_ID", null, id.ToString());
			AddAttribute(eventItem, null, "ows_Title", null, title);
			// Modified and Created share a fixed value two days after DateTime.MinValue, not the
			// event's real times.
			AddAttribute(eventItem, null, "ows_Modified", null, new DateTime().AddDays(2).ToString("s") + "Z");
			AddAttribute(eventItem, null, "ows_Created", null, new DateTime().AddDays(2).ToString("s") + "Z");
			AddAttribute(eventItem, null, "ows_Author", null, author);
			AddAttribute(eventItem, null, "ows_Editor", null, author);
			AddAttribute(eventItem, null, "ows_owshiddenversion", null, "1");
			AddAttribute(eventItem, null, "ows_Attachments", null, "0");
			AddAttribute(eventItem, null, "ows__ModerationStatus", null, "0");
			AddAttribute(eventItem, null, "ows_LinkTitleNoMenu", null, title);
			AddAttribute(eventItem, null, "ows_LinkTitle", null, title);
			AddAttribute(eventItem, null, "ows_SelectTitle", null, title);
			// ows_Order concatenates the id with a fixed decimal tail, so id 7 gives
			// 700.000000000000.
			AddAttribute(eventItem, null, "ows_Order", null, id + "00.000000000000");
			// A new GUID is generated on each call, so the same event carries a different ows_GUID
			// in every response.
			AddAttribute(eventItem, null, "ows_GUID", null, Guid.NewGuid().ToString("B"));
			// The Z is appended without converting start or end, so the text is marked as UTC
			// whatever the DateTime's Kind is.
			AddAttribute(eventItem, null, "ows_EventDate", null, start.ToString("s") + "Z");
			AddAttribute(eventItem, null, "ows_EndDate", null, end.ToString("s") + "Z");
			AddAttribute(eventItem, null, "ows_Description", null, description);
			AddAttribute(eventItem, null, "ows_Location", null, location);
			AddAttribute(eventItem, null, "ows_fRecurrence", null, "0");
			AddAttribute(eventItem, null, "ows_EventType", null, "0");
			// Duration is the span in seconds; for example, 09:00 to 10:30 gives 5400. Fractional
			// seconds produce a decimal string, and an end before start gives a negative number.
			AddAttribute(eventItem, null, "ows_Duration", null, ((end - start).TotalSeconds).ToString());

			// The row is only queued here. It joins the document when FinishXml runs.
			_events.Add(eventItem);
		}

		/// <summary>
		/// Adds a contact node to the response document
		/// </summary>
		/// <param name="id">Integer version of the contact's ID</param>
		/// <param name="c">The contact</param>
		public void AddContacts(int id, ContactData c)
		{
			// title starts as DisplayAs and is replaced by LastName when that is non-empty. For
			// example, DisplayAs Sam Lee with LastName Lee gives title Lee. author always comes
			// from DisplayAs.
			string author = c.DisplayAs;
			string title = c.DisplayAs;
			if (c.LastName != string.Empty) { title = c.LastName; } 

			XmlElement contactItem = _doc.CreateElement("z", "row", "#RowsetSchema");
			author = "1;#" + author;

			AddAttribute(contactItem, null, "ows_ID", null, id.ToString());
			AddAttribute(contactItem, null, "ows_Title", null, title);
			AddAttribute(contactItem, null, "ows_Modified", null, new DateTime().AddDays(2).ToString("s") + "Z");
			AddAttribute(contactItem, null, "ows_Created", null, new DateTime().AddDays(2).ToString("s") + "Z");
			AddAttribute(contactItem, null, "ows_Author", null, author);
			AddAttribute(contactItem, null, "ows_Editor", null, author);
			AddAttribute(contactItem, null, "ows_owshiddenversion", null, "1");
			AddAttribute(contactItem, null, "ows_Attachments", null, "0");
			AddAttribute(contactItem, null, "ows__ModerationStatus", null, "0");
			AddAttribute(contactItem, null, "ows_LinkTitleNoMenu", null, title);
			AddAttribute(contactItem, null, "ows_LinkTitle", null, title);
			AddAttribute(contactItem, null, "ows_SelectTitle", null, title);
			AddAttribute(contactItem, null, "ows_Order", null, id + "00.000000000000");
			AddAttribute(contactItem, null, "ows_GUID", null, Guid.NewGuid().ToString("B"));
			// Optional string properties are written only when they differ from the empty string,
			// so missing data leaves the attribute out rather than writing an empty one.
			if (c.FirstName != string.Empty) { AddAttribute(contactItem, null, "ows_FirstName", null, c.FirstName); }
			if (c.LastName != string.Empty) { AddAttribute(contactItem, null, "ows_LastName", null, c.LastName); }
			if (c.FullName != string.Empty) { AddAttribute(contactItem, null, "ows_FullName", null, c.FullName); }
			// For list properties, only the first entry is sent, and only when HasValue is true
			// for that entry.
			if (c.EmailAddressList.FirstOrDefault().HasValue()) { AddAttribute(contactItem, null, "ows_Email", null, c.EmailAddressList.FirstOrDefault()); }
			if (c.JobTitle != string.Empty) { AddAttribute(contactItem, null, "ows_JobTitle", null, c.JobTitle); }
			if (c.BusinessPhones.FirstOrDefault().HasValue()) { AddAttribute(contactItem, null, "ows_WorkPhone", null, c.BusinessPhones.FirstOrDefault()); }
			if (c.HomePhones.FirstOrDefault().HasValue()) { AddAttribute(contactItem, null, "ows_HomePhone", null, c.HomePhones.FirstOrDefault()); }
			if (c.MobilePhones.FirstOrDefault().HasValue()) { AddAttribute(contactItem, null, "ows_CellPhone", null, c.MobilePhones.FirstOrDefault()); }
			if (c.CompanyUrl != string.Empty) { AddAttribute(contactItem, null, "ows_WebPage", null, c.CompanyUrl); }
			if (c.Company != string.Empty) { AddAttribute(contactItem, null, "ows_Company", null, c.Company); }
			if (c.BusCity != string.Empty) { AddAttribute(contactItem, null, "ows_WorkCity", null, c.BusCity); }
			if (c.BusStreet != string.Empty) { AddAttribute(contactItem, null, "ows_WorkAddress", null, c.BusStreet); }
			if (c.BusState != string.Empty) { AddAttribute(contactItem, null, "ows_WorkState", null, c.BusState); }
			if (c.BusZip != string.Empty) { AddAttribute(contactItem, null, "ows_WorkZip", null, c.BusZip); }
			if (c.BusCountry != string.Empty) { AddAttribute(contactItem, null, "ows_WorkCountry", null, c.BusCountry); }
			if (c.CompanyFaxNumbers.FirstOrDefault().HasValue()) { AddAttribute(contactItem, null, "ows_WorkFax", null, c.CompanyFaxNumbers.FirstOrDefault()); }
			if (c.AdditionalInfo != string.Empty) { AddAttribute(contactItem, null, "ows_Comments", null, c.AdditionalInfo); }

			// Contacts go into the same queue as events, so one response can mix both, and
			// ItemCount counts them together.
			_events.Add(contactItem);
		}

		/// <summary>
		/// Creates a Field element in the list namespace and appends it to parentNode before adding
		/// attributes. A null string or a false flag leaves that attribute out entirely instead of
		/// writing an empty or FALSE value.
		/// </summary>
		private static XmlElement AddFieldElement(XmlDocument parentDoc, XmlNode parentNode, string type, string colName, string name, string displayName, bool readOnly, bool hidden, bool fromBaseType)
		{
			XmlElement field = parentDoc.CreateElement(null, "Field", _wssns);
			parentNode.AppendChild(field);
			if (type != null)
				AddAttribute(field, null, "Type", null, type);
			if (colName != null)
				AddAttribute(field, null, "ColName", null, colName);
			if (name != null)
				AddAttribute(field, null, "Name", null, name);
			if (displayName != null)
				AddAttribute(field, null, "DisplayName", null, displayName);
			if (readOnly)
				AddAttribute(field, null, "ReadOnly", null, "TRUE");
			if (hidden)
				AddAttribute(field, null, "Hidden", null, "TRUE");
			if (fromBaseType)
				AddAttribute(field, null, "FromBaseType", null, "TRUE");
			return field;
		}

		/// <summary>
		/// Returns the final XmlDocument
		/// </summary>
		/// <returns>Response document</returns>
		public XmlNode FinishXml()
		{
			// Two rs:data elements are produced, each with ItemCount equal to the number of queued
			// rows. With no rows, both show 0 and stay empty.
			XmlNode data = _doc.CreateElement("rs", "data", "urn:schemas-microsoft-com:rowset");
			AddAttribute(data, null, "ItemCount", null, _events.Count.ToString());

			XmlNode data2 = _doc.CreateElement("rs", "data", "urn:schemas-microsoft-com:rowset");
			AddAttribute(data2, null, "ItemCount", null, _events.Count.ToString());

			foreach (XmlNode _event in _events)
			{
				// Appending moves the queued row into the first data element, keeping the order in
				// which rows were added.
				data.AppendChild(_event);

				// The second data element gets one r:row per queued row carrying only ows_ID and
				// ows_owshiddenversion. The r prefix maps to the same #RowsetSchema namespace as
				// z. Rows from AddEvent and AddContacts always have both attributes, so these
				// indexers do not return null.
				XmlNode eventCopy = _doc.CreateElement("r", "row", "#RowsetSchema");
				AddAttribute(eventCopy, null, "ows_ID", null, _event.Attributes["ows_ID"].Value);
				AddAttribute(eventCopy, null, "ows_owshiddenversion", null, _event.Attributes["ows_owshiddenversion"].Value);
				data2.AppendChild(eventCopy);
			}

			// Under listitems, the full data block comes before the ID-and-version block.
			_listItemsNode.AppendChild(data);
			_listItemsNode.AppendChild(data2);

			// The whole document is returned, not just the listitems element.
			return _doc;
		}
	}
}
