/*
 * Base page for the mobile views. It keeps the signed-in mobile user in session state and sets
 * header and footer text on the two mobile master pages. It also provides share-permission checks
 * that derived pages call from their own page methods. CanAccessShare approves the owner, or a
 * share connector of the current user that matches the owner and item type. ValidatePermissions
 * instead deserializes client JSON into the nested info types and asks WebHelper for the access
 * level. The nested info classes are the JSON shapes that derived pages serialize into hidden
 * fields and deserialize in their web methods.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.RemoteInterface.Sharing;

namespace RenbeRix.Mobile.HelperClasses
{
    public class MobilePage : System.Web.UI.Page
    {
        #region Variables

        /// <summary>
        /// Per-request cache for CurrentUser; each new page instance starts with null, so its first
        /// read goes to session.
        /// </summary>
        private MobileUserEntity _currentUser;

        #endregion

        #region Declarations

        public MobileUserEntity CurrentUser
        {
            get
            {
                // Lookup order is this field, then the session entry, then UserHelper.CurrentUser.
                // The result of the last step is stored in session, so later requests skip
                // UserHelper.
                if (_currentUser == null)
                {
                    var user = Session["MobileCurrentUser"];
                    if (user == null)
                    {
                        _currentUser = UserHelper.CurrentUser;
                        Session["MobileCurrentUser"] = _currentUser;
                    }
                    else
                    {
                        // The cast throws if anything other than a MobileUserEntity was stored
                        // under this key.
                        _currentUser = (MobileUserEntity)user;
                    }                    
                }

                return _currentUser;
            }
            set
            {
                // Both caches are written, so this request and later ones see the new user.
                _currentUser = value;
                Session["MobileCurrentUser"] = _currentUser;
            }
        }

        #endregion

        #region Event Handlers

        override protected void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
        }

        #endregion

        #region Methods

        public void SetPageTitle(string pageTitle)
        {
            SetPageTitle(pageTitle, "main");
        }

        public void SetPageFooterStr(string footerStr)
        {
            SetPageFooterStr(footerStr, "main");
        }

        public void SetPageTitle(string pageTitle, string masterPage)
        {
            // Master is cast to the type named by masterPage, so callers must pass the name of the
            // page's real master; a mismatch throws on the cast. Any other name changes nothing.
            switch (masterPage)
            {
                case "main":
                    ((MasterPages.MobileMain)Master).PageTitleText = HttpUtility.HtmlEncode(pageTitle);
                    break;
                case "login":
                    ((MasterPages.MobileLogin)Master).PageTitleText = HttpUtility.HtmlEncode(pageTitle);
                    break;
            }
        }

        public void SetPageFooterStr(string footerStr, string masterPage)
        {
            switch (masterPage)
            {
                // The main master gets no footer text; only the login master receives one.
                case "main":
                    break;
                case "login":
                    ((MasterPages.MobileLogin)Master).PageFooterText = footerStr;
                    break;
            }
        }
        #endregion

        #region String Conversins

        /// <summary>
        /// UTF-8 bytes are encoded to Base64, e.g. "Hi" becomes "SGk=". FromBase64String reverses
        /// this and throws FormatException on input that is not valid Base64.
        /// </summary>
        public static string ToBase64String(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string FromBase64String(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        #endregion

        #region Structures

        // The owner, or a user the owner's item of that type is shared with: to read, or with
        // full access to write.
        protected static bool CanAccessShare(string ownerUsername, SharingItem type, bool write)
        {
            // Owners always pass, for both reading and writing their own items.
            if (ownerUsername.EqualsInvariant(Global.CurrentUser.UserName))
            {
                return true;
            }

            // Full access allows both read and write, while Read counts only when write is false.
            // So a Read share on a delete request yields false.
            return UserCache.GetUsersShareConnectors(Global.CurrentUser).Any(p => p.ShareType == type && p.OwnerUsername.EqualsInvariant(ownerUsername) && (p.Access == ShareAccess.Full || (!write && p.Access == ShareAccess.Read)));
        }

        public static GenericResult ValidatePermissions(string parameters, string action, ZallaLio.RemoteInterface.Sharing.SharingItem itemType)
        {
            var result = new GenericResult();
            result.Action = action;
            try
            {
                // This error text is set before any check and left in place on success, so callers
                // must go by Result, not Message. "addcat" gets the generic failure text instead
                // of the invalid-access text.
                result.Message = action.EqualsInvariant("addcat") ? GlobalStrings.FailedToCompleteOperation : GlobalStrings.InvalidAccess;
                result.Message = String.Format("{0},{1}", GlobalStrings.Error, result.Message);

                var javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                InfoBase infoBase = null;

                // Calendar requests carry a CalID and are read as EventInfo; other item types need
                // only the InfoBase fields.
                if (itemType == ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar)
                {
                    infoBase = (EventInfo)javaScriptSerializer.Deserialize(parameters, typeof(EventInfo));                   
                }
                else
                {
                    infoBase = (MobilePage.InfoBase)javaScriptSerializer.Deserialize(parameters, typeof(MobilePage.InfoBase));                    
                }

                var access = ShareAccess.None;
                string calID = (infoBase is EventInfo ? ((EventInfo)infoBase).CalID : "") ?? "";
                // Only the part of ResourceOwner before the first @ is passed on; a missing
                // ResourceOwner throws and ends in the catch.
                access = WebHelper.GetAccessToShareWS(Global.CurrentUser, infoBase.ResourceOwner.Split('@')[0], itemType, calID);
                if (access == ShareAccess.None || access == ShareAccess.None)
                {
                    result.Result = false;
                    return result;
                }

                result.Result = true;
                return result;
            }
            catch
            {
                // Any exception, such as malformed JSON, is reported as Result false.
                result.Result = false;
                return result;
            }
        }

        public class TaskInfo : InfoBase
        {
            public string TaskID;
        }

        public class NoteInfo : InfoBase
        {
            public string NoteID;
        }

        public class EventInfo : InfoBase
        {
            public string CalID;
        }

        public class ContactInfo : InfoBase
        {
            public string GalUserID;
            public string UserID;
        }

        /// <summary>
        /// Common JSON shape of an item; JavaScriptSerializer fills these public fields by name.
        /// </summary>
        public class InfoBase
        {
            public string Guid;
            public string ResourceOwner;
            public bool IsShared;
        }

        /// <summary>
        /// Returned to client script by the page methods. Action echoes the request and Message
        /// joins an error label and text with a comma.
        /// </summary>
        public struct GenericResult
        {
            public string Action;
            public string Message;
            public bool Result;
            public string ResultContent;
        }

        #endregion

    }
}
