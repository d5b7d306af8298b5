using System;
using System.Linq;
using System.Web.UI.WebControls;
using EvbeDex.Common.TimeZone;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using UserSettingsStrings = RenbeRix.HelperClasses.Strings.UserControls.UserSettings;

namespace RenbeRix.UserControls
{
    /// <summary>
    /// A user's account settings (the user, display, compose, forwarding and plus addressing tabs of
    /// the page that holds it): filled from the user's records and read back into them for the save.
    /// </summary>
    public partial class UserSettings : System.Web.UI.UserControl
    {
        public class InvalidInputException : RenbeRix.UserControls.InvalidInputException
        {
            public InvalidInputException(string message) : base(message) { }
        }

        protected HyperMultiPage MultiPage;
        protected HyperPageView UserPage;
        protected SettingsContainer tblUser;
        protected TextSetting txtDisplayName;
        protected PasswordSetting txtCurrentPassword;
        protected PasswordSetting txtPassword;
        protected PasswordSetting txtConfirmPassword;
        protected DropDownSetting ddTimeZone;
        protected HyperPageView DisplayPage;
        protected SettingsContainer tblDisplay;
        protected DropDownSetting ddDisplayMessagesAs;
        protected CheckBoxSetting chkPreviewAutoMarkAsRead;
        protected CheckBoxSetting chkBlockImages;
        protected HyperPageView ComposePage;
        protected SettingsContainer tblCompose;
        protected DropDownSetting ddComposeAs;
        protected TextSetting txtReplyIndicator;
        protected CheckBoxSetting chkSaveSentItems;
        protected HyperPageView ForwardPage;
        protected SettingsContainer tblForward;
        protected TextSetting txtForwardingAddress;
        protected CheckBoxSetting chkDeleteMessageOnForward;
        protected HyperPageView PlusAddressPage;
        protected SettingsContainer tblPlusAddress;
        protected CheckBoxSetting chkPlusEnabled;

        /// <summary>The page's tab strip, whose tabs show this control's pages.</summary>
        public HyperTabStrip TabStrip
        {
            set { value.MultiPageID = MultiPage.ID; }
        }

        public void DisplayMySettingsForm()
        {
            if (IsPostBack)
                return;
            DisplaySettings(RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress), RemoteWrapper.GetMailboxForwardList(Global.CurrentUser, Global.CurrentUser.EmailAddress));
        }

        private void DisplaySettings(UserMailSettingsData mail, MailboxForwardList forward)
        {
            txtDisplayName.Text = mail.UserContactInfo.DisplayAs;
            foreach (EvbeDex.Common.TimeZone.TimeZoneInfo zone in TimeZoneImporter.ImportDefaults())
                ddTimeZone.Items.Add(new ListItem(zone.DisplayName, zone.Index.ToString()));
            ddTimeZone.SelectedValue = (mail.timeZoneIndex != -1 ? mail.timeZoneIndex : TimeZoneImporter.GetCurrentTimeZone().Index).ToString();

            ddDisplayMessagesAs.Items.Add(new ListItem(GlobalStrings.HTML, "html"));
            ddDisplayMessagesAs.Items.Add(new ListItem(GlobalStrings.PlainText, "text"));
            ddDisplayMessagesAs.SelectedValue = mail.viewMessagesAs;
            chkPreviewAutoMarkAsRead.Checked = mail.previewAutoMarkAsRead;
            chkBlockImages.Checked = mail.blockImages;

            ddComposeAs.Items.Add(new ListItem(GlobalStrings.HTML, "html"));
            ddComposeAs.Items.Add(new ListItem(GlobalStrings.PlainText, "text"));
            ddComposeAs.SelectedValue = mail.composeMethod;
            txtReplyIndicator.Text = mail.replyMessageIndicator;
            chkSaveSentItems.Checked = mail.saveCopyAsSent;

            txtForwardingAddress.Text = string.Join(", ", forward.ForwardList ?? new string[0]);
            chkDeleteMessageOnForward.Checked = forward.DeleteOnForward;

            chkPlusEnabled.Checked = mail.plusAddressingEnabled;
        }

        /// <summary>
        /// Reads the form into the user's records; a password is changed only when a new one is typed,
        /// after the current one and the confirmation match and the password policy passes.
        /// </summary>
        public void GetUserSettings(ref UserData user, ref UserMailSettingsData mail, ref MailboxForwardList forward)
        {
            if (!string.IsNullOrEmpty(txtPassword.Text))
            {
                if (txtCurrentPassword.Text != user.Password)
                    throw new InvalidInputException(UserSettingsStrings.ErrorIncorrectPassword);
                if (txtPassword.Text != txtConfirmPassword.Text)
                    throw new InvalidInputException(GlobalStrings.ConfirmPassword);
                string reason;
                string requirements = HelperClasses.Security.PasswordStrength.GetRequirementsText(user, user.UserName, user.Domain, txtPassword.Text, out reason, false);
                if (!string.IsNullOrEmpty(requirements))
                    throw new InvalidInputException(requirements);
                user.Password = txtPassword.Text;
            }
            ReadSettings(mail, forward);
        }

        private void ReadSettings(UserMailSettingsData mail, MailboxForwardList forward)
        {
            mail.UserContactInfo.DisplayAs = txtDisplayName.Text.Trim();
            mail.timeZoneIndex = int.Parse(ddTimeZone.SelectedValue);
            mail.viewMessagesAs = ddDisplayMessagesAs.SelectedValue;
            mail.previewAutoMarkAsRead = chkPreviewAutoMarkAsRead.Checked;
            mail.blockImages = chkBlockImages.Checked;
            mail.composeMethod = ddComposeAs.SelectedValue;
            mail.replyMessageIndicator = txtReplyIndicator.Text;
            mail.saveCopyAsSent = chkSaveSentItems.Checked;
            mail.plusAddressingEnabled = chkPlusEnabled.Checked;

            forward.ForwardList = txtForwardingAddress.Text.Split(new[] { ',', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            forward.DeleteOnForward = chkDeleteMessageOnForward.Checked;
        }

        /// <summary>The forwarding addresses are e-mail addresses.</summary>
        public bool ValidateUserEmailSettings()
        {
            return txtForwardingAddress.Text.Split(new[] { ',', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).All(EvbeDex.Common.Text.EmailParser.IsValidEmail);
        }
    }
}
