/*
 * Lets the current user edit their own contact profile and saves it both to their mail settings
 * and to the domain's global address list entry. Init gives the contact control the tab strip and
 * marks it as coming from the address list. The first load fills the control from the stored
 * contact data. Save reads the edited data back, checks the birth date, writes the mail settings,
 * updates or adds the matching address list entry, and tells the browser to refresh the avatar
 * when the picture changed.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;

namespace RenbeRix.Main
{
    public class frmMyInfo : HelperClasses.CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuAccountProfile;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected UserControls.ContactInfo wucContactInfo;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem Tab1;
        protected EvbeDex.HyperControls.HyperTabItem Tab2;
        protected EvbeDex.HyperControls.HyperTabItem Tab3;
        protected EvbeDex.HyperControls.HyperTabItem Tab5;
        protected EvbeDex.HyperControls.HyperTabItem Tab4;

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            Load += frmMyInfo_Load;
            base.OnInit(e);
            // These properties are set after base initialization has run.
            wucContactInfo.isFromGal = true;
            wucContactInfo.TabStrip = TabStrip;
        }
        
        private void frmMyInfo_Load(object sender, EventArgs e)
        {
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "DropZone");
            Title = HelperClasses.GlobalStrings.AccountProfile;

            if (!IsPostBack)
            {
                wucContactInfo.ValidateEmailAddress = false;
                wucContactInfo.ShowEmailAddressAsSecondary = true;
                wucContactInfo.PrimaryEmailAddress = Global.CurrentUser.EmailAddress;
                // Filled only on the first request; on postbacks the control keeps what the user
                // typed.
                wucContactInfo.ContactData = HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).UserContactInfo;
                wucContactInfo.HideCategories();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            ZallaLio.RemoteInterface.DataClasses.ContactData editInfo;

            // Reading ContactData can throw a UserInputException for bad input; its message is
            // shown and nothing is saved.
            try
            {
                editInfo = wucContactInfo.ContactData;
            }
            catch (HelperClasses.UserInputException ex)
            {
                ResultFailure = ex.Message;
                return;
            }

            // An empty birth date is allowed. A non-empty one must parse with the invariant
            // culture, and the parsed value is only used as a check.
            if (editInfo.BirthDate.Length >= 1)
            {
                try
                {
                    DateTime d = DateTime.Parse(editInfo.BirthDate, CultureInfo.InvariantCulture);
                }
                catch
                {
                    ResultFailure = HelperClasses.Strings.Main.frmMyInfo.ValidDate;
                    return;
                }
            }

            ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData set = HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            // HideFromLdap is copied from the stored settings, so this page never changes it. The
            // address list entry below then receives that same stored value.
            editInfo.HideFromLdap = set.UserContactInfo.HideFromLdap;
            set.UserContactInfo = editInfo;
            HelperClasses.RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, set);

            ZallaLio.RemoteInterface.DataClasses.GALCache cache = HelperClasses.RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.Domain);
            ZallaLio.RemoteInterface.DataClasses.UserData modify = Global.CurrentUser;

            bool doAdd = true;
            // The match uses exact string equality on the address and does not stop at the first
            // hit, so every matching entry is updated. An entry is added only when none match.
            foreach (ZallaLio.RemoteInterface.DataClasses.GALUser info in cache.RawUserList)
            {
                if (info.email == modify.EmailAddress)
                {
                    info.FullName = editInfo.FullName;
                    info.DisplayAs = editInfo.DisplayAs;
                    info.HideFromLdap = editInfo.HideFromLdap;
                    info.guid = editInfo.Guid;
                    doAdd = false;
                }
            }

            if (doAdd)
                cache.RawUserList.Add(new ZallaLio.RemoteInterface.DataClasses.GALUser(editInfo.DisplayAs, modify.EmailAddress) { guid = editInfo.Guid, FullName = editInfo.FullName, HideFromLdap = editInfo.HideFromLdap });

            HelperClasses.RemoteWrapper.SetGAL(modify, modify.Domain, cache);

            // When a new picture was uploaded, a startup script passes the client-side
            // UpdateProfilePicture function the URL of the photo handler for this user's address
            // list entry.
            if (wucContactInfo.pictureChanged)
            {
                string path = string.Format("{0}EvbeDex-Contact-Photo?isgal=True&galUser={1}", EvbeDex.Web.WebPath.HttpAbsoluteRootPathFromHeader, Global.CurrentUser.EmailAddress);
                string message = string.Format("UpdateProfilePicture(\"{0}\");", path);
                ScriptManager.RegisterStartupScript(Page, GetType(), "updateAvatar", message, true);
            }

            ResultSuccess = HelperClasses.GlobalStrings.SettingsSaved;
        }
    }
}
