/*
 * Connects the remote address book to a SyncML contact sync. Incoming items arrive as SIF-C XML or
 * vCard and are parsed into ContactData. Stored contacts are written back in the device's content
 * type, and contacts are added, deleted, looked up and matched through RemoteWrapper. One fetched
 * copy of the address book per instance serves both the change check and the duplicate check. The
 * sync window comes from UserSession: the constructor loads the last contact sync time from device
 * settings, and UpdateLastSyncTime writes it back to both.
 */
using EvbeDex.Common;
using EvbeDex.Standards.Contacts;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RenbeRix.HelperClasses.Syncing
{
	/// <summary>
	/// Contact-specific implementation of the SyncBase hooks; the statics below can also be called
	/// without an instance, given the owning UserData.
	/// </summary>
	public class SyncContact : SyncBase
	{
		/// <summary>
		/// Address book fetched on first use by ItemHasChanged or AlreadyExists and then kept for
		/// the life of this instance; nothing in this class reloads it after adds or deletes.
		/// </summary>
		ContactData[] _cdCache = null;

		public SyncContact(SyncML syncML, XmlDocument xmlRequest, string sourceUri)
			: base(syncML, xmlRequest, sourceUri)
		{
            // Seeds the session's window start from the per-device value, so LastSyncTime reflects
            // the previous contact sync for this device.
            UserSession.LastContactSyncTimeUTC = UserSession.DeviceSettings.LastContactSyncTimeUtc;
		}

		public override bool CommitChanges()
		{
			bool success = true;

			// Nothing is buffered here: AddItem and DeleteItem call the remote address book
			// directly, so there is nothing left to commit.
			return success;
		}

		public override bool AddItem(object item)
		{
			return AddContact(MemberData, item as ContactData);
		}

		public override bool ItemHasChanged(string guid)
		{
			// Same lazy fill as in AlreadyExists; whichever method runs first pays for the single
			// GetAddressBook call.
			if (_cdCache == null)
			{
				ContactData[] contacts; 
				ContactGroupData[] contactGroupData;
				ContactGroupData inboxContactGroup;

				RemoteWrapper.GetAddressBook(MemberData, MemberData.EmailAddress, out contacts, out contactGroupData, out inboxContactGroup);
				_cdCache = contacts;
			}

			// The first contact with the Guid decides. Both bounds are exclusive: with last sync
			// 10:00 and current 10:30, a change stamped exactly 10:00 or 10:30 counts as
			// unchanged.
			foreach (ContactData cd in _cdCache)
			{
				if (cd.Guid == guid)
				{
					// Check if the contact was modified within this sync window
					if (LastSyncTime() < cd.LastModifiedUtc && cd.LastModifiedUtc < CurrentSyncTime())
						return true;
					else
						// It wasn't modfied within the date constraints, so ignore it.
						return false;
				}
			}

			// A Guid not in the address book is reported as unchanged, not as an error.
			return false;
		}

		public override object ParseItem(string itemData, string type, string SMGuid)
		{
			ContactData contact;

			// The type is lowercased first, so case differences in the device's declared type
			// still hit these labels.
			switch (type.ToLowerInvariant())
			{
				case "x-s4j-sifc":
				case "text/x-s4j-sifc":
					// A null XmlResolver keeps the reader from fetching external DTDs or entities
					// named in the device's payload.
					contact = XmlToContact(new XmlTextReader(new System.IO.StringReader(itemData)) { XmlResolver = null }, SMGuid);
					break;

				case "text/x-vcard":
				case "text/vcard":
				case "vcard":
					contact = ContactData.FromVCard(VCard.Parse(itemData));
					// The vCard parse gives no id, so the SyncML Guid is set afterwards, just as
					// XmlToContact does for SIF.
					contact.Guid = SMGuid;
					break;

				default:
					// Unrecognised types yield an empty contact with no Guid set.
					contact = new ContactData();
					break;
			}

			return contact;
		}

		public override string ContentType()
		{
			string type;
			// The per-store transmission map is keyed by the source URI; its Tx type wins, and
			// without an entry vCard is assumed.
			if (UserSession.DeviceSettings.ClientStoreTransmissionMap.ContainsKey(sourceUri))
				type = UserSession.DeviceSettings.ClientStoreTransmissionMap[sourceUri].Tx;
			else
				type = "text/x-vcard";

			return type;
		}

		public override DateTime CurrentSyncTime()
		{
			return UserSession.CurrentSyncTimeUTC;
		}

		public override void UpdateLastSyncTime()
		{
			// Both the session copy and the device setting move forward, so the next constructor
			// on this device starts its window from now.
			UserSession.LastContactSyncTimeUTC = DateTime.UtcNow;
            UserSession.DeviceSettings.LastContactSyncTimeUtc = DateTime.UtcNow;
		}

		public override DateTime LastSyncTime()
		{
			return UserSession.LastContactSyncTimeUTC;
		}

		public override GuidType SyncType()
		{
			return GuidType.contacts;
		}

		public override bool ItemExists(string SMGuid)
		{
			return SyncContact.ContactExists(MemberData, SMGuid);
		}

		public override bool DeleteItem(string SMGuid)
		{
			return SyncContact.DeleteContact(MemberData, SMGuid);
		}

		public override bool AlreadyExists(object item, out object[] match)
		{
			if (_cdCache == null)
			{
				ContactData[] contacts;
				ContactGroupData[] contactGroupData;
				ContactGroupData inboxContactGroup;

				RemoteWrapper.GetAddressBook(MemberData, MemberData.EmailAddress, out contacts, out contactGroupData, out inboxContactGroup);
				_cdCache = contacts;
			}

			ContactData[] contactsMatch;
			// Fills the cache if needed, then widens the typed matches to object[] for the
			// SyncBase signature; match is empty, not null, when nothing qualifies.
			bool success = SyncContact.AlreadyExists(MemberData, item as ContactData, _cdCache, out contactsMatch);
			object[] objectMatch = contactsMatch;
			match = objectMatch;

			return success;
		}

        public override string GetGuid(object item)
        {
            // An item that is not a ContactData becomes null under the as-cast, so reading Guid
            // throws NullReferenceException.
            return (item as ContactData).Guid;
        }

		#region Statics

		public static bool AddContact(UserData cardOwner, ContactData cd)
		{
			try
			{
				// The contact's categories are first registered through SyncMisc as one
				// comma-joined string; any exception from either call turns into false.
				Syncing.SyncMisc.UpdateCategories(cardOwner,string.Join(",",cd.categories));

				RemoteWrapper.AddContactToAddressBook(cardOwner, cardOwner.EmailAddress, cd);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Every left value is compared with every right value, so true needs all pairs equal. A
		/// differing pair returns false before currentPossible is added, so a mismatching array
		/// adds nothing to possible.
		/// </summary>
		public static bool compareField(string[] left, string[] right, ref int possible)
		{
			int currentPossible = 0;
			bool retVal = true;
			// Cross Product
			foreach (string l in left)
				foreach (string r in right)
				{
					retVal &= compareField(l, r, ref currentPossible);
					if (retVal == false)
						return false;
				}
			possible += currentPossible;
			return true;
		}

		/// <summary>
		/// Same cross product as the array overload, but empty lists are handled first. Two empty
		/// lists count neither way, and exactly one empty list adds one to possible as a miss.
		/// </summary>
		public static bool compareField(List<string> left, List<string> right, ref int possible)
		{
			// As with single values below: two empty lists tell nothing, one empty list is a
			// difference (the cross product alone would count both as a match).
			if (left.Count == 0 || right.Count == 0)
			{
				if (left.Count > 0 || right.Count > 0)
					possible++;
				return false;
			}
			int currentPossible = 0;
			bool retVal = true;
			// Cross Product
			foreach (string l in left)
				foreach (string r in right)
				{
					retVal &= compareField(l, r, ref currentPossible);
					if (retVal == false)
						return false;
				}
			possible += currentPossible;
			return true;
		}

		public static bool compareField(string left, string right, ref int possible)
		{
			// Two empty values leave possible alone and count as no match. If either side has a
			// value, the field counts toward possible and matches only when EqualsInvariant says
			// so.
			if (left.HasValue() || right.HasValue())
				possible++;
			else
				return false;

			return left.EqualsInvariant(right);
		}

		public static bool AlreadyExists(UserData cardOwner, ContactData card, ContactData[] cd, out ContactData[] match)
		{
			match = null;
			// Keys are negative match ratios, so ascending order puts the best-matching candidates
			// first.
			SortedDictionary<float, ContactData> matchRatings = new SortedDictionary<float, ContactData>();
			// just a slight skew forward, helps sorting by watching order
			// also helps ensuring there are no collisions in the sorting scheme that would cause weird results
			float slip = 0.0001f;
			// Example: emails equal (possible 1, matches 1), first and last names equal (3, 3),
			// title only on one side (possible 4), the rest empty on both sides. Since 3*2 >= 4,
			// the key is -0.75 plus slip. Slip grows by 0.0001 per contact so equal ratios still
			// get distinct keys instead of overwriting each other.
			foreach (ContactData c in cd)
			{
				int possible = 0;
				int matches = 0;
				if (compareField(c.EmailAddressList, card.EmailAddressList, ref possible))
					matches++;
				if (compareField(c.Title, card.Title, ref possible))
					matches++;
				if (compareField(c.FirstName, card.FirstName, ref possible))
					matches++;
				if (compareField(c.LastName, card.LastName, ref possible))
					matches++;
				if (compareField(c.JobTitle, card.JobTitle, ref possible))
					matches++;
				if (compareField(c.HomePhones, card.HomePhones, ref possible))
					matches++;
				if (compareField(c.MobilePhones, card.MobilePhones, ref possible))
					matches++;
				if (compareField(c.CompanyFaxNumbers, card.CompanyFaxNumbers, ref possible))
					matches++;
				if (compareField(c.PersonalFaxNumbers, card.PersonalFaxNumbers, ref possible))
					matches++;
				if (compareField(c.DisplayAs, card.DisplayAs, ref possible))
					matches++;
				if (compareField(c.Company, card.Company, ref possible))
					matches++;
				// We must have more matched than unmatched
				if (matches * 2 >= possible)
					matchRatings[((float)(-matches)) / possible + slip] = c;
				slip += 0.0001f;
			}
			// Copies the sorted values out in key order, best match at index 0.
			match = new ContactData[matchRatings.Count];
			int _c = 0;
			foreach (ContactData _match in matchRatings.Values)
				match[_c++] = _match;
			return match.Length > 0;
		}

		public static bool ContactExists(UserData cardOwner, string guid)
		{
			ContactData[] contacts;
			ContactGroupData[] contactGroupData;
			ContactGroupData inboxContactGroup;

			// Unlike the instance methods, this always fetches a fresh address book and does not
			// use the cache.
			RemoteWrapper.GetAddressBook(cardOwner, cardOwner.EmailAddress, out contacts, out contactGroupData, out inboxContactGroup);
			foreach (ContactData cd in contacts)
				if (cd.Guid == guid)
					return true;
			return false;
		}

		public static bool DeleteContact(UserData cardOwner, string guid)
		{
			try
			{
				// Any exception from the remote delete is reported as false.
				RemoteWrapper.DeleteContactFromAddressBook(cardOwner, cardOwner.EmailAddress, guid);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public override Dictionary<object, DateTime> GetListOfItems()
		{
			var results = new Dictionary<object, DateTime>();
			ContactData[] contacts;
			ContactGroupData[] contactGroupData;
			ContactGroupData inboxContactGroup;

			// Keys are the contact objects themselves, each paired with its last-modified UTC
			// time.
			RemoteWrapper.GetAddressBook(UserSession.MemberInfo, UserSession.MemberInfo.EmailAddress, out contacts, out contactGroupData, out inboxContactGroup);

			foreach (var contact in contacts)
			{
				results[contact] = contact.LastModifiedUtc;
			}
			return results;
		}

		public static string RequestContactList(UserData cardOwner, string AuthUserName, string AuthPassword, ref int lastCmdID)
		{
			string theContent = "";
			try
			{
				ContactData[] contacts;
				ContactGroupData[] contactGroupData;
				ContactGroupData inboxContactGroup;
				RemoteWrapper.GetAddressBook(cardOwner, cardOwner.EmailAddress, out contacts, out contactGroupData, out inboxContactGroup);

				foreach (ContactData cd in contacts)
				{
					// Each contact becomes one Add command with the next command id; lastCmdID is
					// passed by ref, so the caller continues numbering after the last one used. If
					// an exception occurs, whatever was built so far is returned.
					theContent += SyncMlXml.GetAddItemXml(lastCmdID++, "b64", "text/x-s4j-sife", cd.Guid, ContactToXml(cd));
				}
			}
			catch (Exception err) { var errmsg = err.Message; }

			return theContent;
		}

		public static string ContactToXml(ContactData c)
		{
			// Writes one SIF contact element with version 1.0; the tag names match the ones
			// XmlToContact reads, so a contact can round-trip.
			System.IO.StringWriter sw = new System.IO.StringWriter();
			XmlTextWriter xml = new XmlTextWriter(sw);
			xml.WriteStartElement("contact");
			xml.WriteElementString("SIFVersion", "1.0");
			xml.WriteElementString("FirstName", c.FirstName);
			xml.WriteElementString("LastName", c.LastName);
			xml.WriteElementString("CompanyName", c.Company);
			// Multi-valued fields become repeated elements, one per value; an empty list writes
			// none.
			c.CompanyFaxNumbers.Each(p => xml.WriteElementString("BusinessFaxNumber", p));
			// Categories are joined with comma and space, and XmlToContact splits on commas and
			// trims, which recovers the same list.
			xml.WriteElementString("Categories", string.Join(", ", c.categories));
			xml.WriteElementString("Department", c.CompanyDepartment);
			c.EmailAddressList.Each(p => xml.WriteElementString("EmailAddress", p));
			c.MobilePhones.Each(p => xml.WriteElementString("MobileTelephoneNumber", p));
			c.BusinessPagers.Each(p => xml.WriteElementString("PagerNumber", p));
			c.BusinessPhones.Each(p => xml.WriteElementString("BusinessTelephoneNumber", p));
			xml.WriteElementString("JobTitle", c.JobTitle);
			c.HomePhones.Each(p => xml.WriteElementString("HomeTelephoneNumber", p));
			c.PersonalFaxNumbers.Each(p => xml.WriteElementString("HomeFaxNumber", p));
			xml.WriteElementString("WebPage", c.WebPage);
			xml.WriteElementString("Title", c.Title);
			xml.WriteElementString("MiddleName", c.MiddleName);
			xml.WriteElementString("Suffix", c.Suffix);
			xml.WriteElementString("HomeAddressStreet", c.HomeStreet);
			xml.WriteElementString("HomeAddressCity", c.HomeCity);
			xml.WriteElementString("HomeAddressState", c.HomeState);
			xml.WriteElementString("HomeAddressPostalCode", c.HomeZip);
			xml.WriteElementString("HomeAddressCountry", c.HomeCountry);
			xml.WriteElementString("OfficeLocation", c.CompanyOffice);
			xml.WriteElementString("BusinessAddressStreet", c.BusStreet);
			xml.WriteElementString("BusinessAddressCity", c.BusCity);
			xml.WriteElementString("BusinessAddressState", c.BusState);
			xml.WriteElementString("BusinessAddressPostalCode", c.BusZip);
			xml.WriteElementString("BusinessAddressCountry", c.BusCountry);
			xml.WriteElementString("Body", c.AdditionalInfo);
			xml.WriteElementString("FileAs", c.DisplayAs);
			xml.WriteEndElement();
			return sw.ToString();
		}

		public override void CopyNonSyncFields(string sourceItemId, object destItem)
		{
			ContactData destContact = (ContactData)destItem;
			// Only DisplayAs and IM are carried over from the stored contact. If the source id is
			// not found, destItem is left untouched.
			ContactData sourceContact = RemoteWrapper.GetContact(MemberData, MemberData.EmailAddress, sourceItemId);
			if (sourceContact != null)
			{
				destContact.DisplayAs = sourceContact.DisplayAs;
				destContact.IM = sourceContact.IM;
			}
		}

		public override string ConvertItemToXml(object item)
		{
			// Only the exact string text/x-s4j-sifc yields SIF XML; every other content type is
			// sent as a version 2.1 vCard.
			switch (ContentType())
			{
				case "text/x-s4j-sifc":
					return ContactToXml(item as ContactData);
				case "text/x-vcard":
				case "text/vcard":
					return (item as ContactData).ToVCard("2.1").ToString();
				default:
					return (item as ContactData).ToVCard("2.1").ToString();
			}
		}

		public static string RequestAllContactItems(UserData cardOwner, string targetURI)
		{
			string theContent = "";
			try
			{
				ContactData[] contacts;
				ContactGroupData[] contactGroupData;
				ContactGroupData inboxContactGroup;
				RemoteWrapper.GetAddressBook(cardOwner, cardOwner.EmailAddress, out contacts, out contactGroupData, out inboxContactGroup);

				foreach (ContactData cd in contacts)
				{
					string cardXml = ContactToXml(cd);
					// Same fetch as RequestContactList, but items are wrapped for targetURI
					// without command ids; an exception returns what was built so far.
					theContent += SyncMlXml.GetItemXml(targetURI, cardXml, "b64");
				}
			}
			catch (Exception err) { var errmsg = err.Message; }

			return theContent;
		}

		public static string GetAllContacts(UserData calOwner, ref int lastCmdID)
		{
			return "";
		}

		public static ContactData XmlToContact(XmlReader reader, string guid)
		{
			var c = new ContactData();
			string tag = "";
			bool hadDisplayAs = false;
			// Flat scan: each element start records its lowercased name, and the next text node is
			// assigned by that name. Elements not listed below are skipped.
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						tag = reader.Name.ToLowerInvariant();
						break;
					case XmlNodeType.Text:
						switch (tag)
						{
							case "body": c.AdditionalInfo = reader.Value; break;
							case "birthday": c.BirthDate = reader.Value; break;
							case "businessaddresscity": c.BusCity = reader.Value; break;
							case "businessaddresscountry": c.BusCountry = reader.Value; break;
							case "businessaddresspostalcode": c.BusZip = reader.Value; break;
							case "businessaddressstate": c.BusState = reader.Value; break;
							case "businessaddressstreet": c.BusStreet = reader.Value; break;
                            case "businessfaxnumber": c.SetPhoneNumber(PhoneNumberType.BusinessFax, reader.Value); break;
                            case "businesstelephonenumber": c.SetPhoneNumber(PhoneNumberType.Business, reader.Value); break;
							// Categories accumulate across repeated elements rather than replacing
							// earlier ones.
							case "categories": c.categories = c.categories.Concat( reader.Value.SplitAndTrim(',') ).ToArray(); break;
							case "companyname": c.Company = reader.Value; break;
							case "department": c.CompanyDepartment = reader.Value; break;
							case "emailaddress":
							case "email1address":
								// Each email element is stored at the current list length, so
								// repeated addresses append in document order.
								c.SetEmailAddress(reader.Value, c.EmailAddressList.Count); break;
							case "fileas": hadDisplayAs = true; c.DisplayAs = reader.Value; break;
							case "firstname": c.FirstName = reader.Value; break;
							case "homeaddresscity": c.HomeCity = reader.Value; break;
							case "homeaddresscountry": c.HomeCountry = reader.Value; break;
							case "homeaddresspostalcode": c.HomeZip = reader.Value; break;
							case "homeaddressstate": c.HomeState = reader.Value; break;
							case "homeaddressstreet": c.HomeStreet = reader.Value; break;
                            case "homefaxnumber": c.SetPhoneNumber(PhoneNumberType.HomeFax, reader.Value); break;
                            case "hometelephonenumber": c.SetPhoneNumber(PhoneNumberType.Home, reader.Value); break;
                            case "imaddress": c.IM = reader.Value; break;
							case "jobtitle": c.JobTitle = reader.Value; break;
							case "lastname": c.LastName = reader.Value; break;
							case "middlename": c.MiddleName = reader.Value; break;
                            case "mobiletelephonenumber": c.SetPhoneNumber(PhoneNumberType.Mobile, reader.Value); break; 
							case "officelocation": c.CompanyOffice = reader.Value; break;
                            case "pagernumber": c.SetPhoneNumber(PhoneNumberType.Pager, reader.Value); break;
							case "suffix": c.Suffix = reader.Value; break;
							case "title":
								c.Title = reader.Value; break;
							case "webpage": c.WebPage = reader.Value; break;
						}
						break;
				}
			}
			// Without a FileAs element a display name is built. First and last name come first,
			// then company, then the first email. Example: no first name and last name Lee gives "
			// Lee", trimmed to "Lee".
			if (!hadDisplayAs)
			{
				string displayAs = String.Empty;
				// create a display as
				if (c.FirstName.HasValue())
					displayAs = c.FirstName;
				if (c.LastName.HasValue())
					displayAs += " " + c.LastName;
				if (c.Company.HasValue() && displayAs.IsNullOrEmpty())
					displayAs = c.Company;
				if (( c.EmailAddressList.FirstOrDefault() ).HasValue() && displayAs.IsNullOrEmpty())
					displayAs = c.EmailAddressList.FirstOrDefault();
				if (displayAs.Trim().Length >= 0)
					c.DisplayAs = displayAs.Trim();
			}
			// The Guid is applied last and always comes from the caller, not from the XML.
			c.Guid = guid;
			return c;
		}

		#endregion
	}
}
