using System.Web;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.UserControls
{
    /// <summary>
    /// The same settings on the domain administrator's user page (DomainAdmin/frmUser.aspx): a new user
    /// with its name and password, or the user its "username" and "domain" query values name, whose
    /// password the administrator sets without the current one; and the domain's defaults for new users.
    /// </summary>
    public partial class UserSettings
    {
        protected TextSetting txtUserName;

        private string EditedAddress
        {
            get { return Request.QueryString["username"] + "@" + (Request.QueryString["domain"] ?? Global.CurrentUser.Domain); }
        }

        public void DisplayNewUserForm()
        {
            txtUserName.Visible = true;
            txtCurrentPassword.Visible = false;
            if (!IsPostBack)
                DisplayDefaults();
        }

        public void DisplayEditUserForm()
        {
            txtCurrentPassword.Visible = false;
            if (!IsPostBack)
                DisplaySettings(RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, EditedAddress), RemoteWrapper.GetMailboxForwardList(Global.CurrentUser, EditedAddress));
        }

        /// <summary>
        /// Reads the form into the user's records; for a new user they are made here, with the name and
        /// password it must have. A typed password must match its confirmation and pass the policy.
        /// </summary>
        public void GetUserSettings(ref UserData user, ref UserMailSettingsData mail, ref MailboxForwardList forward, bool isNew)
        {
            if (isNew)
            {
                if (txtUserName.Text.Trim().Length == 0 || !EvbeDex.Common.Parser.VerifyEmail(txtUserName.Text.Trim() + "@domain.com"))
                    throw new InvalidInputException(GlobalStrings.EnterUserName);
                if (txtPassword.Text.Length == 0)
                    throw new InvalidInputException(GlobalStrings.PasswordRequired);
                user = new UserData { UserName = txtUserName.Text.Trim(), Domain = Global.CurrentUser.Domain };
                mail = new UserMailSettingsData();
                forward = new MailboxForwardList(new string[0]);
            }
            if (txtPassword.Text.Length > 0)
            {
                if (txtPassword.Text != txtConfirmPassword.Text)
                    throw new InvalidInputException(GlobalStrings.ConfirmPassword);
                string reason;
                if (!string.IsNullOrEmpty(HelperClasses.Security.PasswordStrength.GetRequirementsText(Global.CurrentUser, user.UserName, user.Domain, txtPassword.Text, out reason, false)))
                    throw new InvalidInputException(reason);
                user.Password = txtPassword.Text;
            }
            user.FullName = txtDisplayName.Text.Trim();
            ReadSettings(mail, forward);
        }

        /// <summary>The settings new users of the domain start with (DomainAdmin/frmNewUserDefaultSettings.aspx),
        /// which the new user form starts with too.</summary>
        public void DisplayDomainDefaultsForm()
        {
            txtDisplayName.Visible = txtCurrentPassword.Visible = txtPassword.Visible = txtConfirmPassword.Visible = false;
            if (!IsPostBack)
                DisplayDefaults();
        }

        private void DisplayDefaults()
        {
            ZallaLio.RemoteInterface.DataClasses.UserSettings defaults = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            UserMailSettingsData mail = new UserMailSettingsData
            {
                timeZoneIndex = defaults.timeZoneIndex, viewMessagesAs = defaults.viewMessagesAs, previewAutoMarkAsRead = defaults.previewAutoMarkAsRead,
                blockImages = defaults.blockImages, composeMethod = defaults.composeMethod, replyMessageIndicator = defaults.replyMessageIndicator,
                saveCopyAsSent = defaults.saveCopyAsSent, plusAddressingEnabled = defaults.plusAddressingEnabled,
            };
            DisplaySettings(mail, new MailboxForwardList(defaults.forwardingAddress.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries), defaults.deleteMailOnForward, defaults.spamForwardOption));
        }

        public void GetDefaultSettings(out ZallaLio.RemoteInterface.DataClasses.UserSettings settings)
        {
            settings = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            UserMailSettingsData mail = new UserMailSettingsData();
            MailboxForwardList forward = new MailboxForwardList(new string[0]);
            ReadSettings(mail, forward);
            settings.timeZoneIndex = mail.timeZoneIndex;
            settings.viewMessagesAs = mail.viewMessagesAs;
            settings.previewAutoMarkAsRead = mail.previewAutoMarkAsRead;
            settings.blockImages = mail.blockImages;
            settings.composeMethod = mail.composeMethod;
            settings.replyMessageIndicator = mail.replyMessageIndicator;
            settings.saveCopyAsSent = mail.saveCopyAsSent;
            settings.plusAddressingEnabled = mail.plusAddressingEnabled;
            settings.forwardingAddress = string.Join(",", forward.ForwardList);
            settings.deleteMailOnForward = forward.DeleteOnForward;
        }

        /// <summary>Shows the edited user's password to the system administrator.</summary>
        public void ShowPassword()
        {
            ((CustomPage)Page).ResultSuccess = HttpUtility.HtmlEncode(RemoteWrapper.GetUser(Global.CurrentUser, EditedAddress).Password);
        }
    }
}
