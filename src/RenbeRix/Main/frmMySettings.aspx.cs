/*
 * Hosts the shared user settings control and saves the user record, the forwarding list and the
 * mail settings together. Load shows the password requirements when the session flags the password
 * as weak, then lets the control render the form. Save fetches the three stored objects, lets the
 * control write its input into them, validates the email settings, clears the user's cached
 * calendars, and writes the three objects back. It then clears the tree options cache, updates the
 * user's address list entry, and registers scripts that reload the parent page or refresh its left
 * bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using Users = RenbeRix.HelperClasses.Users;
using Misc = RenbeRix.HelperClasses.Misc;
using Caching = RenbeRix.HelperClasses.Caching;

namespace RenbeRix.Main
{
    public class frmMySettings : HelperClasses.CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuMySettings;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem tabUser;
        protected EvbeDex.HyperControls.HyperTabItem tabDisplay;
        protected EvbeDex.HyperControls.HyperTabItem tabCompose;
        protected EvbeDex.HyperControls.HyperTabItem tabForward;
        protected EvbeDex.HyperControls.HyperTabItem tabPlusAddress;
        protected UpdatePanel UpdatePanel1;
        protected UserControls.UserSettings wucUserSettings;

        protected override void OnInit(EventArgs e)
        {
            Load += frmMySettings_Load;
            btnSave.Click += btnSave_Click;
            base.OnInit(e);
            // The control gets the tab strip after base initialization.
            wucUserSettings.TabStrip = TabStrip;
        }
        
        private void frmMySettings_Load(object sender, EventArgs e)
        {
            Title = HelperClasses.GlobalStrings.AccountSettings;
            // The flag is null until something sets it. While it is true, the failure area shows
            // the requirements text, with the current password passed as both the new and the
            // confirmed value.
            if (Session["WeakPassword"] != null && (bool)Session["WeakPassword"])
            {
                string reason = "";
                ResultFailure = HelperClasses.Security.PasswordStrength.GetRequirementsText(Global.CurrentUser, Global.CurrentUser.UserName, Global.CurrentUser.Password, Global.CurrentUser.Password, out reason, false);
            }
            wucUserSettings.DisplayMySettingsForm();
        }

        void btnSave_Click(object sender, EventArgs e)
        {
            if (ValidateSettings() == false)
                return;

            // All three objects are fetched fresh from the remote service before the control
            // overwrites the fields it edits.
            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.GetUser(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            // The session string is copied from the logged-in user onto the fetched record before
            // it is saved.
            user.SessionStr = Global.CurrentUser.SessionStr;
            ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData mail = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            ZallaLio.RemoteInterface.DataClasses.MailboxForwardList forward = RemoteWrapper.GetMailboxForwardList(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            try
            {
                // The control can reject input with either of two exception types, and both show
                // their message and stop before anything is saved.
                wucUserSettings.GetUserSettings(ref user, ref mail, ref forward);
            }
            catch (HelperClasses.UserInputException ex)
            {
                ResultFailure = ex.Message;
                return;
            }
            catch (UserControls.UserSettings.InvalidInputException ex)
            {
                ResultFailure = ex.Message;
                return;
            }

            // The weak-password flag is cleared once the input has been read, even if validation
            // or saving fails later.
            Session["WeakPassword"] = false;

            try
            {
                // A false result stops the save with a generic validation error, but an exception
                // from the check does not.
                if (!wucUserSettings.ValidateUserEmailSettings())
                {
                    ResultFailure = HelperClasses.GlobalStrings.ValidationError;
                    return;
                }
            }
            catch
            {
                // Failed validation (possibly bad data, bad smtp server, etc)
                // Still allow save though
            }

            //Clear the cached calendars by view settings.
            foreach (ZallaLio.Config.CalendarTaskViewSettings ts in Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.PersonalCalendar))
                Users.UserCache.InvalidateUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, ts.IsDefault ? "" : ts.UID);

            //Clear Calendar by Share Settings
            foreach (ZallaLio.RemoteInterface.Sharing.ShareConnectorData data in Users.UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar))
                Users.UserCache.InvalidateUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, data.OwnerUsername, data.IsDefault ? "" : data.ItemID);

            // The writes run in this order: user, then forwarding list, then mail settings. An
            // exception stops the remaining writes.
            try
            {
                RemoteWrapper.UpdateUser(Global.CurrentUser, Global.CurrentUser.EmailAddress, user);
                RemoteWrapper.SetMailboxForwardList(Global.CurrentUser, Global.CurrentUser.EmailAddress, forward);
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, mail);
                ResultSuccess = HelperClasses.GlobalStrings.SettingsSaved;
            }
            catch (ZallaLio.RemoteInterface.DataClasses.ForwardNotAllowedException ex1)
            {
                // The message lists each rejected forwarding address on its own line, and the
                // method returns before the caches and address list are touched.
                ResultFailure = HelperClasses.GlobalStrings.Error_ForwardNotAllowed;
                foreach (string s in ex1.FailedAddresses)
                {
                    ResultFailure = ResultFailure + "<br>" + s;
                }
                return;
            }
            catch(Exception ex)
            {
                // Other failures are logged and reported, but the method does not return, so the
                // cache clearing and address list update below still run.
                Misc.Utility.LogError(ex, "Could not save changes made to user settings.");
                ResultFailure = HelperClasses.Strings.Main.frmMySettings.ErrorUserSettingsNotSaved;
            }

            Caching.UserTreeOptionsCache.Clear(Global.CurrentUser.EmailAddress);

            try
            {
                ZallaLio.RemoteInterface.DataClasses.GALCache cache = HelperClasses.RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.Domain);
                ZallaLio.RemoteInterface.DataClasses.UserData modify = user;

                bool doAdd = true;
                // Same rule as the profile page: every entry whose address equals the user's is
                // updated from the contact data, and a new entry is added only when none match.
                foreach (ZallaLio.RemoteInterface.DataClasses.GALUser info in cache.RawUserList)
                {
                    if (info.email == modify.EmailAddress)
                    {
                        info.DisplayAs = mail.UserContactInfo.DisplayAs;
                        info.HideFromLdap = mail.UserContactInfo.HideFromLdap;
                        info.FullName = mail.UserContactInfo.FullName;
                        info.guid = mail.UserContactInfo.Guid;
                        doAdd = false;
                    }
                }

                if (doAdd)
                    cache.RawUserList.Add(new ZallaLio.RemoteInterface.DataClasses.GALUser(mail.UserContactInfo.DisplayAs, modify.EmailAddress) { guid = mail.UserContactInfo.Guid, FullName = mail.UserContactInfo.FullName, HideFromLdap = mail.UserContactInfo.HideFromLdap });

                HelperClasses.RemoteWrapper.SetGAL(modify, modify.Domain, cache);

                // Both reload registrations use the same type and key, so ASP.NET emits the reload
                // script at most once per response. The preview flag is removed after its first
                // use.
                if (Session["Theme"] == null)
                    ScriptManager.RegisterClientScriptBlock(Page, GetType(), "reload", "parent.document.location.reload(true);", true);
                if (Session["PreviewChanged"] != null)
                {
                    ScriptManager.RegisterClientScriptBlock(Page, GetType(), "reload", "parent.document.location.reload(true);", true);
                    Session.Remove("PreviewChanged");
                }
            }
            catch { }

            // This runs on every path that gets this far, including after a logged save failure,
            // and refreshes the parent's left bar only while its current section is UserEmail.
            ScriptManager.RegisterStartupScript(Page, GetType(), "UpdateLeftBar", "if (parent.currentSection == 'UserEmail') { parent.UpdateSection('reload'); }", true);
        }
    }
}
