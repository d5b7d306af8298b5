#region Auto-generated usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using EvbeDex.Standards;
using EvbeDex.Standards.Contacts;
#endregion

namespace ZallaLio.RemoteInterface.DataClasses
{
  /// <summary>
  /// Class describing a single contact in ZallaLio.
  /// </summary>
  [Serializable]
  public class ContactData : IComparable
  {
    #region Fields
    /// <summary>
    /// The backing fields are public and start empty so that the Length checks in ToVCard and the
    /// comparers do not throw on a new instance.
    /// </summary>
    public string _jobTitle = string.Empty;
    public string _company = string.Empty;
    public string _busPhone = string.Empty;
    public string _homePhone = string.Empty;
    public string _mobilePhone = string.Empty;
    public string _email = string.Empty;
    public string _im = string.Empty;
    public string _webPage = string.Empty;
    public string _birthDate = string.Empty;
    public string _homeCountry = string.Empty;
    public string _homeState = string.Empty;
    public string _homeCity = string.Empty;
    public string _homeStreet = string.Empty;
    public string _homeZip = string.Empty;
    public string _busCountry = string.Empty;
    public string _busState = string.Empty;
    public string _busCity = string.Empty;
    public string _busStreet = string.Empty;
    public string _busZip = string.Empty;
    public string _FirstName = string.Empty;
    public string _LastName = string.Empty;
    public string _MiddleName = string.Empty;
    public string _displayAs = string.Empty;
    public string _Title = string.Empty;
    public string _Suffix = string.Empty;
    public string _CompanyUrl = string.Empty;
    public string _CompanyFax = string.Empty;
    public string _CompanyDepartment = string.Empty;
    public string _CompanyOffice = string.Empty;
    /* Extended fields */
    public string _PersonalFax = string.Empty;
    public string _BusinessPager = string.Empty;
    public string _BusinessIpPhone = string.Empty;
    public string _AdditionalInfo = string.Empty;
    #endregion

    /// <summary>
    /// Whether or not we should hide the contact from LDAP.  Unused in other situations.
    /// </summary>
    public bool HideFromLdap;

    /// <summary>
    /// The username of the user that owns this contact 
    /// </summary>
    public string Username { get; set; } = "";

    /// <summary>
    /// -1 means that no position has been assigned.
    /// </summary>
    public int index = -1;

    /// <summary>
    /// Raised on each save from the web's contact page, so that the photo's address changes with it.
    /// </summary>
    public int photoVersion;

    /// <summary>
    /// Above 0 when the contact is one of the owner's favorites (the address book's favorites
    /// group); -1, as the store's contact, when it is not rated.
    /// </summary>
    public int favoriteRating = -1;
    /// <summary>
    /// An empty contact data
    /// </summary>
    public static ContactData Empty = new ContactData();

    /// <summary>
    /// Replaced by a new uppercase GUID in the constructor, so the empty initializer applies only
    /// if the constructor is bypassed.
    /// </summary>
    public string guid = string.Empty;

    /// <summary>
    /// The list of categories that this contact has been placed in, if any
    /// </summary>
    public string[] categories = new string[0];

    /// <summary>
    /// The original CSV fields explicitly stored
    /// </summary>
    public List<CsvField> CsvFields;

    /// <summary>
    /// The contact's picture (image bytes) as a synchronising device sends it; null when there is
    /// none. The address book store (ContactInfo) keeps no picture, so a stored contact has none.
    /// </summary>
    public List<byte> Picture;

    /// <summary>
    /// The contact's id (guid); a synchronising device's contact takes the id it is mapped to.
    /// </summary>
    public string Guid
    {
      get { return guid; }
      set { guid = value; }
    }

    /// <summary>
    /// Set at creation time; nothing in this class updates it when a property changes.
    /// </summary>
    public DateTime LastModifiedUTC = DateTime.UtcNow;

    public DateTime LastModifiedUtc { get { return LastModifiedUTC; } set { LastModifiedUTC = value; } }

    // The names the web's contact columns (GridColumnFactory.Contacts) bind to.
    public string Email { get { return email; } }
    public string BusinessPhone { get { return busPhone; } }
    public string MobilePhone { get { return mobilePhone; } }
    public string HomePhone { get { return homePhone; } }
    public string PersonalFaxNumber { get { return PersonalFax; } }
    public string CompanyFaxNumber { get { return CompanyFax; } }

    /// <summary>
    /// The owner of the address book the contact is listed from, and the name the list shows for it.
    /// </summary>
    public string Account { get; set; }
    public string AccountFriendlyName { get; set; }

    /// <summary>
    /// The contacts panel's row key: the owner of the listed book and the contact's id ("owner|guid").
    /// </summary>
    public string MenuID { get { return Account + "|" + Guid; } }

    public string BirthDate { get { return birthDate; } set { birthDate = value; } }
    public string BusCity { get { return busCity; } set { busCity = value; } }
    public string BusCountry { get { return busCountry; } set { busCountry = value; } }
    public string BusState { get { return busState; } set { busState = value; } }
    public string BusStreet { get { return busStreet; } set { busStreet = value; } }
    public string BusZip { get { return busZip; } set { busZip = value; } }
    public string Company { get { return company; } set { company = value; } }
    public string FullName { get { return fullName; } }
    public string HomeCity { get { return homeCity; } set { homeCity = value; } }
    public string HomeCountry { get { return homeCountry; } set { homeCountry = value; } }
    public string HomeState { get { return homeState; } set { homeState = value; } }
    public string HomeStreet { get { return homeStreet; } set { homeStreet = value; } }
    public string HomeZip { get { return homeZip; } set { homeZip = value; } }
    public string IM { get { return im; } set { im = value; } }
    public string JobTitle { get { return jobTitle; } set { jobTitle = value; } }
    public string WebPage { get { return webPage; } set { webPage = value; } }

    /// <summary>
    /// The contact's second and third addresses; carried for the newer pages (the mail store's
    /// contact keeps one address).
    /// </summary>
    public string email2 = string.Empty;
    public string email3 = string.Empty;

    /// <summary>
    /// The contact's addresses that are set, first one first.
    /// </summary>
    public List<string> EmailAddressList
    {
      get
      {
        List<string> list = OneValueList(email);
        list.AddRange(OneValueList(email2));
        list.AddRange(OneValueList(email3));
        return list;
      }
    }

    // The contact keeps one value of each number; the newer pages read them as lists.
    public List<string> HomePhones { get { return OneValueList(homePhone); } }
    public List<string> BusinessPhones { get { return OneValueList(busPhone); } }
    public List<string> MobilePhones { get { return OneValueList(mobilePhone); } }
    public List<string> BusinessPagers { get { return OneValueList(BusinessPager); } }
    public List<string> PersonalFaxNumbers { get { return OneValueList(PersonalFax); } }
    public List<string> CompanyFaxNumbers { get { return OneValueList(CompanyFax); } }
    public List<string> BusinessIpPhones { get { return OneValueList(BusinessIpPhone); } }

    /// <summary>
    /// The contact's address at position 0 to 2 (email, email2, email3); empty past them.
    /// </summary>
    public string GetEmailAddress(int index)
    {
      switch (index)
      {
        case 0: return email;
        case 1: return email2;
        case 2: return email3;
      }
      return string.Empty;
    }

    public void SetEmailAddress(string value, int index)
    {
      switch (index)
      {
        case 0: email = value; break;
        case 1: email2 = value; break;
        case 2: email3 = value; break;
      }
    }

    /// <summary>
    /// The contact keeps one number of each kind, except a second business number (kept in
    /// BusinessIpPhone, as the CSV import's "business phone 2"); other positions read empty and
    /// are not kept.
    /// </summary>
    public string GetPhoneNumber(PhoneNumberType type, int index)
    {
      if (index == 1 && type == PhoneNumberType.Business)
        return BusinessIpPhone;
      if (index != 0)
        return string.Empty;
      switch (type)
      {
        case PhoneNumberType.Home: return homePhone;
        case PhoneNumberType.Business: return busPhone;
        case PhoneNumberType.Mobile: return mobilePhone;
        case PhoneNumberType.Pager: return BusinessPager;
        case PhoneNumberType.HomeFax: return PersonalFax;
        case PhoneNumberType.BusinessFax: return CompanyFax;
      }
      return string.Empty;
    }

    public void SetPhoneNumber(PhoneNumberType type, string value, int index = 0)
    {
      if (index == 1 && type == PhoneNumberType.Business)
        BusinessIpPhone = value;
      if (index != 0)
        return;
      switch (type)
      {
        case PhoneNumberType.Home: homePhone = value; break;
        case PhoneNumberType.Business: busPhone = value; break;
        case PhoneNumberType.Mobile: mobilePhone = value; break;
        case PhoneNumberType.Pager: BusinessPager = value; break;
        case PhoneNumberType.HomeFax: PersonalFax = value; break;
        case PhoneNumberType.BusinessFax: CompanyFax = value; break;
      }
    }

    private static List<string> OneValueList(string value)
    {
      List<string> list = new List<string>();
      if (!string.IsNullOrEmpty(value))
        list.Add(value);
      return list;
    }


    /// <summary>
    /// Create an instance of the ContactData class
    /// </summary>
    public ContactData()
    {
      // Uppercase so that the text form matches no matter how the GUID was produced; for example
      // "3f2504e0-..." becomes "3F2504E0-...".
      guid = System.Guid.NewGuid().ToString().ToUpperInvariant();
    }

    /// <summary>
    /// Fetches the full name of the contact based off of the first, middle, last, and suffix
    /// </summary>
    /// <value>Full name based off the first, middle, last, and suffix</value>
    public string fullName
    {
      // Empty parts are skipped and the result is trimmed. For example, First "Ann", Middle empty,
      // Last "Lee" gives "Ann Lee", and Last only gives "Lee" with no leading space.
      get
      {
        StringBuilder sb = new StringBuilder();
        if (FirstName.HasValue())
        {
          sb.Append(FirstName);
        }
        if (MiddleName.HasValue())
        {
          sb.Append(" " + MiddleName);
        }
        if (LastName.HasValue())
        {
          sb.Append(" " + LastName);
        }
        if (Suffix.HasValue())
        {
          sb.Append(" " + Suffix);
        }
        return sb.ToString().Trim();
      }
      // A name typed whole (the quick add's full name): its first word is the first name, the rest the last name.
      set
      {
        string[] parts = (value ?? string.Empty).Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        FirstName = parts.Length > 0 ? parts[0] : string.Empty;
        LastName = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        MiddleName = Suffix = string.Empty;
      }
    }

    /// <summary>
    /// The job title of the contact
    /// </summary>
    public string jobTitle
    {
      get
      {
        return _jobTitle;
      }
      set
      {
        _jobTitle = value;
      }
    }

    /// <summary>
    /// The company of the contact
    /// </summary>
    public string company
    {
      get
      {
        return _company;
      }
      set
      {
        _company = value;
      }
    }

    /// <summary>
    /// The business phone of the contact
    /// </summary>
    public string busPhone
    {
      get
      {
        return _busPhone;
      }
      set
      {
        _busPhone = value;
      }
    }

    /// <summary>
    /// The home phone of the contact
    /// </summary>
    public string homePhone
    {
      get
      {
        return _homePhone;
      }
      set
      {
        _homePhone = value;
      }
    }

    /// <summary>
    /// The mobile phone of the contact
    /// </summary>
    public string mobilePhone
    {
      get
      {
        return _mobilePhone;
      }
      set
      {
        _mobilePhone = value;
      }
    }

    /// <summary>
    /// The email address of the contact
    /// </summary>
    public string email
    {
      get
      {
        return _email;
      }
      set
      {
        _email = value;
      }
    }

    /// <summary>
    /// The IM name of the contact
    /// </summary>
    public string im
    {
      get
      {
        return _im;
      }
      set
      {
        _im = value;
      }
    }

    /// <summary>
    /// The web page url of the contact
    /// </summary>
    public string webPage
    {
      get
      {
        return _webPage;
      }
      set
      {
        _webPage = value;
      }
    }

    /// <summary>
    /// The birth date of the contact
    /// </summary>
    public string birthDate
    {
      get
      {
        return _birthDate;
      }
      set
      {
        _birthDate = value;
      }
    }

    /// <summary>
    /// The home address of the contact - country portion
    /// </summary>
    public string homeCountry
    {
      get
      {
        return _homeCountry;
      }
      set
      {
        _homeCountry = value;
      }
    }

    /// <summary>
    /// The home address of the contact - state portion
    /// </summary>
    public string homeState
    {
      get
      {
        return _homeState;
      }
      set
      {
        _homeState = value;
      }
    }

    /// <summary>
    /// The home address of the contact - city portion
    /// </summary>
    public string homeCity
    {
      get
      {
        return _homeCity;
      }
      set
      {
        _homeCity = value;
      }
    }

    /// <summary>
    /// The home address of the contact - street portion
    /// </summary>
    public string homeStreet
    {
      get
      {
        return _homeStreet;
      }
      set
      {
        _homeStreet = value;
      }
    }

    /// <summary>
    /// The home address of the contact - zip portion
    /// </summary>
    public string homeZip
    {
      get
      {
        return _homeZip;
      }
      set
      {
        _homeZip = value;
      }
    }

    /// <summary>
    /// The business address of the contact - country portion
    /// </summary>
    public string busCountry
    {
      get
      {
        return _busCountry;
      }
      set
      {
        _busCountry = value;
      }
    }

    /// <summary>
    /// The business address of the contact - state portion
    /// </summary>
    public string busState
    {
      get
      {
        return _busState;
      }
      set
      {
        _busState = value;
      }
    }

    /// <summary>
    /// The business address of the contact - city portion
    /// </summary>
    public string busCity
    {
      get
      {
        return _busCity;
      }
      set
      {
        _busCity = value;
      }
    }

    /// <summary>
    /// The business address of the contact - street portion
    /// </summary>
    public string busStreet
    {
      get
      {
        return _busStreet;
      }
      set
      {
        _busStreet = value;
      }
    }

    /// <summary>
    /// The business address of the contact - zip portion
    /// </summary>
    public string busZip
    {
      get
      {
        return _busZip;
      }
      set
      {
        _busZip = value;
      }
    }

    /// <summary>
    /// The first name of the contact
    /// </summary>
    public string FirstName
    {
      get
      {
        return _FirstName;
      }
      set
      {
        _FirstName = value;
      }
    }

    /// <summary>
    /// The last name of the contact
    /// </summary>
    public string LastName
    {
      get
      {
        return _LastName;
      }
      set
      {
        _LastName = value;
      }
    }

    /// <summary>
    /// The middle name of the contact
    /// </summary>
    public string MiddleName
    {
      get
      {
        return _MiddleName;
      }
      set
      {
        _MiddleName = value;
      }
    }

    /// <summary>
    /// The display as field of the contact
    /// </summary>
    public string DisplayAs
    {
      get
      {
        return _displayAs;
      }
      set
      {
        _displayAs = value;
      }
    }

    /// <summary>
    /// The title of the contact
    /// </summary>
    public string Title
    {
      get
      {
        return _Title;
      }
      set
      {
        _Title = value;
      }
    }

    /// <summary>
    /// The suffix of the contact
    /// </summary>
    public string Suffix
    {
      get
      {
        return _Suffix;
      }
      set
      {
        _Suffix = value;
      }
    }

    /// <summary>
    /// The company url of the contact
    /// </summary>
    public string CompanyUrl
    {
      get
      {
        return _CompanyUrl;
      }
      set
      {
        _CompanyUrl = value;
      }
    }

    /// <summary>
    /// The company fax of the contact
    /// </summary>
    public string CompanyFax
    {
      get
      {
        return _CompanyFax;
      }
      set
      {
        _CompanyFax = value;
      }
    }

    /// <summary>
    /// The company department of the contact
    /// </summary>
    public string CompanyDepartment
    {
      get
      {
        return _CompanyDepartment;
      }
      set
      {
        _CompanyDepartment = value;
      }
    }

    /// <summary>
    /// The company office of the contact
    /// </summary>
    public string CompanyOffice
    {
      get
      {
        return _CompanyOffice;
      }
      set
      {
        _CompanyOffice = value;
      }
    }

    /* Extended fields */

    /// <summary>
    /// The personal fax of the contact
    /// </summary>
    public string PersonalFax
    {
      get
      {
        return _PersonalFax;
      }
      set
      {
        _PersonalFax = value;
      }
    }

    /// <summary>
    /// The business pager of the contact
    /// </summary>
    public string BusinessPager
    {
      get
      {
        return _BusinessPager;
      }
      set
      {
        _BusinessPager = value;
      }
    }

    /// <summary>
    /// The business ip phone of the contact
    /// </summary>
    public string BusinessIpPhone
    {
      get
      {
        return _BusinessIpPhone;
      }
      set
      {
        _BusinessIpPhone = value;
      }
    }


    /// <summary>
    /// Additional info about the contact
    /// </summary>
    public string AdditionalInfo
    {
      get
      {
        return _AdditionalInfo;
      }
      set
      {
        _AdditionalInfo = value;
      }
    }

    /// <summary>
    /// The name and email of the contact
    /// </summary>
    public string NameAndEmail
    {
      get
      {
        // Both values are trimmed before use. The angle brackets are written as HTML entities, so
        // this text is meant for HTML output, not for a raw mail header.
        if (DisplayAs.Trim().Length > 0 && email.Trim().Length > 0)
        {
          return string.Format("\"{0}\" &lt;{1}&gt;", DisplayAs.Trim(), email.Trim());
        }
        else if (email.Trim().Length > 0)
        {
          return email.Trim();
        }
        else if (DisplayAs.Trim().Length > 0)
        {
          return DisplayAs.Trim();
        }
        // Returns an empty string, never null, when both the display name and the email are blank.
        return "";
      }
    }
    /// <summary>
    /// Converts the ContactData object to a sharptools vcard
    /// </summary>
    /// <returns>vCard</returns>
    /// <summary>
    /// The card in the given vCard version's syntax ("2.1", "3.0").
    /// </summary>
    public VCard ToVCard(string version)
    {
      VCard vc = ToVCard();
      vc.Version = version;
      return vc;
    }

    public VCard ToVCard()
    {
      VCard vc = new VCard();
      // Version 2.1 is set explicitly, so the output uses vCard 2.1 type syntax such as
      // "HOME;FAX".
      vc.Version = "2.1";
      // An empty categories array gives an empty Categories string.
      vc.Categories = categories.Join(",");
      // These Length checks throw if a caller has set a field to null; the fields rely on their
      // empty defaults.
      if (email.Length > 0)
      {
        Email em = new Email(email);
        em.AddType(EmailTypes.Internet);
        vc.AllEmails.Add(em);
      }
      if (BusinessIpPhone.Length > 0)
      {
        Telephone tel = new Telephone(BusinessIpPhone);
        tel.AddType(TelephoneTypes.IPPhone);
        vc.AllTelephones.Add(tel);
      }

      if (BusinessPager.Length > 0)
      {
        Telephone tel = new Telephone(BusinessPager);
        tel.AddType(TelephoneTypes.Pager);
        vc.AllTelephones.Add(tel);
      }

      if (birthDate.Length > 0)
      {
        // A birth date that cannot be parsed is dropped without error, so the export still
        // succeeds. Parsing uses the current culture.
        try
        {
          vc.BDay = DateTime.Parse(birthDate);
        }
        catch
        {
        }
      }
      if (mobilePhone.Length > 0)
      {
        Telephone tel = new Telephone(mobilePhone);
        tel.AddType(TelephoneTypes.Cell);
        tel.AddType(TelephoneTypes.Preferred);
        vc.AllTelephones.Add(tel);
      }

      // This is only a fallback; it is overwritten by fullName below whenever fullName is not
      // empty.
      if (DisplayAs.Length > 0)
      {
        vc.FormattedName = DisplayAs;
      }
      else
      {
        vc.FormattedName = fullName;
      }

      // A home address is added if any one part is present; the post office box and extended
      // fields are always empty.
      if (homeStreet.Length > 0 || homeCity.Length > 0 || homeState.Length > 0 || homeZip.Length > 0 || homeCountry.Length > 0)
      {
        Address adr = new Address("", "", this.homeStreet, homeCity, homeState, homeZip, homeCountry);
        adr.AddType(AddressTypes.Home);
        vc.AllAddresses.Add(adr);
      }

      if (homePhone.Length > 0)
      {
        Telephone tel = new Telephone(this.homePhone);
        tel.AddType(TelephoneTypes.Home);
        tel.AddType(TelephoneTypes.Preferred);
        vc.AllTelephones.Add(tel);
      }

      // Title uses HasValue and ?? because it may be null, for example after FromVCard copied a
      // missing prefix.
      if (FirstName.Length > 0 || MiddleName.Length > 0 || LastName.Length > 0 || Suffix.Length > 0 || Title.HasValue())
      {
        vc.Name = new FullName(Title ?? string.Empty, this.FirstName, this.MiddleName, this.LastName, this.Suffix);
      }

      // The built name wins over DisplayAs here, so the formatted name follows DisplayAs only when
      // there are no name parts.
      if (fullName.Length > 0)
      {
        vc.FormattedName = fullName;
      }

      vc.Note = this.AdditionalInfo;

      // The department is added before the company, and then Name and Department are also set
      // explicitly, so both appear whatever order Organization uses.
      ArrayList orgDepartments = new ArrayList();
      if (CompanyDepartment.Length > 0)
      {
        orgDepartments.Add(CompanyDepartment);
      }
      if (company.Length > 0)
      {
        orgDepartments.Add(company);
      }

      if (orgDepartments.Count > 0)
      {
        vc.Org = new Organization(orgDepartments.ToArray(typeof(string)) as string[]);
        vc.Org.Name = this.company;
        vc.Org.Department = this.CompanyDepartment;
      }

      vc.SortString = this.DisplayAs;
      if (this.jobTitle.Length > 0)
      {
        vc.Title = this.jobTitle;
      }
      // Only one URL fits the card, so the personal web page wins over CompanyUrl when both are
      // set.
      if (webPage.Length > 0 || CompanyUrl.Length > 0)
      {
        vc.URL = webPage.Length > 0 ? webPage : CompanyUrl;
      }

      // CompanyOffice is written as the work address's extended address, so an office alone still
      // gives a work address.
      if (CompanyOffice.Length > 0 || busStreet.Length > 0 || busCity.Length > 0 || busState.Length > 0 || busZip.Length > 0 || busCountry.Length > 0)
      {
        Address wa = new Address("", CompanyOffice, busStreet, busCity, busState, busZip, busCountry);
        wa.AddType(AddressTypes.Work);
        vc.AllAddresses.Add(wa);
      }

      if (busPhone.Length > 0)
      {
        Telephone wp = new Telephone(busPhone);
        wp.AddType(TelephoneTypes.Work);
        wp.AddType(TelephoneTypes.Preferred);
        vc.AllTelephones.Add(wp);
      }

      if (this.PersonalFax.Length > 0)
      {
        Telephone tel = new Telephone(PersonalFax);
        // The types are set as raw text because no single type constant covers a fax number that
        // is also marked home or work.
        tel.Types = "HOME;FAX";
        vc.AllTelephones.Add(tel);
      }
      if (this.CompanyFax.Length > 0)
      {
        Telephone tel = new Telephone(CompanyFax);
        tel.Types = "WORK;FAX";
        vc.AllTelephones.Add(tel);
      }

      return vc;
    }

    /// <summary>
    /// Converts a VCard to a ContactData object
    /// </summary>
    /// <param name="vc">VCard</param>
    /// <returns>ContactData</returns>
    public static ContactData FromVCard(VCard vc)
    {
      // An empty card returns the shared Empty instance, not a new contact, so callers must not
      // change the result.
      if (vc.IsEmpty)
      {
        return Empty;
      }
      ContactData retVal = new ContactData();
      // This replaces the GUID the constructor already made, so every import gets a new identity
      // even when the same card is read again.
      retVal.guid = System.Guid.NewGuid().ToString().ToUpperInvariant();
      retVal.categories = vc.Categories.SplitAndTrim(',');

      #region Email
      if (vc.AllEmails != null)
      {
        // Email is chosen in order: WORK, then HOME, then INTERNET, then the first entry with any
        // address.
        Email em = vc.AllEmails.GetEmail("WORK");
        if (em == null || em.EmailAddress.IsNullOrEmpty())
        {
          em = vc.AllEmails.GetEmail("HOME");
        }

        if (em == null || em.EmailAddress.IsNullOrEmpty())
        {
          em = vc.AllEmails.GetEmail("INTERNET");
        }

        if (em != null && em.EmailAddress.HasValue())
        {
          retVal.email = em.EmailAddress;
        }
        else
        {
          for (int i = 0; i < vc.AllEmails.Count; i++)
          {
            em = vc.AllEmails.GetEmail(i);
            if (em != null && em.EmailAddress.HasValue())
            {
              retVal.email = em.EmailAddress;
              break;
            }
          }
        }
      }
      #endregion
      // MinValue and MaxValue mean the card had no birthday; other dates are stored as invariant
      // yyyy-MM-dd, for example 1980-07-04.
      if (vc.BDay != DateTime.MinValue && vc.BDay != DateTime.MaxValue)
      {
        retVal.birthDate = vc.BDay.ToString("yyyy-MM-dd");
      }

      if (vc.FormattedName != null && vc.FormattedName.Length > 0)
      {
        // This is overwritten below by the built name when one can be made, so FormattedName is
        // kept only if every fallback is empty.
        retVal.DisplayAs = vc.FormattedName;
      }

      if (vc.HomeAddress != null)
      {
        retVal.homeStreet = vc.HomeAddress.StreetAddress;
        retVal.homeCity = vc.HomeAddress.City;
        retVal.homeState = vc.HomeAddress.State;
        retVal.homeZip = vc.HomeAddress.PostalCode;
        retVal.homeCountry = vc.HomeAddress.Country;
      }

      if (vc.CellPhone != null)
      {
        retVal.mobilePhone = vc.CellPhone.TelephoneNumber;
      }
      Telephone pager = vc.AllTelephones.GetTelephone("PAGER");
      if (pager != null)
      {
        retVal.BusinessPager = pager.TelephoneNumber;
      }

      Telephone homeFax = vc.AllTelephones.GetTelephone("HOME", "FAX");
      if (homeFax != null)
      {
        retVal.PersonalFax = homeFax.TelephoneNumber;
      }

      Telephone busFax = vc.AllTelephones.GetTelephone("WORK", "FAX");
      if (busFax != null)
      {
        retVal.CompanyFax = busFax.TelephoneNumber;
      }

      if (vc.HomePhone != null)
      {
        retVal.homePhone = vc.HomePhone.TelephoneNumber;
      }
      // A HOME;VOICE entry with a number overrides the HomePhone shortcut; WORK;VOICE does the
      // same for busPhone below.
      Telephone homePhoneTmp = vc.AllTelephones.GetTelephone("HOME", "VOICE");
      if (homePhoneTmp != null && homePhoneTmp.TelephoneNumber.HasValue())
      {
        retVal.homePhone = homePhoneTmp.TelephoneNumber;
      }

      if (vc.WorkPhone != null)
      {
        retVal.busPhone = vc.WorkPhone.TelephoneNumber;
      }
      Telephone busPhoneTmp = vc.AllTelephones.GetTelephone("WORK", "VOICE");
      if (busPhoneTmp != null && busPhoneTmp.TelephoneNumber.HasValue())
      {
        retVal.busPhone = busPhoneTmp.TelephoneNumber;
      }

      if (vc.Name != null)
      {
        retVal.FirstName = vc.Name.GivenName;
        retVal.MiddleName = vc.Name.AdditionalNames;
        retVal.LastName = vc.Name.FamilyName;
        retVal.Suffix = vc.Name.Suffix;
        retVal.Title = vc.Name.Prefix;
      }
      retVal.AdditionalInfo = vc.Note;
      if (vc.Org != null)
      {
        retVal.CompanyDepartment = vc.Org.Department;
        retVal.company = vc.Org.Name;
      }
      retVal.jobTitle = vc.Title;
      // The display name is chosen in order: First plus Last, then company, then email, then
      // SortString. For example, with only Last "Lee" the result is " Lee", which is trimmed to
      // "Lee".
      string dispAs = string.Empty;
      // HasValue and IsNullOrEmpty are used because the values copied from the card may be null.
      if (retVal.FirstName.HasValue())
      {
        dispAs = retVal.FirstName;
      }
      if (retVal.LastName.HasValue())
      {
        dispAs = dispAs + " " + retVal.LastName;
      }
      if (retVal.company.HasValue() && dispAs.IsNullOrEmpty())
      {
        dispAs = retVal.company;
      }
      if (retVal.email.HasValue() && dispAs.IsNullOrEmpty())
      {
        dispAs = retVal.email;
      }
      if (vc.SortString.HasValue() && dispAs.IsNullOrEmpty())
      {
        dispAs = vc.SortString;
      }
      if (dispAs.Trim().Length > 0)
      {
        retVal.DisplayAs = dispAs.Trim();
      }
      retVal.webPage = vc.URL;
      // One vCard URL fills both fields, so the web page and the company URL come back the same
      // after import.
      retVal.CompanyUrl = vc.URL;
      if (vc.WorkAddress != null)
      {
        retVal.busStreet = vc.WorkAddress.StreetAddress;
        retVal.busCity = vc.WorkAddress.City;
        retVal.busState = vc.WorkAddress.State;
        retVal.busZip = vc.WorkAddress.PostalCode;
        retVal.busCountry = vc.WorkAddress.Country;
        retVal.CompanyOffice = vc.WorkAddress.ExtendedAddress;
      }
      return retVal;
    }

    #region CSV

    /// <summary>
    /// Splits on the separator except inside double quotes. Quotes are kept in the output, and
    /// inside quotes a backslash escapes the next character. For example, a,"b,c",d gives a / "b,c"
    /// / d.
    /// </summary>
    internal static string[] CSVSplit(string lines, char seperator)
    {
      ArrayList returnValues = new ArrayList();
      bool bJustSawQuote = false;
      bool bJustSawBackslash = false;
      StringBuilder sbCurr = new StringBuilder();
      // Because this also splits lines on '\n', a quoted field may contain a line break and still
      // stay in one record.
      foreach (char ch in lines)
      {
        switch (ch)
        {
          case '\"':
            if (!bJustSawBackslash)
            {
              if (bJustSawQuote)
              {
                bJustSawQuote = false;
              }
              else
              {
                bJustSawQuote = true;
              }
            }
            bJustSawBackslash = false;
            sbCurr.Append(ch);
            continue;
          case '\\':
            if (bJustSawQuote && !bJustSawBackslash)
            {
              bJustSawBackslash = true;
              continue;
            }
            else
            {
              sbCurr.Append(ch);
              bJustSawBackslash = false;
              continue;
            }
          default:
            if (ch == seperator && !bJustSawBackslash)
            {
              if (bJustSawQuote)
              {
                sbCurr.Append(ch);
              }
              else
              {
                returnValues.Add(sbCurr.ToString());
                sbCurr = new StringBuilder();
              }
            }
            else
            {
              sbCurr.Append(ch);
            }
            break;
        }
        // Clears the backslash flag after every normal character, so an escape covers only the
        // character right after it.
        bJustSawBackslash = false;
      }
      // The last field is always added, so an empty input gives one empty field, and a trailing
      // separator gives an empty final field.
      returnValues.Add(sbCurr.ToString());
      return (string[])returnValues.ToArray(typeof(string));
    }

    /// <summary>
    /// Appends the contact as one CSV line in the column order of the contacts export's header.
    /// </summary>
    public void ToCSV(StringBuilder csv)
    {
      string[] values = { Title, FirstName, MiddleName, LastName, Suffix, Company, CompanyDepartment, JobTitle,
        BusStreet, BusCity, BusState, BusZip, BusCountry, CompanyOffice, CompanyUrl,
        HomeStreet, HomeCity, HomeState, HomeZip, HomeCountry, CompanyFax, busPhone, PersonalFax, homePhone, mobilePhone,
        BirthDate, DisplayAs, email, email2, email3, AdditionalInfo, WebPage, IM, BusinessPager, string.Join(";", categories) };
      for (int i = 0; i < values.Length; i++)
        csv.Append(i == 0 ? "\"" : ",\"").Append((values[i] ?? string.Empty).Replace("\"", "\"\"")).Append('"');
      csv.AppendLine();
    }

    public static ContactData[] FromCSV(string csv, bool ignoreInvalidEntries)
    {
      // Line endings become \n before splitting; they are turned back into \r\n in the field
      // values below.
      csv = csv.Replace("\r\n", "\n");
      string[] lines = CSVSplit(csv.Trim(' ', '\n'), '\n');
      // A header alone, or empty input, gives no contacts.
      if (lines.Length < 2)
      {
        return new ContactData[0]; //no contacts
      }
      Dictionary<int, bool> columns = new Dictionary<int, bool>();
      Dictionary<int, string> columnGuids = new Dictionary<int, string>();
      //assume the first line is the header - it should be!
      List<string> originalHeader = new List<string>();
      // Every header column starts as false; it becomes true only when some data row has a value
      // in it.
      int k = 0;
      foreach (string field in CSVSplit(lines[0], ','))
      {
        columns[k++] = false;
        originalHeader.Add(field.Trim('"'));
      }

      //lets see where the problem columns are
      for (int i = 1; i < lines.Length; i++)
      {
        string[] splitLine = CSVSplit(lines[i], ',');
        for (int j = 0; j < splitLine.Length; j++)
        {
          // Each column gets one GUID shared by every row, so CsvFields from different contacts
          // can be matched by column. The value is replaced on every row, so the last row's GUID
          // is kept.
          columnGuids[j] = System.Guid.NewGuid().ToString("n");
          if (splitLine[j].Length > 0)
          {
            // A column that is empty in every row is left out of every contact.
            columns[j] = true;
          }
        }
      }

      List<ContactData> retList = new List<ContactData>();
      for (int i = 1; i < lines.Length; i++)
      {
        ContactData cd = new ContactData();
        cd.CsvFields = new List<CsvField>();
        string[] csvArr = CSVSplit(lines[i], ',');
        // The loop runs over the header columns plus any extra columns from data rows. Columns
        // past the header have no name, so the loop stops at the first one that has data.
        for (int j = 0; j < columns.Count; j++)
        {
          if (columns[j])
          {
            if (j >= originalHeader.Count)
            {
              break;
            }
            string fieldValue = string.Empty;
            string fieldName = originalHeader[j];
            // A short row gives empty values for its missing columns instead of failing.
            if (j < csvArr.Length)
            {
              fieldValue = csvArr[j].Trim('"');
            }
            CsvField cf = new CsvField();
            cf.uploadedField = fieldName;
            cf.value = fieldValue.HasValue() ? fieldValue.Replace("\n", "\r\n") : "";
            // The mapped name is only a suggestion; the fields of ContactData itself stay empty
            // and are filled later from CsvFields.
            cf.mappedField = GetBestMatch(fieldName);
            cf.guid = columnGuids[j];
            cd.CsvFields.Add(cf);
          }
        }
        retList.Add(cd);
      }
      return retList.ToArray();
    }

    private static string GetBestMatch(string uploadedField)
    {
      string s = uploadedField;
      // The match ignores case. Headers that are not listed pass through unchanged, so their
      // original spelling is kept.
      switch (uploadedField.ToLowerInvariant())
      {
        case "name": s = "fullname"; break;
        case "title": s = "title"; break;
        case "first name": s = "firstname"; break;
        case "middle name": s = "middlename"; break;
        case "last name": s = "lastname"; break;
        case "suffix": s = "suffix"; break;
        case "company": s = "company"; break;
        case "department": s = "companydepartment"; break;
        case "job title": s = "jobtitle"; break;
        case "business street": s = "busstreet"; break;
        case "business city": s = "buscity"; break;
        case "business state": s = "busstate"; break;
        case "business postal code": s = "buszip"; break;
        case "business country/region": s = "buscountry"; break;
        case "business country": s = "buscountry"; break;
        case "home street": s = "homestreet"; break;
        case "home city": s = "homecity"; break;
        case "home state": s = "homestate"; break;
        case "home postal code": s = "homezip"; break;
        case "home country/region": s = "homecountry"; break;
        case "home country": s = "homecountry"; break;
        case "business fax": s = "companyfax"; break;
        case "business phone": s = "busphone"; break;
        case "business phone 2": s = "businessipphone"; break;
        case "home fax": s = "personalfax"; break;
        case "home phone": s = "homephone"; break;
        case "mobile phone": s = "mobilephone"; break;
        // "pager" is returned as is and does not match the BusinessPager field name.
        case "pager": s = "pager"; break;
        case "primary phone": s = "busphone"; break;
        case "birthday": s = "birthdate"; break;
        case "display name": s = "displayas"; break;
        case "email": s = "email"; break;
        case "e-mail address": s = "email"; break;
        case "e-mail display name": s = "displayas"; break;
        case "notes": s = "note"; break;
        case "office location": s = "companyoffice"; break;
        case "web page": s = "webpage"; break;
      }
      return s;
    }

    #endregion


    /// <summary>
    /// The group a ContactDataFieldCollection's fields belong to; no caller names a value.
    /// </summary>
    public enum Category
    {
    }

    #region Comparers
    public class ContactDataDisplayComparer : IComparer<ContactData>
    {
      private bool desc;

      public ContactDataDisplayComparer(bool Descending)
      {
        desc = Descending;
      }

      public int Compare(ContactData x, ContactData y)
      {
        if (desc)
        {
          // A null DisplayAs on x (or on y in descending order) throws; the empty defaults keep
          // this from happening unless a caller assigns null.
          return y.DisplayAs.CompareTo(x.DisplayAs);
        }
        else
        {
          return x.DisplayAs.CompareTo(y.DisplayAs);
        }
      }
    }

    public class ContactDataEmailComparer : IComparer<ContactData>
    {
      private bool desc;

      public ContactDataEmailComparer(bool Descending)
      {
        desc = Descending;
      }

      public int Compare(ContactData x, ContactData y)
      {
        if (desc)
        {
          return y.email.CompareTo(x.email);
        }
        else
        {
          return x.email.CompareTo(y.email);
        }
      }
    }

    public class ContactDataCompanyComparer : IComparer<ContactData>
    {
      private bool desc;

      public ContactDataCompanyComparer(bool Descending)
      {
        desc = Descending;
      }

      public int Compare(ContactData x, ContactData y)
      {
        if (desc)
        {
          return y.company.CompareTo(x.company);
        }
        else
        {
          return x.company.CompareTo(y.company);
        }
      }
    }
    #endregion

    #region ICompare interface for sorting
    /// <summary>
    /// Used when sorting contacts by name
    /// </summary>
    /// <param name="obj">Object to compare with</param>
    /// <returns>-1, 0, or 1 depending on the result of the comparison</returns>
    public int CompareTo(object obj)
    {
      // A null argument, or any other type, throws here instead of sorting last.
      if (obj is ContactData)
      {
        ContactData compare = (ContactData)obj;
        // Uses culture-sensitive ordering, the same as ContactDataDisplayComparer in ascending
        // order.
        return DisplayAs.CompareTo(compare.DisplayAs);
      }
      else
      {
        throw new Exception("Object must be of type ContactData.");
      }

    }
    #endregion  
  }
}
