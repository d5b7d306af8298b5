/*
 * Popup that copies messages selected in an archive search into another mailbox and folder. The
 * search is identified by the searchGuid query value. The chosen message indexes are read from
 * session under a key derived from that value. On OK the destination address is built from the
 * text box, the account's existence is checked, the copy is requested and a startup script closes
 * the popup.
 */
using System;
using System.Web.UI;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using System.Collections.Generic;
using System.Text;
using EvbeDex.Common.XSS;

namespace RenbeRix.Main
{
    public class frmPopupCopyArchiveMessagesToMailbox : CustomPage
    {
        private int[] _messageIndexes;

        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnOK;
        protected SettingsContainer SettingsContainer1;
        protected TextSetting txtDestMailbox;
        protected TextSetting txtDestFolder;

        private string SearchGuid { get; set; }

        /// <summary>
        /// Parses the session's string array of selected indexes once per request and caches the
        /// result. Entries that are not integers are dropped, so ["3","x","7"] yields [3, 7]. A
        /// string array must be stored under SearchGuid + "selectedIndexes".
        /// </summary>
        private int[] MessageIndexes
        {
            get
            {
                if (_messageIndexes != null)
                    return _messageIndexes;

                var indexesList = new List<int>();

                foreach (var index in (string[])Session[SearchGuid + @"selectedIndexes"])
                {
                    int outInt;
                    if (int.TryParse(index, out outInt))
                        indexesList.Add(outInt);
                }

                _messageIndexes = indexesList.ToArray();

                return _messageIndexes;
            }
        }

        private bool IsSystemAdmin
        {
            get { return Global.CurrentUser.SecurityFlags.IsSystemAdmin; }
        }

        /// <summary>
        /// Decodes base64 text and reads the bytes with Encoding.Default, the system's default code
        /// page. Convert.FromBase64String throws FormatException on malformed input.
        /// </summary>
        public static string FromBase64(String text)
        {
            byte[] data = Convert.FromBase64String(text);
            return Encoding.Default.GetString(data);
        }

        protected override void OnInit(EventArgs e)
        {
            this.SearchGuid = this.Request.QueryString["searchGuid"] ?? @"";

            this.btnOK.Click += btnOK_Click;
            Load += Page_Load;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.CopyToMailbox;
            // When there is no CurrentAdmin and the user is not a system admin, only the part
            // before the @ is typed, so on first load the field is relabelled as a username.
            if (!IsPostBack && Global.CurrentAdmin == null && !IsSystemAdmin)
            {
                this.txtDestMailbox.LabelResourceID = @"@Username";
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            var destAddress = GetDestinationEmailAddress();
            var destFolder = this.txtDestFolder.Text.Trim();

            UserData userToVerify;

            try
            {
                userToVerify = RemoteWrapper.GetUser(Global.CurrentUser, destAddress);
            }
            catch // If an exception is thrown, fall back to an empty default.
            {
                userToVerify = UserData.Empty;
            }

            // A lookup that threw and an unknown account both end here. The address is
            // HTML-sanitized before it goes into the failure message.
            if (userToVerify == UserData.Empty)
            {
                ResultFailure = string.Format(Strings.Main.frmPopupCopyArchiveMessagesToMailbox.AccountDoesNotExist, XSSHelper.SanitizeForHtml(destAddress));
                return;
            }

            RemoteWrapper.CopyMessageArchiveMessagesToMailbox(Global.CurrentUser, this.SearchGuid, this.MessageIndexes, destAddress, destFolder);

            // The popup closes only after the copy call returns; a validation or lookup failure
            // leaves it open with the message shown.
            ScriptManager.RegisterStartupScript(Page, GetType(), @"CloseWindow", @"ClosePopup();", true);
        }

        /// <summary>
        /// Admins enter a full address. Others enter a name and the current user's domain is
        /// appended, so input x with domain d becomes x@d.
        /// </summary>
        private string GetDestinationEmailAddress()
        {
            if (Global.CurrentAdmin != null || this.IsSystemAdmin)
            {
                return this.txtDestMailbox.Text.Trim();
            }

            return String.Format(@"{0}@{1}", txtDestMailbox.Text.Trim(), Global.CurrentUser.Domain);
        }
    }
}
