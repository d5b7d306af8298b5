/*
 * Serializes EWS response objects (contacts, tasks, attachments, free/busy results, response
 * messages, extended properties and folders) into XML through an XmlWriter, as one part of the
 * partial EwsXmlTranslator class. Every piece is a WriteResponse overload picked by argument type.
 * Larger objects open their element, call narrower overloads for their children, then close it,
 * and each overload here closes every element it opens. Contact and task output is driven by a
 * switch on the requested field URI, writing one element per URI it handles. Element names go into
 * the class's nsTypes or nsMessages namespace, and dates use the shared dateAndTimeFormat.
 */
using EWS;
namespace RenbeRix.EWS
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Xml;
    using System.Xml.Serialization;

	public partial class EwsXmlTranslator
	{
		#region Write Contact Responses

		/// <summary>
		/// Writes the single contact element that fieldURI selects. A URI without a case here falls
		/// through the switch and writes nothing, so unsupported fields are silently left out of
		/// the output rather than raising an error. Output order is the order in which the caller
		/// invokes this method.
		/// </summary>
		private void WriteResponse(XmlWriter xmlWriter, ContactItemType contact, UnindexedFieldURIType fieldURI)
		{
			switch (fieldURI)
			{
				case UnindexedFieldURIType.contactsAssistantName: // "AssistantName"
					xmlWriter.WriteElementString("AssistantName", nsTypes, contact.AssistantName);
					break;
                
				case UnindexedFieldURIType.contactsBirthday: // "Birthday"
					// The element is omitted unless BirthdaySpecified is set, so the Specified
					// flag, not the date value, decides whether a birthday exists.
					if (contact.BirthdaySpecified)
					xmlWriter.WriteElementString("Birthday", nsTypes, contact.Birthday.ToString(dateAndTimeFormat));
					break;
                
				case UnindexedFieldURIType.contactsBusinessHomePage: // "BusinessHomePage"
                    xmlWriter.WriteElementString("BusinessHomePage", nsTypes, contact.BusinessHomePage);
					break;
                
				case UnindexedFieldURIType.contactsChildren: // "Children"
					xmlWriter.WriteElementString("Children", nsTypes, "");
					break;
                
				case UnindexedFieldURIType.contactsCompanyName: // "CompanyName"
                    xmlWriter.WriteElementString("CompanyName", nsTypes, contact.CompanyName);
                    break;

				case UnindexedFieldURIType.contactsCompleteName: // "CompleteName"
					this.WriteResponse(xmlWriter, contact.CompleteName);
					break;
                
				case UnindexedFieldURIType.contactsDepartment: // "Department"
                    xmlWriter.WriteElementString("Department", nsTypes, contact.Department);
                    break;
                
				case UnindexedFieldURIType.contactsDisplayName: // "DisplayName"
                    xmlWriter.WriteElementString("DisplayName", nsTypes, contact.DisplayName);
                    break;
                
				case UnindexedFieldURIType.contactsFileAs: // "FileAs"
					break;
                
				case UnindexedFieldURIType.contactsFileAsMapping: // "FileAsMapping"
					xmlWriter.WriteElementString("FileAsMapping", nsTypes, contact.FileAsMapping.ToString());
					break;
                
				case UnindexedFieldURIType.contactsGivenName: // "GivenName"
                    xmlWriter.WriteElementString("GivenName", nsTypes, contact.GivenName);
                    break;

				case UnindexedFieldURIType.contactsInitials: // "Initials"
                    xmlWriter.WriteElementString("Initials", nsTypes, contact.Initials);
                    break;
                
				case UnindexedFieldURIType.contactsJobTitle: // "JobTitle"
                    xmlWriter.WriteElementString("JobTitle", nsTypes, contact.JobTitle);
                    break;
                
				case UnindexedFieldURIType.contactsManager: // "Manager"
					xmlWriter.WriteElementString("Manager", nsTypes, contact.Manager);
					break;
                
				case UnindexedFieldURIType.contactsMiddleName: // "MiddleName"
                    xmlWriter.WriteElementString("MiddleName", nsTypes, contact.MiddleName);
                    break;
                
				case UnindexedFieldURIType.contactsMileage: // "Mileage"
                    xmlWriter.WriteElementString("Mileage", nsTypes, contact.Mileage);
                    break;
                
				case UnindexedFieldURIType.contactsNickname: // "Nickname"
                    xmlWriter.WriteElementString("Nickname", nsTypes, contact.Nickname);
                    break;
                
				case UnindexedFieldURIType.contactsOfficeLocation: // "OfficeLocation"
                    xmlWriter.WriteElementString("OfficeLocation", nsTypes, contact.OfficeLocation);
                    break;
                
				case UnindexedFieldURIType.contactsProfession: // "Profession"
				    xmlWriter.WriteElementString("Profession", nsTypes, contact.Profession);
				    break;
                
				case UnindexedFieldURIType.contactsSurname: // "Surname"
                    xmlWriter.WriteElementString("Surname", nsTypes, contact.Surname);
                    break;
                
				case UnindexedFieldURIType.contactsSpouseName: // "SpouseName"
					xmlWriter.WriteElementString("SpouseName", nsTypes, contact.SpouseName);
					break;

				case UnindexedFieldURIType.contactsWeddingAnniversary: // "WeddingAnniversary"
					// Same rule as Birthday: only a set WeddingAnniversarySpecified flag produces
					// the element.
					if (contact.WeddingAnniversarySpecified)
						xmlWriter.WriteElementString("WeddingAnniversary", nsTypes, contact.WeddingAnniversary.ToString(dateAndTimeFormat));
					break;
                
				case UnindexedFieldURIType.itemAttachments: // "Attachments"
					// Written only when HasAttachments is true, and always with includeContent
					// false, so the contact response lists attachment metadata (id, name, content
					// type, size and so on) but never the base64 file bytes.
					if (contact.HasAttachments)
						this.WriteResponse(xmlWriter, contact.Attachments, false);
					break;
				
				case UnindexedFieldURIType.itemBody: // "Body"
					this.WriteResponse(xmlWriter, contact.Body);
					break;
				
				case UnindexedFieldURIType.itemCategories: // "Categories"
					// Both checks matter: the string-array writer loops with no null test, so a
					// null array would throw, and an empty array would still emit an empty
					// Categories element.
					if (contact.Categories != null && contact.Categories.Length > 0)
						this.WriteResponse(xmlWriter, contact.Categories, "Categories");
					break;

				case UnindexedFieldURIType.itemDateTimeCreated: // "DateTimeCreated"
					xmlWriter.WriteElementString("DateTimeCreated", nsTypes, contact.DateTimeCreated.ToString(dateAndTimeFormat));
					break;
				
				case UnindexedFieldURIType.itemDateTimeReceived: // "DateTimeReceived"
					xmlWriter.WriteElementString("DateTimeReceived", nsTypes, contact.DateTimeReceived.ToString(dateAndTimeFormat));
					break;

				case UnindexedFieldURIType.itemDateTimeSent: // "DateTimeSent"
					xmlWriter.WriteElementString("DateTimeSent", nsTypes, contact.DateTimeSent.ToString(dateAndTimeFormat));
					break;
				
				case UnindexedFieldURIType.itemImportance: // "Importance"
					xmlWriter.WriteElementString("Importance", nsTypes, contact.Importance.ToString());
					break;
				
				case UnindexedFieldURIType.itemItemClass: // "ItemClass"
					xmlWriter.WriteElementString("ItemClass", nsTypes, contact.ItemClass);
					break;
				
				case UnindexedFieldURIType.itemSensitivity: // "Sensitivity"
					// Sensitivity is emitted only when its Specified flag is set; the enum name is
					// written as its text.
					if (contact.SensitivitySpecified)
						xmlWriter.WriteElementString("Sensitivity", nsTypes, contact.Sensitivity.ToString());
					break;
				
				case UnindexedFieldURIType.itemSize: // "Size"
					xmlWriter.WriteElementString("Size", nsTypes, contact.Size.ToString());
					break;

				case UnindexedFieldURIType.itemSubject: // "Subject"
					xmlWriter.WriteElementString("Subject", nsTypes, contact.Subject);
					break;
			}
		}

		/// <summary>
		/// Uses "String" as the item element name. For example, {"a", "b"} with "Categories" gives
		/// Categories containing String "a" and String "b", all in nsTypes.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, string[] stringArr, string collectionElementName)
		{
			this.WriteResponse(xmlWriter, stringArr, collectionElementName, "String");
		}

		/// <summary>
		/// Wraps each entry in its own itemElementName element inside one collectionElementName
		/// element, keeping array order. An empty array yields an empty collection element, and a
		/// null array throws in the foreach, so callers must guard.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, string[] stringArr, string collectionElementName, string itemElementName)
		{
			xmlWriter.WriteStartElement(collectionElementName, nsTypes);

			foreach (string s in stringArr)
			{
				xmlWriter.WriteElementString(itemElementName, nsTypes, s);
			}

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes an EmailAddresses element with one Entry per address. The Key attribute is always
		/// present. MailboxType, Name and RoutingType are added only when set, and the address
		/// itself is the Entry's text content.
		/// </summary>
		private void WriteResponse(XmlWriter xmlWriter, EmailAddressDictionaryEntryType[] emailAddresses)
		{
			xmlWriter.WriteStartElement("EmailAddresses", nsTypes);

			foreach (var email in emailAddresses)
			{
				xmlWriter.WriteStartElement("Entry", nsTypes);
				
				xmlWriter.WriteAttributeString("Key", email.Key.ToString());

				if (email.MailboxTypeSpecified)
					xmlWriter.WriteAttributeString("MailboxType", email.MailboxType.ToString());
				
				if (email.Name.HasValue())
					xmlWriter.WriteAttributeString("Name", email.Name);
				
				if (email.RoutingType.HasValue())
					xmlWriter.WriteAttributeString("RoutingType", email.RoutingType);

				// Must come after all WriteAttributeString calls, because XmlWriter accepts
				// attributes only before an element's content is started.
				xmlWriter.WriteString(email.Value);

				xmlWriter.WriteEndElement();
			}

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Always writes all six name parts in a fixed order (Title, FirstName, MiddleName,
		/// LastName, Suffix, FullName), with no presence checks on any of them.
		/// </summary>
		private void WriteResponse(XmlWriter xmlWriter, CompleteNameType completeName)
		{
			xmlWriter.WriteStartElement("CompleteName", nsTypes);

			xmlWriter.WriteElementString("Title", nsTypes, completeName.Title);
			xmlWriter.WriteElementString("FirstName", nsTypes, completeName.FirstName);
			xmlWriter.WriteElementString("MiddleName", nsTypes, completeName.MiddleName);
			xmlWriter.WriteElementString("LastName", nsTypes, completeName.LastName);
			xmlWriter.WriteElementString("Suffix", nsTypes, completeName.Suffix);
			xmlWriter.WriteElementString("FullName", nsTypes, completeName.FullName);

			xmlWriter.WriteEndElement();
		}

		#endregion
		#region Write Tasks Responses

		/// <summary>
		/// Writes a Task element: the item id first, then the requested and default fields, then
		/// every extended property. The field list is built from the shape before anything is
		/// written, so the defaults can be merged with what the caller asked for.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, TaskType task, ItemResponseShapeType itemShape)
		{
			xmlWriter.WriteStartElement("Task", nsTypes);

			this.WriteResponse(xmlWriter, task.ItemId);

			// Only unindexed field paths are kept. Other path kinds in AdditionalProperties, and
			// null entries, fail the type test and are dropped. A null AdditionalProperties starts
			// from an empty list.
			List<PathToUnindexedFieldType> fieldURIList = itemShape.AdditionalProperties == null ?
				new List<PathToUnindexedFieldType>() :
				itemShape.AdditionalProperties.Where(p => p is PathToUnindexedFieldType).Select(p => (PathToUnindexedFieldType)p).ToList();

			// unless only ids are requested, include some fields that are always in the response
			if (itemShape.BaseShape != DefaultShapeNamesType.IdOnly)
			{
				// Subject
				if (!fieldURIList.Any(p => p.FieldURI == UnindexedFieldURIType.itemSubject))
					fieldURIList.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemSubject });

				// HasAttachments
				if (!fieldURIList.Any(p => p.FieldURI == UnindexedFieldURIType.itemHasAttachments))
					fieldURIList.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemHasAttachments });

				// DueDate
				if (!fieldURIList.Any(p => p.FieldURI == UnindexedFieldURIType.taskDueDate))
					fieldURIList.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.taskDueDate });

				// PercentComplete
				if (!fieldURIList.Any(p => p.FieldURI == UnindexedFieldURIType.taskPercentComplete))
					fieldURIList.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.taskPercentComplete });

				// StartDate
				if (!fieldURIList.Any(p => p.FieldURI == UnindexedFieldURIType.taskStartDate))
					fieldURIList.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.taskStartDate });

				// Status
				if (!fieldURIList.Any(p => p.FieldURI == UnindexedFieldURIType.taskStatus))
					fieldURIList.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.taskStatus });
			}

			// Fields are written in list order: requested ones first, then any missing defaults.
			// For example, AdditionalProperties [Status, Body] with a non-IdOnly shape yields
			// Status, Body, Subject, HasAttachments, DueDate, PercentComplete, StartDate. A
			// requested duplicate is written twice, because the Any checks dedupe only the
			// defaults.
			foreach (PathToUnindexedFieldType fieldURI in fieldURIList)
			{
				this.WriteResponse(xmlWriter, task, fieldURI);
			}

			// Extended properties are not filtered by the shape; every one on the task is appended
			// after the regular fields.
			if (task.ExtendedProperty != null)
			{
				foreach (ExtendedPropertyType extProp in task.ExtendedProperty)
				{
					this.WriteResponse(xmlWriter, extProp);
				}
			}

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes one task element for field.FieldURI. Most value-type fields are guarded by their
		/// Specified flag, so an unset value produces no element rather than a default. Cases that
		/// only break, and URIs without a case, write nothing.
		/// </summary>
		private void WriteResponse(XmlWriter xmlWriter, TaskType task, PathToUnindexedFieldType field)
		{
			switch (field.FieldURI)
			{
				case UnindexedFieldURIType.itemDateTimeCreated: // "DateTimeCreated"
					if (task.DateTimeCreatedSpecified)
						xmlWriter.WriteElementString("DateTimeCreated", nsTypes, task.DateTimeCreated.ToString(dateAndTimeFormat));

					break;

				case UnindexedFieldURIType.itemDateTimeReceived: // "DateTimeReceived"
					if (task.DateTimeReceivedSpecified)
						xmlWriter.WriteElementString("DateTimeReceived", nsTypes, task.DateTimeReceived.ToString(dateAndTimeFormat));

					break;

				case UnindexedFieldURIType.itemDateTimeSent: // "DateTimeSent"
					if (task.DateTimeSentSpecified)
						xmlWriter.WriteElementString("DateTimeSent", nsTypes, task.DateTimeSent.ToString(dateAndTimeFormat));

					break;

				case UnindexedFieldURIType.itemSubject: // "Subject"
					xmlWriter.WriteElementString("Subject", nsTypes, task.Subject);
					break;

				case UnindexedFieldURIType.itemBody: // "Body"
					this.WriteResponse(xmlWriter, task.Body);
					break;

				case UnindexedFieldURIType.itemAttachments: // "Attachments"
					break;

				case UnindexedFieldURIType.itemCategories: // "Categories"
					break;

				case UnindexedFieldURIType.itemEffectiveRights: // "EffectiveRights"
					if (task.EffectiveRights != null)
						this.WriteResponse(xmlWriter, task.EffectiveRights);

					break;

				case UnindexedFieldURIType.itemHasAttachments: // "HasAttachments"
					if (task.HasAttachmentsSpecified)
						xmlWriter.WriteElementString("HasAttachments", nsTypes, task.HasAttachments.ToString().ToLowerInvariant());

					break;

				case UnindexedFieldURIType.itemImportance: // "Importance"
					if (task.ImportanceSpecified)
						xmlWriter.WriteElementString("Importance", nsTypes, task.Importance.ToString());

					break;

				case UnindexedFieldURIType.itemItemClass: // "ItemClass"
					xmlWriter.WriteElementString("ItemClass", nsTypes, task.ItemClass);
					break;

				case UnindexedFieldURIType.itemMimeContent: // "MimeContent"
					break;

				case UnindexedFieldURIType.itemReminderDueBy: // "ReminderDueBy"
					break;

				case UnindexedFieldURIType.itemReminderIsSet: // "ReminderIsSet"
					if (task.ReminderIsSetSpecified)
						xmlWriter.WriteElementString("ReminderIsSet", nsTypes, task.ReminderIsSet.ToString().ToLowerInvariant());

					break;

				case UnindexedFieldURIType.itemResponseObjects: // "ResponseObjects"
					break;

				case UnindexedFieldURIType.itemSensitivity: // "Sensitivity"
					if (task.SensitivitySpecified)
						xmlWriter.WriteElementString("Sensitivity", nsTypes, task.Sensitivity.ToString());

					break;

				case UnindexedFieldURIType.itemSize: // "Size"
					if (task.SizeSpecified)
						xmlWriter.WriteElementString("Size", nsTypes, task.Size.ToString());

					break;

				case UnindexedFieldURIType.taskDueDate: // "DueDate"
					if (task.DueDateSpecified)
						xmlWriter.WriteElementString("DueDate", nsTypes, task.DueDate.ToString(dateAndTimeFormat));

					break;

				case UnindexedFieldURIType.taskIsRecurring: // "IsRecurring"
					if (task.IsRecurringSpecified)
						xmlWriter.WriteElementString("IsRecurring", nsTypes, task.IsRecurring.ToString().ToLowerInvariant());

					break;

				case UnindexedFieldURIType.taskIsAssignmentEditable: // "IsAssignmentEditable"
					break;

				case UnindexedFieldURIType.taskIsComplete: // "IsComplete"
					break;

				case UnindexedFieldURIType.taskIsTeamTask: // "IsTeamTask"
					break;

				case UnindexedFieldURIType.taskMileage: // "Mileage"
					break;

				case UnindexedFieldURIType.taskOwner: // "Owner"
					break;

				case UnindexedFieldURIType.taskPercentComplete: // "PercentComplete"
					if (task.PercentCompleteSpecified)
						xmlWriter.WriteElementString("PercentComplete", nsTypes, ((int)task.PercentComplete).ToString());

					break;

				case UnindexedFieldURIType.taskRecurrence: // "Recurrence"
					break;

				case UnindexedFieldURIType.taskStartDate: // "StartDate"
					if (task.StartDateSpecified)
						xmlWriter.WriteElementString("StartDate", nsTypes, task.StartDate.ToString(dateAndTimeFormat));

					break;

				case UnindexedFieldURIType.taskStatus: // "Status"
					if (task.StatusSpecified)
						xmlWriter.WriteElementString("Status", nsTypes, task.Status.ToString());

					break;
			}
		}

		#endregion

		/// <summary>
		/// Writes one Attachments wrapper and passes includeContent through unchanged to each
		/// entry. The array must be non-null for the foreach.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, AttachmentType[] attachments, bool includeContent)
		{
			xmlWriter.WriteStartElement("Attachments", nsTypes);

			foreach (AttachmentType attachment in attachments)
			{
				WriteResponse(xmlWriter, attachment, includeContent);
			}

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Non-file attachments produce no element at all, so the Attachments element can hold
		/// fewer children than the array has entries.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, AttachmentType attachment, bool includeContent)
		{
			// only file attachments are supported
			if (attachment is FileAttachmentType)
			{
				WriteResponse(xmlWriter, (FileAttachmentType)attachment, includeContent);
			}
		}

		/// <summary>
		/// Writes a FileAttachment with its id, Name and ContentType always present. ContentId,
		/// LastModifiedTime, Size and IsInline appear only when present or flagged as specified,
		/// followed by the content when requested.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, FileAttachmentType attachment, bool includeContent)
		{
			xmlWriter.WriteStartElement("FileAttachment", nsTypes);

			this.WriteResponse(xmlWriter, attachment.AttachmentId);

			xmlWriter.WriteElementString("Name", nsTypes, attachment.Name);
			xmlWriter.WriteElementString("ContentType", nsTypes, attachment.ContentType);

			if (attachment.ContentId.HasValue())
				xmlWriter.WriteElementString("ContentId", nsTypes, attachment.ContentId);

			// LastModifiedTime
			if (attachment.LastModifiedTimeSpecified)
				xmlWriter.WriteElementString("LastModifiedTime", nsTypes, attachment.LastModifiedTime.ToUniversalTime().ToString(dateAndTimeFormat));

			// Size
			if (attachment.SizeSpecified)
				xmlWriter.WriteElementString("Size", nsTypes, attachment.Size.ToString());

			// IsInline
			if (attachment.IsInlineSpecified)
				xmlWriter.WriteElementString("IsInline", nsTypes, attachment.IsInline.ToString().ToLowerInvariant());

			// Base64-encodes the raw bytes; for example, bytes 1, 2, 3 become "AQID".
			// Convert.ToBase64String throws on a null array, so Content must be loaded whenever
			// includeContent is true.
			if (includeContent)
				xmlWriter.WriteElementString("Content", nsTypes, Convert.ToBase64String(attachment.Content));

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// The id is written as an Id attribute on an empty AttachmentId element, not as text
		/// content.
		/// </summary>
		private void WriteResponse(XmlWriter xmlWriter, AttachmentIdType attachmentId)
		{
			xmlWriter.WriteStartElement("AttachmentId", nsTypes);

			xmlWriter.WriteAttributeString("Id", attachmentId.Id);

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// The array wrapper and each response belong to nsMessages, while the view's inner details
		/// use nsTypes.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, FreeBusyResponseType[] freeBusyResponseArr)
		{
			xmlWriter.WriteStartElement("FreeBusyResponseArray", nsMessages);

			foreach (FreeBusyResponseType freeBusyResponse in freeBusyResponseArr)
			{
				WriteResponse(xmlWriter, freeBusyResponse);
			}

			xmlWriter.WriteEndElement();
		}

		protected void WriteResponse(XmlWriter xmlWriter, FreeBusyResponseType freeBusyResponse)
		{
			xmlWriter.WriteStartElement("FreeBusyResponse", nsMessages);
			this.WriteResponse(xmlWriter, freeBusyResponse.ResponseMessage);

			// A failed lookup writes only its ResponseMessage. The FreeBusyView is read and
			// written only when the code is NoError.
			if (freeBusyResponse.ResponseMessage.ResponseCode == ResponseCodeType.NoError)
				this.WriteResponse(xmlWriter, freeBusyResponse.FreeBusyView);

			xmlWriter.WriteEndElement();
		}

		#region Write FreeBusyResult Response

		protected void WriteResponse(XmlWriter xmlWriter, FreeBusyView freeBusyView)
		{
			xmlWriter.WriteStartElement("FreeBusyView", nsMessages);
						
			// The view type is written as the enum name's text.
			xmlWriter.WriteElementString("FreeBusyViewType", nsTypes, freeBusyView.FreeBusyViewType.ToString());

			WriteResponse(xmlWriter, freeBusyView.CalendarEventArray);

			xmlWriter.WriteEndElement();
		}

		protected void WriteResponse(XmlWriter xmlWriter, CalendarEvent[] calendarEventArr)
		{
			// Null and empty arrays are treated alike: no CalendarEventArray element is written at
			// all, rather than an empty one.
			if (calendarEventArr == null || calendarEventArr.Length == 0)
				return;

			xmlWriter.WriteStartElement("CalendarEventArray", nsTypes);
			foreach (CalendarEvent calEvent in calendarEventArr)
			{
				WriteResponse(xmlWriter, calEvent);
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Start, end and busy type are always written. The details block is added only when
		/// CalendarEventDetails is non-null.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, CalendarEvent calEvent)
		{
			xmlWriter.WriteStartElement("CalendarEvent", nsTypes);
			xmlWriter.WriteElementString("StartTime", nsTypes, calEvent.StartTime.ToString(dateAndTimeFormat));
			xmlWriter.WriteElementString("EndTime", nsTypes, calEvent.EndTime.ToString(dateAndTimeFormat));
			xmlWriter.WriteElementString("BusyType", nsTypes, calEvent.BusyType.ToString());
			if (calEvent.CalendarEventDetails != null)
				WriteResponse(xmlWriter, calEvent.CalendarEventDetails);
			xmlWriter.WriteEndElement();
		}

		protected void WriteResponse(XmlWriter xmlWriter, CalendarEventDetails calEventDetails)
		{
			xmlWriter.WriteStartElement("CalendarEventDetails", nsTypes);
			xmlWriter.WriteElementString("ID", nsTypes, calEventDetails.ID);
			xmlWriter.WriteElementString("Subject", nsTypes, calEventDetails.Subject);
			xmlWriter.WriteElementString("Location", nsTypes, calEventDetails.Location);
			// Each flag is lowered from "True" or "False" to "true" or "false", as with the task
			// booleans.
			xmlWriter.WriteElementString("IsException", nsTypes, calEventDetails.IsException.ToString().ToLowerInvariant());
			xmlWriter.WriteElementString("IsMeeting", nsTypes, calEventDetails.IsMeeting.ToString().ToLowerInvariant());
			xmlWriter.WriteElementString("IsPrivate", nsTypes, calEventDetails.IsPrivate.ToString().ToLowerInvariant());
			xmlWriter.WriteElementString("IsRecurring", nsTypes, calEventDetails.IsRecurring.ToString().ToLowerInvariant());
			xmlWriter.WriteElementString("IsReminderSet", nsTypes, calEventDetails.IsReminderSet.ToString().ToLowerInvariant());
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes a Duration element with its start and end times in the shared date format.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, Duration duration)
		{
			xmlWriter.WriteStartElement("Duration", nsTypes);
			xmlWriter.WriteElementString("StartTime", nsTypes, duration.StartTime.ToString(dateAndTimeFormat));
			xmlWriter.WriteElementString("EndTime", nsTypes, duration.EndTime.ToString(dateAndTimeFormat));
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// The caller chooses the wrapping element name, so the same body layout can appear under
		/// different element names.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, ReplyBody replyBody, string elementName)
		{
			xmlWriter.WriteStartElement(elementName, nsTypes);
			
			// Unlike the other attributes in this file, lang is namespace-qualified with nsTypes,
			// and it is added only when a value is present.
			if (replyBody.lang.HasValue())
				xmlWriter.WriteAttributeString("lang", nsTypes, replyBody.lang);

			xmlWriter.WriteElementString("Message", nsTypes, replyBody.Message);
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// ResponseClass is always an attribute. On NoError the element holds only ResponseCode. On
		/// failure it holds MessageText, then ResponseCode and DescriptiveLinkKey when flagged as
		/// specified, in that order.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, ResponseMessageType responseMessage)
		{
			xmlWriter.WriteStartElement("ResponseMessage", nsMessages);
			xmlWriter.WriteAttributeString("ResponseClass", responseMessage.ResponseClass.ToString());

			if (responseMessage.ResponseCode == ResponseCodeType.NoError)
			{
				xmlWriter.WriteElementString("ResponseCode", nsMessages, responseMessage.ResponseCode.ToString());
			}
			else
			{
				// Falls back to "Unknown Error" so a failed response always carries MessageText,
				// even when none was supplied.
				xmlWriter.WriteElementString("MessageText", nsMessages, (responseMessage.MessageText.HasValue() ? responseMessage.MessageText : "Unknown Error"));

				if (responseMessage.ResponseCodeSpecified)
					xmlWriter.WriteElementString("ResponseCode", nsMessages, responseMessage.ResponseCode.ToString());

				if (responseMessage.DescriptiveLinkKeySpecified)
					xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, responseMessage.DescriptiveLinkKey.ToString());
			}

			xmlWriter.WriteEndElement();
		}
		#endregion

		/// <summary>
		/// Writes an ExtendedFieldURI element whose attributes identify the property, followed by a
		/// Value element. Each identifying attribute is optional except PropertyType.
		/// </summary>
		private void WriteResponse(XmlWriter xmlWriter, ExtendedPropertyType extendedProperty)
		{
			xmlWriter.WriteStartElement("ExtendedProperty", nsTypes);

			xmlWriter.WriteStartElement("ExtendedFieldURI", nsTypes);
			if (extendedProperty.ExtendedFieldURI.PropertyName.HasValue())
				xmlWriter.WriteAttributeString("PropertyName", extendedProperty.ExtendedFieldURI.PropertyName);

			if (extendedProperty.ExtendedFieldURI.PropertySetId.HasValue())
				xmlWriter.WriteAttributeString("PropertySetId", extendedProperty.ExtendedFieldURI.PropertySetId);

			if (extendedProperty.ExtendedFieldURI.DistinguishedPropertySetIdSpecified)
				xmlWriter.WriteAttributeString("DistinguishedPropertySetId", extendedProperty.ExtendedFieldURI.DistinguishedPropertySetId.ToString());

			if (extendedProperty.ExtendedFieldURI.PropertyIdSpecified)
				xmlWriter.WriteAttributeString("PropertyId", extendedProperty.ExtendedFieldURI.PropertyId.ToString());

			if (extendedProperty.ExtendedFieldURI.PropertyTag.HasValue())
				xmlWriter.WriteAttributeString("PropertyTag", extendedProperty.ExtendedFieldURI.PropertyTag);

			// PropertyType has no Specified check and is written for every extended property.
			xmlWriter.WriteAttributeString("PropertyType", extendedProperty.ExtendedFieldURI.PropertyType.ToString());

			xmlWriter.WriteEndElement();

			// Item is cast directly to string, so it must hold a string or null; any other type
			// throws InvalidCastException.
			xmlWriter.WriteElementString("Value", nsTypes, (string)extendedProperty.Item);

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// With no shape given, an empty AdditionalProperties array (not null) is supplied, so the
		/// shape-driven writers receive no extra fields.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, BaseFolderType[] folders)
		{
			FolderResponseShapeType folderShape = new FolderResponseShapeType { AdditionalProperties = new BasePathToElementType[0] };

			WriteResponse(xmlWriter, folders, folderShape);
		}

		protected void WriteResponse(XmlWriter xmlWriter, BaseFolderType[] folders, string rootElementName)
		{
			FolderResponseShapeType folderShape = new FolderResponseShapeType { AdditionalProperties = new BasePathToElementType[0] };

			WriteResponse(xmlWriter, folders, folderShape, rootElementName);
		}

		protected void WriteResponse(XmlWriter xmlWriter, BaseFolderType[] folders, FolderResponseShapeType folderShape)
		{
			this.WriteResponse(xmlWriter, folders, folderShape, "Folders");
		}

		/// <summary>
		/// Each folder is written inside rootElementName, which defaults to "Folders" in the
		/// overloads above.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, BaseFolderType[] folders, FolderResponseShapeType folderShape, string rootElementName)
		{
			xmlWriter.WriteStartElement(rootElementName, nsTypes);

			foreach (BaseFolderType folder in folders)
			{
				this.WriteResponse(xmlWriter, folder, folderShape);
			}

			xmlWriter.WriteEndElement();
		}

		protected void WriteResponse(XmlWriter xmlWriter, BaseFolderType folder)
		{
			FolderResponseShapeType folderShape = new FolderResponseShapeType { AdditionalProperties = new BasePathToElementType[0] };

			this.WriteResponse(xmlWriter, folder, folderShape);
		}

		/// <summary>
		/// Dispatches on the runtime folder type. The earlier branch wins if more than one test
		/// matches, and a folder matching none of the four types writes nothing.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, BaseFolderType folder, FolderResponseShapeType folderShape)
		{
			if (folder is CalendarFolderType)
			{
				this.WriteResponse(xmlWriter, (CalendarFolderType)folder, folderShape);
			}
			else if (folder is ContactsFolderType)
			{
				this.WriteResponse(xmlWriter, (ContactsFolderType)folder, folderShape);
			}
			else if (folder is TasksFolderType)
			{
				this.WriteResponse(xmlWriter, (TasksFolderType)folder, folderShape);
			}
			else if (folder is FolderType)
			{
				this.WriteResponse(xmlWriter, (FolderType)folder, folderShape);
			}
		}
	}
}
