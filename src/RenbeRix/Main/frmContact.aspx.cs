using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.XSS;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Contacts;
using RenbeRix.HelperClasses.Files;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.Sharing;
using BrowserDownload = RenbeRix.HelperClasses.Files.BrowserDownload;

namespace RenbeRix.Main
{
    /// <summary>
    /// A page for viewing and editing contact details
    /// </summary>
    public partial class frmContact : CustomPage
    {
        #region Class Variables
        /// <summary>
        /// Gets whether the user is allowed to manage categories
        /// </summary>
        private bool ShowCategories
        {
            get
            {
                // The result is computed once per request and cached. It relies on m_shared, so
                // the first read must come after VerifyAccess.
                if (!showCategoriesDetermined)
                {
                    string contactType = Request.QueryString["ab"];
                    if (contactType != null && contactType.EqualsInvariant("global"))
                        showCategories = false;
                    else if (m_shared)
                        showCategories = false;
                    else
                        showCategories = true;
                    showCategoriesDetermined = true;
                }
                return showCategories;
            }
        }

        /// <summary>
        /// Gets whether the user is adding a new contact
        /// </summary>
        private bool AddingContact
        {
            get
            {
                return Request.QueryString["nc"] != null;
            }
        }

        private bool isAliasOrList = false;

        private bool showCategories;
        private bool showCategoriesDetermined;
        private ShareAccess m_access;
        private bool m_shared;

        #endregion

        #region Protected Variables
        /// <summary>
        /// Gets a string to appended to redirects to keep optional friendlyName 
        /// query string intact.
        /// </summary>
        public string AppendFriendlyName
        {
            get
            {
                string name = Request.QueryString["friendlyName"];
                if (name == null)
                    return "";
                // This returns an empty string when there is no friendlyName, otherwise an
                // "&friendlyName=" segment ready to append to a URL.
                return "&friendlyName=" + HttpUtility.HtmlEncode(name);
            }
        }

        /// <summary>
        /// Gets whether the current user can edit a GAL entry.
        /// </summary>
        public bool CanEditGALEntry
        {
            get
            {
                return !isAliasOrList && Global.CurrentUser.SecurityFlags.IsDomainAdmin;
            }
        }
        #endregion

        #region Page Events
        /// <summary>
        /// Adds event handlers.
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnInit(EventArgs e)
        {
            string galuser = Request.QueryString["galuser"];
            // This is set in OnInit so it also applies on postbacks, before the control loads its
            // state.
            wucContactInfo.isFromGal = !string.IsNullOrEmpty(galuser);
            btnSave.Click += new EventHandler(btnSave_Click);
            // The menu Save and the popup Save button share one handler.
            btnSavePopup.Click += new EventHandler(btnSave_Click);
            btnDownload.Click += new EventHandler(btnDownloadVCard_Click);
            Load += new EventHandler(Page_Load);
            btnDelete.Click += new EventHandler(btnDelete_Click);

            base.OnInit(e);

            // The contact control receives the page's tab strip after base initialisation.
            wucContactInfo.TabStrip = TabStrip;
        }

        /// <summary>
        /// Checks whether the email address is blocked
        /// </summary>
        /// <param name="email">Email</param>
        /// <returns>whether or not the email has been blocked</returns>
        [WebMethod]
        public static bool IsBlocked(string email)
        {
            return true;
        }

        /// <summary>
        /// Handles deletion of contacts
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            WebHelper.Current.VerifyAccess(SharingItem.AddressBook, string.Empty, out m_shared, out m_access);
            // Access is checked again when the button is clicked, independently of what Page_Load
            // hid. A share below ReadWriteDelete deletes nothing.
            if (m_shared && m_access != ShareAccess.Full)
                return;

            string guid = Request.QueryString["guid"];
            
            // Other components are notified of the deletion before the contact is removed from the
            // address book and saved.
            RemoteWrapper.OnDeletedContacts(Global.CurrentUser, Global.CurrentUser.EmailAddress, new List<string>() { guid });

            AddressBook book = WebHelper.Current.GetUserAddressBook();
            book.DeleteContact(guid);
            book.Save();

            // A session flag tells the contacts view that a delete happened.
            Session["ContactsViewDeleteClicked"] = true;

            // Close the window. The parent browser window will refresh the grid.
            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "if (window.opener && window.opener.UpdateGrid) window.opener.UpdateGrid(); ClosePopup();", true);
        }

        /// <summary>
        /// Sets the display theme
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            if (!String.IsNullOrEmpty(Request.QueryString["inpopup"]))
            {
                // The master page can only be switched during PreInit. Requests with "inpopup" get
                // the inner-popup layout for the current theme.
                MasterPageFile = EvbeDex.Web.WebPath.VirtualAppPath + "/MasterPages/" + Theme + "/InnerPopup.master";
            }
        }

        /// <summary>
        /// Manages display of the confirmation box
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The popup layout applies only when opened with "inpopup" and not from the contacts
            // view pane ("popup").
            if (String.IsNullOrEmpty(Request.QueryString["popup"]) && !String.IsNullOrEmpty(Request.QueryString["inpopup"]))
            {
                // They're viewing the contact in a popup and not from a webmail client
                menuContact.Visible = false;
                btnSavePopup.Visible = true;
                btnCancel.Visible = true;
                // This shrinks resizable areas to leave room for the popup's Save and Cancel
                // buttons.
                ScriptManager.RegisterStartupScript(Page, GetType(), "ResizeFix", "$('.resize').css('height', '88%');", true);
            }
            if (!String.IsNullOrEmpty(Request.QueryString["popup"]))
            {
                // They're viewing the contact in the right pane of the ContactsView
                btnDownload.Visible = false;
            }
        }

        /// <summary>
        /// Entry point for loading the page
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void Page_Load(object sender, EventArgs e)
        {
            // The friendlyName is sanitised before it is used as the page title. Without one, the
            // title falls back to My Contacts.
            Title = Request.QueryString["friendlyName"] != null ? XSSHelper.SanitizeForHtml(Request.QueryString["friendlyName"]) : GlobalStrings.MyContacts;
            ContactData contact = null;

            // Determine if the user owns the specified address book or has access
            string contactType = Request.QueryString["ab"];
            // The address-book type is lower-cased once, so every later comparison against
            // "global" in this method is case-insensitive. A missing value becomes an empty
            // string, which means the user's own or shared books.
            contactType = contactType == null ? string.Empty : contactType.ToLowerInvariant();
            if (contactType != "global")
            {
                // The global address book skips the sharing check, so m_shared stays false and
                // m_access keeps its default value for the rest of the request.
                try
                {
                    WebHelper.Current.VerifyAccess(SharingItem.AddressBook, string.Empty, out m_shared, out m_access);
                }
                catch (Exception ex)
                {
                    ResultFailure = ex.Message;
                    return;
                }
            }

            // Determine whether the contact data is in one of the user's address books or is part of the global address book
            wucContactInfo.ShowEmailAddressAsSecondary = (contactType == "global");
            wucContactInfo.ValidateEmailAddress = true;

            if (!IsPostBack)
            {
                string guid = Request.QueryString["guid"];
                
                // Make the contact read only if it's part of a share which has read access or if it's from the GAL
                if ((m_shared && m_access == ShareAccess.Read) || contactType == "global")
                {
                    wucContactInfo.ReadOnly = !CanEditGALEntry;
                    if (wucContactInfo.ReadOnly)
                        btnDelete.Visible = false;
                }

                // This compares the integer values of the access levels, so any access level
                // numbered below ReadWriteDelete hides Delete.
                if (m_shared && (int)m_access < (int)ShareAccess.Full)
                    btnDelete.Visible = false;

                if (m_shared)
                {
                    btnCategories.Visible = false;
                    // Tab index 4 is hidden by position, so reordering the tab strip changes which
                    // tab disappears for shared books.
                    TabStrip.Tabs[4].Visible = false;
                }
                
                if (!String.IsNullOrEmpty(guid))
                {
                    // Editing an existing contact
                    string dest = Request.QueryString["dest"];
                    if ((dest != null && dest.EqualsInvariant("domain")) || (contactType != null && contactType == "global"))
                    {
                        // Get the UserMailSettings of the gal user and populate the UCI with its UserContactInfo object
                        
                        btnDelete.Visible = false;
                        wucContactInfo.HideCategories();
                        btnCategories.Visible = false;
                        
                        string galuser = Request.QueryString["galuser"];
                        if (galuser != null)
                        {
                            // Populate page from GAL
                            wucContactInfo.isFromGal = true;
                            string email = galuser + "@" + Global.CurrentUser.Domain;
                            wucContactInfo.PrimaryEmailAddress = email;
                            UserMailSettingsData userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, email);
                            contact = userMailSettings.UserContactInfo;
                            // An alias or mailing list has no mail settings of its own and comes
                            // back as the Empty instance. isAliasOrList then makes CanEditGALEntry
                            // false, so the entry stays read-only.
                            isAliasOrList = (userMailSettings == UserMailSettingsData.Empty);
                        }
                        else
                        {
                            // Populate page from Contacts View
                            foreach (GALUser user in RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.Domain).RawUserList)
                            {
                                // The first GAL user whose Guid matches wins. If none matches,
                                // contact stays null and the popup closes below.
                                if (user.guid.EqualsInvariant(guid))
                                {
                                    wucContactInfo.PrimaryEmailAddress = user.email;
                                    contact = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, user.email).UserContactInfo;
                                    break;
                                }
                            }
                        }
                

                        // This runs after contact loading, so alias or list entries become
                        // read-only even for domain admins.
                        if (!CanEditGALEntry || isAliasOrList)
                            wucContactInfo.ReadOnly = true;

                        // For the global book, this overrides the read-only flag set just above
                        // and shows Save only to domain admins.
                        if (contactType != null && contactType == "global")
                        {
                            btnSave.Visible = CanEditGALEntry;
                            wucContactInfo.ReadOnly = !CanEditGALEntry;
                            wucContactInfo.ShowGroups = true;
                        }
                    }
                    else
                    {
                        // Get the contact object from AddressBook
                        contact = WebHelper.Current.GetUserAddressBook().GetContact(guid);

                        // Show the categories tab
                        if (ShowCategories)
                        {
                            // Categories are loaded for the resource owner, who may be the owner
                            // of a shared book rather than the signed-in user.
                            string[] userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain);
                            // A missing contact yields an empty category list rather than failing.
                            // The null contact is handled after this block.
                            string[] contactCategories = contact == null ? new string[0] : contact.categories.ToArray();
                            wucContactInfo.SetCategories(contactCategories, userCategories);
                        }
                        else
                            btnCategories.Visible = false;
                    }

                    // Make sure the contact is valid
                    if (contact == null)
                    {
                        // An unknown or inaccessible guid closes the popup and refreshes the
                        // opener's grid instead of rendering an empty form.
                        GoToContactsList();
                        return;
                    }
                    else
                        wucContactInfo.ContactData = contact; // Set UC data
                }
                else
                {
                    // New contact
                    btnDelete.Visible = false;
                    // A new contact has no ID and nothing to export, so the vCard link and the
                    // download button are hidden.
                    wucContactInfo.ShowVCardLink = false;
                    wucContactInfo.ContactID = null;

                    // Prefill the email address if one was passed in
                    if (Request.QueryString["email"] != null)
                    {
                        wucContactInfo.PrimaryEmailAddress = Request.QueryString["email"];
                        wucContactInfo.Email = Request.QueryString["email"];
                        wucContactInfo.ShowEmailAddressAsSecondary = true;
                    }
                    wucContactInfo.DisplayAs = Request.QueryString["displ"];


                    // Pass along the address from page from which this request originated
                    if (Request.UrlReferrer != null)
                    {
                        // The referring page is passed to the control so it can return there after
                        // adding.
                        wucContactInfo.RedirUrl = Request.UrlReferrer.AbsoluteUri;
                        
                    }
                    btnDownload.Visible = false;

                    // Load the user's categories for the new contact
                    string[] userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    wucContactInfo.SetCategories(new string[0], userCategories);
                }
            }
            else
            {
                // Handle postback 
                if (ShowCategories)
                {
                    
                    string guid = Request.QueryString["guid"];

                    // On postback the stored contact is read again only when editing, so its saved
                    // categories repopulate the control.
                    if (!
                        AddingContact && guid.HasValue())
                    {
                        contact = WebHelper.Current.GetUserAddressBook().GetContact(guid);
                    }
                    string[] userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain);
                    string[] contactCategories = contact == null ? new string[0] : contact.categories.ToArray();
                    wucContactInfo.SetCategories(contactCategories, userCategories);
                }
                else
                    btnCategories.Visible = false;
            }

            // This runs for both first loads and postbacks, so Save stays hidden whenever a share
            // lacks ReadWriteDelete.
            if (m_shared && (int)m_access < (int)ShareAccess.Full)
                btnSave.Visible = false;
        }

        /// <summary>
        /// Redirects the user to the contacts list
        /// </summary>
        private void GoToContactsList()
        {
            // Close the window. The parent browser window will refresh the grid.
            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "if (window.opener && window.opener.UpdateGrid) window.opener.UpdateGrid(); ClosePopup();", true);
        }

        /// <summary>
        /// Is executed when button is clicked to save contact edit changes.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            try
            {
                // Apply settings and archive
                string guid = (Request.QueryString["guid"]) ?? "";

                string contactType = Request.QueryString["ab"];
                if ((contactType != null && contactType.EqualsInvariant("global")))
                {
                    // A GAL save silently does nothing for users who are not domain admins, or for
                    // alias or list entries.
                    if (!CanEditGALEntry)
                        return;

                    GALCache galCache = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.Domain);
                    // The loop walks a copy while writing back into galCache.RawUserList. index
                    // keeps both lists aligned by position.
                    List<GALUser> rawUserList = galCache.RawUserList.Cast<GALUser>().ToList();
                    string galuser = Request.QueryString["galuser"];
                    if (galuser != null)
                        galuser = galuser + "@" + Global.CurrentUser.Domain;
                    
                    int index = 0;
                    foreach (GALUser user in rawUserList)
                    {
                        // A user matches by Guid or by the full galuser address. Only the first
                        // match is saved, because the loop breaks after it.
                        if (user.guid == guid || user.email == galuser)
                        {
                            UserMailSettingsData userSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, user.email);
                            userSettings.UserContactInfo = wucContactInfo.ContactData;
                            // The modification time is stamped in UTC on every GAL save.
                            userSettings.UserContactInfo.LastModifiedUtc = DateTime.UtcNow;
                            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, user.email, userSettings);
                            
                            // Update GALCache
                            user.DisplayAs = userSettings.UserContactInfo.DisplayAs;
                            user.FullName = userSettings.UserContactInfo.FullName;
                            // The updated display name and full name are written into the cache,
                            // and the whole cache is saved back for the domain.
                            galCache.RawUserList[index] = user;
                            RemoteWrapper.SetGAL(Global.CurrentUser, Global.CurrentUser.Domain, galCache);
                            break;
                        }
                        index++;
                    }
                }
                else
                {
                    // The access check is repeated at save time, so a read-only share cannot save
                    // even if the button was shown.
                    if (m_shared && (int)m_access < (int)ShareAccess.Full)
                        return;

                    // Applys the new settings and writes out the changes to the database
                    AddressBook book = WebHelper.Current.GetUserAddressBook(wucContactInfo.SelectedIndex);

                    ContactData contact = wucContactInfo.ContactData;


                    if (contact != null)
                    {
                        // photoVersion is incremented on every save, whether or not the photo
                        // changed.
                        contact.photoVersion++;
                        book.AddContact(contact);
                        foreach (ContactGroupData groupData in wucContactInfo.SelectedGroups)
                        {
                            // The contact is added to each selected group by group ID before the
                            // book is saved once.
                            book.GetGroup(groupData.ID).AddContact(contact);
                        }
                        book.Save();
                    }
                }
                GoToContactsList();
            }
            catch (UserInputException ex)
            {
                ResultFailure = ex.Message;
            }
        }
        
        /// <summary>
        /// Downloads the VCard file containing this contact's info
        /// </summary>
        private void btnDownloadVCard_Click(object sender, EventArgs e)
        {
            try
            {
                ContactData contact = wucContactInfo.ContactData;
                // The original addresses are copied first, so they can be restored after the
                // download changes the list.
                List<string> emails = new List<string>(contact.EmailAddressList);
                if (wucContactInfo.ShowEmailAddressAsSecondary)
                {
                    // Temporarily set the contact's email address list to the primary email address
                    contact.EmailAddressList.Clear();
                    // When the address is shown as secondary, the vCard carries only the primary
                    // address.
                    contact.EmailAddressList.Add(wucContactInfo.PrimaryEmailAddress);
                }

                BrowserDownload fileDownloader = new BrowserDownload(Context);
                fileDownloader.BrowserSaveAsVcf(contact);

                // The list is restored only when the download returns normally. The catch below
                // only handles UserInputException.
                contact.EmailAddressList.Clear();
                contact.EmailAddressList.AddRange(emails);
            }
            catch (UserInputException ex)
            {
                ResultFailure = ex.Message;
            }
        }
        #endregion
    }
}
