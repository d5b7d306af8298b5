/*
 * Converts Exchange Web Services item-change requests into edits on the server's own note,
 * contact, task and calendar records. It also supplies the small encoding, folder-path,
 * name-lookup and response helpers the EWS layer needs. Each Update method walks a list of change
 * descriptions, picks out set-field entries (and, for contacts, delete-field entries), and
 * switches on the field URI to copy the matching value onto a record passed by ref. Calendar
 * updates work differently: the stored iCalendar text is parsed, edited and serialized back, and
 * reminder settings gathered across all changes are applied once at the end. Message IDs are built
 * and split as base64 of "folder|uid", and folder paths use backslash-separated segments.
 */
#region Framework Usings
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
#endregion

#region Usings
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using Note = ZallaLio.RemoteInterface.DataClasses.NoteData;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.MIME;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using EWS;
#endregion

namespace RenbeRix.EWS
{
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

	/// <summary>
	/// Holds no fields, so every method works only on its arguments. The records passed by ref are
	/// edited in place, and the caller must save them afterwards.
	/// </summary>
	public static class ExchangeHelpers
	{
		#region Folders

		/// <summary>
		/// Keeps only the last backslash segment of currentPath and puts it under parentPath, so
		/// parent "Inbox" and current "Old\Work" give "Inbox\Work". A current path with no
		/// backslash is used whole as the leaf name.
		/// </summary>
		internal static string CreateNewFolderPath(string parentPath, string currentPath)
		{
			string[] path = currentPath.Split('\\');
			return parentPath + "\\" + path[path.Length - 1];
		}

		#endregion Folders

		#region Notes

		/// <summary>
		/// Applies set-field changes to a note in list order, so a later change to the same field
		/// wins. Delete changes and other change kinds are skipped.
		/// </summary>
		internal static void UpdateNotes(IEnumerable<ItemChangeDescriptionType> updates, ref Note note)
		{
			foreach (var change in updates)
			{
				var update = change as SetItemFieldType;
				if (update != null)
				{
					var path = update.Item as PathToUnindexedFieldType;
					if (path != null)
					{
						// Subject, body, categories and raw MIME are the only fields copied. Any
						// other unindexed field changes nothing, but it still refreshes the
						// modification time below.
						switch (path.FieldURI)
						{
							case UnindexedFieldURIType.itemSubject:
								note.subject = update.Item1.Subject;
								break;
							case UnindexedFieldURIType.itemBody:
								// The body type decides IsPlainText. Text and HTML bodies are
								// stored the same way; only the flag differs.
								if (update.Item1.Body.BodyType1 == BodyTypeType.Text)
								{
									note.IsPlainText = true;
									note.text = update.Item1.Body.Value;
								}
								else
								{
									note.IsPlainText = false;
									note.text = update.Item1.Body.Value;
								}
								break;
							case UnindexedFieldURIType.itemCategories:
								note.Categories = update.Item1.Categories;
								break;
							case UnindexedFieldURIType.itemMimeContent:
								// The MIME arrives base64-encoded. After decoding, everything
								// before the first blank line (CRLF CRLF) is parsed as the header
								// to get the subject, and everything after it becomes the note
								// text, so both fields are replaced together.
								string str = DecodeFrom64(update.Item1.MimeContent.Value);
								var header = new RFC2822Header(Regex.Split(str, "\r\n\r\n")[0]);
								note.subject = header["subject"];
								// Adding 4 skips the CRLF CRLF separator itself, so for "Subject:
								// a\r\n\r\nhello" the body starts at "hello".
								var index = str.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
								note.text = str.Substring(index, str.Length - index);
								break;
						}

						// Set once for each unindexed set-field change, using server time rather
						// than any time carried in the request.
						note.LastModifiedUTC = DateTime.UtcNow;
					}
				}
			}
		}

		#endregion Notes

		#region Contacts

		#region Updates
		/// <summary>
		/// Updates a contact based on the EWS set field that was given for a certain field
		/// </summary>
		public static void UpdateContactField(ref ContactData contact, SetItemFieldType setItemField)
		{
			// Every branch below reads the request's item as a contact. A set-field whose item is
			// not a ContactItemType is therefore dropped whole, even for shared item fields such
			// as body or categories.
			var item = setItemField.Item1 as ContactItemType;
			if (item == null)
				return;

			if (setItemField.Item is PathToUnindexedFieldType)
			{
				UnindexedFieldURIType field = ((PathToUnindexedFieldType)setItemField.Item).FieldURI;

				switch (field)
				{

					#region Not Implemented
					// These contact fields have no counterpart on ContactData and are accepted
					// without effect. URIs not named anywhere in this switch fall through the same
					// way.
					case UnindexedFieldURIType.contactsAssistantName:
					case UnindexedFieldURIType.contactsChildren:
					case UnindexedFieldURIType.contactsContactSource:
					case UnindexedFieldURIType.contactsCulture:
					case UnindexedFieldURIType.contactsDirectoryId:
					case UnindexedFieldURIType.contactsDirectReports:
					case UnindexedFieldURIType.contactsAbchEmailAddresses:
					case UnindexedFieldURIType.contactsFileAs:
					case UnindexedFieldURIType.contactsFileAsMapping:
					case UnindexedFieldURIType.contactsGeneration:
					case UnindexedFieldURIType.contactsInitials:
					case UnindexedFieldURIType.contactsManager:
					case UnindexedFieldURIType.contactsManagerMailbox:
					case UnindexedFieldURIType.contactsMileage:
					case UnindexedFieldURIType.contactsMSExchangeCertificate:
					case UnindexedFieldURIType.contactsNickname:
					case UnindexedFieldURIType.contactsNotes:
					case UnindexedFieldURIType.contactsPhoneticFullName:
					case UnindexedFieldURIType.contactsPhoneticFirstName:
					case UnindexedFieldURIType.contactsPhoneticLastName:
					case UnindexedFieldURIType.contactsPhoto:
					case UnindexedFieldURIType.contactsPostalAddressIndex:
					case UnindexedFieldURIType.contactsProfession:
					case UnindexedFieldURIType.contactsSpouseName:
					case UnindexedFieldURIType.contactsWeddingAnniversary:
					case UnindexedFieldURIType.contactsUserSMIMECertificate:
					case UnindexedFieldURIType.contactsHasPicture:
						break;
					#endregion

					#region Contact Field Conversions
					case UnindexedFieldURIType.contactsOfficeLocation:
						contact.CompanyOffice = item.OfficeLocation;
						break;

					case UnindexedFieldURIType.itemCategories:
						// Categories are merged, not replaced: each incoming name missing from the
						// contact is appended and duplicates are skipped. Existing categories
						// absent from the request are kept.
						foreach (string s in setItemField.Item1.Categories)
							if (!contact.categories.Contains(s))
								contact.categories = contact.categories.Concat(new[] { s }).ToArray();
						break;

					case UnindexedFieldURIType.itemBody:
						// The contact stores notes as plain text, so an HTML body is converted
						// before it is saved.
						contact.AdditionalInfo = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(setItemField.Item1.Body.Value);
						break;

					case UnindexedFieldURIType.contactsBirthday:
						// Stored as the DateTime's default string form, which follows the current
						// culture.
						contact.BirthDate = item.Birthday.ToString();
						break;

					case UnindexedFieldURIType.contactsBusinessHomePage:
						contact.WebPage = item.BusinessHomePage;
						break;

					case UnindexedFieldURIType.contactsCompanies:
						// Only the first company is kept. A null or empty array leaves Company
						// unchanged.
						if (item.Companies != null && item.Companies.Length > 0)
							contact.Company = item.Companies[0];
						break;

					case UnindexedFieldURIType.contactsCompanyName:
						contact.Company = item.CompanyName;
						break;

					case UnindexedFieldURIType.contactsCompleteName:
						// CompleteName fills four fields in one step. It overwrites any given name
						// or surname set earlier in the same request, and later changes can
						// overwrite it in turn.
						contact.FirstName = item.CompleteName.FirstName;
						contact.LastName = item.CompleteName.LastName;
						contact.MiddleName = item.CompleteName.MiddleName;
						contact.Title = item.CompleteName.Title;
						break;

					case UnindexedFieldURIType.contactsDepartment:
						contact.CompanyDepartment = item.Department;
						break;

					case UnindexedFieldURIType.contactsDisplayName:
						contact.DisplayAs = item.DisplayName;
						break;

					case UnindexedFieldURIType.contactsEmailAddresses:
						if (item.EmailAddresses != null)
						{
							// Maps the three EWS email slots onto list positions 0, 1 and 2,
							// padding missing earlier positions with empty strings so each slot
							// lands at its own index. With an empty list, EmailAddress3 adds "",
							// "" and then the address, giving three entries; with one entry, it
							// adds one "" and then the address.
							foreach (EmailAddressDictionaryEntryType entry in item.EmailAddresses)
							{
								switch (entry.Key)
								{
									case EmailAddressKeyType.EmailAddress1:
										if (contact.EmailAddressList.Count == 0)
											contact.EmailAddressList.Add(entry.Value);
										else
											contact.EmailAddressList[0] = entry.Value;
										break;
									case EmailAddressKeyType.EmailAddress2:
										if (contact.EmailAddressList.Count == 0)
											contact.EmailAddressList.Add("");
										if (contact.EmailAddressList.Count == 1)
											contact.EmailAddressList.Add(entry.Value);
										else
											contact.EmailAddressList[1] = entry.Value;
										break;
									case EmailAddressKeyType.EmailAddress3:
										if (contact.EmailAddressList.Count == 0)
											contact.EmailAddressList.Add("");
										if (contact.EmailAddressList.Count == 1)
											contact.EmailAddressList.Add("");
										if (contact.EmailAddressList.Count == 2)
											contact.EmailAddressList.Add(entry.Value);
										else
											contact.EmailAddressList[2] = entry.Value;
										break;
								}
							}
						}
						break;

					case UnindexedFieldURIType.contactsGivenName:
						contact.FirstName = item.GivenName;
						break;

					case UnindexedFieldURIType.contactsImAddresses:
						// Only the first IM entry is copied, whatever its key.
						if (item.ImAddresses != null && item.ImAddresses.Length > 0)
							contact.IM = item.ImAddresses[0].Value;
						break;

					case UnindexedFieldURIType.contactsJobTitle:
						contact.JobTitle = item.JobTitle;
						break;

					case UnindexedFieldURIType.contactsMiddleName:
						contact.MiddleName = item.MiddleName;
						break;

					case UnindexedFieldURIType.contactsPhoneNumbers:
						if (item.PhoneNumbers != null)
						{
							// Eight phone keys are mapped. The second business and home numbers go
							// to index 1 of the same phone type, and keys not listed are ignored.
							foreach (PhoneNumberDictionaryEntryType entry in item.PhoneNumbers)
							{
								switch (entry.Key)
								{
									case PhoneNumberKeyType.BusinessFax:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.BusinessFax, entry.Value);
										break;
									case PhoneNumberKeyType.BusinessPhone:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Business, entry.Value);
										break;
									case PhoneNumberKeyType.BusinessPhone2:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Business, entry.Value, 1);
										break;
									case PhoneNumberKeyType.HomeFax:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.HomeFax, entry.Value);
										break;
									case PhoneNumberKeyType.HomePhone:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Home, entry.Value);
										break;
									case PhoneNumberKeyType.HomePhone2:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Home, entry.Value, 1);
										break;
									case PhoneNumberKeyType.MobilePhone:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Mobile, entry.Value);
										break;
									case PhoneNumberKeyType.Pager:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Pager, entry.Value);
										break;
								}
							}
						}
						break;

					case UnindexedFieldURIType.contactsPhysicalAddresses:
						if (item.PhysicalAddresses != null)
						{
							// A Business or Home entry replaces all five address parts at once,
							// including with nulls when the request leaves a part out. Other
							// address keys are ignored.
							foreach (PhysicalAddressDictionaryEntryType entry in item.PhysicalAddresses)
							{
								switch (entry.Key)
								{
									case PhysicalAddressKeyType.Business:
										contact.BusZip = entry.PostalCode;
										contact.BusState = entry.State;
										contact.BusStreet = entry.Street;
										contact.BusCity = entry.City;
										contact.BusCountry = entry.CountryOrRegion;
										break;
									case PhysicalAddressKeyType.Home:
										contact.HomeZip = entry.PostalCode;
										contact.HomeState = entry.State;
										contact.HomeStreet = entry.Street;
										contact.HomeCity = entry.City;
										contact.HomeCountry = entry.CountryOrRegion;
										break;
								}
							}
						}
						break;

					case UnindexedFieldURIType.contactsSurname:
						contact.LastName = item.Surname;
						break;
					#endregion
				}
			}
			else if (setItemField.Item is PathToIndexedFieldType)
			{
				// An indexed path names one part of an address, phone or email entry, but each
				// case below copies that part from every entry present on the item. Both Business
				// and Home values are refreshed when both are sent.
				switch (((PathToIndexedFieldType)setItemField.Item).FieldURI)
				{
					case DictionaryURIType.itemInternetMessageHeader:
					case DictionaryURIType.contactsPhysicalAddressStreet:
					case DictionaryURIType.distributionlistMembersMember:
						// Only the street line of Business and Home entries is copied here, with
						// null turned into an empty string. This differs from the whole-address
						// copy in the unindexed branch.
						if (item.PhysicalAddresses != null)
						{
							foreach (PhysicalAddressDictionaryEntryType entry in item.PhysicalAddresses)
							{
								switch (entry.Key)
								{
									case PhysicalAddressKeyType.Business:
										contact.BusStreet = entry.Street ?? "";
										break;
									case PhysicalAddressKeyType.Home:
										contact.HomeStreet = entry.Street ?? "";
										break;
								}
							}
						}
						break;

					case DictionaryURIType.contactsPhysicalAddressCity:
						if (item.PhysicalAddresses != null)
						{
							foreach (PhysicalAddressDictionaryEntryType entry in item.PhysicalAddresses)
							{
								switch (entry.Key)
								{
									case PhysicalAddressKeyType.Business:
										contact.BusCity = entry.City ?? "";
										break;
									case PhysicalAddressKeyType.Home:
										contact.HomeCity = entry.City ?? "";
										break;
								}
							}
						}
						break;

					case DictionaryURIType.contactsPhysicalAddressState:
						if (item.PhysicalAddresses != null)
						{
							foreach (PhysicalAddressDictionaryEntryType entry in item.PhysicalAddresses)
							{
								switch (entry.Key)
								{
									case PhysicalAddressKeyType.Business:
										contact.BusState = entry.State ?? "";
										break;
									case PhysicalAddressKeyType.Home:
										contact.HomeState = entry.State ?? "";
										break;
								}
							}
						}
						break;

					case DictionaryURIType.contactsPhysicalAddressCountryOrRegion:
						if (item.PhysicalAddresses != null)
						{
							foreach (PhysicalAddressDictionaryEntryType entry in item.PhysicalAddresses)
							{
								switch (entry.Key)
								{
									case PhysicalAddressKeyType.Business:
										contact.BusCountry = entry.CountryOrRegion ?? "";
										break;
									case PhysicalAddressKeyType.Home:
										contact.HomeCountry = entry.CountryOrRegion ?? "";
										break;
								}
							}
						}
						break;

					case DictionaryURIType.contactsPhysicalAddressPostalCode:
						if (item.PhysicalAddresses != null)
						{
							foreach (PhysicalAddressDictionaryEntryType entry in item.PhysicalAddresses)
							{
								switch (entry.Key)
								{
									case PhysicalAddressKeyType.Business:
										contact.BusZip = entry.PostalCode ?? "";
										break;
									case PhysicalAddressKeyType.Home:
										contact.HomeZip = entry.PostalCode ?? "";
										break;
								}
							}
						}
						break;

					case DictionaryURIType.contactsImAddress:
						// Same first-entry rule as the unindexed IM case; the index named in the
						// path is not consulted.
						if (item.ImAddresses != null && item.ImAddresses.Length > 0)
							contact.IM = item.ImAddresses[0].Value;
						break;

					case DictionaryURIType.contactsPhoneNumber:
						// Same key-to-type mapping as the unindexed phone case, applied to every
						// phone entry sent.
						if (item.PhoneNumbers != null)
						{
							foreach (PhoneNumberDictionaryEntryType entry in item.PhoneNumbers)
							{
								switch (entry.Key)
								{
									case PhoneNumberKeyType.BusinessFax:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.BusinessFax, entry.Value);
										break;
									case PhoneNumberKeyType.BusinessPhone:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Business, entry.Value);
										break;
									case PhoneNumberKeyType.BusinessPhone2:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Business, entry.Value, 1);
										break;
									case PhoneNumberKeyType.HomeFax:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.HomeFax, entry.Value);
										break;
									case PhoneNumberKeyType.HomePhone:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Home, entry.Value);
										break;
									case PhoneNumberKeyType.HomePhone2:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Home, entry.Value, 1);
										break;
									case PhoneNumberKeyType.MobilePhone:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Mobile, entry.Value);
										break;
									case PhoneNumberKeyType.Pager:
										contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Pager, entry.Value);
										break;
								}
							}
						}
						break;

					case DictionaryURIType.contactsEmailAddress:
						// Same slot-padding logic as the unindexed email case. Exceptions here are
						// swallowed, so slots written before a failure stay written and the rest
						// of the request continues.
						try
						{
							if (item.EmailAddresses != null)
							{
								foreach (EmailAddressDictionaryEntryType entry in item.EmailAddresses)
								{
									switch (entry.Key)
									{
										case EmailAddressKeyType.EmailAddress1:
											if (contact.EmailAddressList.Count == 0)
												contact.EmailAddressList.Add(entry.Value);
											else
												contact.EmailAddressList[0] = entry.Value;
											break;
										case EmailAddressKeyType.EmailAddress2:
											if (contact.EmailAddressList.Count == 0)
												contact.EmailAddressList.Add("");
											if (contact.EmailAddressList.Count == 1)
												contact.EmailAddressList.Add(entry.Value);
											else
												contact.EmailAddressList[1] = entry.Value;
											break;
										case EmailAddressKeyType.EmailAddress3:
											if (contact.EmailAddressList.Count == 0)
												contact.EmailAddressList.Add("");
											if (contact.EmailAddressList.Count == 1)
												contact.EmailAddressList.Add("");
											if (contact.EmailAddressList.Count == 2)
												contact.EmailAddressList.Add(entry.Value);
											else
												contact.EmailAddressList[2] = entry.Value;
											break;
									}
								}
							}
						}
						catch
						{ }

						break;
				}
			}
		}

		/// <summary>
		/// Deletes the contact field referenced. Called from UpdateContact(). (Set the content to "" to effectively delete it. )
		/// </summary>
		private static void DeleteContactField(ref ContactData contact, DeleteItemFieldType deleteItemField)
		{
			// Routes by the path kind; a delete with any other item kind does nothing.
			if (deleteItemField.Item is PathToUnindexedFieldType)
				DeleteContactField(ref contact, (PathToUnindexedFieldType)deleteItemField.Item);
			else if (deleteItemField.Item is PathToExtendedFieldType)
				DeleteContactField(ref contact, (PathToExtendedFieldType)deleteItemField.Item);
			else if (deleteItemField.Item is PathToIndexedFieldType)
				DeleteContactField(ref contact, (PathToIndexedFieldType)deleteItemField.Item);
		}

		private static void DeleteContactField(ref ContactData contact, PathToUnindexedFieldType fieldUri)
		{
			// Clearing means writing an empty string, and fields not listed keep their values.
			// Profession and JobTitle both clear JobTitle.
			switch (fieldUri.FieldURI)
			{
				case UnindexedFieldURIType.itemBody:
					contact.AdditionalInfo = "";
					break;
				case UnindexedFieldURIType.contactsBirthday:
					contact.BirthDate = "";
					break;
				case UnindexedFieldURIType.contactsBusinessHomePage:
					contact.CompanyUrl = "";
					break;
				case UnindexedFieldURIType.contactsCompanyName:
					contact.Company = "";
					break;
				case UnindexedFieldURIType.contactsDepartment:
					contact.CompanyDepartment = "";
					break;
				case UnindexedFieldURIType.contactsDisplayName:
					contact.DisplayAs = "";
					break;
				case UnindexedFieldURIType.contactsGivenName:
					contact.FirstName = "";
					break;
				case UnindexedFieldURIType.contactsJobTitle:
					contact.JobTitle = "";
					break;
				case UnindexedFieldURIType.contactsMiddleName:
					contact.MiddleName = "";
					break;
				case UnindexedFieldURIType.contactsProfession:
					contact.JobTitle = "";
					break;
				case UnindexedFieldURIType.contactsSurname:
					contact.LastName = "";
					break;
			}
		}

		/// <summary>
		/// Extended-property deletes are accepted and ignored for contacts.
		/// </summary>
		private static void DeleteContactField(ref ContactData contact, PathToExtendedFieldType extField)
		{
		}

		private static void DeleteContactField(ref ContactData contact, PathToIndexedFieldType indexedField)
		{
			// The FieldIndex is lowercased before matching, so "Business" and "business" both
			// match. An index not listed leaves the contact alone.
			switch (indexedField.FieldURI)
			{
				case DictionaryURIType.contactsImAddress:
					// Only the first IM slot clears the value, since the contact holds a single IM
					// value.
					if (indexedField.FieldIndex.EqualsInvariant("imaddress1"))
						contact.IM = "";
					break;
				case DictionaryURIType.contactsPhysicalAddressStreet:
					switch (indexedField.FieldIndex.ToLowerInvariant())
					{
						case "business":
							contact.BusStreet = "";
							break;
						case "home":
							contact.HomeStreet = "";
							break;
					}
					break;

				case DictionaryURIType.contactsPhysicalAddressCity:
					switch (indexedField.FieldIndex.ToLowerInvariant())
					{
						case "business":
							contact.BusCity = "";
							break;
						case "home":
							contact.HomeCity = "";
							break;
					}
					break;

				case DictionaryURIType.contactsPhysicalAddressState:
					switch (indexedField.FieldIndex.ToLowerInvariant())
					{
						case "business":
							contact.BusState = "";
							break;
						case "home":
							contact.HomeState = "";
							break;
					}
					break;

				case DictionaryURIType.contactsPhysicalAddressCountryOrRegion:
					switch (indexedField.FieldIndex.ToLowerInvariant())
					{
						case "business":
							contact.BusCountry = "";
							break;
						case "home":
							contact.HomeCountry = "";
							break;
					}
					break;

				case DictionaryURIType.contactsPhysicalAddressPostalCode:
					switch (indexedField.FieldIndex.ToLowerInvariant())
					{
						case "business":
							contact.BusZip = "";
							break;
						case "home":
							contact.HomeZip = "";
							break;
					}
					break;

				case DictionaryURIType.contactsPhoneNumber:
					// Same eight phone keys as the update path, with the second business and home
					// numbers at index 1.
					switch (indexedField.FieldIndex.ToLowerInvariant())
					{
						case "businessfax":
							contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.BusinessFax, "");
							break;
						case "businessphone":
							contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Business, "");
							break;
						case "businessphone2":
							contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Business, "", 1);
							break;
						case "homefax":
							contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.HomeFax, "");
							break;
						case "homephone":
							contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Home, "");
							break;
						case "homephone2":
							contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Home, "", 1);
							break;
						case "mobilephone":
							contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Mobile, "");
							break;
						case "pager":
							contact.SetPhoneNumber(ZallaLio.RemoteInterface.DataClasses.PhoneNumberType.Pager, "");
							break;
					}
					break;

				case DictionaryURIType.contactsEmailAddress:
					// The three email slots map to positions 0, 1 and 2 through SetEmailAddress
					// rather than direct list writes.
					switch (indexedField.FieldIndex.ToLowerInvariant())
					{
						case "emailaddress1":
							contact.SetEmailAddress("", 0);
							break;
						case "emailaddress2":
							contact.SetEmailAddress("", 1);
							break;
						case "emailaddress3":
							contact.SetEmailAddress("", 2);
							break;
					}
					break;

			}
		}

		/// <summary>
		/// Updates a contact based on the EWS changes that were given
		/// </summary>
		public static void UpdateContact(IEnumerable<ItemChangeDescriptionType> updates, ref ContactData contact)
		{
			// Changes are applied in request order, so a set followed by a delete of the same
			// field leaves it cleared. Change kinds other than set and delete are ignored.
			foreach (var change in updates)
			{
				if (change is SetItemFieldType)
				{
					UpdateContactField(ref contact, (SetItemFieldType)change);
				}
				else if (change is DeleteItemFieldType)
				{
					DeleteContactField(ref contact, (DeleteItemFieldType)change);
				}
			}
		}

		#endregion Updates

		#endregion Contacts

		#region Tasks

		/// <summary>
		/// Copies set-field changes onto a task. Date fields are stored labeled UTC, and status
		/// values are mapped onto the shared event status set.
		/// </summary>
		internal static void UpdateTask(IEnumerable<ItemChangeDescriptionType> updates, ref Todo todo)
		{
			foreach (var change in updates)
			{
				var update = change as SetItemFieldType;
				if (update != null)
				{
					var extPath = update.Item as PathToExtendedFieldType;
					if (extPath != null)
					{
						if (extPath.PropertyIdSpecified)
						{
							// When the extended property with this id is set, its first value is
							// parsed as a date and all existing alarms are replaced by one display
							// alarm at that absolute time. Other extended ids are ignored.
							if (extPath.PropertyId == 34050)
							{
								todo.AlarmList.Clear();

								// Summary is stored as the literal "{0}", and the description
								// comes from the global strings.
								todo.AlarmList.Add(new Alarm()
								{
									Action = "DISPLAY",
									Description = GlobalStrings.EmailReminderBody,
									Summary = "{0}",
									Trigger =
										new Alarm.AlarmTrigger(
										DateTime.Parse(update.Item1.ExtendedProperty[0].Item.ToString()))
								});
							}
						}
					}
					else
					{
						// Task-specific fields are read only when the request's item is a
						// TaskType. If it is not, those cases leave the task untouched, while
						// shared item fields such as subject still apply.
						var tTask = update.Item1 as TaskType;
						var path = update.Item as PathToUnindexedFieldType;
						if (path != null)
						{
							switch (path.FieldURI)
							{
								// Importance is accepted but not stored.
								case UnindexedFieldURIType.itemImportance:
									break;
								case UnindexedFieldURIType.itemSubject:
									todo.Summary = update.Item1.Subject;
									break;
								case UnindexedFieldURIType.itemCategories:
									// Categories are flattened into one comma-separated string
									// that replaces the previous value.
									todo.Categories = string.Join(",", update.Item1.Categories);
									break;
								case UnindexedFieldURIType.itemDateTimeCreated:
									// The creation time is labeled UTC as received, without
									// conversion.
									todo.Created = new DateTimeZone(update.Item1.DateTimeCreated, "UTC");
									break;
								case UnindexedFieldURIType.itemBody:
									todo.Description = update.Item1.Body.Value;
									todo.HtmlBody = update.Item1.Body.BodyType1 == BodyTypeType.HTML;
									break;
								case UnindexedFieldURIType.taskCompleteDate:
									// Unlike the due and start dates, the completion date is
									// labeled UTC without checking its Kind.
									if (tTask != null)
										todo.Completed = new DateTimeZone(tTask.CompleteDate, "UTC");
									break;
								case UnindexedFieldURIType.taskDueDate:
									if (tTask != null)
									{
										var d = tTask.DueDate;
										// Local times are shifted to UTC before being labeled. Utc
										// and Unspecified values are taken as already UTC.
										if (d.Kind == DateTimeKind.Local)
											d = d.ToUniversalTime();
										todo.Due = new DateTimeZone(d, "UTC");
									}
									break;
								case UnindexedFieldURIType.taskPercentComplete:
									// The cast truncates, so 99.9 is stored as 99.
									if (tTask != null)
										todo.PercentComplete = (int)tTask.PercentComplete;
									break;
								case UnindexedFieldURIType.taskStartDate:
									if (tTask != null)
									{
										var d = tTask.StartDate;
										if (d.Kind == DateTimeKind.Local)
											d = d.ToUniversalTime();

										todo.DateStart = new DateTimeZone(d, "UTC");
									}
									break;
								case UnindexedFieldURIType.taskStatus:
									if (tTask != null)
									{
										// Deferred is stored as Tentative. Any status not listed
										// leaves the current one unchanged.
										switch (tTask.Status)
										{
											case TaskStatusType.NotStarted:
												todo.Status = EventStatus.NotStarted;
												break;
											case TaskStatusType.InProgress:
												todo.Status = EventStatus.InProgress;
												break;
											case TaskStatusType.Completed:
												todo.Status = EventStatus.Completed;
												break;
											case TaskStatusType.WaitingOnOthers:
												todo.Status = EventStatus.Waiting;
												break;
											case TaskStatusType.Deferred:
												todo.Status = EventStatus.Tentative;
												break;
										}
									}
									break;
							}
						}
					}
				}
			}
		}

		#endregion Tasks

		#region Events

		/// <summary>
		/// Edits the event stored as iCalendar text in calEvent.Data. It parses the text, changes
		/// the main event, bumps its sequence, and writes the calendar back holding only that
		/// event.
		/// </summary>
		internal static void UpdateCalendarItem(IEnumerable<ItemChangeDescriptionType> updates, ref CalendarEventData calEvent)
		{
			VCalendar cal = VCalendar.Parse(calEvent.Data);
			CalendarEvent evt = cal.GetMainEvent();

			// Reminder flag and minutes can arrive in separate changes and in any order. They are
			// collected here and turned into an alarm only after the loop.
			bool IsReminderSet = false;
			int ReminderMinutesBeforeStart = 0;

			foreach (var change in updates)
			{
				var update = change as SetItemFieldType;
				if (update != null)
				{
					var extPath = update.Item as PathToExtendedFieldType;
					if (extPath != null)
					{
						if (extPath.PropertyIdSpecified)
						{
							// Extended properties with these two ids carry the reminder minutes
							// and flag as strings. A value that fails to parse leaves 0 or false.
							if (extPath.PropertyId == 34049)
							{
								int.TryParse((string)update.Item1.ExtendedProperty[0].Item, out ReminderMinutesBeforeStart);
							}
							else if (extPath.PropertyId == 34051)
							{
								bool.TryParse((string)update.Item1.ExtendedProperty[0].Item, out IsReminderSet);
							}
						}
					}
					else
					{
						var path = update.Item as PathToUnindexedFieldType;
						var calItem = update.Item1 as CalendarItemType;
						// Calendar fields are read only when the path is unindexed and the item is
						// a CalendarItemType.
						if (path != null && calItem != null)
						{
							switch (path.FieldURI)
							{
								case UnindexedFieldURIType.itemReminderIsSet:
									IsReminderSet = calItem.ReminderIsSet;
									break;
								case UnindexedFieldURIType.itemReminderMinutesBeforeStart:
									int.TryParse(calItem.ReminderMinutesBeforeStart, out ReminderMinutesBeforeStart);
									break;
								case UnindexedFieldURIType.itemSubject:
									evt.Summary = calItem.Subject;
									break;
								case UnindexedFieldURIType.itemBody:
									// The body is reduced to trimmed plain text. If nothing
									// remains, a single space is stored so the description is
									// never empty.
									evt.Description = string.IsNullOrEmpty(EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(calItem.Body.Value).Trim())
										? " "
										: EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(calItem.Body.Value).Trim();
									break;
								case UnindexedFieldURIType.calendarStart:
									// Start and end are converted to UTC before being labeled as
									// such.
									evt.DateStart = new DateTimeZone(calItem.Start.ToUniversalTime(), "UTC");
									break;
								case UnindexedFieldURIType.calendarEnd:
									evt.DateEnd = new DateTimeZone(calItem.End.ToUniversalTime(), "UTC");
									break;
								case UnindexedFieldURIType.calendarLegacyFreeBusyStatus:
									// Only Free maps to transparent; every other free/busy value
									// makes the event opaque.
									evt.Transparent = calItem.LegacyFreeBusyStatus == LegacyFreeBusyType.Free ? Transparencies.Transparent : Transparencies.Opaque;
									break;
								case UnindexedFieldURIType.calendarLocation:
									evt.Location = calItem.Location ?? "";
									break;
								case UnindexedFieldURIType.calendarRecurrence:

									// Builds a fresh rule from the pattern and range, replacing
									// any existing rule on the event. A pattern kind not listed
									// leaves the new rule without a frequency.
									var rRule = new RecurringRule();

									if (calItem.Recurrence.Item is DailyRecurrencePatternType)
									{
										var daily = (DailyRecurrencePatternType)calItem.Recurrence.Item;
										rRule.Interval = daily.Interval;
										rRule.Frequency = RecurringRule.FrequencyTypes.Daily;
									}
									else if (calItem.Recurrence.Item is WeeklyRecurrencePatternType)
									{
										var weekly = (WeeklyRecurrencePatternType)calItem.Recurrence.Item;
										rRule.Frequency = RecurringRule.FrequencyTypes.Weekly;
										rRule.Interval = weekly.Interval;
										// DaysOfWeek is a space-separated list of day names, each
										// parsed into DayOfWeek, so "Monday Wednesday" becomes
										// those two days.
										rRule.SetDays(weekly.DaysOfWeek.Split(' ').Select(day => (DayOfWeek)Enum.Parse(typeof(DayOfWeek), day)).ToArray());
										rRule.WeekStart = DayOfWeek.Sunday;
									}
									else if (calItem.Recurrence.Item is RelativeMonthlyRecurrencePatternType)
									{
										var monthly = (RelativeMonthlyRecurrencePatternType)calItem.Recurrence.Item;
										rRule.Frequency = RecurringRule.FrequencyTypes.Monthly;
										rRule.Interval = monthly.Interval;
										// The day enum is converted through its name, and
										// DayOfWeekIndex supplies the ordinal used for the Xth
										// day.
										rRule.XthDays = new[] { new XthDay((DayOfWeek)Enum.Parse(typeof(DayOfWeek), monthly.DaysOfWeek.ToString()), (int)monthly.DayOfWeekIndex) };
									}
									else if (calItem.Recurrence.Item is AbsoluteMonthlyRecurrencePatternType)
									{
										var monthly = (AbsoluteMonthlyRecurrencePatternType)calItem.Recurrence.Item;
										rRule.Interval = monthly.Interval;
										rRule.MonthDays = new[] { monthly.DayOfMonth };
										rRule.Frequency = RecurringRule.FrequencyTypes.Monthly;
									}
									else if (calItem.Recurrence.Item is RelativeYearlyRecurrencePatternType)
									{
										var yearly = (RelativeYearlyRecurrencePatternType)calItem.Recurrence.Item;
										// Adds one to the month enum's position so its first
										// member maps to month 1.
										rRule.Months = new[] { (int)yearly.Month + 1 };
										rRule.XthDays = new[] { new XthDay((DayOfWeek)Enum.Parse(typeof(DayOfWeek), yearly.DaysOfWeek), (int)yearly.DayOfWeekIndex) };
										rRule.Frequency = RecurringRule.FrequencyTypes.Yearly;
									}
									else if (calItem.Recurrence.Item is AbsoluteYearlyRecurrencePatternType)
									{
										var yearly = (AbsoluteYearlyRecurrencePatternType)calItem.Recurrence.Item;
										rRule.MonthDays = new[] { yearly.DayOfMonth };
										rRule.Months = new[] { (int)yearly.Month + 1 };
										rRule.Frequency = RecurringRule.FrequencyTypes.Yearly;
									}

									// An end-date range sets Until and a numbered range sets
									// Count. A range of any other kind sets neither, leaving the
									// rule open-ended.
									if (calItem.Recurrence.Item1 is EndDateRecurrenceRangeType)
									{
										var endDate = (EndDateRecurrenceRangeType)calItem.Recurrence.Item1;
										rRule.Until = endDate.EndDate;
									}
									else if (calItem.Recurrence.Item1 is NumberedRecurrenceRangeType)
									{
										var maxOccurrences = (NumberedRecurrenceRangeType)calItem.Recurrence.Item1;
										rRule.Count = maxOccurrences.NumberOfOccurrences;
									}

									evt.RRule = rRule;
									break;
								case UnindexedFieldURIType.calendarRequiredAttendees:
									// Required attendees replace the whole attendee list, so
									// attendees already on the event are dropped. Each one is
									// added as a required participant with RSVP TRUE and its
									// response type as status.
									evt.AttendeeList.Clear();

									foreach (AttendeeType attendee in calItem.RequiredAttendees)
										evt.AttendeeList.Add(new Attendee()
										{
											Address = attendee.Mailbox.EmailAddress, CommonName = attendee.Mailbox.Name, Role = RoleTypes.REQ_PARTICIPANT, Rsvp = "TRUE", ParticipationStatus = attendee.ResponseType.ToString()
										});
									break;
								case UnindexedFieldURIType.itemCategories:
									evt.Categories = string.Join(",", calItem.Categories);
									break;
							}
						}
					}
				}
			}

			// These closing steps run on every call, even if no change matched.
			evt.LastModified = new DateTimeZone(DateTime.UtcNow, "UTC");
			// Alarms are always cleared, so a call with no reminder data leaves the event without
			// alarms.
			evt.AlarmList.Clear();

			// An alarm is added only when the reminder is on and the lead time is nonzero. For 15
			// minutes the trigger is a negative 15-minute offset, and the alarm copies the final
			// description and trimmed summary.
			if (IsReminderSet && ReminderMinutesBeforeStart != 0)
			{
				evt.AlarmList.Add(new Alarm()
				{
					Trigger = new Alarm.AlarmTrigger(new TimeSpan(0, ReminderMinutesBeforeStart, 0).Negate(), false),
					Action = "DISPLAY",
					Description = evt.Description,
					Summary = evt.Summary.Trim()
				});
			}

			// Sequence is raised so clients see the event as a newer revision.
			evt.Sequence++;
			cal.EventList.Clear();
			cal.EventList.Add(evt);
			// Concatenating with "" calls the calendar's ToString, which serializes it back to
			// iCalendar text.
			calEvent.Data = "" + cal;
		}

		#endregion Events

		#region Generation & Parsing

		/// <summary>
		/// Joins folder and uid as "folderID|uid" and base64-encodes the UTF-8 bytes; folder
		/// "Inbox" with uid 42 encodes "Inbox|42". SeperateMessageID reverses this.
		/// </summary>
		internal static string GenerateMessageID(string folderID, uint uid)
		{
			return EncodeTo64(folderID + "|" + uid);
		}

		/// <summary>
		/// Carries the two parts decoded from a message ID.
		/// </summary>
		[SmartAssembly.Attributes.DoNotObfuscate]
		public class SeparatedMessageId
		{
			public string FolderID { get; set; }

			public uint Uid { get; set; }
		}

		internal static SeparatedMessageId SeperateMessageID(string id)
		{
			// Decodes the ID and splits on '|', taking the first part as folder and the second as
			// uid. Invalid base64, a missing second part, or a non-numeric uid each throw.
			string[] result = DecodeFrom64(id).Split('|');

			return new SeparatedMessageId()
			{
				FolderID = result[0],
				Uid = uint.Parse(result[1])
			};
		}

		internal static Folder GenerateSharedFolderWrapper(ShareConnectorData shared)
		{
			// The path is "publicfoldersroot*\" followed by "owner|itemID", and both message
			// counts start at 0.
			var folder = new Folder(shared.FriendlyName, 0, 0, @"publicfoldersroot*\" + shared.OwnerUsername + "|" + shared.ItemID);
			return folder;
		}

		/// <summary>
		/// Creates a fake folder. Unfortunately, this makes it so that the folder displays at the root level, and doesn't really open.
		/// This is mostly so that we can make a fake root level folder that actually has something to display.
		/// </summary>
		internal static Folder GenerateProxyFolder(string folderName, IEnumerable<Folder> userFolders, string folderpath = null)
		{
			// Without an explicit path, the name is used as the path, and any path containing
			// "root*" is emptied.
			if (folderpath == null)
				folderpath = folderName;
			if (folderpath.ContainsInvariant("root*"))
				folderpath = "";
			var folder = new Folder(folderName, 0, 0, folderpath);
			if (userFolders != null)
			{
				foreach (var userFolder in userFolders)
					folder.AddSubFolder(userFolder);
			}

			// Counts are zeroed after subfolders are attached, so the proxy itself reports no
			// messages.
			folder.UnRead = 0;
			folder.TotalMessages = 0;

			return folder;
		}

		internal static string GenerateNoteMime(Note note)
		{
			var creator = new MimeMessageCreator("text", "plain");
			// Without a subject, the first 50 characters of the text are used; a 12-character note
			// uses all 12. The note text must be non-null on this path.
			creator.SetHeader("Subject", string.IsNullOrEmpty(note.subject) ? note.text.Substring(0, Math.Min(50, note.text.Length)) : note.subject);
			creator.SetHeader("Date", RFC2822Formatter.FormatDate(note.dateCreated));
			creator.Data = note.text;

			// The creator's ToString yields the MIME text.
			return "" + creator;
		}

		internal static void RejectWith401(HttpContext context)
		{
			// Ends the request with status 401 and a short plain-text body.
			context.Response.StatusCode = 401;
			context.Response.ContentType = "text/plain";
			context.Response.StatusDescription = "Access Denied";
			var x = System.Text.Encoding.UTF8.GetBytes("401 Access Denied");
			context.Response.OutputStream.Write(x, 0, x.Length);
			// CompleteRequest skips the remaining pipeline events, so nothing later writes to the
			// response.
			context.ApplicationInstance.CompleteRequest();
		}

		#region Lookup

		/// <summary>
		/// Search for users matching the given string
		/// </summary>
		internal static List<BasicUserEmailData> ResolveNames(string text, UserData user)
		{
			// Removes every "smtp:" occurrence, so addresses typed with that prefix still match.
			text = text.Replace("smtp:", "");

			// Split apart if there are multiple email addresses
			var seps = new[] { ',', ';' };
			int lastSep = text.LastIndexOfAny(seps) + 1;

			// Only search for the last one entered
			string searching = (lastSep > 0 ? text.Substring(lastSep, (text.Length - lastSep)) : text).ToLowerInvariant().Trim();

			if (searching.Length == 0)
			{
				// An empty search term returns null, not an empty list.
				return null;
			}

			var results = new List<BasicUserEmailData>();

			// Candidates come from the user's auto-complete data in its own order, so the earliest
			// matches win once the cap is reached.
			foreach (BasicUserEmailData o in UserCache.GetAutoCompleteData(user))
			{
				string trimmedEmail = (o.EmailAddress ?? "").Trim();
				string trimmedDisplayAs = (o.DisplayAs ?? "").Trim();

				// Skips entries whose trimmed address is already in the results, so an address
				// listed twice appears once.
				bool isUnique = results.Where(o1 => o1.EmailAddress.Trim() == trimmedEmail).FirstOrDefault() == null;

				// Matches on an address prefix, a display-name prefix, or a display-name word
				// start (a space followed by the term). Entries without an address never match.
				if (!trimmedEmail.IsNullOrEmpty() && isUnique && (trimmedEmail.StartsWithInvariant(searching) ||
					(trimmedDisplayAs.HasValue() && trimmedDisplayAs.StartsWithInvariant(searching)) || (trimmedDisplayAs.HasValue() && trimmedDisplayAs.ContainsInvariant(" " + searching))))
				{
					results.Add(o);
				}

				// The check follows the add, so at most 101 matches are returned.
				if (results.Count > 100)
					break;
			}

			return results;
		}

		#endregion Lookup

		#endregion Generation Parsing

		#region Helpers

		internal static string EncodeTo64(string toEncode)
		{
			string returnValue = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(toEncode));

			return returnValue;
		}
		internal static string EncodeTo64(ref string toEncode)
		{
			// Gives the same result as the overload above; the ref argument is only read.
			string returnValue = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(toEncode));

			return returnValue;
		}
		internal static string DecodeFrom64(string encodedData)
		{
			// Throws FormatException on input that is not valid base64.
			var encodedDataAsBytes = Convert.FromBase64String(encodedData);
			return System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
		}

		internal static string ExtractParentFolderPath(string folderPath)
		{
			string parentPath = "";

			// Drops the last backslash segment, so "a\b\c" gives "a\b". A path with a single
			// segment has no parent and yields "msgfolderroot*".
			string[] arrayOfFolders = folderPath.Split('\\');

			for (int i = 0; i < arrayOfFolders.Length - 1; i++)
			{
				parentPath += arrayOfFolders[i] + '\\';
			}

			parentPath = parentPath != "" ? parentPath.TrimEnd('\\') : "msgfolderroot*";

			return parentPath;
		}

		/// <summary>
		/// Just a catch all for when a message with an unsupported item is sent.
		/// </summary>
		internal static void CatchReturnNull()
		{ }

		internal static void AddLog<T>(UserData user, T obj)
		{
			// Reads the global mail settings on every call to decide whether to log.
			var settings = RemoteWrapper.GetGlobalMailSettings(user);
			int level = settings.LogSettings.ewsLogLevel;
			// Logs only at these two log levels. The entry is the user's address, a hyphen, and
			// the runtime type name of obj.
			if (level == -1000 || level == 100)
				Utility.AddEWSLog(user.EmailAddress + "-" + obj.GetType());
		}

		/// <summary>
		/// Gets header text which does not include BCC recipients
		/// </summary>
		internal static string StripBccFromHeader(string headerText)
		{
			// Header lines are split on CRLF. A line starting with "bcc:" and the tab-indented
			// continuation lines after it are dropped, and any other line ends the skip and is
			// kept. For "bcc: a\r\n\tb\r\nSubject: s" only "Subject: s" remains.
			string[] header = Regex.Split(headerText, "\r\n");
			bool inBcc = false;

			var newHeader = new List<string>();

			foreach (string line in header)
			{
				if (line.StartsWithInvariant("bcc:"))
				{
					inBcc = true;
				}
				else if (!(line.StartsWithInvariant("\t") && inBcc))
				{
					inBcc = false;
					newHeader.Add(line);
				}
			}
			return newHeader.ToArray().Join("\r\n");
		}

		#endregion Helpers
	}
}
