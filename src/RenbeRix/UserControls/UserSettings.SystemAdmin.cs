using ZallaLio.Config;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.UserControls
{
    /// <summary>
    /// The same settings on the system administrator's page of the defaults new users of every domain
    /// start with (SystemAdmin/frmDefaultUserSettings.aspx), kept in the service's settings.
    /// </summary>
    public partial class UserSettings
    {
        /// <summary>Whether settings may be marked hidden from users; the system defaults page turns it off,
        /// and this form has no such marks.</summary>
        public bool AllowHiddenSettings { get; set; }

        public void DisplaySystemDefaultsForm()
        {
            txtDisplayName.Visible = txtCurrentPassword.Visible = txtPassword.Visible = txtConfirmPassword.Visible = false;
            if (IsPostBack)
                return;
            UserDefaultSettings defaults = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).UserDefaultSettings;
            UserMailSettingsData mail = new UserMailSettingsData
            {
                timeZoneIndex = defaults.TimeZoneIndex, viewMessagesAs = defaults.ViewMessagesAs, previewAutoMarkAsRead = defaults.PreviewAutoMarkAsRead,
                blockImages = defaults.BlockImages, composeMethod = defaults.ComposeMethod, replyMessageIndicator = defaults.ReplyMessageIndicator,
                saveCopyAsSent = defaults.SaveCopyAsSent, plusAddressingEnabled = defaults.PlusAddressingEnable,
            };
            DisplaySettings(mail, new MailboxForwardList(defaults.ForwardingAddress.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries), defaults.DeleteMailOnForward, "none"));
        }

        public void GetSystemDefaultSettings(out GlobalMailSettingsData settings)
        {
            if (!ValidateUserEmailSettings())
                throw new InvalidInputException(GlobalStrings.ValidationError);
            settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            UserMailSettingsData mail = new UserMailSettingsData();
            MailboxForwardList forward = new MailboxForwardList(new string[0]);
            ReadSettings(mail, forward);
            UserDefaultSettings defaults = settings.UserDefaultSettings;
            defaults.TimeZoneIndex = mail.timeZoneIndex;
            defaults.ViewMessagesAs = mail.viewMessagesAs;
            defaults.PreviewAutoMarkAsRead = mail.previewAutoMarkAsRead;
            defaults.BlockImages = mail.blockImages;
            defaults.ComposeMethod = mail.composeMethod;
            defaults.ReplyMessageIndicator = mail.replyMessageIndicator;
            defaults.SaveCopyAsSent = mail.saveCopyAsSent;
            defaults.PlusAddressingEnable = mail.plusAddressingEnabled;
            defaults.ForwardingAddress = string.Join(",", forward.ForwardList);
            defaults.DeleteMailOnForward = forward.DeleteOnForward;
        }
    }
}
