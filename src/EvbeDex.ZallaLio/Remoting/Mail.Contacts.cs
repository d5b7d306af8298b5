using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for a user's address book (the user's AddressBook, saved in
    /// addressBook.xml) and the domain's address book (the contact cards of its users).
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// The name of the contact group that holds the favorites among the address book's groups.
        /// </summary>
        private const string ContactsFavoritesName = "*Favorites*";

        public void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites)
        {
            int count;
            GetAddressBook(session, email, out contacts, out groups, out favorites, 0, -1, "", out count);
        }

        /// <summary>
        /// The contacts of the category (all for an empty one) from startIndex to endIndex, both
        /// counted (a negative endIndex: to the last), sorted as ContactData sorts; count is the
        /// number of contacts of the category. Those in the favorites group are rated 1.
        /// </summary>
        public void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites, int startIndex, int endIndex, string category, out int count)
        {
            CheckSession(session);
            User user = GetUser(email);
            List<ContactData> list = new List<ContactData>();
            foreach (ContactInfo info in user.AddressBook.GetContacts())
            {
                if (string.IsNullOrEmpty(category) || Array.Exists(info.Categories, c => string.Equals(c, category, StringComparison.OrdinalIgnoreCase)))
                    list.Add(ContactsConvert(info));
            }
            list.Sort();
            count = list.Count;
            int last = endIndex < 0 ? list.Count - 1 : Math.Min(endIndex, list.Count - 1);
            int first = Math.Max(startIndex, 0);
            contacts = first > last ? new ContactData[0] : list.GetRange(first, last - first + 1).ToArray();

            List<ContactGroupData> groupList = new List<ContactGroupData>();
            favorites = null;
            foreach (ContactGroup group in user.AddressBook.ContactGroups)
            {
                if (group.Name == ContactsFavoritesName)
                    favorites = ContactsConvert(group);
                else
                    groupList.Add(ContactsConvert(group));
            }
            if (favorites == null)
                favorites = new ContactGroupData();
            groups = groupList.ToArray();
            foreach (ContactData cd in contacts)
            {
                if (Array.Exists(favorites.ContactIDs, id => string.Equals(id, cd.guid, StringComparison.OrdinalIgnoreCase)))
                    cd.favoriteRating = 1;
            }
        }

        public ContactData GetContactFromAddressBook(string sessionStr, string email, string id)
        {
            CheckSession(sessionStr);
            ContactInfo info = GetUser(email).AddressBook.GetContact(id);
            if (info == null)
                throw new ArgumentException(string.Format("The contact with id \"{0}\" does not exist", id));
            return ContactsConvert(info);
        }

        /// <summary>
        /// Removes the contact from the address book and from its groups.
        /// </summary>
        public void DeleteContactFromAddressBook(string sessionStr, string email, string id)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            lock (user.AddressBook)
            {
                user.AddressBook.Delete(id);
                foreach (ContactGroup group in user.AddressBook.ContactGroups)
                    group.RewriteContactIDs(Array.FindAll(group.ContactIDs, c => c != id));
                user.SaveAddressBook();
            }
        }

        /// <summary>
        /// Adds the contact, or replaces the one of the same guid; returns its id.
        /// </summary>
        public string AddContactToAddressBook(string sessionStr, string email, ContactData cd)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            ContactInfo info = ContactsConvert(cd);
            lock (user.AddressBook)
            {
                user.AddressBook.Add(info);
                user.SaveAddressBook();
            }
            return info.ID;
        }

        /// <summary>
        /// Replaces the contacts and groups of the address book; null favorites keep the stored ones.
        /// </summary>
        public void SetAddressBook(string sessionStr, string email, ContactData[] addressBook, ContactGroupData[] groups, ContactGroupData favorites)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            lock (user.AddressBook)
            {
                AddressBook book = user.AddressBook;
                foreach (ContactInfo info in book.GetContacts())
                    book.Delete(info);
                foreach (ContactGroup group in book.ContactGroups)
                {
                    if (favorites != null || group.Name != ContactsFavoritesName)
                        book.Delete(group);
                }
                foreach (ContactData cd in addressBook ?? new ContactData[0])
                    book.Add(ContactsConvert(cd));
                foreach (ContactGroupData group in groups ?? new ContactGroupData[0])
                    book.Add(ContactsConvert(group, group.Name));
                if (favorites != null)
                    book.Add(ContactsConvert(favorites, ContactsFavoritesName));
                user.SaveAddressBook();
            }
        }

        /// <summary>
        /// The contact cards of the domain's users that are not hidden from LDAP; the groups are the
        /// domain's own user groups with their members' cards.
        /// </summary>
        public void GetDomainAddressBook(string session, string domain, out ContactData[] contacts, out ContactGroupData[] groups)
        {
            CheckSession(session);
            Domain d = GetDomain(domain);
            List<ContactData> list = new List<ContactData>();
            Dictionary<string, string> ids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (User user in d.ListUsers(""))
            {
                if (user.HiddenFromLDAP)
                    continue;
                ContactData cd = ContactsConvert(user.contactInformation);
                cd.Username = user.UserName;
                if (cd.email.Length == 0)
                    cd.email = user.UserName + "@" + d.name;
                list.Add(cd);
                ids[user.UserName] = cd.guid;
            }
            list.Sort();
            contacts = list.ToArray();

            List<ContactGroupData> groupList = new List<ContactGroupData>();
            foreach (CustomUserGroup group in d.UserGroups.CustomUserGroups)
            {
                ContactGroupData g = new ContactGroupData();
                g.ID = group.Guid;
                g.Name = group.Name;
                foreach (string userName in group.UserNames)
                {
                    string id;
                    if (ids.TryGetValue(userName, out id))
                        g.AddContact(id);
                }
                groupList.Add(g);
            }
            groups = groupList.ToArray();
        }

        private static ContactGroupData ContactsConvert(ContactGroup group)
        {
            ContactGroupData g = new ContactGroupData();
            g.ID = group.ID;
            g.Name = group.Name;
            g.ContactIDs = group.ContactIDs;
            return g;
        }

        private static ContactGroup ContactsConvert(ContactGroupData group, string name)
        {
            ContactGroup g = new ContactGroup(name ?? "");
            g.RewriteUniqueContactGroupID(group.ID);
            g.RewriteContactIDs(group.ContactIDs);
            return g;
        }

        private static ContactData ContactsConvert(ContactInfo info)
        {
            ContactData cd = new ContactData();
            cd.guid = info.ID;
            cd.Username = info.Username;
            cd.HideFromLdap = info.HideFromLdap;
            cd.favoriteRating = info.FavoriteRating;
            cd.categories = info.Categories;
            cd.LastModifiedUTC = info.LastModifiedUTC;
            cd.DisplayAs = info.Name.DisplayAs;
            cd.FirstName = info.Name.FirstName;
            cd.MiddleName = info.Name.MiddleName;
            cd.LastName = info.Name.LastName;
            cd.Title = info.Name.Title;
            cd.Suffix = info.Name.Suffix;
            cd.email = info.EmailAddress;
            cd.im = info.InstantMessenger;
            cd.webPage = info.PersonalWebSite;
            cd.birthDate = info.BirthDate;
            cd.homePhone = info.HomePhone;
            cd.mobilePhone = info.MobilePhone;
            cd.homeStreet = info.HomeAddress;
            cd.homeCity = info.HomeCity;
            cd.homeState = info.HomeState;
            cd.homeZip = info.HomePostalCode;
            cd.homeCountry = info.HomeCountry;
            cd.busPhone = info.WorkPhone;
            cd.company = info.CompanyName;
            cd.jobTitle = info.BusinessTitle;
            cd.busStreet = info.CompanyAddress;
            cd.busCity = info.CompanyCity;
            cd.busState = info.CompanyState;
            cd.busZip = info.CompanyPostalCode;
            cd.busCountry = info.CompanyCountry;
            cd.CompanyUrl = info.CompanyUrl;
            cd.CompanyFax = info.CompanyFax;
            cd.CompanyDepartment = info.CompanyDepartment;
            cd.CompanyOffice = info.CompanyOffice;
            cd.PersonalFax = info.PersonalFax;
            cd.BusinessPager = info.BusinessPager;
            cd.BusinessIpPhone = info.BusinessIpPhone;
            cd.AdditionalInfo = info.AdditionalInfo;
            return cd;
        }

        private static ContactInfo ContactsConvert(ContactData cd)
        {
            ContactInfo info = new ContactInfo();
            if (!string.IsNullOrEmpty(cd.guid))
                info.ID = cd.guid;
            info.Username = cd.Username;
            info.HideFromLdap = cd.HideFromLdap;
            info.Categories = cd.categories ?? new string[0];
            info.LastModifiedUTC = DateTime.UtcNow;
            info.Name = PersonName.GetPersonName(cd.DisplayAs, cd.FirstName, cd.MiddleName, cd.LastName, cd.Title, cd.Suffix);
            info.Name.FullName = cd.fullName;
            info.EmailAddress = cd.email;
            info.InstantMessenger = cd.im;
            info.PersonalWebSite = cd.webPage;
            info.BirthDate = cd.birthDate;
            info.HomePhone = cd.homePhone;
            info.MobilePhone = cd.mobilePhone;
            info.HomeAddress = cd.homeStreet;
            info.HomeCity = cd.homeCity;
            info.HomeState = cd.homeState;
            info.HomePostalCode = cd.homeZip;
            info.HomeCountry = cd.homeCountry;
            info.WorkPhone = cd.busPhone;
            info.CompanyName = cd.company;
            info.BusinessTitle = cd.jobTitle;
            info.CompanyAddress = cd.busStreet;
            info.CompanyCity = cd.busCity;
            info.CompanyState = cd.busState;
            info.CompanyPostalCode = cd.busZip;
            info.CompanyCountry = cd.busCountry;
            info.CompanyUrl = cd.CompanyUrl;
            info.CompanyFax = cd.CompanyFax;
            info.CompanyDepartment = cd.CompanyDepartment;
            info.CompanyOffice = cd.CompanyOffice;
            info.PersonalFax = cd.PersonalFax;
            info.BusinessPager = cd.BusinessPager;
            info.BusinessIpPhone = cd.BusinessIpPhone;
            info.AdditionalInfo = cd.AdditionalInfo;
            return info;
        }
    }
}
