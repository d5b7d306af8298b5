/*
 * Keeps one helper per session that reads the sharing-related query string values of the current
 * request and works out how much access the current user has to a shared item. Access comes from
 * the user's share connectors: GetAccessToShareWS picks the strongest matching connector, and
 * VerifyAccess resolves the resource owner as a user or a mailing list and throws when access is
 * None. ResourceOwnerUsername, driven by the "mapped" and "user" values, feeds those checks and
 * AddSharingQuery. The remaining members make a page's controls read-only and load address books
 * for the owner.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Web.SessionState;

using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Sharing
{
    public class WebHelper
    {
        private WebHelper() { }

        #region STATIC PROPERTIES
        /// <summary>
        /// Requires an active session; the instance is created on first access and then reused for
        /// the rest of that session.
        /// </summary>
        public static WebHelper Current
        {
            get
            {
                // Misc.WebHelper keeps its object under "SharingHelperObject": this one has a key of its own.
                if (HttpContext.Current.Session["SharingWebHelperObject"] == null)
                    HttpContext.Current.Session["SharingWebHelperObject"] = new WebHelper();
                return (WebHelper)HttpContext.Current.Session["SharingWebHelperObject"];
            }
        }
        #endregion

        public bool GetSharingItemFromQuery(out SharingItem result)
        {
            // A missing or unknown "type" gives false, with Folder as the fallback value. Matching
            // is case-insensitive.
            try { result = (SharingItem)Enum.Parse(typeof(SharingItem), HttpContext.Current.Request.QueryString["type"], true); return true; }
            catch { result = SharingItem.Folder; return false; }
        }

        /// <summary>
        /// Gives true with the raw "data" value when the key is present, even if the value is
        /// empty, and false with null when it is absent. GetFolderFromQuery does the same for
        /// "folder".
        /// </summary>
        public bool GetDataFromQuery(out string result)
        {
            result = HttpContext.Current.Request.QueryString["data"];

            if (result != null)
                return true;

            return false;
        }

        public bool GetFolderFromQuery(out string result)
        {
            result = HttpContext.Current.Request.QueryString["folder"];

            if (result != null)
                return true;

            return false;
        }

        /// <summary>
        /// Matching trims and ignores case, so "?mode= Edit " gives true. The return value is true
        /// on every path; only result tells a match from a miss.
        /// </summary>
        bool GetBoolFromQuery(string queryKey, string trueValue, out bool result)
        {
            string queryValue = HttpContext.Current.Request.QueryString[queryKey];
            if (queryValue != null && queryValue.Trim().ToLowerInvariant() == trueValue.Trim().ToLowerInvariant())
            {
                result = true;
                return true;
            }

            result = false;
            return true;
        }

        /// <summary>
        /// Reads "people=user" here and "mode=edit" below through GetBoolFromQuery, so both methods
        /// return true even when the key is absent.
        /// </summary>
        public bool IsPeopleUser(out bool result)
        {
            return GetBoolFromQuery(
                "people",
                "user",
                out result);
        }

        public bool IsModeEdit(out bool result)
        {
            return GetBoolFromQuery(
                "mode",
                "edit",
                out result);
        }

        /// <summary>
        /// Finds the folder by name, ignoring case, among the folders ListFolders returns. The
        /// first match wins, and Folder.Empty means no match. The overload below does the same with
        /// an address passed in directly.
        /// </summary>
        public Folder GetUserFolder(UserData shareuser, UserData owner, string folderID)
        {
            foreach (Folder f in RemoteWrapper.ListFolders(shareuser, owner.EmailAddress))
            {
                if (f.Name.ToLowerInvariant() == folderID.ToLowerInvariant())
                    return f;
            }
            return Folder.Empty;
        }

        public Folder GetUserFolder(UserData shareuser, string email, string folderID)
        {
            foreach (Folder f in RemoteWrapper.ListFolders(shareuser, email))
            {
                if (f.Name.ToLowerInvariant() == folderID.ToLowerInvariant())
                    return f;
            }
            return Folder.Empty;
        }

        public enum Mode
        {
            Add,
            Edit,
            Delete
        }
        /// <summary>
        /// Returns false with Add both when "mode" is missing and when its value is not add, edit
        /// or delete; the comparison ignores case.
        /// </summary>
        public bool GetMode(out Mode mode)
        {
            string queryValue = HttpContext.Current.Request.QueryString["mode"];
            if (queryValue == null)
            {
                mode = Mode.Add;
                return false;
            }
            switch (queryValue.ToLowerInvariant())
            {
                case ("add"):
                    mode = Mode.Add;
                    return true;
                case ("edit"):
                    mode = Mode.Edit;
                    return true;
                case ("delete"):
                    mode = Mode.Delete;
                    return true;
            }

            mode = Mode.Add;
            return false;
        }

        public static ShareAccess GetAccessToShareWS(UserData shareuser, string ownerUsername, SharingItem shareType, string itemID)
        {
            try
            {
                // A null or empty id becomes the type name plus an underscore, so Folder with no
                // id looks for "folder_" after lowercasing.
                if (itemID == null || itemID.Length == 0)
                    itemID = shareType.ToString() + "_";

                itemID = itemID.ToLowerInvariant();

                // Holds the best connector found so far; null means that none has matched yet.
                ShareConnectorData currentShare = null;
                ownerUsername = ownerUsername.ToLowerInvariant();
                ShareConnectorData[] shares = RemoteWrapper.GetUsersShareConnectors(shareuser);
                // A connector counts only if its item id and owner match ignoring case and its
                // type matches. Create-level connectors are skipped except for distribution lists.
                // Among the connectors that remain, the one with the largest ShareAccess value
                // wins.
                foreach (ShareConnectorData share in shares)
                {
                    if(itemID != share.ItemID.ToLowerInvariant())
                        continue;
                    if (share.ShareType != shareType)
                        continue;
                    if (share.OwnerUsername.ToLowerInvariant() != ownerUsername)
                        continue;
                    if (share.Access == ShareAccess.Create && shareType != SharingItem.DistributionLists)
                        continue;

                    if (currentShare == null)
                        currentShare = share;
                    else if (currentShare.Access < share.Access)
                        currentShare = share;
                }

                // With no connector, the owner gets Owner and anyone else gets None. Any exception,
                // including a null owner name, also yields None.
                if (currentShare == null && shareuser.userName.ToLowerInvariant() == ownerUsername)
                {
                    return ShareAccess.Owner;
                }
                else if (currentShare == null)
                {
                    return ShareAccess.None;
                }

                return currentShare.Access;
            }
            catch
            {
                return ShareAccess.None;
            }
        }

        /// <summary>
        /// Instance wrapper over the static check, so callers can go through Current.
        /// </summary>
        public ShareAccess GetAccessToShare(UserData shareuser, string ownerUsername, SharingItem shareType, string itemID)
        {
            return GetAccessToShareWS(shareuser, ownerUsername, shareType, itemID);
        }

        public bool IsSharedResource
        {
            get
            {
                string queryValue = HttpContext.Current.Request.QueryString["mapped"];
                if (queryValue == null)
                    return false;

                // true.ToString() is "True", so "mapped=true" and "mapped=TRUE" both count; any
                // other value gives false.
                if (queryValue.ToLowerInvariant() == true.ToString().ToLowerInvariant())
                    return true;
                else
                    return false;
            }
        }

        public UserData GetResourceOwner()
        {
            // The owner is looked up as ResourceOwnerUsername plus "@" plus the current user's
            // domain.
            return RemoteWrapper.GetUser(Global.CurrentUser, ResourceOwnerUsername + "@" + Global.CurrentUser.domain);
        }

        public string ResourceOwnerUsername
        {
            get
            {
                // Outside a mapped request, or when there is no "user" value, the current user
                // owns the resource. An owner name taken from the query is lowercased.
                if (!IsSharedResource)
                    return Global.CurrentUser.userName;
                else
                {
                    string queryValue = HttpContext.Current.Request.QueryString["user"];
                    if (queryValue == null)
                        return Global.CurrentUser.userName;
                    else
                        return queryValue.ToLowerInvariant();
                }
            }
        }

        #region Verify Access
        /// <summary>
        /// Callers get an exception rather than a None access: every path that leaves access at
        /// None throws. On success, shared repeats IsSharedResource.
        /// </summary>
        public void VerifyAccess(SharingItem item, string itemID, out bool shared, out ShareAccess access)
        {
            try
            {
                string username = String.Empty;
                access = ShareAccess.None;
                UserData foundUser = null;
                try
                {
                    // A failed lookup is treated like a missing user, which sends control to the
                    // mailing-list branch.
                    foundUser = RemoteWrapper.GetUser(Global.CurrentUser, ResourceOwnerUsername + "@" + Global.CurrentUser.domain);
                }
                catch (Exception)
                {
                    foundUser = null;
                    access = ShareAccess.None;
                }

                if (foundUser != (UserData)null)
                {
                    username = foundUser.userName;
                    // The found user's own name, not the query value, is passed as the owner to
                    // the connector check.
                    access = Current.GetAccessToShare(Global.CurrentUser, username, item, itemID);
                }
                else
                {
                    // When no user matches, the owner name is tried as a mailing list. Its
                    // moderator or a domain admin gets Full.
                    ZallaLio.Config.MailingLists.MailingList foundML = RemoteWrapper.GetMailListByName(Global.CurrentUser, ResourceOwnerUsername);
                    if (foundML != null)
                    {
                        username = ResourceOwnerUsername + "@" + Global.CurrentUser.domain;
                        if (foundML.ModeratorAddress == Global.CurrentUser.userName || Global.CurrentUser.securityFlags.IsDomainAdmin)
                            access = ShareAccess.Full;
                        else
                            access = ShareAccess.None;
                    }
                    
                    // A connector with a matching item id, type and owner can raise access, since
                    // it is compared with >=.
                    ShareConnectorData[] shares = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
                    foreach (ShareConnectorData share in shares)
                    {
                        if (share.ItemID.EqualsInvariant(itemID) && share.ShareType == item && share.OwnerUsername.EqualsInvariant(ResourceOwnerUsername) && share.Access >= access)
                            access = share.Access;
                    }
                }

                if (access == ShareAccess.None)
                {
                    shared = false;
                    throw new Exception(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing_NoAccessToResource"));
                }

                shared = IsSharedResource;
                return; 
            }
            catch
            {
                throw new Exception(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing_ResourceUnavailable"));
            }
        }

        public bool VerifyAccessAjax(SharingItem item, string itemID, out bool shared, out ShareAccess access)
        {
            shared = false;
            access = ShareAccess.None;
            // Without both "user" and "mapped" in the query, nothing is checked and false is
            // returned with shared false and access None. Otherwise VerifyAccess runs and may
            // throw.
            if (HttpContext.Current.Request.QueryString["user"] == null || HttpContext.Current.Request.QueryString["mapped"] == null)
                return false;

            VerifyAccess(item, itemID, out shared, out access);
            return true;
        }
        #endregion

        #region Get / Set Shared Resources
        public ShareConnectorData GetUsersShareConnector(UserData user, SharingItem type, string id)
        {
            // Returns the first connector of the given type whose item id matches ignoring case
            // and whose owner is ResourceOwnerUsername; returns null if there is none.
            id = id.ToLowerInvariant();

            foreach (ShareConnectorData share in RemoteWrapper.GetUsersShareConnectors(user))
            {
                if (share.ShareType == type && share.ItemID.ToLowerInvariant() == id && ResourceOwnerUsername.ToLowerInvariant() == share.OwnerUsername.ToLowerInvariant())
                {
                    return share;
                }
            }

            return null;
        }

        public void SetReadOnly(CustomPage page)
        {
            // Starts from the page's top-level controls; SetControlReadOnly recurses from there.
            foreach(Control control in page.Controls)
                SetControlReadOnly(control);
        }

        public void SetControlReadOnly(Control control)
        {
            // Children are handled before the control itself, so the whole subtree is covered.
            // Only text boxes, labels, check boxes, drop-down lists and hyperlinks change; other
            // controls keep their state.
            foreach (Control subcontrol in control.Controls)
                SetControlReadOnly(subcontrol);

            if (control is TextBox)
            {
                TextBox tb = (TextBox)control;
                tb.ReadOnly = true;
                if (tb.TextMode != TextBoxMode.MultiLine)
                    tb.BorderStyle = BorderStyle.None;
            }
            else if (control is Label)
            {
                Label lb = (Label)control;
                lb.Enabled = false;
            }
            else if (control is CheckBox)
            {
                CheckBox cb = (CheckBox)control;
                cb.Enabled = false;
            }
            else if (control is DropDownList)
            {
                DropDownList ddl = (DropDownList)control;
                ddl.Enabled = false;
                ddl.BorderStyle = BorderStyle.None;
            }
            else if (control is HyperLink)
            {
                HyperLink hl = (HyperLink)control;
                // Hyperlinks stay visible but lead nowhere: the href attribute is removed and the
                // underline is dropped.
                hl.NavigateUrl = "#";
                hl.Attributes.Remove("href");
                hl.Style.Add("text-decoration", "none");
            }
        }
        #endregion

        public string AddSharingQuery(string url)
        {
            // A separator is added only when needed: "page.aspx" gets "?", "page.aspx?a=1" gets
            // "&", and "page.aspx?" gets nothing.
            int index = url.LastIndexOf('?');
            if (index >= 0 && index < url.Length - 1)
                url += '&';
            else if (index < 0)
                url += '?';

            // Only the appended part is lowercased, so True becomes "mapped=true" and the encoded
            // owner name is lowercased too; the rest of the URL keeps its case.
            return (url += String.Format("mapped={0}&user={1}", IsSharedResource.ToString(), HttpUtility.UrlEncode(ResourceOwnerUsername)).ToLowerInvariant());
        }

        public RenbeRix.HelperClasses.Contacts.AddressBook GetUserAddressBook(string username, int startIndex, int endIndex, string category)
        {
            // If loading fails, a new AddressBook is returned instead of an exception being
            // thrown. The whole book loads: startIndex, endIndex and category select nothing.
            try { return RenbeRix.HelperClasses.Contacts.AddressBook.LoadUserAddressBook(username + '@' + Global.CurrentUser.domain); }
            catch { return new RenbeRix.HelperClasses.Contacts.AddressBook(username); }
        }

        public RenbeRix.HelperClasses.Contacts.AddressBook GetUserAddressBook(int startIndex, int endIndex, string category)
        {
            return GetUserAddressBook(ResourceOwnerUsername, startIndex, endIndex, category);
        }

        public RenbeRix.HelperClasses.Contacts.AddressBook GetUserAddressBook(string username)
        {
            // Uses the same load-or-new fallback as above and qualifies the name with the current
            // user's domain, so "bob" becomes "bob@" plus that domain.
            try { return RenbeRix.HelperClasses.Contacts.AddressBook.LoadUserAddressBook(username + '@' + Global.CurrentUser.domain); }
            catch { return new RenbeRix.HelperClasses.Contacts.AddressBook(username); }
        }

        public RenbeRix.HelperClasses.Contacts.AddressBook GetUserAddressBook()
        {
            return GetUserAddressBook(ResourceOwnerUsername);
        }
    }
}
