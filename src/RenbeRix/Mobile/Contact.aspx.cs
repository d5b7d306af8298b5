/*
 * Serves a mobile page that shows a form for creating or editing one address-book contact, and
 * answers the page's client calls for saving it, adding categories and checking permissions. On
 * load, SetupContact reads query parameters through lazily cached properties. It then either
 * builds an edit form filled from the stored contact or an empty new form, and writes the form as
 * HTML into a literal. It also sets a header label and fills two hidden fields: a navigation value
 * and a JSON ContactInfo. SaveContact takes that JSON back with every form value, builds a
 * ContactData, checks share access for the owner named in the JSON and saves the contact into that
 * owner's address book. AddCategory and SaveContact catch every exception and report it through a
 * GenericResult instead of throwing.
 */
using RenbeRix.HelperClasses;
using RenbeRix.Mobile.HelperClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;
using System.Web.UI;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.RemoteInterface.Sharing;
using System.Web;
using System.Text;
using ZallaLio.RemoteInterface.DataClasses;
using System.Web.Script.Serialization;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.Mobile
{
    public partial class Contact : MobilePage
    {
        /// <summary>
        /// Backing fields for the query-string properties below. A null string, or a bool? with no
        /// value, means the parameter has not been read yet, so each parameter is read from the
        /// request at most once per page instance.
        /// </summary>
        private bool? _edit;
        private string _galuserId;
        private string _guid;
        private string _ownerId;
        private bool? _shared;
        private string _userId;

        /// <summary>
        /// Value of the guid query parameter. A missing parameter becomes an empty string, and that
        /// empty string is cached too, so later reads skip the query string. A non-empty value
        /// makes SetupContact take its edit path for that contact and label the header as Edit
        /// rather than New.
        /// </summary>
        public string Guid
        {
            get
            {
                if (null == _guid)
                {
                    // The null-coalescing fallback keeps the cached value non-null, which is also
                    // what the null test above relies on to know the value was already read.
                    _guid = this.Request.QueryString["guid"] ?? string.Empty;
                }

                return _guid;
            }
        }

        /// <summary>
        /// Reads the edit flag once through QueryBool and caches it. The nullable field is what
        /// tells "not read yet" apart from a cached false.
        /// </summary>
        public bool Edit
        {
            get
            {
                if (!_edit.HasValue)
                {
                    // Assigning through the nullable field gives it a value, so the HasValue test
                    // above is true on every later read and Value below cannot throw.
                    this._edit = Request.QueryBool("edit");
                }

                return _edit.Value;
            }
        }

        /// <summary>
        /// Same caching as Edit, for the shared flag. SetupContact uses it only on the new-contact
        /// path, and only together with a non-empty OwnerID.
        /// </summary>
        public bool Shared
        {
            get
            {
                if (!_shared.HasValue)
                {
                    this._shared = Request.QueryBool("shared");
                }

                return _shared.Value;
            }
        }

        /// <summary>
        /// Lazily cached userId query parameter; an empty string when the parameter is absent.
        /// </summary>
        public string UserID
        {
            get
            {
                if (null == this._userId)
                {
                    this._userId = Request.QueryString["userId"] ?? string.Empty;
                }

                return this._userId;
            }
        }

        /// <summary>
        /// Lazily cached galuserId query parameter; an empty string when the parameter is absent.
        /// </summary>
        public string GalUserID
        {
            get
            {
                if (null == this._galuserId)
                {
                    this._galuserId = Request.QueryString["galuserId"] ?? string.Empty;
                }

                return this._galuserId;
            }
        }

        /// <summary>
        /// Owner username, without a domain, of the address book that holds the contact when it
        /// comes from a share. SetupContact appends "@" and the current user's domain to form that
        /// owner's address. An empty value means the contact belongs to the current user's own
        /// address book.
        /// </summary>
        public string OwnerID
        {
            get
            {
                if (null == this._ownerId)
                {
                    this._ownerId = Request.QueryString["ownerId"] ?? string.Empty;
                }

                return this._ownerId;
            }
        }

        /// <summary>
        /// Attaches Page_Load to the Load event before calling the base OnInit, so the handler is
        /// in place before the page reaches its load stage.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Rendering happens on every load, since no postback test is made. SetupContact sets
            // the header label, both hidden fields and the literal.
            this.SetupContact();
        }

        /// <summary>
        /// Page method called from client script. It passes the JSON contact parameters and the
        /// requested action to the shared MobilePage check, with the share type fixed to the
        /// address book.
        /// </summary>
        [WebMethod]
        public static GenericResult ValidatePermissions(string contactParameters, string action)
        {
            return MobilePage.ValidatePermissions(contactParameters, action, SharingItem.AddressBook);
        }

        /// <summary>
        /// Adds one or more comma-separated categories to the signed-in user's category list and
        /// writes the whole list back in a single call. The new entries come first, followed by the
        /// user's existing categories in the order they were read.
        /// </summary>
        [WebMethod]
        public static GenericResult AddCategory(string newCategoryEntry)
        {
            GenericResult result = new GenericResult();
            try
            {
                // The existing categories are fetched first so they can be written back together
                // with the new ones in one SetUsersCategories call for the current user's own
                // address.
                var currentCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                // This set filters only the existing categories, so a category listed twice in the
                // stored list is written back once. New entries are not checked against it.
                HashSet<string> exists = new HashSet<string>();
                var newCategories = new List<string>();
                
                // Splits the entry on commas and adds each piece as it is, without trimming. For
                // example, "Gym, Travel" adds "Gym" and " Travel".
                if (newCategoryEntry.Split(',').Length != string.Empty.Length)
                {
                    foreach (var s in newCategoryEntry.Split(','))
                    {
                        newCategories.Add(s);
                    }
                }
                else
                {
                    newCategories.Add(newCategoryEntry);
                }

                // Worked example: an entry of "Gym" and a stored list of ["Family","Friends"]
                // produce the written list ["Gym","Family","Friends"].
                foreach (var category in currentCategories)
                {
                    if (!exists.Contains(category))
                    {
                        exists.Add(category);
                        newCategories.Add(category);
                    }
                }
                
                // The merged array is written as one array; its order is new entries first, then
                // the stored ones.
                RemoteWrapper.SetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress, newCategories.ToArray());

                result.Result = true;
                return result;
            }
            catch
            {
                // Any exception from reading or writing categories ends here. The client gets
                // Result false and a message made of the Error and FailedToCompleteOperation
                // strings joined by a comma.
                result.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                result.Result = false;
                return result;
            }
        }

        /// <summary>
        /// Builds a ContactData from the posted form values and adds it to the address book of the
        /// owner named in contactParameters. contactParameters is the ContactInfo JSON that
        /// SetupContact placed in the ContactParameters hidden field. Its Guid, when present, is
        /// given to the contact. Its IsShared flag decides whether categories are kept, and its
        /// ResourceOwner decides whose book is checked and written.
        /// </summary>
        [WebMethod]
        public static GenericResult SaveContact(string contactParameters, string displayName, string title, string firstName, string middleName, string lastName, string suffix, string emailAddress, string im, string homePage, string dateOfBirth, string homePhone, string workPhone, string mobilePhone, string pager, string homeFax, string workFax, string homeAddress, string homeCity, string homeState, string homeZip, string homeCountry, string company, string jobTitle, string department, string workAddress, string workCity, string workState, string workZip, string workCountry, string categories, string additonalInfo)
        {
            GenericResult result = new GenericResult();
            try
            {
                JavaScriptSerializer jr = new JavaScriptSerializer();
                var contactParams = new ContactInfo();

                // Only a non-empty string is deserialised. JSON that does not fit ContactInfo
                // throws, and that ends in the catch below with the generic failure result.
                if (!string.IsNullOrEmpty(contactParameters))
                {
                    contactParams = (ContactInfo)jr.Deserialize(contactParameters, typeof(ContactInfo));
                }

                // The plain text fields are copied straight from their arguments. BirthDate is
                // parsed with DateTime.Parse and rewritten with the "M/d/yyyy" pattern, so
                // "1990-03-07" is stored as "3/7/1990" (the "/" uses the current culture's date
                // separator). An empty value stores an empty string, and an unparseable one throws
                // into the catch.
                ContactData contact = new ContactData
                {
                    DisplayAs = displayName,
                    Title = title,
                    FirstName = firstName,
                    MiddleName = middleName,
                    LastName = lastName,
                    Suffix = suffix,
                    IM = im,
                    WebPage = homePage,
                    BirthDate = dateOfBirth.IsNullOrEmpty() ? "" : DateTime.Parse(dateOfBirth).ToString("M/d/yyyy"),
                    HomeStreet = homeAddress,
                    HomeZip = homeZip,
                    HomeCity = homeCity,
                    HomeState = homeState,
                    HomeCountry = homeCountry,
                    Company = company,
                    JobTitle = jobTitle,
                    CompanyDepartment = department,
                    BusStreet = workAddress,
                    BusCity = workCity,
                    BusState = workState,
                    BusZip = workZip,
                    BusCountry = workCountry
                };

                // Only address slot 0 is written, and the edit form likewise shows only the first
                // entry of EmailAddressList.
                contact.SetEmailAddress(emailAddress, 0);
                // Each form phone maps to one PhoneNumberType. The edit form reads them back from
                // HomePhones, BusinessPhones, MobilePhones, BusinessPagers, PersonalFaxNumbers and
                // CompanyFaxNumbers in the same order, showing the first entry of each.
                contact.SetPhoneNumber(PhoneNumberType.Home, homePhone);
                contact.SetPhoneNumber(PhoneNumberType.Business, workPhone);
                contact.SetPhoneNumber(PhoneNumberType.Mobile, mobilePhone);
                contact.SetPhoneNumber(PhoneNumberType.Pager, pager);
                contact.SetPhoneNumber(PhoneNumberType.HomeFax, homeFax);
                contact.SetPhoneNumber(PhoneNumberType.BusinessFax, workFax);

                // addtional info
                string additionalInfo = "";
                // Turns each backslash-l-b marker in the posted notes into a CRLF line break
                // before line endings are normalised.
                additionalInfo = additonalInfo.Replace("\\lb", "\r\n");
                additionalInfo = additionalInfo.Replace("\\\\lb", "\r\n");
                // Normalises every line ending to CRLF. CRLF first collapses to LF, then every LF
                // becomes CRLF, so "a\nb\r\nc" ends as "a\r\nb\r\nc" and no line gains a doubled
                // CR.
                additionalInfo = additionalInfo.Replace("\r\n", "\n")
                         .Replace("\n", "\r\n");
                contact.AdditionalInfo = additionalInfo;

                // Categories are added only for non-shared contacts; when IsShared is true the
                // posted categories are ignored. This matches the disabled category picker that
                // SetupContact renders for such contacts. Entries are appended after whatever
                // categories the new ContactData already holds.
                if (categories.HasValue() && !contactParams.IsShared)
                {
                    contact.categories = contact.categories.Concat(categories.SplitAndTrim(',')).ToArray();
                }

                // The parameters carry a Guid only when SetupContact took its edit path, so a
                // saved edit keeps the existing contact's Guid. A new contact keeps the Guid that
                // ContactData already has, lower-cased.
                if (contactParams.Guid.HasValue())
                {
                    // if there is a guid we are trying to save an existing contact
                    contact.Guid = contactParams.Guid;
                }
                else
                {
                    // we are trying to save a new contact to the lower case
                    contact.Guid = contact.Guid.ToLower();
                }

                // ResourceOwner is an address of the form name@domain. Only the text before the
                // first "@" is used, and that same username drives both the access check and the
                // address-book lookup.
                var signedInUserUsername = contactParams.ResourceOwner.Split('@')[0];
                // The check runs with its third argument set to true, whereas SetupContact's edit
                // path passes false. A refusal throws, and the client receives the same generic
                // failure result as for any other error, not a distinct permission message.
                if (!CanAccessShare(signedInUserUsername, SharingItem.AddressBook, true))
                {
                    throw new UnauthorizedAccessException();
                }
                // The owner's address book is loaded only after the access check has passed.
                var addressBook = WebHelper.Current.GetUserAddressBook(signedInUserUsername);

                // The contact is added to the loaded book first and Save is called afterwards, so
                // the saved book includes it.
                addressBook.AddContact(contact);
                addressBook.Save();

                // Success is reported only after Save has returned without throwing.
                result.Result = true;
                return result;
            }
            catch
            {
                // Every failure above, including a refused access check, a bad date and malformed
                // JSON, returns Result false with the comma-joined error message.
                result.Result = false;
                result.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                return result;
            }
        }

        /// <summary>
        /// Renders the contact form. It first sets the header label, then takes one of two paths:
        /// it loads the contact named by Guid and renders its values (edit), or it renders empty
        /// inputs (new). Both paths store a serialised ContactInfo in ContactParameters and a
        /// navigation value in NavHistory, and both emit the same element ids that the form's
        /// client code reads. Any exception appends a "no items" entry after whatever HTML was
        /// already built.
        /// </summary>
        private void SetupContact()
        {
            // All form markup goes into this one builder, which is written to the literal only at
            // the end.
            StringBuilder sb = new StringBuilder();
            try
            {
                JavaScriptSerializer jr = new JavaScriptSerializer();
                ContactInfo contactInfo = new ContactInfo();
                // ownContact stays true unless OwnerID points at another user's book. It decides
                // whether the category picker is rendered with the ui-disabled class.
                bool ownContact = true;

                // The title starts as the Edit or New string, followed by a space and the Contact
                // string, depending on whether a guid was given.
                var headerTitle = new StringBuilder(String.Format("{0} {1}", Guid.HasValue() ? GlobalStrings.Edit : GlobalStrings.New, GlobalStrings.Contact));
                
                // The finally sets the label even when the share lookup throws. That exception
                // still travels on to the outer catch.
                try
                {
                    if (!OwnerID.HasValue())
                    {
                        // Without an owner, the suffix is " - " plus the MyContacts string.
                        headerTitle.Append(" - " + GlobalStrings.MyContacts);
                    }
                    else
                    {
                        // Looks for an address-book share connector of the current user whose
                        // owner username equals OwnerID. When none matches, the title gets no
                        // suffix.
                        var ownerContacts = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.AddressBook).FirstOrDefault(p => p.OwnerUsername == OwnerID);
                        if (null != ownerContacts)
                        {
                            // FriendlyName is HTML-encoded because the label's text is emitted
                            // into the page as HTML.
                            headerTitle.Append(" - " + HttpUtility.HtmlEncode(ownerContacts.FriendlyName));
                        }
                    }
                }
                finally
                {
                    this.lblHeaderTitle.Text = headerTitle.ToString();
                }
                
                // Edit path: a guid was given, so the stored contact is loaded and its values are
                // written into the inputs.
                if (Guid.HasValue())
                {
                    string emailAddress = "";
                    // With an owner, the contact lives in another user's book. Read access is
                    // checked with a third argument of false, and the owner's address is formed
                    // from OwnerID, "@" and the current user's domain.
                    if (OwnerID.HasValue())
                    {
                        ownContact = false;
                        if (!CanAccessShare(OwnerID, SharingItem.AddressBook, false))
                        {
                            throw new UnauthorizedAccessException();
                        }
                        emailAddress = OwnerID + "@" + Global.CurrentUser.Domain;
                        // NavHistory becomes the owner and the guid joined by a comma on this
                        // path, and the bare guid for the user's own contact.
                        NavHistory.Value = OwnerID + "," + Guid;
                        // IsShared travels to SaveContact in the JSON, where it makes the save
                        // skip posted categories.
                        contactInfo.IsShared = true;
                    }
                    else
                    {
                        // Own contact: the current user's full address is used as the resource
                        // owner.
                        emailAddress = Global.CurrentUser.EmailAddress;
                        NavHistory.Value = Guid;
                    }
                    // This JSON is what SaveContact later deserialises. Carrying Guid and
                    // ResourceOwner here lets a save target the same contact in the same book.
                    contactInfo.Guid = Guid;
                    contactInfo.ResourceOwner = emailAddress;

                    string contactInfoJson = jr.Serialize(contactInfo);
                    ContactParameters.Value = contactInfoJson;

                    // The book is chosen by the username part of emailAddress, the same split
                    // SaveContact applies to ResourceOwner.
                    var addressBook = WebHelper.Current.GetUserAddressBook(emailAddress.Split('@')[0]);
                    // Any exception from this lookup onward is caught by the outer catch, which
                    // appends the fallback entry after the HTML written so far.
                    var contact = addressBook.GetContact(Guid);

                    //
                    // personalInfo
                    //
                    sb.AppendFormat("<div id=\"personalInfo\" data-collapsed=\"false\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                          "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                    // The first collapsible section is rendered expanded (data-collapsed false);
                    // the other three render collapsed.
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.PersonalInfo);
                    sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");

                    // DisplayName
                    sb.AppendFormat("<li>");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.DisplayName);
                    // Every contact value on this path is HTML-encoded before it goes into a value
                    // attribute, an option or the textarea, so quotes and angle brackets in
                    // contact data stay text.
                    sb.AppendFormat("<input id=\"contactDisplayName\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.DisplayAs));
                    // This empty tooltip placeholder is emitted only after the display-name field,
                    // on both paths.
                    sb.AppendFormat("<div name=\"displayNameTooltip\" class=\"tooltip\"></div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    //Title
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.ContactTitle);
                    sb.AppendFormat("<input id=\"contactTitle\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.Title));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // First name
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.FirstName);
                    sb.AppendFormat("<input id=\"contactFirstName\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.FirstName));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Middle name
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.MiddleName);
                    sb.AppendFormat("<input id=\"contactMName\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.MiddleName));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    // Last name

                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.LastName);
                    sb.AppendFormat("<input id=\"contactLName\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.LastName));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Suffix
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Suffix);
                    sb.AppendFormat("<input id=\"contactSuffix\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.Suffix));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Email address
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.EmailAddress);
                    // Only the first address is shown; an empty list renders an empty value.
                    sb.AppendFormat("<input id=\"contactEmail\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.EmailAddressList.FirstOrDefault() ?? string.Empty));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // IM
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.InstantMessenger);
                    sb.AppendFormat("<input id=\"contactIM\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.IM));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Web Page
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomePage);
                    sb.AppendFormat("<input id=\"contactWebPage\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.WebPage));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Build Date picker
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Birthday);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    // The options JSON is wrapped in single quotes because the format string
                    // places it after data-options= with no quotes of its own, and the JSON itself
                    // contains double quotes.
                    string dateoptions = "'{ \"mode\": \"datebox\", \"centerWindow\": true, \"dateFormat\": \"mm/dd/YYYY\" }'";
                    // BirthDate is shown exactly as stored, which for contacts saved here is the
                    // M/d/yyyy text that SaveContact writes.
                    sb.AppendFormat("<input id=\"contactDateOfBirth\" data-shadow=\"false\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} value=\"{1}\"/>", dateoptions, HttpUtility.HtmlEncode(contact.BirthDate));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // [end] upper section
                    sb.AppendFormat("</li>");
                    // Closes the personal-info list and its collapsible wrapper; each section
                    // follows the same div, h3, ul, li shape.
                    sb.AppendFormat("</ul>");
                    sb.AppendFormat("</div>");

                    //
                    // Contact Info
                    //
                    sb.AppendFormat("<div id=\"conInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                          "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.ContactInfo);

                    sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");

                    // Home Phone
                    sb.AppendFormat("<li>");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomePhone);
                    // Each phone and fax input shows the first number of its list, or nothing.
                    // These lists pair with the PhoneNumberType calls in SaveContact.
                    sb.AppendFormat("<input id=\"contactHomePhone\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.HomePhones.FirstOrDefault() ?? string.Empty));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Work Phone
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.WorkPhone);
                    sb.AppendFormat("<input id=\"contactWorkPhone\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.BusinessPhones.FirstOrDefault() ?? string.Empty));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Mobile Phone
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.MobilePhone);
                    sb.AppendFormat("<input id=\"contactMobilePhone\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.MobilePhones.FirstOrDefault() ?? string.Empty));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Pager
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Pager);
                    // The pager field reads BusinessPagers, matching PhoneNumberType.Pager on
                    // save.
                    sb.AppendFormat("<input id=\"contactPager\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.BusinessPagers.FirstOrDefault() ?? string.Empty));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home Fax
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeFax);
                    sb.AppendFormat("<input id=\"contactHomeFax\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.PersonalFaxNumbers.FirstOrDefault() ?? string.Empty));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Work Fax
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.WorkFax);
                    sb.AppendFormat("<input id=\"contactWorkFax\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.CompanyFaxNumbers.FirstOrDefault() ?? string.Empty));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home Address
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeAddress);
                    // Home address fields map one to one onto the HomeStreet, HomeCity, HomeState,
                    // HomeZip and HomeCountry properties that SaveContact sets.
                    sb.AppendFormat("<input id=\"contactHomeAddress\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.HomeStreet));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home City
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeCity);
                    sb.AppendFormat("<input id=\"contactHomeCity\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.HomeCity));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home State
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeState);
                    sb.AppendFormat("<input id=\"contactHomeState\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.HomeState));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home Zip
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeZip);
                    sb.AppendFormat("<input id=\"contactHomeZip\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.HomeZip));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home Country
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeCountry);
                    sb.AppendFormat("<input id=\"contactHomeCountry\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.HomeCountry));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    sb.AppendFormat("</li>");
                    sb.AppendFormat("</ul>");
                    sb.AppendFormat("</div>");

                    //
                    // Work Info
                    //
                    sb.AppendFormat("<div id=\"workInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                          "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.WorkInfo);

                    sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");

                    sb.AppendFormat("<li>");
                    // Company
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Company);
                    // Work fields map onto Company, JobTitle, CompanyDepartment and the
                    // Bus-prefixed address properties, the same ones SaveContact fills.
                    sb.AppendFormat("<input id=\"contactCompany\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.Company));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Job Title
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.JobTitle);
                    sb.AppendFormat("<input id=\"contactJobTitle\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.JobTitle));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Department
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Department);
                    sb.AppendFormat("<input id=\"contactDepartment\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.CompanyDepartment));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Business Address
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessAddress);
                    sb.AppendFormat("<input id=\"contactBusinessAddress\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.BusStreet));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Business City
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessCity);
                    sb.AppendFormat("<input id=\"contactBusinessCity\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.BusCity));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    
                    // Business State
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessState);
                    sb.AppendFormat("<input id=\"contactBusinessState\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.BusState));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Business Zip
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessZip);
                    sb.AppendFormat("<input id=\"contactBusinessZip\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.BusZip));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Business Country
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessCountry);
                    sb.AppendFormat("<input id=\"contactBusinessCountry\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\"/>", HttpUtility.HtmlEncode(contact.BusCountry));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // contactWorkInfo
                    sb.AppendFormat("</li>");
                    sb.AppendFormat("</ul>");
                    sb.AppendFormat("</div>");

                    //
                    // Additional Info
                    //
                    sb.AppendFormat("<div id=\"addedInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                          "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.AdditionalInfo);

                    sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");

                    // Categories
                    sb.AppendFormat("<li>");
                    // Category options combine the current user's own category list with the
                    // contact's categories. The user's list is used even when the contact belongs
                    // to another user's share.
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // add the current user's categories
                    var myCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                    // Shared contacts get the ui-disabled class on the picker, consistent with
                    // SaveContact ignoring categories when IsShared is set.
                    if (ownContact)
                    {
                        sb.AppendFormat("<div id=\"contactCategoryContent\">");
                    }
                    else
                    {
                        sb.AppendFormat("<div id=\"contactCategoryContent\" class=\"ui-disabled\">");
                    }
                    sb.AppendFormat("<select id=\"categorySelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    // The first option is a placeholder whose value is None.
                    sb.AppendFormat("<option data-placeholder=\"true\" value=\"None\">{0}</option>", GlobalStrings.NoneCategories);

                    // mark any contacts categories selected
                    var contactCategories = contact.categories.ToArray();
                    // The membership test uses trimmed category names and ignores case.
                    var formattedContactCategories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var category in contactCategories)
                    {
                        formattedContactCategories.Add(category.Trim());
                    }

                    // add any contact categories that the owner doesnt have
                    var combinedCategories = new List<string>();
                    // The user's categories come first and the contact's follow, so a category the
                    // user no longer has still appears and can be selected. For example, user
                    // ["Work","Family"] and contact ["work"] give the options Work, Family and
                    // work, with Work and work selected.
                    combinedCategories.AddRange(myCategories);
                    combinedCategories.AddRange(contactCategories);

                    foreach (var category in combinedCategories)
                    {
                        // An option is selected when its text, ignoring case, equals one of the
                        // contact's trimmed categories.
                        if (formattedContactCategories.Contains(category))
                        {
                            // The encoded name serves as both the option's value and its visible
                            // text.
                            sb.AppendFormat("<option selected=\"selected\" value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(category));
                        }
                        else
                        {
                            sb.AppendFormat("<option value=\"{0}\">{0}</option>", HttpUtility.HtmlEncode(category));
                        }
                    }

                    sb.AppendFormat("</select>");
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // addition Info
                    sb.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Description);
                    sb.AppendFormat("</div>");

                    // Notes are HTML-encoded inside the textarea, and the CRLF breaks that
                    // SaveContact stores appear there as line breaks.
                    sb.AppendFormat("<textarea id=\"contactAdditionalInfo\" class=\"compose-input-adjust-textarea\">{0}</textarea>", HttpUtility.HtmlEncode(contact.AdditionalInfo));
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // additionalInfo
                    sb.AppendFormat("</li>");

                    sb.AppendFormat("</ul>");
                    sb.AppendFormat("</div>");
                }
                else
                {
                    // New path: by default the contact will be saved to the current user's own
                    // book.
                    contactInfo.ResourceOwner = Global.CurrentUser.EmailAddress;
                    // A new contact is aimed at another user's book only when both the shared flag
                    // and an owner are given. ResourceOwner then becomes OwnerID at the current
                    // user's domain, and IsShared is set. SaveContact checks CanAccessShare for
                    // this owner before writing.
                    if (Shared && OwnerID.HasValue())
                    {
                        ownContact = false;
                        // NavHistory holds "SharedContacts," plus the owner here, and "MyContacts"
                        // otherwise.
                        NavHistory.Value = "SharedContacts," + OwnerID;
                        contactInfo.ResourceOwner = OwnerID + "@" + Global.CurrentUser.Domain;
                        contactInfo.IsShared = true;
                    }
                    else
                    {
                        NavHistory.Value = "MyContacts";
                    }

                    // Unlike the edit path, no Guid is placed in this JSON, so SaveContact keeps
                    // the fresh ContactData's own Guid, lower-cased.
                    string contactInfoJson = jr.Serialize(contactInfo);
                    ContactParameters.Value = contactInfoJson;

                    //
                    // personalInfo
                    //
                    sb.AppendFormat("<div id=\"personalInfo\" data-collapsed=\"false\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                          "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.PersonalInfo);

                    sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");

                    // DisplayName
                    sb.AppendFormat("<li>");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.DisplayName);
                    // Same ids as the edit path but with no value attributes, so the inputs start
                    // empty.
                    sb.AppendFormat("<input id=\"contactDisplayName\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div name=\"displayNameTooltip\" class=\"tooltip\"></div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.ContactTitle);
                    sb.AppendFormat("<input id=\"contactTitle\" type=\"text\" placeholder=\"\" ata-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // First name
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.FirstName);
                    sb.AppendFormat("<input id=\"contactFirstName\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Middle name
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.MiddleName);
                    sb.AppendFormat("<input id=\"contactMName\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    // Last name

                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.LastName);
                    sb.AppendFormat("<input id=\"contactLName\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Suffix
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Suffix);
                    sb.AppendFormat("<input id=\"contactSuffix\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Email address
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.EmailAddress);
                    sb.AppendFormat("<input id=\"contactEmail\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // IM
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.InstantMessenger);
                    sb.AppendFormat("<input id=\"contactIM\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Web Page
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomePage);
                    sb.AppendFormat("<input id=\"contactWebPage\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Build Date picker
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a inline-lbl-input-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Birthday);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b inline-input-adjust\">");
                    string dateoptions = "'{ \"mode\": \"datebox\", \"centerWindow\": true, \"dateFormat\": \"mm/dd/YYYY\" }'";
                    // Same datebox options as the edit path, with no value.
                    sb.AppendFormat("<input id=\"contactDateOfBirth\" data-shadow=\"false\" type=\"date\" data-position=\"inline\" data-role=\"datebox\" data-options={0} />", dateoptions);
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // [end] upper section
                    sb.AppendFormat("</li>");
                    sb.AppendFormat("</ul>");
                    sb.AppendFormat("</div>");

                    //
                    // Contact Info
                    //
                    sb.AppendFormat("<div id=\"conInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                          "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.ContactInfo);

                    sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");

                    // Home Phone
                    sb.AppendFormat("<li>");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomePhone);
                    sb.AppendFormat("<input id=\"contactHomePhone\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Work Phone
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.WorkPhone);
                    sb.AppendFormat("<input id=\"contactWorkPhone\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Mobile Phone
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.MobilePhone);
                    sb.AppendFormat("<input id=\"contactMobilePhone\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Pager
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Pager);
                    sb.AppendFormat("<input id=\"contactPager\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home Fax
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeFax);
                    sb.AppendFormat("<input id=\"contactHomeFax\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Work Fax
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.WorkFax);
                    sb.AppendFormat("<input id=\"contactWorkFax\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home Address
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeAddress);
                    sb.AppendFormat("<input id=\"contactHomeAddress\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home City
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeCity);
                    sb.AppendFormat("<input id=\"contactHomeCity\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home State
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeState);
                    sb.AppendFormat("<input id=\"contactHomeState\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home Zip
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeZip);
                    sb.AppendFormat("<input id=\"contactHomeZip\" type=\"text\" placeholder=\"\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Home Country
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.HomeCountry);
                    sb.AppendFormat("<input id=\"contactHomeCountry\" type=\"text\"placeholder=\"\"  data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    sb.AppendFormat("</li>");
                    sb.AppendFormat("</ul>");
                    sb.AppendFormat("</div>");

                    //
                    // Work Info
                    //
                    sb.AppendFormat("<div id=\"workInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                          "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.WorkInfo);

                    sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");

                    sb.AppendFormat("<li>");
                    // Company
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Company);
                    sb.AppendFormat("<input id=\"contactCompany\" type=\"text\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Job Title
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.JobTitle);
                    sb.AppendFormat("<input id=\"contactJobTitle\" type=\"text\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Department
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Department);
                    sb.AppendFormat("<input id=\"contactDepartment\" type=\"text\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Business Address
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessAddress);
                    sb.AppendFormat("<input id=\"contactBusinessAddress\" type=\"text\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Business City
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessCity);
                    sb.AppendFormat("<input id=\"contactBusinessCity\" type=\"text\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Business State
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessState);
                    sb.AppendFormat("<input id=\"contactBusinessState\" type=\"text\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Business Zip
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessZip);
                    sb.AppendFormat("<input id=\"contactBusinessZip\" type=\"text\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // Business Country
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BusinessCountry);
                    sb.AppendFormat("<input id=\"contactBusinessCountry\" type=\"text\" data-position=\"inline\"/>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // contactWorkInfo
                    sb.AppendFormat("</li>");
                    sb.AppendFormat("</ul>");
                    sb.AppendFormat("</div>");

                    //
                    // Additional Info
                    //
                    sb.AppendFormat("<div id=\"addedInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                          "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.AdditionalInfo);

                    sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");

                    // Categories
                    sb.AppendFormat("<li>");
                    // Only the current user's categories are offered for a new contact, and none
                    // is selected.
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // get user's categories
                    string[] categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                    // The picker is disabled for a new contact in another user's book, as on the
                    // edit path.
                    if (ownContact)
                    {
                        sb.AppendFormat("<div id=\"contactCategoryContent\" data-inline=\"false\" class=\"content-select-adjust\">");
                    }
                    else
                    {
                        sb.AppendFormat("<div id=\"contactCategoryContent\" data-inline=\"false\" class=\"content-select-adjust ui-disabled\">"); 
                    }

                    sb.AppendFormat("<select id=\"categorySelect\" multiple=\"multiple\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");
                    sb.AppendFormat("<option data-placeholder=\"true\" value=\"None\">{0}</option>", GlobalStrings.NoneCategories);

                    // An empty category array leaves only the None placeholder.
                    if (categories.Length != 0)
                    {
                        foreach (var category in categories)
                        {
                            sb.AppendFormat("<option value=\"{0}\">{0}</option>", category);
                        }
                    }

                    sb.AppendFormat("</select>");
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // addition Info
                    sb.AppendFormat("<div class=\"compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Description);
                    sb.AppendFormat("</div>");
                    // The notes area starts empty. SaveContact converts its line breaks when the
                    // form is saved.
                    sb.AppendFormat("<textarea id=\"contactAdditionalInfo\" class=\"compose-input-adjust-textarea\"></textarea>");
                    sb.AppendFormat("<div class=\"ui-li-item-spacing-extra\"></div>");

                    // additionalInfo
                    sb.AppendFormat("</li>");

                    sb.AppendFormat("</ul>");
                    sb.AppendFormat("</div>");
                }
            }
            catch
            {
                // Fallback shown when anything above throws, including a refused share access or a
                // failed contact lookup. It is appended after any partial form already in sb.
                sb.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                sb.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                sb.AppendFormat("</li>");
                sb.AppendFormat("</ul>");
            }
            // This runs after both the success and the failure paths, so the literal is always set
            // from sb.
            ltrlContact.Text = sb.ToString();
        }


    }
} // namespace RenbeRix.Mobile
