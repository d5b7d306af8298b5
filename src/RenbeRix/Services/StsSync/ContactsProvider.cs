/*
 * Serves one address book as a list for StS sync: either the owner's personal contacts or the
 * domain's user directory. LoadContactData loads the contacts and the StS map, which links each
 * contact guid to a numeric list id. They stay cached until UpdateMapFile clears isLoaded, and the
 * item members reload first when the flag is clear. Reads turn a contact into ows_ attributes on
 * an XML node. Writes copy incoming field nodes onto a ContactData, save the whole contact array
 * through RemoteWrapper, then send the new, changed or removed link to the map. For domain books,
 * add, update and delete return early and the access level is Read.
 */
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using ZallaLio.Config.StsSync;
using StsLink = ZallaLio.Config.StsLink;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Parser = EvbeDex.Common.Parser;

namespace RenbeRix.Services.StsSync
{
    /// <summary>
    /// stsMap, isLoaded, userData, owner, listType and listGuidClean are used here but not declared
    /// in this class, so they come from StsProviderBase along with the common attribute helpers.
    /// </summary>
    public class ContactsProvider : StsProviderBase, IStsProvider
    {
        #region Private members
        /// <summary>
        /// Field definitions are built once per process and shared by every instance;
        /// GetContactFields checks this flag outside its lock and again inside it.
        /// </summary>
        private static bool fieldsLoaded = false;
        private static object fieldsLockObj = new object();
        /// <summary>
        /// Starts empty and is replaced as a whole, never appended to, once the field list is
        /// built.
        /// </summary>
        private static StsField[] fields = new StsField[0];
        /// <summary>
        /// Set once in the constructor; decides where contacts and the map are read from and
        /// written to, and whether writes are allowed.
        /// </summary>
        private bool isDomainAddressBook;
        /// <summary>
        /// Holds the last loaded contacts; contactDict indexes these same objects, so a contact
        /// edited through the dictionary is edited in this array too.
        /// </summary>
        private ContactData[] contacts = new ContactData[0];
        /// <summary>
        /// Keyed by cleaned guid and rebuilt on every load; when two contacts clean to the same
        /// guid the later one wins.
        /// </summary>
        private Dictionary<string, ContactData> contactDict = new Dictionary<string, ContactData>();
        #endregion

        #region Constructors
        /// <summary>
        /// Instantiates a new ContactsProvider
        /// </summary>
        /// <param name="args">Arguments for this StS provider</param>
        public ContactsProvider(StsProviderArguments args)
            : base(args)
        {
            // Exact, case-sensitive match on the lookup's calendar type; any other value is
            // treated as a personal address book.
            isDomainAddressBook = args.lookupData.CalendarType == "domaincontacts";
        }
        #endregion

        #region Methods
        #region IStsProvider Members
        public ShareAccess GetAccessLevel()
        {
            // Domain books get read-only access without any sharing lookup.
            if (isDomainAddressBook)
                return ShareAccess.Read;
            // The owner is reduced to a bare username before asking the share level for the
            // address book named by lookupData.CalendarName.
            string strOwnerUsername = Parser.StripUserName(owner);
            return GetShareAccessLevel(userData, strOwnerUsername, lookupData.CalendarName, SharingItem.AddressBook);
        }

        public StsField[] GetFields()
        {
            return GetContactFields();
        }

        public StsLink[] GetDeletedItems()
        {
            // Lazy load; after UpdateMapFile clears isLoaded this fetches fresh contacts and a
            // fresh map.
            if (!isLoaded)
                LoadContactData();

            // Only the keys matter and the values are placeholders; keys are cleaned so they match
            // the cleaned guids used for every other lookup here.
            Dictionary<string, int> guidsInOrg = new Dictionary<string, int>();
            foreach (ContactData contact in contacts)
            {
                guidsInOrg[CleanGuid(contact.Guid)] = 0;
            }

            // The set of guids still in the book is handed to GetLinksNotInDictionary to pick out
            // map links outside it.
            return GetLinksNotInDictionary(guidsInOrg);
        }

        public StsLink[] GetChangedItems(int maxItems)
        {
            if (!isLoaded)
                LoadContactData();

            List<StsLink> changedLinks = new List<StsLink>();
            StsLink link;
            // New links take consecutive ids starting at the map's next id, e.g. nextId 40 with
            // three unmapped contacts gives 40, 41 and 42; nextId itself is not advanced here.
            int linkId = stsMap.nextId;
            // Indexes existing links by cleaned guid; with duplicate guids the last link wins.
            Dictionary<string, StsLink> mapDictionary = new Dictionary<string, StsLink>();
            foreach (StsLink l in stsMap.links)
            {
                mapDictionary[CleanGuid(l.guid)] = l;
            }
            // Contacts are walked in loaded order, so under a limit the items returned are those
            // earliest in the book.
            foreach (ContactData contact in contacts)
            {
                string lowGuid = CleanGuid(contact.Guid);
                // A contact with no link is new and gets a fresh link with version 1 and a new
                // version history guid.
                if (!mapDictionary.TryGetValue(lowGuid, out link))
                {
                    StsLink newLink = new StsLink() { guid = lowGuid, id = linkId++, lastModifiedUtc = contact.LastModifiedUtc, versionHistoryGuid = CleanGuid(System.Guid.NewGuid().ToString()), version = 1 };
                    changedLinks.Add(newLink);
                    // The limit is checked only right after an add, so a maxItems of zero or less
                    // never matches and every changed item is returned.
                    if (changedLinks.Count == maxItems)
                        return changedLinks.ToArray();
                }
                else if (contact.LastModifiedUtc > link.lastModifiedUtc)
                {
                    // Only a strictly newer timestamp counts as a change; the existing map link is
                    // updated in place and its version rises by one, so the in-memory map changes
                    // before anything is saved.
                    link.lastModifiedUtc = contact.LastModifiedUtc;
                    link.version++;
                    changedLinks.Add(link);
                    if (changedLinks.Count == maxItems)
                        return changedLinks.ToArray();
                }
            }
            return changedLinks.ToArray();
        }

        public bool TryFillItemAttributes(XmlElement node, int id, bool isUpdateReturn)
        {
            if (!isLoaded)
                LoadContactData();

            // Uses the first link with this id; an unknown id returns false without touching the
            // node.
            StsLink[] filteredLinks = stsMap.links.Where(l => l.id == id).ToArray();
            if (filteredLinks.Length == 0)
                return false;

            return TryFillItemAttributes(node, filteredLinks[0], isUpdateReturn);
        }

        public bool TryFillItemAttributes(XmlElement node, StsLink link, bool isUpdateReturn)
        {
            try
            {
                if (!isLoaded)
                    LoadContactData();

                ContactData contact;
                // A link whose contact is no longer in the book yields false rather than an
                // exception.
                if (!contactDict.TryGetValue(CleanGuid(link.guid), out contact))
                    return false;

                // author should be 1;#{displayas}
                string author = "1;#" + contact.DisplayAs;
                // Title falls back to the display name when HasValue reports no last name, e.g. an
                // empty LastName with DisplayAs "Ann Lee" gives title "Ann Lee".
                string title = contact.LastName.HasValue() ? contact.LastName : contact.DisplayAs;
                // The first two addresses are read only for the log line below; the attributes
                // themselves are written by AddContactAttributes.
                string email = contact.EmailAddressList.Count > 0 ? contact.EmailAddressList[0] : string.Empty;
                string email2 = contact.EmailAddressList.Count > 1 ? contact.EmailAddressList[1] : string.Empty;
                SharePointLog.Instance.Log("[" + userData.EmailAddress + "] Filling contact item attributes");
                SharePointLog.Instance.Log("[" + userData.EmailAddress + "] " + $"author: {author}; title: {title}; email: {email}; email2: {email2};");

                // Common list attributes go on first, then the contact-specific ows_ attributes.
                AddCommonAttributes(node, link.id, title, author, listType, link, isUpdateReturn);
                AddContactAttributes(node, contact);
            }
            catch (Exception ex)
            {
                // Any failure while loading or writing attributes is logged and reported as false;
                // attributes already added to the node stay on it.
                SharePointLog.Instance.Log("Failure to fill contact item attributes: " + ex.Message, EvbeDex.Common.Logging.LogLevels.Critical);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends link removals and updates to the map store that matches this book's kind, then
        /// invalidates the cache.
        /// </summary>
        public void UpdateMapFile(StsLink[] linksToDelete, StsLink[] linksToUpdate)
        {
            if (isDomainAddressBook) // this is a domain address book (keep in mind this may also be one of the WellKnownFolders for a domain user as well
            {
                // Domain maps are addressed by domain and list guid, personal maps by owner and
                // list guid.
                SharePointLog.Instance.Log($"[{userData.EmailAddress}] Updating domain StsMap (contact) - domain: {userData.Domain}, guid: {listGuidClean}, updates: {linksToUpdate.Length}, deletes: {linksToDelete.Length}");
                RemoteWrapper.UpdateDomainStsMap(userData, userData.Domain, listGuidClean, linksToUpdate, linksToDelete);
            }
            else // normal users address book
            {
                SharePointLog.Instance.Log($"[{userData.EmailAddress}] Updating user StsMap (contact) - owner: {owner}, guid: {listGuidClean}, updates: {linksToUpdate.Length}, deletes: {linksToDelete.Length}");
                RemoteWrapper.UpdateStsMap(userData, owner, listGuidClean, linksToUpdate, linksToDelete);
            }
            // Clearing the flag makes the next item call reload both contacts and map, picking up
            // the ids and versions just saved.
            isLoaded = false;   // force a reload next time
        }

        public int AddItem(string versionHistory, XmlNodeList fields)
        {
            // -1 tells the caller nothing was added.
            if (isDomainAddressBook) // can't add to the domain address books
                return -1;

            if (!isLoaded)
                LoadContactData();

            DateTime now = DateTime.UtcNow;
            // The new guid is upper case; every lookup runs guids through CleanGuid on both sides,
            // so this form still matches the stored contact.
            string guid = System.Guid.NewGuid().ToString().ToUpperInvariant();
            ContactData contact = new ContactData();
            SetContactFields(contact, fields);
            contact.LastModifiedUtc = now;
            contact.Guid = guid;
            // The whole book is saved with the new contact appended to a copy; the cached contacts
            // array stays as it was until the reload forced by UpdateMapFile.
            List<ContactData> saveContacts = new List<ContactData>(contacts);
            saveContacts.Add(contact);
            RemoteWrapper.SetAddressBook(userData, owner, saveContacts.ToArray(), new ContactGroupData[0], new ContactGroupData());

            // Post-increment gives the link the map's current nextId; its version comes from the
            // caller's version history.
            int linkId = stsMap.nextId;
            StsLink link = new StsLink() { guid = guid, id = linkId++, lastModifiedUtc = now, versionHistory = versionHistory, versionHistoryGuid = CleanGuid(System.Guid.NewGuid().ToString()), version = GetVersionFromVersionHistory(versionHistory) };
            SharePointLog.Instance.Log("[" + userData.EmailAddress + "] Adding contact item - guid: " + guid + "; displayAs: " + contact.DisplayAs + "; emails: " + string.Join(", ", contact.email, contact.email2, contact.email3));

            UpdateMapFile(new StsLink[0], new StsLink[] { link });
            // The returned link id is the item id the caller will use for later updates and
            // deletes.
            return link.id;
        }

        public void UpdateItem(int id, string versionHistory, XmlNodeList fields)
        {
            if (isDomainAddressBook) // can't update the domain address books
                return;

            if (!isLoaded)
                LoadContactData();

            ContactData contact;
            // Ids with no link or no matching contact are ignored silently.
            if (!TryGetContact(id, out contact))
                return;

            // The contact is the same object held in contacts, so saving the cached array below
            // stores the edit; fields absent from the input keep their old values.
            SetContactFields(contact, fields);
            contact.LastModifiedUtc = DateTime.UtcNow;
            RemoteWrapper.SetAddressBook(userData, owner, contacts, new ContactGroupData[0], new ContactGroupData());

            // A new link object with the same id and the contact's new timestamp is sent as an
            // update for this item.
            StsLink link = new StsLink() { guid = CleanGuid(contact.Guid), id = id, lastModifiedUtc = contact.LastModifiedUtc, versionHistory = versionHistory, version = GetVersionFromVersionHistory(versionHistory) };
            SharePointLog.Instance.Log("[" + userData.EmailAddress + "] Updating contact item - guid: " + CleanGuid(contact.Guid) + "; displayAs: " + contact.DisplayAs + "; emails: " + string.Join(", ", contact.email, contact.email2, contact.email3));
            UpdateMapFile(new StsLink[0], new StsLink[] { link });
        }

        public void DeleteItem(int id)
        {
            if (isDomainAddressBook) // can't delete items in the domain address books
                return;

            if (!isLoaded)
                LoadContactData();

            // Only the first link with this id is removed from the map.
            StsLink[] links = stsMap.links.Where(c => c.id == id).ToArray();
            if (links.Length == 0)
                return;

            StsLink link = links[0];
            string guidLow = CleanGuid(link.guid);
            // Drops every contact whose cleaned guid matches the link, then saves the rest of the
            // book.
            ContactData[] filteredContacts = contacts.Where(c => CleanGuid(c.Guid) != guidLow).ToArray();

            SharePointLog.Instance.Log("[" + userData.EmailAddress + "] Deleting contact item - guid: " + CleanGuid(link.guid));
            RemoteWrapper.SetAddressBook(userData, owner, filteredContacts, new ContactGroupData[0], new ContactGroupData());
            UpdateMapFile(new StsLink[] { link }, new StsLink[0]);
        }
        #endregion

        /// <summary>
        /// Attempts to find a contact item by it's StsLink ID value.
        /// </summary>
        /// <param name="linkId">The ID of the StsLink that is mapped to the sts item.</param>
        /// <param name="contact">Will be set to the contact item, if found.</param>
        /// <returns></returns>
        private bool TryGetContact(int linkId, out ContactData contact)
        {
            // contact stays null whenever no link has this id.
            contact = null;
            StsLink[] filteredLinks = stsMap.links.Where(l => l.id == linkId).ToArray();
            if (filteredLinks.Length == 0)
                return false;

            // Reads contactDict, so callers must have loaded data first.
            return contactDict.TryGetValue(CleanGuid(filteredLinks[0].guid), out contact);
        }

        /// <summary>
        /// Adds the extra contact properties to the node.
        /// </summary>
        /// <param name="node">The XML node to add the contact properties to.</param>
        /// <param name="contact">The contact to get properties from.</param>
        private void AddContactAttributes(XmlElement node, ContactData contact)
        {
            // ows_Title carries the last name, matching the title case in SetContactFields.
            AddAttribute(node, "ows_FullName", contact.DisplayAs);
            AddAttribute(node, "ows_Title", contact.LastName);
            AddAttribute(node, "ows_FirstName", contact.FirstName);
            AddAttribute(node, "ows_MiddleName", contact.MiddleName);
            AddAttribute(node, "ows_Suffix", contact.Suffix);

            if (isDomainAddressBook)
            {
                // A domain user with no stored address gets a first email built from the username
                // and the user's domain.
                string email = $"{contact.Username}@{userData.Domain}";
                AddAttribute(node, "ows_Email", contact.EmailAddressList.Count > 0 ? contact.EmailAddressList[0] : email);
                AddAttribute(node, "ows_Email2", contact.EmailAddressList.Count > 1 ? contact.EmailAddressList[1] : string.Empty);
                AddAttribute(node, "ows_Email3", contact.EmailAddressList.Count > 2 ? contact.EmailAddressList[2] : string.Empty);
            }
            else
            {
                // Missing slots become empty strings, so all three email attributes are always
                // written.
                AddAttribute(node, "ows_Email", contact.EmailAddressList.Count > 0 ? contact.EmailAddressList[0] : string.Empty);
                AddAttribute(node, "ows_Email2", contact.EmailAddressList.Count > 1 ? contact.EmailAddressList[1] : string.Empty);
                AddAttribute(node, "ows_Email3", contact.EmailAddressList.Count > 2 ? contact.EmailAddressList[2] : string.Empty);
            }

            AddAttribute(node, "ows_IMAddress", contact.IM);
            // Birthdays that DateTime.TryParse cannot read under the current culture are sent as
            // an empty string; parsed ones are re-formatted with the current culture's default
            // format.
            AddAttribute(node, "ows_Birthday", DateTime.TryParse(contact.BirthDate, out DateTime bday) ? bday.ToString() : "");
            // Each phone attribute takes only the first number of its kind, or an empty string
            // when that list is empty.
            AddAttribute(node, "ows_HomePhone", contact.HomePhones.FirstOrDefault() ?? string.Empty);
            AddAttribute(node, "ows_WorkPhone", contact.BusinessPhones.FirstOrDefault() ?? string.Empty);
            AddAttribute(node, "ows_CellPhone", contact.MobilePhones.FirstOrDefault() ?? string.Empty);
            AddAttribute(node, "ows_PagerNumber", contact.BusinessPagers.FirstOrDefault() ?? string.Empty);
            AddAttribute(node, "ows_HomeFaxNumber", contact.PersonalFaxNumbers.FirstOrDefault() ?? string.Empty);
            AddAttribute(node, "ows_WorkFax", contact.CompanyFaxNumbers.FirstOrDefault() ?? string.Empty);
            AddAttribute(node, "ows_OtherNumber", contact.BusinessIpPhones.FirstOrDefault() ?? string.Empty);
            AddAttribute(node, "ows_HomeAddress", contact.HomeStreet);
            AddAttribute(node, "ows_HomeCity", contact.HomeCity);
            AddAttribute(node, "ows_HomeState", contact.HomeState);
            AddAttribute(node, "ows_HomeZip", contact.HomeZip);
            AddAttribute(node, "ows_HomeCountry", contact.HomeCountry);
            AddAttribute(node, "ows_Company", contact.Company);
            AddAttribute(node, "ows_JobTitle", contact.JobTitle);
            AddAttribute(node, "ows_ol_Department", contact.CompanyDepartment);
            AddAttribute(node, "ows_OfficeLocation", contact.CompanyOffice);
            AddAttribute(node, "ows_WorkAddress", contact.BusStreet);
            AddAttribute(node, "ows_WorkCity", contact.BusCity);
            AddAttribute(node, "ows_WorkState", contact.BusState);
            AddAttribute(node, "ows_WorkZip", contact.BusZip);
            AddAttribute(node, "ows_WorkCountry", contact.BusCountry);
            AddAttribute(node, "ows_Comments", contact.AdditionalInfo);
            AddAttribute(node, "ows_WebPage", contact.CompanyUrl + " ");
            AddAttribute(node, "ows_PersonalWebsite", contact.WebPage);
        }

        /// <summary>
        /// Sets contact properties from a list of field nodes
        /// </summary>
        /// <param name="contact">The contact properties should be updated for.</param>
        /// <param name="xnlFields">The XML nodes with the properties that should be updated.</param>
        private static void SetContactFields(ContactData contact, XmlNodeList xnlFields)
        {
            // Every node must be an XmlElement, since the foreach casts each one; nodes whose Name
            // matches no case below are ignored.
            foreach (XmlElement node in xnlFields)
            {
                string fieldName = node.GetAttribute("Name") ?? "";
                // Values are trimmed and names are trimmed and lowered before matching, so " Email
                // " and "EMAIL" both reach the email case.
                string fieldValue = node.InnerText.Trim();
                switch (fieldName.Trim().ToLowerInvariant())
                {
                    case "fullname":
                        contact.DisplayAs = fieldValue;
                        break;
                    case "title":
                        contact.LastName = fieldValue;
                        break;
                    case "firstname":
                        contact.FirstName = fieldValue;
                        break;
                    case "middlename":
                        contact.MiddleName = fieldValue;
                        break;
                    case "suffix":
                        contact.Suffix = fieldValue;
                        break;
                    // Email fills slot 0 whether or not any address exists yet.
                    case "email":
                        // first is 0 and we're setting the first with this field
                        if (contact.EmailAddressList.Count == 0)
                            contact.EmailAddressList.Add(fieldValue);
                        else
                            contact.EmailAddressList[0] = fieldValue;
                        break;
                    // Missing earlier slots are padded with empty strings so this value lands at
                    // index 1.
                    case "email2":
                        // first is 0 and we're setting the second with this field
                        if (contact.EmailAddressList.Count == 0)
                            contact.EmailAddressList.Add("");

                        // first is 1 and we're setting the second with this field
                        if (contact.EmailAddressList.Count == 1)
                            contact.EmailAddressList.Add(fieldValue);
                        else
                            contact.EmailAddressList[1] = fieldValue;
                        break;
                    // Worked example: with an empty list, email3 "x" adds "", then "", then "x",
                    // giving ["", "", "x"]; with three or more entries it overwrites index 2.
                    case "email3":
                        // first is 0 and we're setting the third with this field
                        if (contact.EmailAddressList.Count == 0)
                            contact.EmailAddressList.Add("");

                        // first is 1 and we're setting the third with this field
                        if (contact.EmailAddressList.Count == 1)
                            contact.EmailAddressList.Add("");

                        // first is 2 and we're setting the third with this field
                        if (contact.EmailAddressList.Count == 2)
                            contact.EmailAddressList.Add(fieldValue);
                        else
                            contact.EmailAddressList[2] = fieldValue;
                        break;
                    case "imaddress":
                        contact.IM = fieldValue;
                        break;
                    case "birthday":
                        contact.BirthDate = fieldValue;
                        break;
                    case "homephone":
                        contact.SetPhoneNumber(PhoneNumberType.Home, fieldValue);
                        break;
                    case "workphone":
                        contact.SetPhoneNumber(PhoneNumberType.Business, fieldValue);
                        break;
                    case "cellphone":
                        contact.SetPhoneNumber(PhoneNumberType.Mobile, fieldValue);
                        break;
                    case "pagernumber":
                        contact.SetPhoneNumber(PhoneNumberType.Pager, fieldValue);
                        break;
                    case "homefaxnumber":
                        contact.SetPhoneNumber(PhoneNumberType.HomeFax, fieldValue);
                        break;
                    case "workfax":
                        contact.SetPhoneNumber(PhoneNumberType.BusinessFax, fieldValue);
                        break;
                    case "othernumber":
                        contact.SetPhoneNumber(PhoneNumberType.Business, fieldValue, 1);
                        break;
                    case "homeaddress":
                        contact.HomeStreet = fieldValue;
                        break;
                    case "homecity":
                        contact.HomeCity = fieldValue;
                        break;
                    case "homestate":
                        contact.HomeState = fieldValue;
                        break;
                    case "homezip":
                        contact.HomeZip = fieldValue;
                        break;
                    case "homecountry":
                        contact.HomeCountry = fieldValue;
                        break;
                    case "company":
                        contact.Company = fieldValue;
                        break;
                    case "jobtitle":
                        contact.JobTitle = fieldValue;
                        break;
                    case "ol_department":
                        contact.CompanyDepartment = fieldValue;
                        break;
                    case "officelocation":
                        contact.CompanyOffice = fieldValue;
                        break;
                    case "workaddress":
                        contact.BusStreet = fieldValue;
                        break;
                    case "workcity":
                        contact.BusCity = fieldValue;
                        break;
                    case "workstate":
                        // State, personal website and web page lose trailing spaces, tabs and
                        // commas, e.g. "WA, " becomes "WA".
                        contact.BusState = fieldValue.TrimEnd(new char[] { ' ', '\t', ',' });
                        break;
                    case "workzip":
                        contact.BusZip = fieldValue;
                        break;
                    case "workcountry":
                        contact.BusCountry = fieldValue;
                        break;
                    case "personalwebsite":
                        contact.WebPage = fieldValue.TrimEnd(new char[] { ' ', '\t', ',' });
                        break;
                    case "webpage":
                        contact.CompanyUrl = fieldValue.TrimEnd(new char[] { ' ', '\t', ',' });
                        break;
                    case "comments":
                        contact.AdditionalInfo = fieldValue;
                        break;
                }
            }
        }

        /// <summary>
        /// Loads all the contact information
        /// </summary>
        private void LoadContactData()
        {
            ContactGroupData[] groups;
            if (isDomainAddressBook)
            {
                // Domain books list users only; the group output is not used.
                RemoteWrapper.GetDomainAddressBookUsersOnly(userData, userData.Domain, out contacts, out groups);
                // The domain map is fetched by domain and list guid, while personal books load
                // theirs through LoadStsMap.
                stsMap = RemoteWrapper.GetDomainStsLinks(userData, userData.Domain, listGuidClean);
            }
            else
            {
                ContactGroupData myContactGroupData;
                RemoteWrapper.GetAddressBook(userData, owner, out contacts, out groups, out myContactGroupData);
                LoadStsMap();
            }

            // Rebuilt from scratch so contacts removed since the last load no longer resolve.
            contactDict.Clear();
            foreach (ContactData contact in contacts)
            {
                contactDict[CleanGuid(contact.Guid)] = contact;
            }
            // Set last, so a failed remote call leaves the provider unloaded and the next call
            // tries again.
            isLoaded = true;
        }

        /// <summary>
        /// Gets contact fields
        /// </summary>
        /// <returns>A List of contact fields</returns>
        private static StsField[] GetContactFields()
        {
            // The fast path skips the lock once the list is built; the second check inside stops a
            // waiting thread from building it again.
            if (!fieldsLoaded)
            {
                using (fieldsLockObj.FullLock(nameof(GetContactFields)))
                {
                    if (fieldsLoaded)
                        return fields;

                    List<StsField> fieldsList = new List<StsField>();
                    // Common fields come first, followed by the contact columns in this order.
                    fieldsList.AddRange(commonFields);

                    // The internal names here match the cases SetContactFields handles and the
                    // ows_ attributes AddContactAttributes writes.
                    fieldsList.Add(new StsField("{fa564e0f-0c70-4ab9-b863-0177e6ddd247}", "Title", "Title", "Title", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{4a722dd4-d406-4356-93f9-2550b8f50dd0}", "FirstName", "FirstName", "First Name", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{418C8D29-6F2E-44c3-8955-2CD7EC3E2151}", "MiddleName", "MiddleName", "Middle Name", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{475c2610-c157-4b91-9e2d-6855031b3538}", "FullName", "FullName", "Full Name", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{D886EBA3-D018-4103-A322-D5780127EF8A}", "Suffix", "Suffix", "Suffix", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{fce16b4c-fe53-4793-aaab-b4892e736d15}", "Email", "Email", "E-mail Address", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{e232d6c8-9f49-4be2-bb28-b90570bcf167}", "Email2", "Email2", "E-mail Address", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{8bd27dbd-29a0-4ccd-bcb4-03fe70c538b1}", "Email3", "Email3", "E-mail Address", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{4CBD96F7-09C6-4b5e-AD42-1CBE123DE63A}", "IMAddress", "IMAddress", "IM Address", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{5AA071D9-3254-40fb-82DF-5CEDEFF0C41E}", "PersonalWebsite", "PersonalWebsite", "Home Page", StsFieldType.Url, false));
                    fieldsList.Add(new StsField("{C4C7D925-BC1B-4f37-826D-AC49B4FB1BC1}", "Birthday", "Birthday", "Birthday", StsFieldType.DateTime, false));
                    fieldsList.Add(new StsField("{038d1503-4629-40f6-adaf-b47d1ab2d4fe}", "Company", "Company", "Company", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{c4e0f350-52cc-4ede-904c-dd71a3d11f7d}", "JobTitle", "JobTitle", "Job Title", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{C814B2CF-84C6-4f56-B4A4-C766938A97C5}", "ol_Department", "ol_Department", "Department", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{26169AB2-4BD2-4870-B077-10F49C8A5822}", "OfficeLocation", "OfficeLocation", "Office", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{fd630629-c165-4513-b43c-fdb16b86a14d}", "WorkPhone", "WorkPhone", "Business Phone", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{2ab923eb-9880-4b47-9965-ebf93ae15487}", "HomePhone", "HomePhone", "Home Phone", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{2a464df1-44c1-4851-949d-fcd270f0ccf2}", "CellPhone", "CellPhone", "Mobile Phone", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{F79BF074-DAF7-4c06-A314-15B287FDF4C9}", "PagerNumber", "PagerNumber", "Pager", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{9d1cacc8-f452-4bc1-a751-050595ad96e1}", "WorkFax", "WorkFax", "Fax Number", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{C189A857-E6B0-488f-83A0-F4EE0A3AD01E}", "HomeFaxNumber", "HomeFaxNumber", "Home Fax", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{96E02495-F428-48bc-9F13-06D98BA58C34}", "OtherNumber", "OtherNumber", "Other Number", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{8C66E340-0985-4d68-AF03-3050ECE4862B}", "HomeAddress", "HomeAddress", "Home Address", StsFieldType.Note, false));
                    fieldsList.Add(new StsField("{5AEABC56-57C6-4861-BC12-BD72C30FC6BD}", "HomeCity", "HomeCity", "Home City", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{F5B36006-69B0-418c-BD4A-F25CA7E096BB}", "HomeState", "HomeState", "Home State", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{C0E4B4C6-6245-4846-8561-B8C6C01FEFC1}", "HomeZip", "HomeZip", "Home ZIP", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{897ECFD7-4293-4782-B463-BD68440A5FED}", "HomeCountry", "HomeCountry", "Home Country/Region", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{fc2e188e-ba91-48c9-9dd3-16431afddd50}", "WorkAddress", "WorkAddress", "Address", StsFieldType.Note, false));
                    fieldsList.Add(new StsField("{6ca7bd7f-b490-402e-af1b-2813cf087b1e}", "WorkCity", "WorkCity", "City", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{ceac61d3-dda9-468b-b276-f4a6bb93f14f}", "WorkState", "WorkState", "State/Province", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{9a631556-3dac-49db-8d2f-fb033b0fdc24}", "WorkZip", "WorkZip", "ZIP/Postal Code", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{3f3a5c85-9d5a-4663-b925-8b68a678ea3a}", "WorkCountry", "WorkCountry", "Country/Region", StsFieldType.Text, false));
                    fieldsList.Add(new StsField("{a71affd2-dcc7-4529-81bc-2fe593154a5f}", "WebPage", "WebPage", "Web Page", StsFieldType.Url, false));
                    fieldsList.Add(new StsField("{9da97a8a-1da5-4a77-98d3-4bc10456e700}", "Comments", "Comments", "Notes", StsFieldType.Note, false));

                    // Assigned before the flag is raised, so the early return inside the lock
                    // always finds the built array.
                    fields = fieldsList.ToArray();
                    fieldsLoaded = true;
                }
            }
            return fields;
        }
        #endregion
    }
}
