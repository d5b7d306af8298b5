/*
 * Shows one contact on a mobile page and offers static web methods that email or delete it. During
 * load, SetupContact reads the ownerId, galuserId and guid query values and picks one of three
 * sources: a shared address book, the global address list, or the current user's own contacts. It
 * then fills the header label, the NavHistory field and the literal with listview and collapsible
 * markup. It also stores a JSON-serialized ContactInfo in the ContactParameters hidden field,
 * which is the same shape EmailContact and DeleteContact deserialize. Both web methods move the
 * owner onto the current user's domain and check share access before acting.
 */
namespace RenbeRix.Mobile
{
    using RenbeRix.Mobile.HelperClasses;
    using HtmlConverter = EvbeDex.ZallaLio.MailStore.HtmlConverter;
using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Script.Serialization;
    using System.Text;
    using RenbeRix.HelperClasses.Contacts;
    using RenbeRix.HelperClasses;
    using System.Web.Services;
    using System.Web.UI.WebControls;
    using ZallaLio.RemoteInterface.DataClasses;
    using ZallaLio.RemoteInterface.Sharing;
    using RenbeRix.HelperClasses.Misc;
    using RenbeRix.HelperClasses.Users;
    using EvbeDex.Web;

    public partial class ViewContact : Mobile.HelperClasses.MobilePage
    {
        /// <summary>
        /// Backing fields for the query-string properties below. Null means "not read yet"; after
        /// the first read each holds the value or an empty string.
        /// </summary>
        private string _galuserId;
        private string _guid;
        private string _ownerId;
        private string _userId;

        /// <summary>
        /// Reads the guid query value once per page instance and caches it. A missing value becomes
        /// an empty string, so the null check never triggers a second read.
        /// </summary>
        public string Guid
        {
            get
            {
                if (_guid == null) _guid = Request.QueryString["guid"] ?? "";
                return _guid;
            }
        }

        /// <summary>
        /// Same lazy, cached read for the userId query value. It gives an empty string when the
        /// parameter is absent.
        /// </summary>
        public string UserID
        {
            get
            {
                if (_userId == null) _userId = Request.QueryString["userId"] ?? "";
                return _userId;
            }
        }

        /// <summary>
        /// Same lazy, cached read for galuserId. When it is non-empty and ownerId is empty,
        /// SetupContact takes the global address list branch.
        /// </summary>
        public string GalUserID
        {
            get
            {
                if (_galuserId == null) _galuserId = Request.QueryString["galuserId"] ?? "";
                return _galuserId;
            }
        }

        /// <summary>
        /// Same lazy, cached read for ownerId. When it is non-empty, SetupContact treats the
        /// contact as coming from that user's shared address book, and this branch takes priority
        /// over galuserId.
        /// </summary>
        public string OwnerID
        {
            get
            {
                if (_ownerId == null) _ownerId = Request.QueryString["ownerId"] ?? "";
                return _ownerId;
            }
        }

        #region Web Event Override

        /// <summary>
        /// Attaches Page_Load during the init phase so the contact markup is built when the page's
        /// load phase runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            SetupContact();
        }

        #endregion Web Event Override

        #region [ Page Methods ]

        /// <summary>
        /// Page method that forwards to the three-argument ValidatePermissions overload with the
        /// sharing item fixed to the address book.
        /// </summary>
        [WebMethod]
        public static GenericResult ValidatePermissions(string contactParameters, string action)
        {
            return ValidatePermissions(contactParameters, action, SharingItem.AddressBook);
        }

        /// <summary>
        /// Builds the compose link for emailing the contact.
        /// </summary>
        /// <param name="contactParameters">The serialized contact parameters.</param>
        /// <returns></returns>
        [WebMethod]
        public static GenericResult EmailContact(string contactParameters)
        {
            // The result starts with Result unset. Each path below sets Result, plus either
            // ResultContent or Message.
            GenericResult result = new GenericResult();

            try
            {
                var oSerializer = new JavaScriptSerializer();
                var ContactInfo = (ContactInfo)oSerializer.Deserialize(contactParameters, typeof(ContactInfo));
                ContactInfo.ResourceOwner = ContactInfo.ResourceOwner.Split('@')[0] + "@" + Global.CurrentUser.Domain;
                // The share check is skipped when GalUserID is set. Otherwise the owner's local
                // part must pass CanAccessShare with the last argument false. DeleteContact passes
                // true at this point.
                if (!ContactInfo.GalUserID.HasValue() && !CanAccessShare(ContactInfo.ResourceOwner.Split('@')[0], SharingItem.AddressBook, false))
                    throw new UnauthorizedAccessException();

                bool success = true;
                string formattedUrl = "";
                // The branch order matters. A GAL user id wins over IsShared, and a plain personal
                // contact is the fallback. Each branch takes only the first address in the
                // contact's list.
                if (ContactInfo.GalUserID.HasValue())
                {
                    var email = UserCache.GetUsersMailSettings(Global.CurrentUser, ContactInfo.GalUserID).UserContactInfo.EmailAddressList.FirstOrDefault();
                    if (string.IsNullOrEmpty(email))
                    {
                        success = false;
                    }
                    formattedUrl = String.Format("{0}Mobile/Compose.aspx?user={1}&domain={2}&ownerId={3}", WebPath.VirtualAppPath, email.Split('@')[0], email.Split('@')[1], "global");
                }
                else if (ContactInfo.IsShared)
                {
                    // Shared contacts are looked up by owner and guid. The owner's local part
                    // becomes the ownerId in the compose link.
                    var email = RemoteWrapper.GetContact(Global.CurrentUser, ContactInfo.ResourceOwner, ContactInfo.Guid).EmailAddressList.FirstOrDefault();
                    if (string.IsNullOrEmpty(email))
                    {
                        success = false;
                    }
                    formattedUrl = String.Format("{0}Mobile/Compose.aspx?user={1}&domain={2}&ownerId={3}", WebPath.VirtualAppPath, email.Split('@')[0], email.Split('@')[1], ContactInfo.ResourceOwner.Split('@')[0]);
                }
                else
                {
                    // Personal contacts use the same lookup, but the link carries no ownerId.
                    var email = RemoteWrapper.GetContact(Global.CurrentUser, ContactInfo.ResourceOwner, ContactInfo.Guid).EmailAddressList.FirstOrDefault();
                    if (string.IsNullOrEmpty(email))
                    {
                        success = false;
                    }
                    formattedUrl = String.Format("{0}Mobile/Compose.aspx?user={1}&domain={2}", WebPath.VirtualAppPath, email.Split('@')[0], email.Split('@')[1]);
                }

                // A missing or empty address leads to the no-email message. That happens either
                // through success being false or through an exception raised while building the
                // link, which the catch below handles.
                if (success)
                {
                    result.ResultContent = formattedUrl;
                    result.Result = true;
                }
                else
                {
                    result.Result = false;
                    result.Message = string.Format("{0},{1}.", GlobalStrings.Error, GlobalStrings.NoEmailAddress);
                }
                return result;
            }
            catch
            {
                // Any failure, including a denied access check or bad JSON, is reported with the
                // same no-email message rather than a distinct error.
                result.Result = false;
                result.Message = string.Format("{0},{1}.", GlobalStrings.Error, GlobalStrings.NoEmailAddress);
                return result;
            }
        }

        /// <summary>
        /// Deletes the contact.
        /// </summary>
        /// <param name="contactParameters">The serialized contact parameters.</param>
        /// <returns></returns>
        [WebMethod]
        public static GenericResult DeleteContact(string contactParameters)
        {
            GenericResult result = new GenericResult();

            try
            {
                var oSerializer = new JavaScriptSerializer();
                var ContactInfo = (ContactInfo)oSerializer.Deserialize(contactParameters, typeof(ContactInfo));

                // Only Guid and ResourceOwner from the posted data are used here. IsShared and
                // GalUserID are ignored.
                var guid = ContactInfo.Guid;
                // As in EmailContact, the owner is rebased onto the current user's domain before
                // any access check or lookup.
                var resourceOwner = ContactInfo.ResourceOwner.Split('@')[0] + "@" + Global.CurrentUser.Domain;
                // Unlike EmailContact, there is no GAL bypass here. Every delete must pass
                // CanAccessShare, and this method passes true as the last argument.
                if (!CanAccessShare(resourceOwner.Split('@')[0], SharingItem.AddressBook, true))
                    throw new UnauthorizedAccessException();

                // The remote side is told about the deletion first. Only afterwards is the contact
                // removed from the owner's address book and the book saved.
                RemoteWrapper.OnDeletedContacts(Global.CurrentUser, resourceOwner, new List<string>() { guid });

                // The address book is resolved by the owner's local part, the same key used for
                // the access check.
                AddressBook ab = WebHelper.Current.GetUserAddressBook(resourceOwner.Split('@')[0]);
                ab.DeleteContact(guid);
                // The removal is persisted only by Save. If an exception is thrown before this
                // point, the catch returns a failure result.
                ab.Save();
                result.Result = true;

                return result;
            }
            catch
            {
                // Any exception, including an access denial, becomes a generic failed-operation
                // message.
                result.Result = false;
                result.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                return result;
            }
        }

        #endregion [ Page Methods ]

        #region [ Methods ]

        /// <summary>
        /// Builds the entire contact view into one StringBuilder and assigns it to the literal once
        /// at the end. If an exception occurs, a "no items" entry is appended instead of the
        /// remaining markup.
        /// </summary>
        private void SetupContact()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                StringBuilder headerTitle = new StringBuilder(GlobalStrings.Contact);
                // The try/finally makes sure the header label is set even if the share-connector
                // lookup throws. It then shows at least the base "Contact" title.
                try
                {
                    if (OwnerID.HasValue())
                    {
                        // The share's friendly name is found by matching the owner username
                        // against the user's address-book share connectors. If nothing matches,
                        // the title stays without a suffix.
                        var shareConnector = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.AddressBook).FirstOrDefault(p => p.OwnerUsername == OwnerID);
                        if (shareConnector != null)
                        {
                            // The friendly name is HTML-encoded before it goes into the label,
                            // because the label text is rendered as-is.
                            headerTitle.Append(" - " + System.Web.HttpUtility.HtmlEncode(shareConnector.FriendlyName));
                        }
                    }
                    else if (GalUserID.HasValue())
                    {
                        headerTitle.Append(" - " + GlobalStrings.GlobalAddressList);
                    }
                    else
                    {
                        headerTitle.Append(" - " + GlobalStrings.MyContacts);
                    }
                }
                finally
                {
                    lblHeaderTitle.Text = headerTitle.ToString();
                }
                // Opens the summary list. Both the normal path and the catch block append its
                // closing tag.
                sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\">");
                string userGuid = "";

                string ownerID = "";

                string galUserID = "";

                string resourceOwner = "";

                bool isShared = false;

                // The guid is lowercased for the first lookup. The shared and personal branches
                // retry with uppercase if that lookup finds nothing.
                if (Guid.HasValue()) userGuid = Guid.ToLowerInvariant();
                // galUserID and resourceOwner both get the GAL id plus the current domain. For
                // example, "amy" becomes "amy@d".
                if (GalUserID.HasValue()) galUserID = resourceOwner = GalUserID + "@" + Global.CurrentUser.Domain;

                ContactData contact = null;

                ContactInfo contactInfo = new ContactInfo();

                var oSerializer = new JavaScriptSerializer();

                if (OwnerID.HasValue())
                {
                    // Viewing a shared contact needs read access to the owner's address book,
                    // checked with the last argument false. A denial falls into the outer catch
                    // and shows the "no items" entry.
                    if (!CanAccessShare(OwnerID, SharingItem.AddressBook, false))
                        throw new UnauthorizedAccessException();
                    // NavHistory records which list the page came from. In the shared case the
                    // owner id follows a comma, as in "SharedContacts,jo".
                    NavHistory.Value = "SharedContacts," + OwnerID;
                    isShared = true;
                    ownerID = OwnerID + "@" + Global.CurrentUser.Domain;
                    contact = RemoteWrapper.GetContact(Global.CurrentUser, ownerID, userGuid);
                    if (contact == null)
                    {
                        // Retry with an uppercase guid. For example, "ab12" is tried as "AB12". A
                        // mixed-case original is never tried as written.
                        contact = RemoteWrapper.GetContact(Global.CurrentUser, ownerID, userGuid.ToUpperInvariant());
                    }
                }
                else if (GalUserID.HasValue())
                {
                    NavHistory.Value = "GalContacts";
                    // "gal" becomes the ResourceOwner. EmailContact later turns it into
                    // "gal@domain", and in that case the GAL id makes it skip the share check.
                    ownerID = "gal";
                    // GAL contacts come from the user's mail settings, not from an address book,
                    // so the guid plays no part here.
                    contact = UserCache.GetUsersMailSettings(Global.CurrentUser, galUserID).UserContactInfo;
                }
                else
                {
                    NavHistory.Value = "MyContacts";
                    ownerID = Global.CurrentUser.EmailAddress;
                    contact = RemoteWrapper.GetContact(Global.CurrentUser, ownerID, userGuid);
                    if (contact == null)
                    {
                        contact = RemoteWrapper.GetContact(Global.CurrentUser, ownerID, userGuid.ToUpperInvariant());
                    }
                }

                // These values are assembled for the client. In the GAL case both UserID and
                // GalUserID carry the same "id@domain" value. In the other cases both are empty.
                contactInfo.Guid = userGuid;
                contactInfo.UserID = galUserID;
                contactInfo.GalUserID = resourceOwner;
                contactInfo.ResourceOwner = ownerID;
                contactInfo.IsShared = isShared;
                // This JSON in ContactParameters has the shape the EmailContact and DeleteContact
                // web methods deserialize.
                var contactInfoStr = oSerializer.Serialize(contactInfo);

                ContactParameters.Value = contactInfoStr;

                string email = "";
                // An empty list shows the italic "Email address" placeholder. A list containing
                // only blank entries produces no line at all.
                if (contact.EmailAddressList.Count > 0)
                {
                    var emailBuilder = new StringBuilder();
                    foreach (var emailContact in contact.EmailAddressList)
                    {
                        if (emailContact.HasValue())
                        {
                            emailBuilder.Append(string.Format("<p class=\"clear ui-li-left-align\">{0}</p>", System.Web.HttpUtility.HtmlEncode(emailContact)));
                        }
                    }
                    email = emailBuilder.ToString();
                }
                else
                {
                    email = string.Format("<p class=\"clear ui-li-left-align\">{0}</p>", string.Format("<i>{0}</i>", GlobalStrings.EmailAddress));
                }

                // An empty company shows the italic field label as a placeholder. Otherwise the
                // encoded company name is shown.
                string company = string.Format("<p class=\"clear ui-li-left-align\">{0}</p>", String.IsNullOrEmpty(contact.Company) ? string.Format("<i>{0}</i>", GlobalStrings.Company) : System.Web.HttpUtility.HtmlEncode(contact.Company));

                string workPhone = "";
                // Work phones follow the same rule as emails. An empty list gets an italic
                // placeholder, and blank entries are skipped.
                if (contact.BusinessPhones.Count > 0)
                {
                    var workPhoneBuilder = new StringBuilder();
                    foreach (var phone in contact.BusinessPhones)
                    {
                        if (phone.HasValue())
                        {
                            workPhoneBuilder.Append(string.Format("<p class=\"clear ui-li-left-align\">{0}</p>", System.Web.HttpUtility.HtmlEncode(phone)));
                        }
                    }
                    workPhone = workPhoneBuilder.ToString();
                }
                else
                {
                    workPhone = string.Format("<p class=\"clear ui-li-left-align\">{0}</p>", string.Format("<i>{0}</i>", GlobalStrings.WorkPhone));
                }
                
                string mobilePhone = "";
                // Mobile phones follow the same placeholder-and-skip rule as work phones.
                if (contact.MobilePhones.Count > 0)
                {
                    var mobileBuilder = new StringBuilder();
                    foreach (var phone in contact.MobilePhones)
                    {
                        if (phone.HasValue())
                        {
                            mobileBuilder.Append(string.Format("<p class=\"clear ui-li-left-align\">{0}</p>", System.Web.HttpUtility.HtmlEncode(phone)));
                        }
                    }
                    mobilePhone = mobileBuilder.ToString();
                }
                else
                {
                    mobilePhone = string.Format("<p class=\"clear ui-li-left-align\">{0}</p>", string.Format("<i>{0}</i>", GlobalStrings.MobilePhone));
                }

                sb.AppendFormat("<li data-role\"fieldcontain\" data-icon=\"false\">");
                // The display name is encoded because it is placed directly inside the header
                // element.
                sb.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate-two\">{0}</h3>", System.Web.HttpUtility.HtmlEncode(contact.DisplayAs));
                // The prebuilt fragments are passed as format strings. Any brace characters in
                // them would be parsed as format items.
                sb.AppendFormat(email);
                sb.AppendFormat(company);
                sb.AppendFormat(workPhone);
                sb.AppendFormat(mobilePhone);
                sb.AppendFormat("</li>");
                sb.AppendFormat("</ul>");
                // The personal-info section starts expanded (data-collapsed="false"). The other
                // sections below start collapsed.
                sb.AppendFormat("<div id=\"personalInfo\" data-collapsed=\"false\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-width-full\">");
                sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.PersonalInfo);
                sb.AppendFormat("<ul data-role=\"listview\" data-inset=\"false\" data-shadow=\"false\" data-theme=\"d\">");
                // Each empty text field shows " -". Filled values are HTML-encoded in this
                // section.
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.ContactTitle, contact.Title.IsNullOrEmpty() ? " -" : System.Web.HttpUtility.HtmlEncode(contact.Title));
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.FirstName, contact.FirstName.IsNullOrEmpty() ? " -" : System.Web.HttpUtility.HtmlEncode(contact.FirstName));
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.MiddleName, contact.MiddleName.IsNullOrEmpty() ? " -" : System.Web.HttpUtility.HtmlEncode(contact.MiddleName));
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.LastName, contact.LastName.IsNullOrEmpty() ? " -" : System.Web.HttpUtility.HtmlEncode(contact.LastName));
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.Suffix, contact.Suffix.IsNullOrEmpty() ? " -" : System.Web.HttpUtility.HtmlEncode(contact.Suffix));
                // Shows only the first address. An empty list or an empty first entry shows " -".
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.EmailAddress, contact.EmailAddressList.FirstOrDefault().IsNullOrEmpty() ? " -" : System.Web.HttpUtility.HtmlEncode(contact.EmailAddressList.FirstOrDefault()));
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.InstantMessenger, contact.IM.IsNullOrEmpty() ? " -" : System.Web.HttpUtility.HtmlEncode(contact.IM));
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomePage, contact.WebPage.IsNullOrEmpty() ? " -" : System.Web.HttpUtility.HtmlEncode(contact.WebPage));              
                // A birthday is converted to a date and printed month/day/year without padding.
                // For example, the fifth of March 2001 prints as "3/5/2001".
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.Birthday, contact.BirthDate.IsNullOrEmpty() ? " -" : contact.BirthDate.ToDateTime().ToString("M/d/yyyy"));
                sb.AppendFormat("</ul>");
                sb.AppendFormat("</div>");
                sb.AppendFormat("<div id=\"contactInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.ContactInfo);
                sb.AppendFormat("<ul data-role=\"listview\" data-inset=\"false\" data-shadow=\"false\" data-theme=\"d\">");

                // Each multi-valued phone or fax field prints one labelled line per non-blank
                // entry. An empty list prints one " -" line. These values are written without
                // encoding.
                if (contact.HomePhones.Count > 0)
                {
                    for (int i = 0; i < contact.HomePhones.Count; i++)
                    {
                        if (contact.HomePhones[i].HasValue())
                        {
                            sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomePhone, contact.HomePhones[i]);
                        }
                    }
                }
                else
                {
                    sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomePhone, " -");
                }
                if (contact.BusinessPhones.Count > 0)
                {
                    for (int i = 0; i < contact.BusinessPhones.Count; i++)
                    {
                        if (contact.BusinessPhones[i].HasValue())
                        {
                            sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.WorkPhone, contact.BusinessPhones[i]);
                        }
                    }
                }
                else
                {
                    sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.WorkPhone, " -");
                }
                if (contact.MobilePhones.Count > 0)
                {
                    for (int i = 0; i < contact.MobilePhones.Count; i++)
                    {
                        if (contact.MobilePhones[i].HasValue())
                        {
                            sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.MobilePhone, contact.MobilePhones[i]);
                        }
                    }
                }
                else
                {
                    sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.MobilePhone, " -");
                }
                if (contact.BusinessPagers.Count > 0)
                {
                    for (int i = 0; i < contact.BusinessPagers.Count; i++)
                    {
                        if (contact.BusinessPagers[i].HasValue())
                        {
                            sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.Pager, contact.BusinessPagers[i]);
                        }
                    }
                }
                else
                {
                    sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.Pager, " -");
                }
                if (contact.PersonalFaxNumbers.Count > 0)
                {
                    for (int i = 0; i < contact.PersonalFaxNumbers.Count; i++)
                    {
                        if (contact.PersonalFaxNumbers[i].HasValue())
                        {
                            sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomeFax, contact.PersonalFaxNumbers[i]);
                        }
                    }
                }
                else
                {
                    sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomeFax, " -");
                }
                if (contact.CompanyFaxNumbers.Count > 0)
                {
                    for (int i = 0; i < contact.CompanyFaxNumbers.Count; i++)
                    {
                        if (contact.CompanyFaxNumbers[i].HasValue())
                        {
                            sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.WorkFax, contact.CompanyFaxNumbers[i]);
                        }
                    }
                }
                else
                {
                    sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.WorkFax, " -");
                }
                // The home address lines use " -" for empty values and insert the text unencoded.
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomeAddress, contact.HomeStreet.IsNullOrEmpty() ? " -" : contact.HomeStreet);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomeCity, contact.HomeCity.IsNullOrEmpty() ? " -" : contact.HomeCity);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomeState, contact.HomeState.IsNullOrEmpty() ? " -" : contact.HomeState);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomeZip, contact.HomeZip.IsNullOrEmpty() ? " -" : contact.HomeZip);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.HomeCountry, contact.HomeCountry.IsNullOrEmpty() ? " -" : contact.HomeCountry);               
                sb.AppendFormat("</div>");
                sb.AppendFormat("<div id=\"workInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.WorkInfo);
                sb.AppendFormat("<ul data-role=\"listview\" data-inset=\"false\" data-shadow=\"false\" data-theme=\"d\">");
                // The work fields use the same " -" rule and are also inserted unencoded.
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.Company, contact.Company.IsNullOrEmpty() ? " -" : contact.Company);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.JobTitle, contact.JobTitle.IsNullOrEmpty() ? " -" : contact.JobTitle);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.Department, contact.CompanyDepartment.IsNullOrEmpty() ? " -" : contact.CompanyDepartment);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.Office, contact.CompanyOffice.IsNullOrEmpty() ? " -" : contact.CompanyOffice);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.BusinessCity, contact.BusCity.IsNullOrEmpty() ? " -" : contact.BusCity);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.BusinessAddress, contact.BusStreet.IsNullOrEmpty() ? " -" : contact.BusStreet);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.BusinessState, contact.BusState.IsNullOrEmpty() ? " -" : contact.BusState);
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.BusinessZip, contact.BusZip.IsNullOrEmpty() ? " -" : contact.BusZip);               
                sb.AppendFormat("<p class=\"ui-li-left-align-black\"><b>{0}:</b> {1}</p>", GlobalStrings.BusinessCountry, contact.BusCountry.IsNullOrEmpty() ? " -" : contact.BusCountry);
                sb.AppendFormat("</div>");
                sb.AppendFormat("<div id=\"addedInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.AdditionalInfo);

                // An empty note shows "N/A". Otherwise the plain text is converted to HTML by
                // HtmlConverter.
                if (contact.AdditionalInfo.IsNullOrEmpty())
                {
                    sb.AppendFormat("<p><b>{0}</b></p>", GlobalStrings.NA);
                }
                else
                {
                    string comment = contact.AdditionalInfo;
                    comment = HtmlConverter.PlainTextToHtml(comment);
                    // If the conversion returns an empty string, "N/A" is shown in bold instead.
                    comment = !String.IsNullOrEmpty(comment) ? comment : "<b>" + GlobalStrings.NA + "</b>";
                    sb.AppendFormat("<div class=\"message\">{0}</div>", comment);
                }
                sb.AppendFormat("</div>");
                sb.AppendFormat("<div id=\"categoriesInfo\" data-collapsed=\"true\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Categories);
                // An empty categories array shows "N/A". Otherwise each category becomes an
                // encoded list item.
                if (contact.categories.Length == 0)
                {
                    sb.AppendFormat("<p><b>{0}</b></p>", GlobalStrings.NA);
                }
                else
                {
                    sb.AppendFormat("<ul data-role=\"listview\" data-inset=\"false\" data-shadow=\"false\" data-theme=\"d\">");
                    foreach (string category in contact.categories)
                    {
                        sb.AppendFormat("<li data-role=\"fieldcontain\" data-inline=\"false\" class=\"ui-li-height\">");
                        sb.AppendFormat("<p class=\"ui-li-inline-header ui-li-text-truncate\">{0}</p>", System.Web.HttpUtility.HtmlEncode(category));
                        sb.AppendFormat("</li>");
                    }
                    sb.AppendFormat("</ul>");
                }
                sb.AppendFormat("</div>");
            }
            catch
            {
                // The fallback entry is appended to whatever markup was already built, because sb
                // is not cleared. Its closing tag pairs with the list opened at the start.
                sb.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                sb.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                sb.AppendFormat("</li>");
                sb.AppendFormat("</ul>");
            }
            // This is the only place the literal is assigned, and it runs on both the success path
            // and the exception path.
            ltrlContactView.Text = sb.ToString();
        }

        #endregion [ Methods ]

        /// <summary>
        /// Carries the contact's identity between the page and the web methods as JSON.
        /// ResourceOwner is either a full address or "gal". IsShared is set only for a shared
        /// address book.
        /// </summary>
        public struct ContactInfo
        {
            public string GalUserID;
            public string Guid;
            public bool IsShared;
            public string ResourceOwner;
            public string UserID;
        }
    }
}
