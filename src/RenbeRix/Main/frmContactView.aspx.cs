/*
 * Renders a read-only contact card, either for a directory user named by the galuser query value
 * or for an address-book entry named by the guid value. Page_Load picks the source, passes the
 * contact to DisplayContact, and points the edit menu item at the contact form with the same
 * identifiers. DisplayContact fills every tile and stores the contact's first parsable email
 * address in a field that OnPreRender later hands to the related-items control, so that field must
 * be set during load. The delete and vCard handlers read the query string again on their own. Edit
 * and delete are hidden unless the address book is unshared or shared with full access.
 */
namespace RenbeRix.Main {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using ZallaLio.RemoteInterface.Sharing;
    using EvbeDex.Common.Utilities;
    using EvbeDex.Common.Text;
    using EvbeDex.Common.XSS;
    using EvbeDex.Web;
    using EvbeDex.Web.Controls;
    using EvbeDex.Web.WebControls;
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Contacts;
    using RenbeRix.HelperClasses.Files;
    using RenbeRix.HelperClasses.Misc;
    using ZallaLio.RemoteInterface.DataClasses;
    using EvbeDex.HyperControls;
    using BrowserDownload = RenbeRix.HelperClasses.Files.BrowserDownload;

    public class frmContactView : CustomPage {
        protected MenuBar menuContactView;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.Web.WebControls.MenuItem btnDownload;
        protected HyperPane paneContact;
        protected UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.Image imgContactPicture;
        protected TiledItem tiledName;
        protected TiledItem tiledPhone;
        protected TiledItem tiledEmail;
        protected TiledItem tiledHome;
        protected TiledItem tiledCompany;
        protected TiledItem tiledNotes;
        protected TiledItem tiledCategories;
        protected TiledItem tiledExtra;
        protected LinkButton lnkUpdate;
        protected HyperPane paneRelated;
        protected RenbeRix.UserControls.RelatedItems relatedItems;

        /// <summary>
        /// Stays empty unless DisplayContact parses an address; OnPreRender reads it, so an unknown
        /// contact shows related items for an empty address.
        /// </summary>
        private string emailAddressForRelated = string.Empty;

        protected override void OnInit(EventArgs e) {
            // Handlers are attached before base.OnInit so they are in place when postback events
            // are raised later in the page cycle.
            this.btnDelete.Click += this.btnDelete_Click;
            this.btnDownload.Click += btnDownloadVCard_Click;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e) {
            this.OverrideOrientation = true;
            this.Title = GlobalStrings.Contact;
            // Runs before either branch, so sharing rules apply to both; the directory branch then
            // also hides delete regardless of access.
            this.HideButtons();

            // Check if galuser was specified
            if (Request.QueryString["galuser"] != null) {
                // Get user and address
                var user = Request.QueryString["galuser"];
                // The galuser value is a local part only; the full address is that value, '@' and
                // the current user's domain.
                var address = user + "@" + Global.CurrentUser.Domain;

                // Get guid from web request
                var guid = Request.QueryString["guid"] ?? "";

                // Get user info
                var contact = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, address).UserContactInfo;

                // Check for contact display name
                if (string.IsNullOrEmpty(contact.DisplayAs)) {
                    // Without this fallback the page title and the Display row would be empty for
                    // a directory user who has no display name.
                    contact.DisplayAs = address;
                }

                // Display contact
                this.DisplayContact(contact, address);

                // Setup new message button
                var mailUrl = string.Format("{0}Main/frmContact.aspx?guid={1}&galuser={2}&ab=global&mapped=true", EvbeDex.Web.WebPath.VirtualAppPath, guid, user);
                // Both the URL and the hyphen-free guid go through script sanitizing because they
                // are placed inside single-quoted JavaScript string literals.
                btnEdit.ClientSideCommand = "OpenUniqueNewMessage('" + XSSHelper.SanitizeForScript(mailUrl) + "', 800, 700, '" + XSSHelper.SanitizeForScript(guid.Replace("-", "")) + "')";

                // Disable delete button
                this.btnDelete.Visible = false;
                // Returning here keeps the address-book lookup below from running for directory
                // users.
                return;
            }

            // Get user email address from web request
            var emailUser = Request.QueryString["user"] ?? Global.CurrentUser.UserName;

            // Get guid from web request
            var emailGuid = Request.QueryString["guid"] ?? "";

            // Process contact
            var emailContact = WebHelper.Current.GetUserAddressBook().GetContact(emailGuid);

            // Check for contact
            if (emailContact == null) {
                // For an unknown guid nothing is displayed: the tiles stay empty, the edit command
                // is never set, and the related-items address stays empty.
                return;
            }

            // Display contact
            this.DisplayContact(emailContact, null);

            // Setup new message button
            var mappedVal = (emailUser.EqualsInvariant(Global.CurrentUser.UserName) == false).ToString().ToLowerInvariant();
            var href = string.Format("{0}Main/frmContact.aspx?guid={1}&user={2}&mapped={3}", EvbeDex.Web.WebPath.VirtualAppPath, emailGuid, emailUser, mappedVal);
            btnEdit.ClientSideCommand = "OpenUniqueNewMessage('" + XSSHelper.SanitizeForScript(href) + "', 800, 700, '" + emailGuid.Replace("-", "") + "')";
        }

        protected override void OnPreRender(EventArgs e) {
            // Runs after Page_Load and any click handler, so it sees the address DisplayContact
            // stored for this request.
            base.OnPreRender(e);
            this.relatedItems.DisplayRelatedItemsForAddress(this.emailAddressForRelated);
        }

        private void btnDelete_Click(object sender, EventArgs e) {
            bool shared;
            ShareAccess access;
            // Same check as CheckSharing; a shared book with less than full access makes the click
            // do nothing.
            WebHelper.Current.VerifyAccess(SharingItem.AddressBook, "", out shared, out access);

            if ((shared) && (access != ShareAccess.Full))
                return;

            // Get guid from web request
            string guid = Request.QueryString["guid"];

            // Get user from web request or current user
            string ownerAddress = Request.QueryString["user"];

            // The owner is the current user's address when no user value is given, otherwise that
            // value plus '@' and the current domain. This remote call runs before the local
            // delete.
            RemoteWrapper.OnDeletedContacts(Global.CurrentUser, (string.IsNullOrEmpty(ownerAddress) ? Global.CurrentUser.EmailAddress : ownerAddress + "@" + Global.CurrentUser.Domain),new List<string>() { guid });

            // Get address book
            var ab = WebHelper.Current.GetUserAddressBook();

            // Delete contact
            ab.DeleteContact(guid);

            // Save address book
            ab.Save();

            // Records the deletion in session state under this key.
            this.Session["ContactsViewDeleteClicked"] = true;

            // Close window and refresh
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "CloseWindow", "if (parent.UpdateGrid) parent.UpdateGrid();", true);
        }

        /// <summary>
        /// Anything other than full access hides edit and delete; an unshared book counts as full
        /// access through CheckSharing.
        /// </summary>
        private void HideButtons() {
            if (CheckSharing() != ShareAccess.Full) {
                btnEdit.Visible = false;
                btnDelete.Visible = false;
            }
        }


        /// <summary>
        /// Resolves the contact the same way Page_Load does: a galuser value selects the directory
        /// user, otherwise the guid selects an address-book entry.
        /// </summary>
        private void btnDownloadVCard_Click(object sender, EventArgs e) {
            ContactData item;

            // Check if galuser was specified
            if (Request.QueryString["galuser"] != null) {
                // Get user
                string user = Request.QueryString["galuser"];

                // Get user info
                item = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, user + "@" + Global.CurrentUser.Domain).UserContactInfo;

            } else {
                // Get guid from web request
                string guid = Request.QueryString["guid"] ?? "";

                // Get contact
                item = WebHelper.Current.GetUserAddressBook().GetContact(guid);
            }

            // Try to send vCard file
            try {
                BrowserDownload dl = new BrowserDownload(this.Context);
                dl.BrowserSaveAsVcf(item);

            } catch (HelperClasses.UserInputException ex) {
                // Only UserInputException is caught and its message shown as the page's failure
                // result; any other exception propagates.
                this.ResultFailure = ex.Message;
            }
        }

        /// <summary>
        /// Returns Full for an unshared address book, otherwise the access level granted for the
        /// share.
        /// </summary>
        private ShareAccess CheckSharing() {
            bool shared;
            ShareAccess access;
            WebHelper.Current.VerifyAccess(SharingItem.AddressBook, "", out shared, out access);

            if (shared) {
                return access;
            }
            return ShareAccess.Full;
        }
        
        /// <summary>
        /// Returns an HTML fragment: a popup span when the text looks like an address, plain
        /// encoded text otherwise, and "" for null.
        /// </summary>
        public string GenerateAddressTooltip(string email) {
            if (email == null) {
                return "";
            }

            if (email.IndexOf('@') < email.LastIndexOf('.')) {
                StringBuilder sb = new StringBuilder();
                // The header is HTML-encoded as inner markup, then the whole header is sanitized
                // again for the popupText attribute it is placed in.
                String ttHeader = "<div class='ClickableItemHeader'>" + HttpUtility.HtmlEncode(email) + "</div>";

                sb.AppendFormat("<span class=\"PreviewPopup\" popupText=\"{1}\">{0}</span>", XSSHelper.SanitizeForHtml(email), XSSHelper.SanitizeForAttribute(ttHeader));

                return sb.ToString();
            }

            return HttpUtility.HtmlEncode(email);
        }

        /// <summary>
        /// A null or empty galAddress means an address-book contact; otherwise galAddress replaces
        /// the contact's first email address.
        /// </summary>
        private void DisplayContact(ContactData contact, string galAddress) {
            // Set title
            this.Title = HttpUtility.HtmlEncode(contact.DisplayAs);

            // Get the first email address for this contact
            string[] contactEmailAddresses;
            if (galAddress.HasValue() == false) {
                // An empty address list yields "", which parses to no addresses and leaves the
                // related-items address empty.
                contactEmailAddresses = new string[] { contact.EmailAddressList.FirstOrDefault() ?? "" };
            } else {
                contactEmailAddresses = new string[] { galAddress };
            }
            // Only the first parsed address is kept for related items.
            EmailAddress[] emails = EmailParser.GetEmailAddressesFromString(contactEmailAddresses[0]);

            if (emails.Length > 0) {
                this.emailAddressForRelated = emails[0].Address;
            }

            // Set contact icon
            this.imgContactPicture.ImageUrl = string.Format(WebPath.HttpAbsoluteRootPathFromHeader + "EvbeDex-Contact-Photo?user={0}&id={1}&isgal={2}&galUser={3}&version={4}", WebHelper.Current.GetResourceOwner().EmailAddress, contact.Guid, galAddress.HasValue(),
                galAddress ?? "", contact.photoVersion.ToString());

            // ************ Name ***************
            this.tiledName.HeaderText = GlobalStrings.Name;
            // The display name goes through the tooltip generator, so a name containing a dot or
            // looking like an address gets a popup.
            this.tiledName.AddSubHeader(GlobalStrings.Display, this.GenerateAddressTooltip(contact.DisplayAs));

            // Every field is HTML-encoded before being added, because the tile receives markup
            // strings.
            this.tiledName.AddSubHeader(GlobalStrings.Title, HttpUtility.HtmlEncode(contact.Title));
            this.tiledName.AddSubHeader(GlobalStrings.First, HttpUtility.HtmlEncode(contact.FirstName));
            this.tiledName.AddSubHeader(GlobalStrings.Middle, HttpUtility.HtmlEncode(contact.MiddleName));
            this.tiledName.AddSubHeader(GlobalStrings.Last, HttpUtility.HtmlEncode(contact.LastName));
            this.tiledName.AddSubHeader(GlobalStrings.Suffix, HttpUtility.HtmlEncode(contact.Suffix));

            // ************** Phone ****************
            this.tiledPhone.HeaderText = GlobalStrings.Phone;
            // Each list adds one row per number under a repeated label; an empty list adds no
            // rows.
            contact.HomePhones.Each(p => this.tiledPhone.AddSubHeader(GlobalStrings.Home, HttpUtility.HtmlEncode(p)));
            contact.BusinessPhones.Each(p => this.tiledPhone.AddSubHeader(GlobalStrings.Work, HttpUtility.HtmlEncode(p)));
            // The contact keeps one mobile number and no device kind, so no iPhone line.
            contact.MobilePhones.Each(p => this.tiledPhone.AddSubHeader(GlobalStrings.Mobile, HttpUtility.HtmlEncode(p)));
            contact.PersonalFaxNumbers.Each(p => tiledPhone.AddSubHeader(GlobalStrings.HomeFax, HttpUtility.HtmlEncode(p)));
            contact.CompanyFaxNumbers.Each(p => tiledPhone.AddSubHeader(GlobalStrings.WorkFax, HttpUtility.HtmlEncode(p)));
            contact.BusinessPagers.Each(p => tiledPhone.AddSubHeader(GlobalStrings.Pager, HttpUtility.HtmlEncode(p)));

            // **************** Email *******************
            this.tiledEmail.HeaderText = GlobalStrings.Email;

            // For a directory contact, the first list entry is shown as galAddress and later
            // entries as stored. An empty list shows no email rows, even for a directory contact.
            for (int i = 0; i < contact.EmailAddressList.Count; i++) {
                if (i > 0 || galAddress.HasValue() == false) {
                    this.tiledEmail.AddSubHeader(GlobalStrings.Email, this.GenerateAddressTooltip(contact.EmailAddressList[i]));
                } else {
                    this.tiledEmail.AddSubHeader(GlobalStrings.Email, this.GenerateAddressTooltip(galAddress));
                }
            }

            // **************** Extra *******************
            this.tiledExtra.HeaderText = GlobalStrings.Extra;

            DateTime birthdayResult;
            // With AssumeUniversal alone, the parsed value is converted to local time and its Kind
            // is Local. ToUniversalTime restores the original date, so "1990-05-17" still shows as
            // May 17 whatever the server's time zone. ToShortDateString then uses the current
            // culture.
            if (DateTime.TryParse(contact.BirthDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out birthdayResult)) {
                if (birthdayResult.Kind != DateTimeKind.Utc) {
                    birthdayResult = birthdayResult.ToUniversalTime();
                }
                this.tiledExtra.AddSubHeader(GlobalStrings.Birthday, birthdayResult.ToShortDateString());
            } else {
                // Text that cannot be parsed as a date is shown encoded exactly as stored.
                this.tiledExtra.AddSubHeader(GlobalStrings.Birthday, HttpUtility.HtmlEncode(contact.BirthDate));
            }

            this.tiledExtra.AddSubHeader(GlobalStrings.Website, HttpUtility.HtmlEncode(contact.WebPage));
            this.tiledExtra.AddSubHeader(GlobalStrings.InstantMessenger, HttpUtility.HtmlEncode(contact.IM));

            // **************** Home Address ***************
            this.tiledHome.HeaderText = GlobalStrings.HomeAddress;
            // The parts are encoded first because FormatAddress adds its own "<br />" tags and
            // passes the text through unchanged.
            this.tiledHome.BodyText = this.FormatAddress(HttpUtility.HtmlEncode(contact.HomeStreet), HttpUtility.HtmlEncode(contact.HomeCity),
                                                  HttpUtility.HtmlEncode(contact.HomeState), HttpUtility.HtmlEncode(contact.HomeZip),
                                                  HttpUtility.HtmlEncode(contact.HomeCountry));

            // ************** Work/Company ****************
            this.tiledCompany.HeaderText = GlobalStrings.Work;
            this.tiledCompany.AddSubHeader(GlobalStrings.Company, HttpUtility.HtmlEncode(contact.Company));
            this.tiledCompany.AddSubHeader(GlobalStrings.Department, HttpUtility.HtmlEncode(contact.CompanyDepartment));
            this.tiledCompany.AddSubHeader(GlobalStrings.Office, HttpUtility.HtmlEncode(contact.CompanyOffice));
            this.tiledCompany.AddSubHeader(GlobalStrings.JobTitle, HttpUtility.HtmlEncode(contact.JobTitle));
            this.tiledCompany.AddSubHeader("Company URL", HttpUtility.HtmlEncode(contact.CompanyUrl));
            // Despite its name, anyHasValue holds only whether the street is set.
            bool anyHasValue = contact.BusStreet.HasValue();
            var cityhasvalue = contact.BusCity.HasValue();
            var statehasvalue = contact.BusState.HasValue();
            var ziphasvalue = contact.BusZip.HasValue();
            var countryhasvalue = contact.BusCountry.HasValue();
            // The Address label appears when the street, city, state or country is set. A zip on
            // its own adds neither the label nor any line.
            if ((anyHasValue || cityhasvalue || statehasvalue || countryhasvalue) || (cityhasvalue && statehasvalue && ziphasvalue)) {
                this.tiledCompany.AddSubHeader("Address", " ");
            }
            if( anyHasValue ) {
                this.tiledCompany.AddSubHeader(string.Empty, HttpUtility.HtmlEncode(contact.BusStreet));
            }
            
            // Same precedence as FormatAddress: the zip shows only when city and state are both
            // present; otherwise city and state form a line on their own or together.
            if(cityhasvalue && statehasvalue && ziphasvalue) {
                this.tiledCompany.AddSubHeader(string.Empty, HttpUtility.HtmlEncode(string.Format("{0}, {1} {2}", contact.BusCity, contact.BusState, contact.BusZip)));
            }else if(cityhasvalue && statehasvalue) {
                this.tiledCompany.AddSubHeader(string.Empty, HttpUtility.HtmlEncode(string.Format("{0}, {1}", contact.BusCity, contact.BusState)));
            }else if(cityhasvalue) {
                this.tiledCompany.AddSubHeader(string.Empty, HttpUtility.HtmlEncode(contact.BusCity));
            }else if(statehasvalue) {
                this.tiledCompany.AddSubHeader(string.Empty, HttpUtility.HtmlEncode(contact.BusState));
            }
            if(countryhasvalue) {
                this.tiledCompany.AddSubHeader(string.Empty, HttpUtility.HtmlEncode(contact.BusCountry));
            }

            // **************** Notes ********************
            this.tiledNotes.HeaderText = GlobalStrings.Notes;
            if (contact.AdditionalInfo.HasValue()) {
                // CRLF is replaced before LF so a Windows line ending becomes one break rather
                // than a stray CR followed by a break.
                var notesTrimmed = HttpUtility.HtmlEncode(contact.AdditionalInfo).Replace("\r\n", "<br />").Replace("\n", "<br />");
                // The cut to 200 characters runs after encoding and the "<br />" swap, so it can
                // split an entity such as "&amp;" or a "<br />" tag, and encoded characters count
                // toward the limit.
                this.tiledNotes.BodyText = notesTrimmed.Substring(0, Math.Min(200, notesTrimmed.Length));
            } else {
                this.tiledNotes.BodyText = GlobalStrings.NA;
            }

            // ******************* Categories **********************
            this.tiledCategories.HeaderText = GlobalStrings.Categories;
            // None is shown when the array is empty or every entry is blank. Otherwise all entries
            // are joined, blanks included, so {"Work", ""} gives "Work, ".
            this.tiledCategories.BodyText = ((contact.categories.Length > 0) && (contact.categories.All(string.IsNullOrWhiteSpace) == false)) ? HttpUtility.HtmlEncode(String.Join(", ", contact.categories)) : GlobalStrings.None;
        }

        /// <summary>
        /// Expects already-encoded parts and joins lines with "&lt;br /&gt;"; the country comes
        /// last with no trailing break. City "Springfield" and state "IL" with no zip give
        /// "Springfield, IL&lt;br /&gt;".
        /// </summary>
        private string FormatAddress(string street, string city, string state, string zip, string country) {
            var result = new StringBuilder();

            if (street.HasValue()) {
                result.AppendFormat("{0}<br />", street);
            }

            if (city.HasValue() && state.HasValue() && zip.HasValue()) {
                result.AppendFormat("{0}, {1} {2}<br />", city, state, zip);
            } else if (city.HasValue() && state.HasValue()) {
                result.AppendFormat("{0}, {1}<br />", city, state);
            } else if (city.HasValue()) {
                result.AppendFormat("{0}<br />", city);
            } else if (state.HasValue()) {
                result.AppendFormat("{0}<br />", state);
            }

            if (country.HasValue())
            {
                result.AppendFormat("{0}", country);
            }

            if (result.Length == 0) {
                // Returns the not-available text when every part is empty, including the case
                // where only a zip is set.
                return GlobalStrings.NA;
            }

            return result.ToString();
        }
    }
}
