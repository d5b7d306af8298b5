/*
 * Two helpers for web pages. ZallaLioPaths lazily caches two paths, and WebHelper keeps one
 * instance per session. WebHelper reads the request's query string ("user", "type", "data",
 * "people", "mode") to tell whether the page is showing another owner's resource. It works out the
 * current user's access level from share connectors, and it can make a page read-only. Typical
 * flow: ResourceOwnerUsername comes from the query; VerifyAccess resolves that owner as a user or
 * a mailing list; GetAccessToShare then hands off to GetAccessToShareWS, which scans share
 * connectors. AddSharingQuery writes "mapped" and "user" back into links so later requests keep
 * the same owner context.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.HelperClasses.Contacts;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix;

namespace RenbeRix.HelperClasses.Misc
{
    public static class ZallaLioPaths
    {
        /// <summary>
        /// These fields are static, so one cached value is shared by every request and session in
        /// the application.
        /// </summary>
        private static string _mailProcessingPath = "";
        private static string _mailProcessingWebPath = "";

        public static string MailProcessingPath
        {
            get
            {
                // An empty string marks "not yet built"; the path is computed (and the folder made) on first
                // read and never recomputed afterwards.
                if (_mailProcessingPath == "")
                    _mailProcessingPath = RenbeRix.HelperClasses.ZallaLioPaths.MailProcessingPath;

                return _mailProcessingPath;
            }
        }

        /// <summary>
        /// Built from the virtual application root. For example, a root of "/app/" gives
        /// "/app/MailProcessing/". Like the path above, it is computed once and then reused.
        /// </summary>
        public static string MailProcessingWebPath
        {
            get
            {
                if (_mailProcessingWebPath == "")
                    _mailProcessingWebPath = EvbeDex.Web.WebPath.VirtualAppPath + "MailProcessing/";

                return _mailProcessingWebPath;
            }
        }
    }

    /// <summary>
    /// Helper methods for sharing
    /// </summary>
    [Serializable]
    public class WebHelper
    {
        /// <summary>
        /// Parsed from the "mode" query parameter by GetMode.
        /// </summary>
        public enum Mode
        {
            Add = 0,
            Edit = 1,
            Delete = 2
        }


        /// <summary>
        /// The constructor is private, so instances can only come from Current.
        /// </summary>
        private WebHelper()
        {

        }

        /// <summary>
        /// Creates one instance per session on first access, under the key "SharingHelperObject",
        /// and returns it on later calls. This needs a current request with session state; without
        /// one, the access throws.
        /// </summary>
        public static WebHelper Current
        {
            get 
            {
                if(HttpContext.Current.Session["SharingHelperObject"] == null)
                    HttpContext.Current.Session["SharingHelperObject"] = new WebHelper();

                return (WebHelper)HttpContext.Current.Session["SharingHelperObject"];
            }

        }

        /// <summary>
        /// True when the "user" query parameter is missing or names someone other than the current
        /// user. So a page with no "user" parameter counts as shared.
        /// </summary>
        public bool IsSharedResource
        {
            get
            {
                string usernameQuery = HttpContext.Current.Request.QueryString["user"];

                return usernameQuery == null 
                    || !usernameQuery.EqualsInvariant(Global.CurrentUser.UserName);
            }
        }

        /// <summary>
        /// With ?user=Bob, a user "alice" gets "bob". With no "user" parameter, IsSharedResource is
        /// true but the current user's name is still returned.
        /// </summary>
        public string ResourceOwnerUsername
        {
            get
            {
                if (IsSharedResource)
                {
                    string usernameQuery = HttpContext.Current.Request.QueryString["user"];

                    if (usernameQuery != null)
                        return usernameQuery.ToLowerInvariant();
                    else
                        return Global.CurrentUser.UserName;
                }
                else return Global.CurrentUser.UserName;
            }
        }

        /// <summary>
        /// "type" is parsed ignoring case, so "calendar" gives Calendar. A missing or unparseable
        /// value sets Undefined and returns false.
        /// </summary>
        public bool GetSharingItemFromQuery(out ZallaLio.RemoteInterface.Sharing.SharingItem result)
        {
            try
            {
                result = (ZallaLio.RemoteInterface.Sharing.SharingItem)Enum.Parse(typeof(ZallaLio.RemoteInterface.Sharing.SharingItem), HttpContext.Current.Request.QueryString["type"], true);
                return true;
            }
            catch
            {
                result = ZallaLio.RemoteInterface.Sharing.SharingItem.Undefined;
                return false;
            }
        }

        /// <summary>
        /// Returns the raw "data" value. The result is false only when the parameter is absent; an
        /// empty value still counts as present.
        /// </summary>
        public bool GetDataFromQuery(out string result)
        {
            result = HttpContext.Current.Request.QueryString["data"];

            return (result != null);
        }

        /// <summary>
        /// The flag is true only when the trimmed parameter equals the trimmed trueValue. Both
        /// branches return true, so callers learn the answer only through result.
        /// </summary>
        private bool GetBoolFromQuery(string queryKey, string trueValue, out bool result)
        {
            string peopleQuery = HttpContext.Current.Request.QueryString[queryKey];

            if (peopleQuery != null && peopleQuery.Trim().EqualsInvariant(trueValue.Trim()))
            {
                result = true;
                return true;
            }
            else
            {
                result = false;
                return true;
            }
        }

        /// <summary>
        /// For example, "?people=user" sets result to true, while any other value or a missing
        /// parameter sets it to false.
        /// </summary>
        public bool IsPeopleUser(out bool result)
        {
            return GetBoolFromQuery("people", "user", out result);
        }

        /// <summary>
        /// A missing or unrecognised mode yields Add with a false return. This lets callers tell a
        /// defaulted Add apart from an explicit "mode=add".
        /// </summary>
        public bool GetMode(out Mode mode)
        {
            string str = HttpContext.Current.Request.QueryString["mode"];
            if (str == null)
            {
                mode = Mode.Add;
                return false;
            }

            switch (str.ToLowerInvariant())
            {
                case "add":
                    mode = Mode.Add;
                    return true;
                case "edit":
                    mode = Mode.Edit;
                    return true;
                case "delete":
                    mode = Mode.Delete;
                    return true;
                default:
                    mode = Mode.Add;
                    return false;
            }
        }

        /// <summary>
        /// Overload for callers that do not need to know whether the resource is a domain resource.
        /// </summary>
        public static ZallaLio.RemoteInterface.Sharing.ShareAccess GetAccessToShareWS(ZallaLio.RemoteInterface.DataClasses.UserData shareuser, string ownerUsername, ZallaLio.RemoteInterface.Sharing.SharingItem shareType, string itemID)
        {
            bool isDomainResource = false;
            return GetAccessToShareWS(shareuser, ownerUsername, shareType, itemID, out isDomainResource);
        }

        /// <summary>
        /// Normalizes itemID and ownerUsername, then scans shareuser's share connectors for one
        /// that matches the item, the type and the owner. If none matches, the owner gets Owner
        /// access and everyone else gets None. Any exception, such as a null ownerUsername or a
        /// failed remote call, yields None with isDomainResource false.
        /// </summary>
        public static ZallaLio.RemoteInterface.Sharing.ShareAccess GetAccessToShareWS(ZallaLio.RemoteInterface.DataClasses.UserData shareuser, string ownerUsername, ZallaLio.RemoteInterface.Sharing.SharingItem shareType, string itemID, out bool isDomainResource)
        {
            try
            {
                isDomainResource = false;
                // An empty id means the type's default item. For example, Calendar becomes
                // "Calendar_" and then "calendar_" after lowercasing. The "default" calendar id
                // below maps to the same value.
                if (string.IsNullOrEmpty(itemID))
                    itemID = shareType.ToString() + "_";

                if (shareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar && itemID.EqualsInvariant("default"))
                    itemID = "Calendar_";

                // Lowercased so it can be compared with the lowercased share.ItemID in the loop,
                // which makes item matching independent of case.
                itemID = itemID.ToLowerInvariant();

                ZallaLio.RemoteInterface.Sharing.ShareConnectorData shareAccess = null;

                ownerUsername = ownerUsername.ToLowerInvariant();

                // Check his shareconnectors for shares that give him access
                foreach (ShareConnectorData share in RemoteWrapper.GetUsersShareConnectors(shareuser))
                {
                    if (itemID != share.ItemID.ToLowerInvariant())
                        continue;

                    if (share.ShareType != shareType)
                        continue;

                    if (!share.OwnerUsername.EqualsInvariant(ownerUsername))
                        continue;

                    // && binds tighter than ||, so calendars always qualify and other types
                    // qualify with any access but Create. The break takes the first qualifying
                    // share, not the highest.
                    if (share.Access != ShareAccess.Create && shareType != SharingItem.Calendar || (shareType == SharingItem.Calendar))
                        if (shareAccess == null || shareAccess.Access < share.Access)
                        {
                            shareAccess = share;
                            isDomainResource = share.IsDomainResource;
                            break;
                        }
                }

                // If no share was found and this user is the owner give him access
                if (shareAccess == null && shareuser.UserName.EqualsInvariant(ownerUsername))
                {
                    return ZallaLio.RemoteInterface.Sharing.ShareAccess.Owner;
                }

                // if no share was found give him no access
                if (shareAccess == null)
                {
                    return ShareAccess.None;
                }

                // Return the share's access
                return shareAccess.Access;
            }
            catch
            {
                isDomainResource = false;
                return ShareAccess.None;
            }
        }

        /// <summary>
        /// These instance overloads only delegate to the static version, so pages can call them
        /// through Current.
        /// </summary>
        public ZallaLio.RemoteInterface.Sharing.ShareAccess GetAccessToShare(ZallaLio.RemoteInterface.DataClasses.UserData shareuser, string ownerUsername, ZallaLio.RemoteInterface.Sharing.SharingItem shareType, string itemID)
        {
            bool isDomainResource = false;
            return GetAccessToShare(shareuser, ownerUsername, shareType, itemID, out isDomainResource);
        }

        public ZallaLio.RemoteInterface.Sharing.ShareAccess GetAccessToShare(ZallaLio.RemoteInterface.DataClasses.UserData shareuser, string ownerUsername, ZallaLio.RemoteInterface.Sharing.SharingItem shareType, string itemID, out bool isDomainResource)
        {
            return GetAccessToShareWS(shareuser, ownerUsername, shareType, itemID, out isDomainResource);
        }

        public UserData GetResourceOwner()
        {
            return RemoteWrapper.GetUser(Global.CurrentUser, ResourceOwnerUsername + "@" + Global.CurrentUser.Domain);
        }

        public void VerifyAccess(SharingItem item, string itemID, out bool shared, out ShareAccess access)
        {
            bool isDomainResource = false;
            VerifyAccess(item, itemID, out shared, out access, out isDomainResource);
        }

        /// <summary>
        /// Resolves the resource owner. If the owner is a user, access comes from that user's share
        /// connectors. If not, the owner name is treated as a mailing list: the moderator or a
        /// domain admin gets Full, and the current user's connectors may then raise or keep that
        /// level. The out value shared is false for the owner; otherwise it follows
        /// IsSharedResource.
        /// </summary>
        public void VerifyAccess(SharingItem item, string itemID, out bool shared, out ShareAccess access, out bool isDomainResource)
        {
            try
            {
                isDomainResource = false;
                access = ShareAccess.None;

                UserData sharedUser = null;
                // Uses an inner try so that a failed user lookup sends control to the mailing-list
                // branch instead of the outer catch.
                try
                {
                    sharedUser = RemoteWrapper.GetUser(Global.CurrentUser, ResourceOwnerUsername + "@" + Global.CurrentUser.Domain);
                }
                catch (Exception)
                {
                    sharedUser = null;
                    access = ShareAccess.None;
                }

                if (sharedUser != null)
                {
                    // The resource is OUR resource, or is someone else's that we can return to!
                    access = Current.GetAccessToShare(Global.CurrentUser, sharedUser.UserName, item, itemID, out isDomainResource);
                }
                else
                {
                    MailingList sharingList = RemoteWrapper.GetMailListByName(Global.CurrentUser, ResourceOwnerUsername);

                    // Mailing list moderators and domain admins get full control of the list's resource
                    if (sharingList != null)
                        if (sharingList.ModeratorAddress == Global.CurrentUser.UserName || Global.CurrentUser.SecurityFlags.IsDomainAdmin)
                            access = ShareAccess.Full;
                        else
                            access = ShareAccess.None;

                    // See if we have access to the resource
                    foreach (ShareConnectorData sc in RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser))
                    {
                        if (sc == null) continue;
                        if (sc.ShareType != item)
                            continue;
                        if (sc.OwnerUsername == null || !sc.OwnerUsername.EqualsInvariant(ResourceOwnerUsername))
                            continue;
                        // Because of the >= test, a connector never lowers the level already
                        // found. The first connector at or above the current level wins, and
                        // starting from None, any matching connector qualifies.
                        if (sc.ItemID.EqualsInvariant(itemID) && sc.Access >= access)
                        {
                            access = sc.Access;
                            break;
                        }
                    }
                }

                if (access == ShareAccess.None)
                {
                    shared = false;
                    // This exception is caught by the outer catch below, so the caller receives
                    // the ResourceUnavailable message rather than this one.
                    throw new Exception(GlobalStrings.Sharing_NoAccessToResource);
                }

                // We're the resource owner so we won't consider it shared. Simply ignore then.
                if (ResourceOwnerUsername.EqualsInvariant(Global.CurrentUser.UserName))
                    shared = false;
                else
                    shared = IsSharedResource;

            }
            catch
            {
                // Every failure in this method, including the no-access case, reaches the caller
                // as this one exception type and message.
                throw new Exception(GlobalStrings.Sharing_ResourceUnavailable);
            }
        }

        /// <summary>
        /// Only id is lowercased before comparing. The owner matched is ResourceOwnerUsername from
        /// the query, not the user argument. Returns the first matching connector, or null if none
        /// matches.
        /// </summary>
        public ShareConnectorData GetUsersShareConnector(UserData user, SharingItem type, string id)
        {
            id = id.ToLowerInvariant();

            foreach (ShareConnectorData shareconnector in RemoteWrapper.GetUsersShareConnectors(user))
            {
                if (shareconnector.ShareType == type &&
                    shareconnector.ItemID.EqualsInvariant(id) &&
                    ResourceOwnerUsername.EqualsInvariant(shareconnector.OwnerUsername))
                    return shareconnector;
            }
            return null;
        }

        /// <summary>
        /// Walks only the page's top-level controls; SetControlReadOnly recurses into their
        /// children.
        /// </summary>
        public void SetReadOnly(CustomPage page)
        {
            foreach (Control cont in page.Controls)
                SetControlReadOnly(cont);
        }

        /// <summary>
        /// Recurses into children before changing the control itself, so whole subtrees are
        /// covered. Controls of types not listed below are left unchanged. Since RadioButton
        /// derives from CheckBox, radio buttons are disabled too.
        /// </summary>
        public void SetControlReadOnly(Control control)
        {
            foreach (Control cont in control.Controls)
            {
                SetControlReadOnly(cont);
            }

            if (control is TextBox)
            {
                TextBox tb = (TextBox)control;
                tb.ReadOnly = true;

                // Multi-line text boxes keep their border.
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
                hl.NavigateUrl = "#";
                hl.Attributes.Remove("href");
                hl.Style.Add("text-decoration", "none");
            }
        }

        /// <summary>
        /// "page.aspx" becomes "page.aspx?mapped=true&amp;user=bob". "page.aspx?x=1" gets "&amp;"
        /// before the new pair. A URL ending in "?" is appended to directly. Only the added part is
        /// lowercased, which turns "True" into "true" and also lowercases any escapes in the
        /// encoded username.
        /// </summary>
        public string AddSharingQuery(string url)
        {
            int queryIndicatorIndex = url.LastIndexOf('?');
            if (queryIndicatorIndex >= 0 && queryIndicatorIndex < url.Length - 1)
            {
                // string currently has other queries.. account for that
                url += "&";
            }
            else if (queryIndicatorIndex < 0)
            {
                // string is just a url, no trailing query character detected
                url += "?";
            }
            return url + string.Format("mapped={0}&user={1}", IsSharedResource, HttpUtility.UrlEncode(ResourceOwnerUsername)).ToLowerInvariant();
        }

        /// <summary>
        /// Loads the book at username@current domain. If loading fails, it returns a new
        /// AddressBook built from the bare username, so callers never get null.
        /// </summary>
        public AddressBook GetUserAddressBook(string username)
        {
            try
            {
                return AddressBook.LoadUserAddressBook(username + "@" + Global.CurrentUser.Domain);
            }
            catch
            {
                return new AddressBook(username);
            }
        }

        /// <summary>
        /// Loads the address book of the resource owner taken from the query, not necessarily the
        /// current user's.
        /// </summary>
        public AddressBook GetUserAddressBook()
        {
            return GetUserAddressBook(ResourceOwnerUsername);
        }
    }
}
