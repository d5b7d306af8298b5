/*
 * Turns the XML of contact, task and calendar items into the generated item objects by pulling
 * nodes one at a time from the shared xmlReader. Each TryParse overload starts with the reader on
 * its own start element and reads until the matching end element. Nested structures are handed to
 * the overload for their type, which consumes them, so the caller resumes after their end tag.
 * Plain fields come from Text nodes, matched against the name of the last start element seen.
 * Typed values are assigned, together with their Specified flag, only when their own TryParse
 * succeeds, and element names are lowercased before any switch.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EWS;

namespace RenbeRix.EWS
{
	public partial class EwsXmlTranslator
	{
		/// <summary>
		/// Builds a contact from the reader's current position until an end element that
		/// EqualsNodeName matches with "contact". Complex children go to their own overloads;
		/// scalar fields come from Text nodes. It always returns true, so fields that are absent or
		/// fail to parse stay at their defaults.
		/// </summary>
		protected bool TryParse(out ContactItemType contact)
		{
			contact = new ContactItemType();
			// Holds the name of the most recent start element. Every later Text node is credited
			// to it, because end elements do not reset it.
			var elementName = "";
			while (xmlReader.Read())
			{
				// This end-element test comes before any other check, so the loop stops at the
				// contact's own closing tag.
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "contact"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element)
				{
					elementName = GetNodeName(xmlReader.Name);
					// Inside a switch, continue ends the switch and starts the next Read of the
					// enclosing while loop, which is the same as break here.
					switch (elementName.ToLowerInvariant())
					{
						case "body":
							BodyType body;
							// Only the parsed text is kept. The body type is forced to Text, and
							// any IsTruncated value read from the attributes is dropped.
							if (TryParse(out body))
								contact.Body = new BodyType() { BodyType1 = BodyTypeType.Text, Value = body.Value};
							continue;
						case "categories":
							string[] categories;
							// A Categories element that parses to zero strings still gets an empty
							// array rather than staying unassigned. Children follows the same rule
							// below.
							if (TryParse(out categories, "categories") && categories.Length > 0)
								contact.Categories = categories;
							else
								contact.Categories = new string[] { };
							continue;
						case "children":
							string[] children;
							if (TryParse(out children, "children") && children.Length > 0)
								contact.Children = children;
							else
								contact.Children = new string[] { };
							continue;
						case "completename":
							CompleteNameType cname;
							// CompleteName has its own overload that consumes everything up to its
							// end tag. Its inner MiddleName and Nickname therefore land on the
							// CompleteName object, not on the contact's fields of the same names.
							if (TryParse(out cname))
								contact.CompleteName = cname;
							else
								contact.CompleteName = new CompleteNameType();
							continue;
						case "effectiverights":
							EffectiveRightsType effectiveRights;
							if (TryParse(out effectiveRights))
								contact.EffectiveRights = effectiveRights;
							continue;
						case "emailaddresses":
							EmailAddressDictionaryEntryType[] emailAddresses;
							// Each collection overload returns true even when no entries are
							// found, so the property gets whatever array it produced, possibly
							// empty.
							if (TryParse(out emailAddresses))
								contact.EmailAddresses = emailAddresses;
							else
								contact.EmailAddresses = new EmailAddressDictionaryEntryType[] { };
							continue;
						case "flag":
							FlagType flag;
							if (TryParse(out flag))
								contact.Flag = flag;
							continue;
						case "imaddresses":
							ImAddressDictionaryEntryType[] imAddresses;
							if (TryParse(out imAddresses))
								contact.ImAddresses = imAddresses;
							else
								contact.ImAddresses = new ImAddressDictionaryEntryType[] { };
							continue;
						case "phonenumbers":
							PhoneNumberDictionaryEntryType[] phoneNumbers;
							if (TryParse(out phoneNumbers))
								contact.PhoneNumbers = phoneNumbers;
							else
								contact.PhoneNumbers = new PhoneNumberDictionaryEntryType[] { };
							continue;
						case "physicaladdresses":
							PhysicalAddressDictionaryEntryType[] physicalAddresses;
							if (TryParse(out physicalAddresses))
								contact.PhysicalAddresses = physicalAddresses;
							else
								contact.PhysicalAddresses = new PhysicalAddressDictionaryEntryType[] { };
							continue;
					}
				}
				else if (xmlReader.NodeType == XmlNodeType.Text)
					switch (elementName.ToLowerInvariant())
					{
						// Text nodes reach this switch only after the matching start element has
						// set elementName. For example, <GivenName>Ann</GivenName> sets
						// elementName to "GivenName", and the following Text node "Ann" then
						// matches "givenname".
						case "assistantname":
							contact.AssistantName = xmlReader.Value;
							continue;
						case "birthday":
							DateTime birthday;
							// DateTime.TryParse uses the current culture. A value carrying a zone
							// offset or a trailing Z is converted to local time. If parsing fails,
							// BirthdaySpecified stays false and the field is treated as absent.
							if (DateTime.TryParse(xmlReader.Value, out birthday))
							{
								contact.Birthday = birthday;
								contact.BirthdaySpecified = true;
							}
							continue;
						case "companyname":
							contact.CompanyName = xmlReader.Value;
							continue;
						case "department":
							contact.Department = xmlReader.Value;
							continue;
						case "displayname":
							contact.DisplayName = xmlReader.Value;
							continue;
						case "fileas":
							contact.FileAs = xmlReader.Value;
							continue;
						case "givenname":
							contact.GivenName = xmlReader.Value;
							continue;
						case "jobtitle":
							contact.JobTitle = xmlReader.Value;
							continue;
						case "manager":
							contact.Manager = xmlReader.Value;
							continue;
						case "middlename":
							contact.MiddleName = xmlReader.Value;
							continue;
						case "nickname":
							contact.Nickname = xmlReader.Value;
							continue;
						case "officelocation":
							contact.OfficeLocation = xmlReader.Value;
							continue;
						case "sensitivity":
							SensitivityChoicesType sensitivity;
							// The generic Enum.TryParse used here is case-sensitive. The text must
							// spell a member name exactly, or be a number, which parses even when
							// no member has that value.
							if (Enum.TryParse(xmlReader.Value, out sensitivity))
							{
								contact.Sensitivity = sensitivity;
								contact.SensitivitySpecified = true;
							}
							continue;
						case "surname":
							contact.Surname = xmlReader.Value;
							continue;
					}
			}

			// The result is always true; callers cannot tell a partial contact from a complete
			// one.
			return true;
		}

		/// <summary>
		/// Fills the name parts from Text nodes until the "completename" end element. A
		/// self-closing element returns at once with every part left at its default, and the reader
		/// still on that element.
		/// </summary>
		protected bool TryParse(out CompleteNameType completeName)
		{
			completeName = new CompleteNameType();
			if (xmlReader.IsEmptyElement)
				return true;
			var elementName = "";
			while (xmlReader.Read())
			{
				// Only start elements update elementName here. Text under any element not listed
				// below is skipped.
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "completename"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element)
					elementName = GetNodeName(xmlReader.Name);
				else if (xmlReader.NodeType == XmlNodeType.Text)
					switch (elementName.ToLowerInvariant())
					{
						case "firstname":
							completeName.FirstName = xmlReader.Value;
							continue;
						case "fullname":
							completeName.FullName = xmlReader.Value;
							continue;
						case "initials":
							completeName.Initials = xmlReader.Value;
							continue;
						case "lastname":
							completeName.LastName = xmlReader.Value;
							continue;
						case "middlename":
							completeName.MiddleName = xmlReader.Value;
							continue;
						case "nickname":
							completeName.Nickname = xmlReader.Value;
							continue;
						case "suffix":
							completeName.Suffix = xmlReader.Value;
							continue;
						case "title":
							completeName.Title = xmlReader.Value;
							continue;
						case "yomifirstname":
							completeName.YomiFirstName = xmlReader.Value;
							continue;
						case "yomilastname":
							completeName.YomiLastName = xmlReader.Value;
							continue;
					}
			}

			return true;
		}

		/// <summary>
		/// Reads the body's attributes first and then its text content. The caller keeps the reader
		/// positioned after the body's end tag.
		/// </summary>
		protected bool TryParse(out BodyType body)
		{
			body = new BodyType();
			// Must be captured before visiting attributes, because XmlReader reports
			// IsEmptyElement as false once it sits on an attribute node.
			var bodyIsEmpty = xmlReader.IsEmptyElement;
			// MoveToAttribute leaves the reader on an attribute. The Read calls further down still
			// advance correctly from there to the element's content.
			for (int i = 0; i < xmlReader.AttributeCount; i++)
			{
				xmlReader.MoveToAttribute(i);
				var attrName = xmlReader.Name.ToLowerInvariant();
				switch (attrName)
				{
					case "bodytype":
						BodyTypeType bodyType;
						// An unrecognised BodyType string leaves BodyType1 at its default instead
						// of failing the whole body.
						if (Enum.TryParse(xmlReader.Value, out bodyType))
							body.BodyType1 = bodyType;
						break;
					case "istruncated":
						bool isTruncated;
						// bool.TryParse accepts "true" and "false" in any letter case, so the XML
						// form "true" parses. The forms "1" and "0" do not, and then IsTruncated
						// stays unspecified.
						if (bool.TryParse(xmlReader.Value, out isTruncated))
						{
							body.IsTruncated = isTruncated;
							body.IsTruncatedSpecified = true;
						}
						break;
				}
			}

			// A self-closing body such as <Body BodyType="HTML"/> yields an empty string value and
			// skips the read loop, which would otherwise run past the element.
			if (bodyIsEmpty)
			{
				body.Value = "";
				return true;
			}

			// Only Text nodes count toward the value. If several appear, each overwrites the last,
			// so the final one is kept.
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "body"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Text)
					body.Value = xmlReader.Value;
			}
			return true;
		}

		/// <summary>
		/// Gathers every "entry" child until the "emailaddresses" end element. Entries whose own
		/// parse returns false are dropped.
		/// </summary>
		protected bool TryParse(out EmailAddressDictionaryEntryType[] emailAddresses)
		{
			var emailAddressList = new List<EmailAddressDictionaryEntryType>();
			var emailAddressesIsEmpty = xmlReader.IsEmptyElement;
			// The empty flag short-circuits before Read, so a self-closing container consumes no
			// further nodes and returns an empty array.
			while (!emailAddressesIsEmpty && xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "emailaddresses"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element && GetNodeName(xmlReader.Name).ToLowerInvariant() == "entry")
				{
					EmailAddressDictionaryEntryType emailAddress;
					if (TryParse(out emailAddress))
						emailAddressList.Add(emailAddress);
				}
			}

			// Always succeeds. The result is an empty array when there were no entries or all of
			// them were rejected.
			emailAddresses = emailAddressList.ToArray();
			return true;
		}

		/// <summary>
		/// Reads Key and Name from the attributes, then the address text up to the entry's end tag.
		/// </summary>
		protected bool TryParse(out EmailAddressDictionaryEntryType emailAddress)
		{
			emailAddress = new EmailAddressDictionaryEntryType();
			var emailAddressIsEmpty = xmlReader.IsEmptyElement;
			for (int i = 0; i < xmlReader.AttributeCount; i++)
			{
				xmlReader.MoveToAttribute(i);
				var attrName = xmlReader.Name.ToLowerInvariant();
				switch (attrName)
				{
					case "key":
						EmailAddressKeyType keyType;
						// An unknown key string leaves Key at the enum's default value, so two
						// such entries end up sharing that key.
						if (Enum.TryParse(xmlReader.Value, out keyType))
							emailAddress.Key = keyType;
						break;
					case "name":
						emailAddress.Name = xmlReader.Value;
						break;
				}
			}

			// A self-closing entry is accepted with an empty Value and returns true without
			// consulting HasValue.
			if (emailAddressIsEmpty)
			{
				emailAddress.Value = "";
				return true;
			}

			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "entry"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Text)
					emailAddress.Value = xmlReader.Value;
			}
			// For an entry with content, the result comes from HasValue on the collected text. The
			// list overload adds the entry only when this is true.
			return emailAddress.Value.HasValue();
		}

		/// <summary>
		/// Same pattern as the email list: collect "entry" children until the "phonenumbers" end
		/// element and return true.
		/// </summary>
		protected bool TryParse(out PhoneNumberDictionaryEntryType[] phoneNumbers)
		{
			var phoneNumberList = new List<PhoneNumberDictionaryEntryType>();
			var phoneNumbersIsEmpty = xmlReader.IsEmptyElement;
			while (!phoneNumbersIsEmpty && xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "phonenumbers"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element && GetNodeName(xmlReader.Name).ToLowerInvariant() == "entry")
				{
					PhoneNumberDictionaryEntryType phoneNumber;
					if (TryParse(out phoneNumber))
						phoneNumberList.Add(phoneNumber);
				}
			}

			phoneNumbers = phoneNumberList.ToArray();
			return true;
		}

		/// <summary>
		/// Reads only the Key attribute, then the number text up to the entry's end tag.
		/// </summary>
		protected bool TryParse(out PhoneNumberDictionaryEntryType phoneNumber)
		{
			phoneNumber = new PhoneNumberDictionaryEntryType();
			var phoneNumberIsEmpty = xmlReader.IsEmptyElement;
			for (int i = 0; i < xmlReader.AttributeCount; i++)
			{
				xmlReader.MoveToAttribute(i);
				var attrName = xmlReader.Name.ToLowerInvariant();
				if (attrName == "key")
				{
					PhoneNumberKeyType keyType;
					if (Enum.TryParse(xmlReader.Value, out keyType))
						phoneNumber.Key = keyType;
				}
			}

			if (phoneNumberIsEmpty)
			{
				phoneNumber.Value = "";
				return true;
			}

			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "entry"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Text)
					phoneNumber.Value = xmlReader.Value;
			}
			// Entries with content are kept or dropped according to HasValue on their text.
			// Self-closing entries always return true above.
			return phoneNumber.Value.HasValue();
		}

		/// <summary>
		/// Collects address entries until the "physicaladdresses" end element. A self-closing
		/// container gives an empty array.
		/// </summary>
		protected bool TryParse(out PhysicalAddressDictionaryEntryType[] physicalAddresses)
		{
			var physicalAddressesList = new List<PhysicalAddressDictionaryEntryType>();
			var physicalAddressesIsEmpty = xmlReader.IsEmptyElement;
			while (!physicalAddressesIsEmpty && xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "physicaladdresses"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element && GetNodeName(xmlReader.Name).ToLowerInvariant() == "entry")
				{
					PhysicalAddressDictionaryEntryType physicalAddress;
					if (TryParse(out physicalAddress))
						physicalAddressesList.Add(physicalAddress);
				}
			}

			physicalAddresses = physicalAddressesList.ToArray();
			return true;
		}

		/// <summary>
		/// Unlike the other dictionary entries, an address has child elements rather than text, so
		/// elementName tracking is needed here as well.
		/// </summary>
		protected bool TryParse(out PhysicalAddressDictionaryEntryType address)
		{
			address = new PhysicalAddressDictionaryEntryType();
			var addressIsEmpty = xmlReader.IsEmptyElement;
			for (int i = 0; i < xmlReader.AttributeCount; i++)
			{
				xmlReader.MoveToAttribute(i);
				var attrName = xmlReader.Name.ToLowerInvariant();
				if (attrName == "key")
				{
					PhysicalAddressKeyType keyType;
					if (Enum.TryParse(xmlReader.Value, out keyType))
						address.Key = keyType;
				}
			}

			// A self-closing entry sets all five parts to empty strings rather than leaving them
			// unassigned.
			if (addressIsEmpty)
			{
				address.Street = "";
				address.City = "";
				address.State = "";
				address.PostalCode = "";
				address.CountryOrRegion = "";
				return true;
			}

			// The entry's end tag stops the loop. The child names are matched only against Text
			// nodes, so nested markup beyond one level is ignored.
			var elementName = "";
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "entry"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element)
					elementName = GetNodeName(xmlReader.Name);
				else if (xmlReader.NodeType == XmlNodeType.Text)
					switch (elementName.ToLowerInvariant())
					{
						case "street":
							address.Street = xmlReader.Value;
							continue;
						case "city":
							address.City = xmlReader.Value;
							continue;
						case "state":
							address.State = xmlReader.Value;
							continue;
						case "postalcode":
							address.PostalCode = xmlReader.Value;
							continue;
						case "countryorregion":
							address.CountryOrRegion = xmlReader.Value;
							continue;
					}
			}
			// Returns true whether or not any part was found.
			return true;
		}

		/// <summary>
		/// Collects IM address entries until the "imaddresses" end element, following the same
		/// pattern as the other lists.
		/// </summary>
		protected bool TryParse(out ImAddressDictionaryEntryType[] imAddresses)
		{
			var imAddressList = new List<ImAddressDictionaryEntryType>();
			var imAddressesIsEmpty = xmlReader.IsEmptyElement;
			while (!imAddressesIsEmpty && xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "imaddresses"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element && GetNodeName(xmlReader.Name).ToLowerInvariant() == "entry")
				{
					ImAddressDictionaryEntryType imAddress;
					if (TryParse(out imAddress))
						imAddressList.Add(imAddress);
				}
			}

			imAddresses = imAddressList.ToArray();
			return true;
		}

		/// <summary>
		/// Reads the Key attribute, then the address text. Missing or unparsed keys leave Key at
		/// its default.
		/// </summary>
		protected bool TryParse(out ImAddressDictionaryEntryType imAddress)
		{
			imAddress = new ImAddressDictionaryEntryType();
			var imAddressIsEmpty = xmlReader.IsEmptyElement;
			for (int i = 0; i < xmlReader.AttributeCount; i++)
			{
				xmlReader.MoveToAttribute(i);
				var attrName = xmlReader.Name.ToLowerInvariant();
				if (attrName == "key")
				{
					ImAddressKeyType keyType;
					if (Enum.TryParse(xmlReader.Value, out keyType))
						imAddress.Key = keyType;
				}
			}

			if (imAddressIsEmpty)
			{
				imAddress.Value = "";
				return true;
			}

			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "entry"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Text)
					imAddress.Value = xmlReader.Value;
			}
			// Entries with content are kept by the list overload only when HasValue approves the
			// text.
			return imAddress.Value.HasValue();
		}

		/// <summary>
		/// The caller passes the end-element name, so one method serves Categories, Children and
		/// any similar string list.
		/// </summary>
		protected bool TryParse(out string[] stringArr, string nodeName)
		{
			if (xmlReader.IsEmptyElement)
			{
				stringArr = new string[] { };
				return true;
			}

			var strings = new List<string>();
			// Every Text node before the end element becomes one item, whatever child element
			// wraps it. For example, <Categories><String>A</String><String>B</String></Categories>
			// yields ["A","B"].
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, nodeName))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Text)
					strings.Add(xmlReader.Value);
			}

			// Always returns true. Callers that need a non-empty list check Length themselves.
			stringArr = strings.ToArray();
			return true;
		}

		/// <summary>
		/// Builds a task until the "task" end element. Complex children go to their own overloads,
		/// and scalar fields come from Text nodes.
		/// </summary>
		protected bool TryParse(out TaskType taskType)
		{
			taskType = new TaskType();
			var elementName = "";
			var extendedProperties = new List<ExtendedPropertyType>();
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "task"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element)
				{
					elementName = GetNodeName(xmlReader.Name);
					switch (elementName.ToLowerInvariant())
					{
						case "body":
							BodyType body;
							// Unlike the contact and calendar paths, the parsed body is stored as
							// is, keeping its BodyType and IsTruncated.
							if (TryParse(out body))
								taskType.Body = body;
							continue;
						case "categories":
							string[] categories;
							// The Length check is not made here, so an empty categories element
							// assigns an empty array.
							if (TryParse(out categories, "Categories"))
								taskType.Categories = categories;
							continue;
						case "effectiverights":
							EffectiveRightsType effectiveRights;
							if (TryParse(out effectiveRights))
								taskType.EffectiveRights = effectiveRights;
							continue;
						case "flag":
							FlagType flag;
							if (TryParse(out flag))
								taskType.Flag = flag;
							continue;
						case "extendedproperty":
							ExtendedPropertyType extendedProp;
							// Extended properties can repeat, so they are gathered in a list and
							// assigned once the task has been read.
							if (TryParse(out extendedProp))
								extendedProperties.Add(extendedProp);
							continue;
					}
				}
				else if (xmlReader.NodeType == XmlNodeType.Text)
					switch (elementName.ToLowerInvariant())
					{
						case "duedate":
							DateTime dueDate;
							if (DateTime.TryParse(xmlReader.Value, out dueDate))
							{
								taskType.DueDate = dueDate;
								taskType.DueDateSpecified = true;
							}
							continue;
						case "percentcomplete":
							double percentComplete;
							// double.TryParse uses the current culture, so the decimal separator
							// in the text must match it. "50.5" does not parse where the separator
							// is a comma.
							if (double.TryParse(xmlReader.Value, out percentComplete))
							{
								taskType.PercentComplete = percentComplete;
								taskType.PercentCompleteSpecified = true;
							}
							continue;
						case "sensitivity":
							SensitivityChoicesType sensitivity;
							if (Enum.TryParse(xmlReader.Value, out sensitivity))
							{
								taskType.Sensitivity = sensitivity;
								taskType.SensitivitySpecified = true;
							}
							continue;
						case "startdate":
							DateTime startDate;
							if (DateTime.TryParse(xmlReader.Value, out startDate))
							{
								taskType.StartDate = startDate;
								taskType.StartDateSpecified = true;
							}
							continue;
						case "subject":
							taskType.Subject = xmlReader.Value;
							continue;
					}
			}

			// ExtendedProperty stays unassigned, not an empty array, when the task has none.
			if (extendedProperties.Count > 0)
				taskType.ExtendedProperty = extendedProperties.ToArray();
			return true;
		}

		/// <summary>
		/// Reads one extended property: its field path from the ExtendedFieldURI child and a single
		/// value from the Value child's text.
		/// </summary>
		protected bool TryParse(out ExtendedPropertyType extendedProperty)
		{
			extendedProperty = new ExtendedPropertyType();
			var elementName = "";
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "extendedproperty"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element)
				{
					elementName = GetNodeName(xmlReader.Name);
					if (elementName.ToLowerInvariant() == "extendedfielduri")
					{
						PathToExtendedFieldType extendedFieldUri;
						// A failed path parse returns false at once and leaves the reader wherever
						// that overload stopped. The caller then skips this property and keeps
						// reading from there.
						if (!TryParse(out extendedFieldUri))
							return false;
						extendedProperty.ExtendedFieldURI = extendedFieldUri;
					}
				}
				else if (xmlReader.NodeType == XmlNodeType.Text)
				{
					// Only text under an element named "value" is stored. A later Value replaces
					// an earlier one, so only the last survives.
					if (elementName.ToLowerInvariant() == "value")
						extendedProperty.Item = xmlReader.Value;
				}
			}

			return true;
		}

		/// <summary>
		/// Builds a calendar item until the "calendaritem" end element. Repeated ExtendedProperty
		/// children are gathered and assigned at the end, and each typed scalar sets its Specified
		/// flag only on a successful parse.
		/// </summary>
		protected bool TryParse(out CalendarItemType calItem)
		{
			calItem = new CalendarItemType();
			var extendedProperties = new List<ExtendedPropertyType>();
			var elementName = "";
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "calendaritem"))
					break;
				else if (xmlReader.NodeType == XmlNodeType.Element)
				{
					elementName = GetNodeName(xmlReader.Name);
					switch (elementName.ToLowerInvariant())
					{
						case "body":
							BodyType body;
							// As with contacts, the body is reduced to its text and forced to the
							// Text body type.
							if (TryParse(out body))
								calItem.Body = new BodyType() { BodyType1 = BodyTypeType.Text, Value = body.Value };
							continue;
						case "categories":
							string[] categories;
							if (TryParse(out categories, "categories") && categories.Length > 0)
								calItem.Categories = categories;
							else
								calItem.Categories = new string[] { };
							continue;
						case "extendedproperty":
							ExtendedPropertyType extendedProp;
							if (TryParse(out extendedProp))
								extendedProperties.Add(extendedProp);
							continue;
						case "effectiverights":
							EffectiveRightsType effectiveRights;
							if (TryParse(out effectiveRights))
								calItem.EffectiveRights = effectiveRights;
							continue;
						case "deletedoccurrences":
							DeletedOccurrenceInfoType[] delOccurrences;
							// DeletedOccurrences, Recurrence, Flag and EffectiveRights each
							// consume their own subtree. They are assigned only when their
							// overload reports success.
							if (TryParse(out delOccurrences))
								calItem.DeletedOccurrences = delOccurrences;
							continue;
						case "endtimezone":
							TimeZoneDefinitionType endTimeZone;
							// Time zones, the organizer and required attendees use overloads that
							// take the end-element name, because the same structure appears under
							// different element names.
							if (TryParse(out endTimeZone, "endtimezone"))
								calItem.EndTimeZone = endTimeZone;
							continue;
						case "flag":
							FlagType flag;
							if (TryParse(out flag))
								calItem.Flag = flag;
							continue;
						case "organizer":
							SingleRecipientType organizer;
							if (TryParse(out organizer, "organizer"))
								calItem.Organizer = organizer;
							continue;
						case "recurrence":
							RecurrenceType recurrence;
							if (TryParse(out recurrence))
								calItem.Recurrence = recurrence;
							continue;
						case "requiredattendees":
							AttendeeType[] reqAttendees;
							if (TryParse(out reqAttendees, "requiredattendees"))
								calItem.RequiredAttendees = reqAttendees;
							continue;
						case "starttimezone":
							TimeZoneDefinitionType startTimeZone;
							if (TryParse(out startTimeZone, "starttimezone"))
								calItem.StartTimeZone = startTimeZone;
							continue;
					}
				}
				else if (xmlReader.NodeType == XmlNodeType.Text)
					switch (elementName.ToLowerInvariant())
					{
						case "appointmentsequencenumber":
							int apptSequenceNumber;
							// int.TryParse rejects text that is non-numeric or outside the Int32
							// range. In that case the sequence number stays unspecified.
							if (int.TryParse(xmlReader.Value, out apptSequenceNumber))
							{
								calItem.AppointmentSequenceNumber = apptSequenceNumber;
								calItem.AppointmentSequenceNumberSpecified = true;
							}
							continue;
						case "appointmentstate":
							int apptState;
							if (int.TryParse(xmlReader.Value, out apptState))
							{
								calItem.AppointmentState = apptState;
								calItem.AppointmentStateSpecified = true;
							}
							continue;
						case "calendaritemtype":
							CalendarItemTypeType calItemType;
							if (Enum.TryParse(xmlReader.Value, out calItemType))
							{
								calItem.CalendarItemType1 = calItemType;
								calItem.CalendarItemType1Specified = true;
							}
							continue;
						case "datetimestamp":
							DateTime dateTimeStamp;
							if (DateTime.TryParse(xmlReader.Value, out dateTimeStamp))
							{
								calItem.DateTimeStamp = dateTimeStamp;
								calItem.DateTimeStampSpecified = true;
							}
							continue;
						case "end":
							DateTime calEnd;
							if (DateTime.TryParse(xmlReader.Value, out calEnd))
							{
								calItem.End = calEnd;
								calItem.EndSpecified = true;
							}
							continue;
						case "endtimezoneid":
							calItem.EndTimeZoneId = xmlReader.Value;
							continue;
						case "hasattachments":
							bool hasAttachments;
							if (bool.TryParse(xmlReader.Value, out hasAttachments))
							{
								calItem.HasAttachments = hasAttachments;
								calItem.HasAttachmentsSpecified = true;
							}
							continue;
						case "importance":
							ImportanceChoicesType importance;
							if (Enum.TryParse(xmlReader.Value, out importance))
							{
								calItem.Importance = importance;
								calItem.ImportanceSpecified = true;
							}
							continue;
						case "isalldayevent":
							bool allDayEvent;
							if (bool.TryParse(xmlReader.Value, out allDayEvent))
							{
								calItem.IsAllDayEvent = allDayEvent;
								calItem.IsAllDayEventSpecified = true;
							}
							continue;
						case "isassociated":
							bool associated;
							if (bool.TryParse(xmlReader.Value, out associated))
							{
								calItem.IsAssociated = associated;
								calItem.IsAssociatedSpecified = true;
							}
							continue;
						case "iscancelled":
							bool iscancelled;
							if (bool.TryParse(xmlReader.Value, out iscancelled))
							{
								calItem.IsCancelled = iscancelled;
								calItem.IsCancelledSpecified = true;
							}
							continue;
						case "isclutter":
							bool isclutter;
							if (bool.TryParse(xmlReader.Value, out isclutter))
							{
								calItem.IsClutter = isclutter;
								calItem.IsClutterSpecified = true;
							}
							continue;
						case "isdraft":
							bool isDraft;
							if (bool.TryParse(xmlReader.Value, out isDraft))
							{
								calItem.IsDraft = isDraft;
								calItem.IsDraftSpecified = true;
							}
							continue;
						case "isfromme":
							bool isFromMe;
							if (bool.TryParse(xmlReader.Value, out isFromMe))
							{
								calItem.IsFromMe = isFromMe;
								calItem.IsFromMeSpecified = true;
							}
							continue;
						case "ismeeting":
							bool ismeeting;
							if (bool.TryParse(xmlReader.Value, out ismeeting))
							{
								calItem.IsMeeting = ismeeting;
								calItem.IsMeetingSpecified = true;
							}
							continue;
						case "isonlinemeeting":
							bool isOnlineMeeting;
							if (bool.TryParse(xmlReader.Value, out isOnlineMeeting))
							{
								calItem.IsOnlineMeeting = isOnlineMeeting;
								calItem.IsOnlineMeetingSpecified = true;
							}
							continue;
						case "isorganizer":
							bool isOrganizer;
							if (bool.TryParse(xmlReader.Value, out isOrganizer))
							{
								calItem.IsOrganizer = isOrganizer;
								calItem.IsOrganizerSpecified = true;
							}
							continue;
						case "isrecurring":
							bool isRecurring;
							if (bool.TryParse(xmlReader.Value, out isRecurring))
							{
								calItem.IsRecurring = isRecurring;
								calItem.IsRecurringSpecified = true;
							}
							continue;
						case "isresend":
							bool isResend;
							if (bool.TryParse(xmlReader.Value, out isResend))
							{
								calItem.IsResend = isResend;
								calItem.IsResendSpecified = true;
							}
							continue;
						case "isresponserequested":
							bool isResponseRequested;
							if (bool.TryParse(xmlReader.Value, out isResponseRequested))
							{
								calItem.IsResponseRequested = isResponseRequested;
								calItem.IsResponseRequestedSpecified = true;
							}
							continue;
						case "issubmitted":
							bool isSubmitted;
							if (bool.TryParse(xmlReader.Value, out isSubmitted))
							{
								calItem.IsSubmitted = isSubmitted;
								calItem.IsSubmittedSpecified = true;
							}
							continue;
						case "isunmodified":
							bool isUnmodified;
							if (bool.TryParse(xmlReader.Value, out isUnmodified))
							{
								calItem.IsUnmodified = isUnmodified;
								calItem.IsUnmodifiedSpecified = true;
							}
							continue;
						case "lastmodifiedtime":
							DateTime lastModified;
							if (DateTime.TryParse(xmlReader.Value, out lastModified))
							{
								calItem.LastModifiedTime = lastModified;
								calItem.LastModifiedTimeSpecified = true;
							}
							continue;
						case "legacyfreebusystatus":
							LegacyFreeBusyType legacyFreeBusy;
							if (Enum.TryParse(xmlReader.Value, out legacyFreeBusy))
							{
								calItem.LegacyFreeBusyStatus = legacyFreeBusy;
								calItem.LegacyFreeBusyStatusSpecified = true;
							}
							continue;
						case "location":
							calItem.Location = xmlReader.Value;
							continue;
						case "meetingrequestwassent":
							bool meetingReqSent;
							if (bool.TryParse(xmlReader.Value, out meetingReqSent))
							{
								calItem.MeetingRequestWasSent = meetingReqSent;
								calItem.MeetingRequestWasSentSpecified = true;
							}
							continue;
						case "myresponsetype":
							ResponseTypeType respType;
							if (Enum.TryParse(xmlReader.Value, out respType))
							{
								calItem.MyResponseType = respType;
								calItem.MyResponseTypeSpecified = true;
							}
							continue;
						case "reminderdueby":
							DateTime reminderDueBy;
							if (DateTime.TryParse(xmlReader.Value, out reminderDueBy))
							{
								calItem.ReminderDueBy = reminderDueBy;
								calItem.ReminderDueBySpecified = true;
							}
							continue;
						case "reminderisset":
							bool isReminderSet;
							if (bool.TryParse(xmlReader.Value, out isReminderSet))
							{
								calItem.ReminderIsSet = isReminderSet;
								calItem.ReminderIsSetSpecified = true;
							}
							continue;
						case "reminderminutesbeforestart":
							// Stored as the raw text with no numeric parse, so any string, even a
							// non-numeric one, is kept.
							calItem.ReminderMinutesBeforeStart = xmlReader.Value;
							continue;
						case "sensitivity":
							SensitivityChoicesType sensitivity;
							if (Enum.TryParse(xmlReader.Value, out sensitivity))
							{
								calItem.Sensitivity = sensitivity;
								calItem.SensitivitySpecified = true;
							}
							continue;
						case "start":
							DateTime calStart;
							if (DateTime.TryParse(xmlReader.Value, out calStart))
							{
								calItem.Start = calStart;
								calItem.StartSpecified = true;
							}
							continue;
						case "starttimezoneid":
							calItem.StartTimeZoneId = xmlReader.Value;
							continue;
						case "subject":
							calItem.Subject = xmlReader.Value;
							continue;
						case "timezone":
							calItem.TimeZone = xmlReader.Value;
							continue;
						case "uid":
							calItem.UID = xmlReader.Value;
							continue;
					}
			}

			// Left unassigned when no extended properties appeared, matching the task path.
			if (extendedProperties.Count > 0)
				calItem.ExtendedProperty = extendedProperties.ToArray();

			// Always true; fields that failed to parse are simply absent from the result.
			return true;
		}
	}
}
