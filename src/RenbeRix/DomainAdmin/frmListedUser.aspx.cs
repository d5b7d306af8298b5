/*
 * Adds or edits one address on a mailing list's poster blacklist or whitelist in a popup. OnInit
 * reads listtype, listid and entryid from the query string and either loads the existing entry or
 * creates a new one for that list type. Page_Load checks on every request that the user is a
 * domain admin or the list's moderator, and on first load shows the stored address. Saving writes
 * the address and list id into the entry held from OnInit and closes the popup.
 */
using System;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using RenbeRix.UserControls;
using ZallaLio.Config.MailingLists;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using ZallaLio.RemoteInterface.DataClasses;

///<summary>
///RenbeRix Page
///</summary>
namespace RenbeRix.DomainAdmin
{
    ///<summary>
    ///frmListedUser class.
    ///</summary>
    public class frmListedUser : CustomPage
    {
        private PosterBlacklistEntry _blacklistEntry;
        private PosterWhitelistEntry _whitelistEntry;

        protected EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveIcon;
        protected EvbeDex.HyperControls.SettingsContainer Settings;
        protected EvbeDex.HyperControls.TextSetting EmailAddressSetting;

        private int PassedEntryId { get; set; }
        private int PassedListId { get; set; }
        private string PassedListType { get; set; }

        protected override void OnInit(EventArgs e)
        {
            PassedListType = Request.QueryString["listtype"];
            PassedListId = Request.QueryInt("listid");
            PassedEntryId = Request.QueryInt("entryid");

            base.OnInit(e);
            SaveIcon.Click += SaveIconOnClick;

            switch (PassedListType)
            {
                case "blacklist":
                    // An entryid of 0 means a new entry; any other id loads the stored entry from
                    // the server.
                    _blacklistEntry = PassedEntryId == 0
                        ? new PosterBlacklistEntry()
                        : HelperClasses.RemoteWrapper.GetMailListBlacklistEntry(Global.CurrentUser, PassedEntryId);

                    Title = HelperClasses.Strings.DomainAdmin.frmListedUser.BlacklistedUser;
                    break;

                case "whitelist":
                    _whitelistEntry = PassedEntryId == 0
                        ? new PosterWhitelistEntry()
                        : HelperClasses.RemoteWrapper.GetMailListWhiteListEntry(Global.CurrentUser, PassedEntryId);
                    Title = HelperClasses.Strings.DomainAdmin.frmListedUser.WhitelistedUser;
                    break;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Do The Authentication, on every request so that the save's postback is checked too
            MailingList associatedList = HelperClasses.RemoteWrapper.GetMailListById(Global.CurrentUser, PassedListId);

            // Access is granted to domain admins, or to the user whose email address equals the
            // list's moderator address; the list is fetched first because that address comes from
            // it.
            DoSecurityCheck
                (ud => ud.SecurityFlags.IsDomainAdmin || associatedList.ModeratorAddress.EqualsInvariant(ud.EmailAddress));

            if (!IsPostBack)
            {
                // Only existing entries pre-fill the field, so a new entry starts blank.
                if (PassedEntryId != 0)
                {
                    EmailAddressSetting.Text = PassedListType == "blacklist" ? _blacklistEntry.EmailAddress : _whitelistEntry.EmailAddress;
                }
            }
        }

        /// <summary>
        /// Saving relies on the entry object created in OnInit for the same list type. The list id
        /// comes from the query string, so the entry is stored on the list named in the URL.
        /// </summary>
        private void SaveIconOnClick(object sender, EventArgs args)
        {
            if (!ValidateSettings())
                return;

            switch (PassedListType)
            {
                case "blacklist":
                    _blacklistEntry.EmailAddress = EmailAddressSetting.Text;
                    _blacklistEntry.MailingListID = PassedListId;
                    HelperClasses.RemoteWrapper.SaveMailListBlackListEntry(Global.CurrentUser, _blacklistEntry);
                    break;
                case "whitelist":
                    _whitelistEntry.EmailAddress = EmailAddressSetting.Text;
                    _whitelistEntry.MailingListID = PassedListId;
                    HelperClasses.RemoteWrapper.SAveMailListWhiteListEntry(Global.CurrentUser, _whitelistEntry);
                    break;
            }

            // The popup closes after either save. A listtype that matches neither case saves
            // nothing but still closes it.
            ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
        }
    }
}
