/*
 * Runs the compose page for a new mail message, a reply, a forward or a reopened draft, and sends
 * or saves what the user writes. On the first load the query string picks the action, the original
 * message is fetched, and the From list, signature list, recipients, subject, editor body and
 * attachments are filled in. Attachments, the draft's server message id and the send-once guard
 * live in session or upload storage under a per-page GUID kept in a hidden field, so all postbacks
 * of one window share them. Send validates recipients, builds a nested MIME message, hands it to
 * the mail server, marks the original as replied or forwarded, and deletes the draft and the sent
 * uploads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Net.Http;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Handler;
using RenbeRix.HelperClasses.Messages;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.Web.WebControls;
using EvbeDex.Web;
using ZallaLio.Common.Config.ConnectedServices;
using System.Runtime.InteropServices;
using EvbeDex.Common.ExtensionMethods;
using Utility = RenbeRix.HelperClasses.Misc.Utility;
using EvbeDex.Common.XSS;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.MailStore;

namespace RenbeRix.Main
{
    
    /// <summary>
    /// Compose window page; the protected control fields are bound to the markup, and the event
    /// handlers wired in OnInit carry each postback.
    /// </summary>
    public class frmCompose : CustomPage
    {
        /// <summary>
        /// Domain settings cached for the rest of this request after the first remote fetch; filled
        /// lazily by the DomainSettings property.
        /// </summary>
        private DomainSettingsData m_DomainSettings;
        /// <summary>
        /// Domain aliases cached per request by the DomainAliases property; holds an empty array
        /// rather than null once loaded with the alias menu turned off.
        /// </summary>
        private DomainAliasData[] _domainAliases;
        /// <summary>
        /// One lock shared by every compose page in the application, so the check-and-set of the
        /// per-window "sendmail" session flag in Send cannot interleave between two simultaneous
        /// requests.
        /// </summary>
        private static readonly object SendTwiceCheckLocker = new object();

        protected EvbeDex.Web.WebControls.MenuBar menuCompose;
        protected EvbeDex.Web.WebControls.MenuItem btnSend2;
        protected EvbeDex.Web.WebControls.MenuItem btnSaveDraft;
        protected EvbeDex.Web.WebControls.MenuItem btnAttachFile2;
        protected EvbeDex.Web.WebControls.MenuItem btnLinkFromStorage2;
        protected EvbeDex.Web.WebControls.MenuItem btnGoogleDrach;
        protected EvbeDex.Web.WebControls.MenuItem menuFlags2;
        protected EvbeDex.Web.WebControls.MenuItem menuPriority2;
        protected EvbeDex.Web.WebControls.MenuItem menuPriorityHigh2;
        protected EvbeDex.Web.WebControls.MenuItem menuPriorityNormal2;
        protected EvbeDex.Web.WebControls.MenuItem menuPriorityLow2;
        protected EvbeDex.Web.WebControls.MenuItem menuReadReceipt2;
        protected EvbeDex.Web.WebControls.MenuItem menuFollowUp2;
        protected EvbeDex.Web.WebControls.MenuItem btnCancel2;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSend;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSaveAsDraft;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSaveAsDraftWithClose;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnAttachFiles;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnLinkFromStorage;
        protected EvbeDex.HyperControls.HyperMenu menuActions;
        protected EvbeDex.HyperControls.HyperMenuItem menuFlags;
        protected EvbeDex.HyperControls.HyperMenuItem menuPriority;
        protected EvbeDex.HyperControls.HyperMenuItem menuPriorityHigh;
        protected EvbeDex.HyperControls.HyperMenuItem menuPriorityNormal;
        protected EvbeDex.HyperControls.HyperMenuItem menuPriorityLow;
        protected EvbeDex.HyperControls.HyperMenuItem menuReadReceipt;
        protected EvbeDex.HyperControls.HyperMenuItem menuFollowUp;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected RenbeRix.Common.Controls.DeleteConfirmation AP1;
        protected EvbeDex.HyperControls.HyperMultiPage HMP;
        protected EvbeDex.HyperControls.HyperPageView pvCompose;
        protected HtmlTableRow FromField;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
        protected UpdatePanel FromListUpdatePanel;
        protected DropDownList ddFromList;
        protected UpdatePanel SignatureListUpdatePAnel;
        protected DropDownList ddSignatureList;
        protected HtmlTableRow NormalToField;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected EvbeDex.HyperControls.HyperComplete txtTo;
        protected HtmlTableRow CcBccFields;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected EvbeDex.HyperControls.HyperComplete txtCC;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected EvbeDex.HyperControls.HyperComplete txtBCC;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected TextBox txtSubject;
        protected HiddenField showWarning;
        protected EvbeDex.Web.Controls.HtmlEditor ckeditor;
        protected HtmlGenericControl AttachmentsAreaPanel;
        protected UpdatePanel UpdatePanel1;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel7;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel6;
        protected Literal ExistingAttachments;
        protected LinkButton lnkSaveDraft;
        protected LinkButton lnkAttachmentError;
        protected LinkButton lnkDeleteAttachment;
        protected HiddenField HiddenDeleteCode;
        protected HtmlGenericControl keepaliveIFrame;
        protected HiddenField HiddenGuid;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveButton;
        protected Literal HeaderText;
        protected EvbeDex.Web.Controls.JavascriptIncludeControl CommonScripts2;
        protected EvbeDex.Web.Controls.JavascriptIncludeControl CommonScripts3;

        /// <summary>
        /// Told to client script whether a draft already exists: true once a save has stored a
        /// server message id for this window, or when the page was opened on a draft.
        /// </summary>
        public bool DraftExists
        {
            get
            {
                return (CurrentMessageID.HasValue() || PassedDraftIndicator);
            }
        }

        public string MissingSubject
        {
            get { return XSSHelper.SanitizeForScript(GlobalStrings.MissingSubject); }
        }

        public string MissingAttachment
        {
            get { return XSSHelper.SanitizeForScript(GlobalStrings.MissingAttachment); }
        }

        public string DeleteDraftMessage
        {
            get { return XSSHelper.SanitizeForScript(GlobalStrings.DiscardDraftPrompt); }
        }

        /// <summary>
        /// Counts the uploads held for this window's GUID, including ones not yet finished;
        /// ShowAttachmentsWindowIfNeeded counts only finished ones.
        /// </summary>
        public int AttachmentCount
        {
            get
            {
                List<AttachmentsHelper.AttachmentFileInfo> attachments = AttachmentsHelper.UserUploadedAttachments(InstanceGuid);
                return attachments.Count;
            }
        }

        /// <summary>
        /// Picks the element that gets focus first: "to" when there is no action or the action is
        /// forward, since those need recipients typed, and "editor" for replies, whose recipients
        /// are already filled in.
        /// </summary>
        protected string FirstFocusElement
        {
            get
            {
                if (!PassedAction.HasValue() || PassedAction.EqualsInvariant("forward"))
                    return "to";

                return "editor";
            }
        }

        private string OriginalMessageAttachedText
        {
            get { return Strings.Main.frmCompose.OriginalMessageAttached; }
        }

        /// <summary>
        /// Client message for an oversized attachment, filled in with the limit from
        /// MaxAttachmentSizeKB and escaped for use inside a script string.
        /// </summary>
        public string Message_AttachmentTooLarge
        {
            get { return XSSHelper.SanitizeForScript(string.Format(Strings.Main.frmCompose.AttachmentTooLarge, MaxAttachmentSizeKB)); }
        }

        public string Message_AttachmentZeroBytes
        {
            get { return XSSHelper.SanitizeForScript(Strings.Main.frmCompose.AttachmentZeroBytes); }
        }

        public string Message_WarningUploadInProgress
        {
            get { return XSSHelper.SanitizeForScript(Strings.Main.frmCompose.WarningUploadInProgress); }
        }

        /// <summary>
        /// Uids of the messages picked for a multi-message forward, kept in session; an empty list
        /// is created and stored on first read, so the getter never returns null.
        /// </summary>
        protected List<uint> SelectedUidsForForward
        {
            get
            {
                if (Session["SelectedUidsForForward"] == null)
                {
                    Session["SelectedUidsForForward"] = new List<uint>();
                }
                return (List<uint>)Session["SelectedUidsForForward"];
            }
        }

        /// <summary>
        /// Set by CloseWindow; OnPreRender then invalidates the cached folder counts so the parent
        /// view shows the new sent or draft state.
        /// </summary>
        private bool WindowClosing { get; set; }

        private string PassedFolder { get; set; }

        private string PassedTo { get; set; }

        private string PassedToGuid { get; set; }

        private string PassedCardGuid { get; set; }

        private string PassedSubject { get; set; }

        private string PassedAction { get; set; }

        private bool PassedDraftIndicator { get; set; }

        /// <summary>
        /// Template id from the query string, 0 when absent; only when it is 0 does the first load
        /// write the built body into the editor.
        /// </summary>
        private int PassedTemplateID { get; set; }

        /// <summary>
        /// Server uid of a draft being reopened; used as the session key prefix for the draft's
        /// original-action data and passed to draft deletion.
        /// </summary>
        private uint? PassedMessageID { get; set; }

        /// <summary>
        /// Uid of the message being replied to or forwarded; PerformAction and the send-time
        /// marking read its Value, which throws when it is absent.
        /// </summary>
        private uint? PassedOriginalMessageID { get; set; }

        /// <summary>
        /// Set during prerender when finished uploads exist, so the markup can open the attachments
        /// area with InitialAttachmentsCount entries.
        /// </summary>
        public bool InitialAttachments { get; set; }

        public int InitialAttachmentsCount { get; set; }

        /// <summary>
        /// Converts the domain's message size limit into the largest attachment the client may
        /// upload, leaving room for Base64 growth by scaling by 1024/1401 and adding 1. For
        /// example, a MaxMessageSize of 10000 gives 10240000 / 1401 = 7309.07, plus 1, truncated to
        /// 7310. With no domain settings or a limit of 0 it returns 1000000 as an effectively open
        /// limit.
        /// </summary>
        public int MaxAttachmentSizeKB
        {
            get
            {
                if (DomainSettings == null || DomainSettings.MaxMessageSize == 0)
                    return 1000000;
                //Base64 encoding will increase the actual transmission size by ~37%, so factor that in on our actual restriction
                return (int)(DomainSettings.MaxMessageSize * 1024.0 / 1401 + 1);
            }
        }

        /// <summary>
        /// Gets the settings for the current user.
        /// </summary>
        private UserMailSettingsData UserSettings
        {
            // Read through UserCache on every access rather than stored in a field; returns null
            // without a signed-in user, and the many callers that dereference it rely on a user
            // being present.
            get
            {
                if (Global.CurrentUser == null)
                    return null;

                return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
        }

        /// <summary>
        /// Gets the global mail settings.
        /// </summary>
        private ZallaLio.Config.GlobalMailSettingsData GlobalSettings
        {
            get { return UserCache.GetGlobalMailSettings(Global.CurrentUser); }
        }

        /// <summary>
        /// Gets the aliases for this domain.
        /// </summary>
        private DomainAliasData[] DomainAliases
        {
            // Aliases are fetched from the server only when the domain shows the alias menu;
            // otherwise From list building and reply-all filtering see no aliases at all.
            get
            {
                if (_domainAliases == null)
                {
                    _domainAliases = DomainSettings.ShowDomainAliasMenu ? RemoteWrapper.GetDomainAliases(Global.CurrentUser, Global.CurrentUser.Domain) : new DomainAliasData[0];
                }
                return _domainAliases;
            }
        }

        /// <summary>
        /// Gets the settings for this users domain.
        /// </summary>
        private DomainSettingsData DomainSettings
        {
            // Returns the cached copy after the first fetch; with no current user it returns null
            // without caching, so a later call will try again.
            get
            {
                if (m_DomainSettings != null)
                    return m_DomainSettings;

                if (Global.CurrentUser == null)
                    return null;

                m_DomainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                return m_DomainSettings;
            }
        }

        #region JS Output
        public string NoSubjectText
        {
            get { return XSSHelper.SanitizeForScript(GlobalStrings.NoSubject); }
        }

        #endregion

        /// <summary>
        /// Per-window identity: generated once as a 32-digit hex GUID and kept in a hidden field,
        /// so it survives postbacks and keys the attachment store, the draft id and the send flag
        /// for this window only. Two compose windows in one session therefore do not share
        /// attachments or drafts.
        /// </summary>
        public string InstanceGuid
        {
            get
            {
                if (!HiddenGuid.Value.HasValue())
                {
                    HiddenGuid.Value = Guid.NewGuid().ToString("n");
                }
                return HiddenGuid.Value;
            }
        }

        /// <summary>
        /// Message ID on the server.
        /// </summary>
        private string CurrentMessageID
        {
            // Reads the server-side draft id for this window; a missing entry is stored and
            // returned as an empty string, so callers never see null and an empty value means no
            // draft has been saved yet.
            get
            {
                if (Session["ComposeMessage" + InstanceGuid] == null)
                {
                    Session["ComposeMessage" + InstanceGuid] = "";
                }
                return Session["ComposeMessage" + InstanceGuid].ToString();
            }
            set { Session["ComposeMessage" + InstanceGuid] = value; }
        }

        public string WarnMistakes
        {
            get { return this.UserSettings == null ? "" : this.UserSettings.WarnIfComposeMistakes.ToString().ToLowerInvariant(); }
        }

        public string SpellcheckOnSend
        {
            get { return this.UserSettings == null ? "" : this.UserSettings.SpellcheckOnSend.ToString().ToLowerInvariant(); }
        }

        /// <summary>
        /// Draft autosave interval handed to client script; a positive value below 60000 is raised
        /// to 60000, so 30000 becomes 60000, while 0 or a negative value passes through unchanged.
        /// </summary>
        public string AutoRefreshInterval
        {
            get
            {
                if (this.UserSettings == null)
                    return "";
                int interval = UserSettings.AutoSaveDraftTime;
                if (interval < 60000 && interval > 0)
                    interval = 60000;
                return interval.ToString();
            }

        }

        /// <summary>
        /// The signature last placed into the body, kept in ViewState across postbacks; an unset
        /// entry reads as an empty string.
        /// </summary>
        private string LastSetSignature
        {
            get { return (ViewState["LastSetSignature"] ?? "").ToString(); }
            set { ViewState["LastSetSignature"] = value; }
        }

        /// <summary>
        /// Mailbox the page acts for: the resource owner's user name at the current user's domain,
        /// which differs from the user's own address when working in a shared folder.
        /// </summary>
        private string ResourceOwnerEmail
        {
            get
            {
                return WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain;
            }
        }

        /// <summary>
        /// Get the From address to send the new mail with.
        /// </summary>
        private string SelectedFromID
        {
            // Value of the selected From entry, such as "Primary", "DomainAlias:address" or
            // "SmtpAccount:guid"; with no entries listed it falls back to the user's own address.
            get
            {
                return ddFromList.Items.Count <= 0 ? Global.CurrentUser.EmailAddress : ddFromList.SelectedValue;
            }
        }

        /// <summary>
        /// Selected signature value; "primary" is returned only when the signature list is empty,
        /// which after SetupSignatureList never happens because a default entry is always added.
        /// </summary>
        private string SelectedSignatureID
        {
            get
            {
                return ddSignatureList.Items.Count <= 0 ? "primary" : ddSignatureList.SelectedItem.Value;
            }
        }

        /// <summary>
        /// The visible text of the selected From entry, which is the plain address; used where a
        /// real address is needed rather than the encoded list value.
        /// </summary>
        private string SelectedFromEmail
        {
            get
            {
                return ddFromList.Items.Count <= 0 ? Global.CurrentUser.EmailAddress : ddFromList.SelectedItem.Text;
            }
        }

        private ComposeHelper.MessagePriorities SelectedMessagePriority
        {
            // Reads only the second set of priority menu items; High is checked before Low, so
            // High wins if both are checked.
            get
            {
                if (menuPriorityHigh2.Checked)
                    return ComposeHelper.MessagePriorities.High;

                if (menuPriorityLow2.Checked)
                    return ComposeHelper.MessagePriorities.Low;

                return ComposeHelper.MessagePriorities.Normal;
            }
        }

        private string SelectedReturnReceiptRecipient
        {
            // Empty string turns off the receipt; otherwise the receipt goes to the formatted From
            // address built from the user's display name and the selected From entry.
            get
            {
                if (!this.menuReadReceipt.Checked && !menuReadReceipt2.Checked)
                    return "";

                return ComposeHelper.GetFromAddress(UserSettings.TextEncoding, this.UserSettings.UserContactInfo.DisplayAs, SelectedFromID);
            }
        }

        private bool SelectedMarkedForFollowUp
        {
            get { return menuFollowUp.Checked || menuFollowUp2.Checked; }
        }

        /// <summary>
        /// Wrapper for the signature block; the divSignature id lets client script find and replace
        /// the signature, and Send strips the id before sending.
        /// </summary>
        private readonly string SignatureString = "<div id=\"divSignature\">{0}</div>";

        #region Events
        /// <summary>
        /// Reads every query parameter into properties before base initialization, so later stages
        /// and event handlers all see the same values; the query-reading helpers supply null, 0 or
        /// false when a parameter is absent.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {

            PassedOriginalMessageID = Request.QueryUInt("uid");
            PassedMessageID = Request.QueryUInt("messageid");
            PassedTemplateID = Request.QueryInt("templateid", 0);
            PassedDraftIndicator = Request.QueryBool("isdraft", false);
            PassedAction = Request.QueryString["action"];
            PassedSubject =  Request.QueryString["Subject"];
            PassedCardGuid = Request.QueryString["cardguid"];
            PassedToGuid = Request.QueryString["toguid"];
            PassedTo = Request.QueryString["To"];
            PassedFolder = Request.QueryString["folder"];

            // Wire up event handlers
            btnCancel.Click += btnCancel_Click;
            // Both the button-bar buttons and the menu items are routed to the same handlers, so
            // send and save behave the same whichever control is used.
            btnSaveAsDraft.Click += btnSaveAsDraft_Click;
            btnSaveAsDraftWithClose.Click += btnSaveAsDraftWithClose_Click;
            btnSend.Click += btnSend_Click;
            ddFromList.SelectedIndexChanged += ddFromList_SelectedIndexChanged;
            ddSignatureList.SelectedIndexChanged += DdSignatureListOnSelectedIndexChanged;
            btnGoogleDrach.Click += btnGoogleDrach_Click;
            lnkAttachmentError.Click += lnkAttachmentError_Click;
            lnkSaveDraft.Click += lnkSaveDraft_Click;
            lnkDeleteAttachment.Click += lnkDeleteAttachment_Click;
            btnSend2.Click += btnSend_Click;
            btnSaveDraft.Click += btnSaveAsDraft_Click;
            base.OnInit(e);
        }

        /// <summary>
        /// Registers styles and the title first, then returns early for callbacks so partial client
        /// callbacks skip all page setup. Full requests check From permissions before anything is
        /// loaded, and the first load builds the form, then overlays a draft if one was asked for,
        /// then configures the editor. Errors in first-load setup are logged and shown as a general
        /// page error instead of failing the request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "Popup/");

            HideTabStripBreak = true;
            ShowGridFooter = false;
            Title = GlobalStrings.NewMessage;

            if (Page.IsCallback)
                return;

            InitPageElements();
            if (!EnsureSharedFolderPermissions())
                return;

            if (!IsPostBack)
            {
                try
                {
                    // Draft loading runs after the defaults and prefill so the draft's saved
                    // recipients, subject, body and From choice overwrite them.
                    SetupPageElementsForFirstLoad();

                    LoadDraftIfRequested();

                    SetLoadingFlags();
                }
                catch (Exception ex)
                {
                    ResultFailure = GlobalStrings.GeneralPageError;
                    Utility.LogError(ex, "Failed to create reply or forward");
                }
            }

            // File upload is hidden on mobile Apple browsers for both the button and the menu
            // item.
            if (BrowserHelper.IsMobileAppleBrowser())
            {
                btnAttachFiles.Visible = false;
                btnAttachFile2.DisplayMode = EvbeDex.Web.WebControls.MenuItem.DisplayModes.Never;
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Builds the editor configuration string; the upload URL carries this window's GUID so
        /// images and files uploaded from the editor land in this window's attachment store.
        /// Startup focus is added only for actions other than forward, matching FirstFocusElement.
        /// </summary>
        private void SetLoadingFlags()
        {
            string uploadHandler = VR + "HttpHandlers/EditorFiles/upload.aspx?src=Main.frmCompose&guid=" + InstanceGuid;
            string startupFocus = PassedAction.HasValue() && !PassedAction.EqualsInvariant("forward") ? ", startupFocus:true" : "";
            ckeditor.ConfigString = "{toolbar:'" + GetDefaultFullToolbar(Context) + "' " + startupFocus + ", contentsCss:'" + WebPath.VirtualAppPath + "EditorStyleSheetHandler.ashx', filebrowserImageUploadUrl: '" + uploadHandler + "', filebrowserUploadUrl: '" + uploadHandler + "'}";
        }

        /// <summary>
        /// Fills the existing attachments list before base prerender so the literal is set before
        /// rendering; folder counts are invalidated only after a send, save-and-close or cancel set
        /// WindowClosing.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            (Master as EvbeDex.MasterPages.V5.Inner).TipTextCssClass = "ComposeBackground";
            ShowAttachmentsWindowIfNeeded();
            base.OnPreRender(e);
            if (WindowClosing)
            {
                FolderCountHelper.InvalidateFolderCounts(Session);
            }
        }

        /// <summary>
        /// Opens the link-from-storage popup through a startup script, in a 450 by 400 window.
        /// </summary>
        private void btnGoogleDrach_Click(object sender, EventArgs e)
        {
            string fileUrl = string.Format("{0}Main/frmPopupLinkFrom.aspx", WebPath.VirtualAppPath);
            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "openForward", "OpenNewMessage('" + fileUrl + "', 450, 400);", true);
        }

        /// <summary>
        /// Clears the keep-draft flag for the current draft id before deleting, then asks the draft
        /// helper to delete the old draft and closes the window.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Context.Session["DoNotDeleteDraft" + CurrentMessageID] = false;
            DraftHelper.DeleteOldDraft(true, Context, CurrentMessageID, PassedDraftIndicator, PassedMessageID);
            CloseWindow();
        }

        /// <summary>
        /// On success the keep-draft flag is set under the new draft id and the client variable
        /// draftExists is set to true, so later client checks know a draft is on the server; on
        /// failure only the error is shown.
        /// </summary>
        private void btnSaveAsDraft_Click(object sender, EventArgs e)
        {
            if (!DoSaveDraft())
            {
                ResultFailure = GlobalStrings.FailedToSaveDraft;
                return;
            }
            Session["DoNotDeleteDraft" + CurrentMessageID] = true;
            ResultSuccess = Strings.Main.frmCompose.DraftSaved;

            ScriptManager.RegisterClientScriptBlock(this, GetType(), "update var", "draftExists = true;", true);
        }

        private void btnSaveAsDraftWithClose_Click(object sender, EventArgs e)
        {
            if (!DoSaveDraft())
            {
                ResultFailure = GlobalStrings.FailedToSaveDraft;
                return;
            }
            Session["DoNotDeleteDraft" + CurrentMessageID] = true;
            CloseWindow();
        }

        /// <summary>
        /// Silent save for the autosave link: no success message, and nothing but the client flag
        /// changes when it succeeds.
        /// </summary>
        private void lnkSaveDraft_Click(object sender, EventArgs e)
        {
            if (DoSaveDraft())
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "update var", "draftExists = true;", true);
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            Send();
        }
        
        private void DdSignatureListOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            UpdateSignature();
        }

        /// <summary>
        /// Index 0 is the default entry, which resolves to the signature active for the selected
        /// From entry; any other entry is looked up by its value and has its variables filled from
        /// the user's mail settings. The new signature is pushed to the editor only when the user
        /// composes in HTML; line breaks are removed so the script string stays on one line.
        /// </summary>
        private void UpdateSignature()
        {
            string signature = string.Empty;
            if (ddSignatureList.SelectedIndex == 0)
            {
                signature = ComposeHelper.GetActiveSignature(SelectedFromID);
            }
            else
            {
                ComposeHelper.GetActiveSignature(SelectedFromID);
                ZallaLio.Config.Signatures.SignatureConfig item = RemoteWrapper.GetUsersSignature(Global.CurrentUser, Global.CurrentUser.EmailAddress, SelectedSignatureID);
                if (item != null)
                {
                    UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    signature = SignatureHelper.ReplaceVariables(item, settings, Global.CurrentUser.EmailAddress);
                }
            }

            if (UserSettings.ComposeMethod.EqualsInvariant("html"))
            {
                signature = signature.Replace("\r", "").Replace("\n", "");
                string currentSignature = XSSHelper.SanitizeForScript(signature);
                string jsCode = "ReplaceSignature('" + currentSignature + "');";
                ScriptManager.RegisterStartupScript(Page, GetType(), "UpdateSignature", jsCode, true);
            }
        }

        /// <summary>
        /// Changing the From address resets the signature choice to default before refreshing, so
        /// the new address's own signature is applied, then re-evaluates whether the signature list
        /// may be changed.
        /// </summary>
        private void ddFromList_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ddSignatureList.SelectedIndex = 0;
            this.UpdateSignature();
            this.SetupSignatureState();
        }

        private void lnkAttachmentError_Click(object sender, EventArgs e)
        {
            ResultFailure = GlobalStrings.AttachmentTooBig;
        }

        /// <summary>
        /// Delete codes have the form "file:name" or "id:uniqueid"; a file name is passed through
        /// SanitizeFilename before matching, and every stored upload matching the name or id is
        /// removed. A code with neither prefix changes nothing.
        /// </summary>
        private void lnkDeleteAttachment_Click(object sender, EventArgs e)
        {
            //The user selected an attachment to delete from the attachments window.
            //Only file upload based attachments and attachments identified by ID are removed here.
            string deleteCode = HiddenDeleteCode.Value;
            if (deleteCode.StartsWithInvariant("file:"))
            {
                string filename = AttachmentsHelper.SanitizeFilename(deleteCode.Substring("file:".Length));
                AttachmentsHelper.UserUploadedAttachments(InstanceGuid).RemoveAll(p => p.ActualFileName.EqualsInvariant(filename));
            }
            else if (deleteCode.StartsWithInvariant("id:"))
            {
                string id = deleteCode.Substring("id:".Length);
                AttachmentsHelper.UserUploadedAttachments(InstanceGuid).RemoveAll(p => p.UniqueID.EqualsInvariant(id));
            }
        }
        #endregion

        #region Events Helpers
        /// <summary>
        /// Link-from-storage controls start hidden on every full request.
        /// </summary>
        private void InitPageElements()
        {
            this.btnLinkFromStorage.Visible = false;
            this.btnLinkFromStorage2.Visible = false;
        }

        /// <summary>
        /// Check for 'From' based permissions when no specific action is being performed. Shared folder users may modify these values.
        /// Any exceptions that could arise are caught and a failure result is set.
        /// </summary>
        /// <returns>True when permissions are found allowing the user to create a message to be sent from the owner's account. If no 'From' permission is found, a result failure is set and false is returned.</returns>
        private bool EnsureSharedFolderPermissions()
        {
            // VerifyAccess is called only for its exception: any exception means the From
            // permission for the passed folder is missing, its message is shown and the rest of
            // page loading is skipped.
            try
            {
                ShareAccess sAccess;
                bool isInboxFolder;
                WebHelper.Current.VerifyAccess(SharingItem.From, PassedFolder, out isInboxFolder, out sAccess);
                return true;
            }
            catch (Exception ex)
            {
                ResultFailure = ex.Message;
                return false;
            }
        }
        #endregion

        #region Page Initialization
        /// <summary>
        /// Builds the form for the first request. To is filled from the query or, when a toguid is
        /// given, replaced by a list cached under that guid; contacts cached under cardguid are
        /// attached as contact files. The body starts with two empty divs, then either an action
        /// (reply, forward, forward many) or a new-message signature is added. Links are then
        /// swapped in for cid references, and the Google/storage button shows when Drive
        /// integration has a Google account or file storage is enabled.
        /// </summary>
        private void SetupPageElementsForFirstLoad()
        {
            this.menuActions.Visible = false;
            this.btnSend.Visible = false;
            this.btnSaveAsDraft.Visible = false;
            this.NormalToField.Visible = true;
            this.CcBccFields.Visible = true;
            this.AttachmentsAreaPanel.Visible = true;
            LoadEmailPrefillItems();
            this.btnAttachFiles.Visible = false;
            this.btnLinkFromStorage.Visible = false;
            this.menuFlags.Visible = true;
            this.btnSend2.Visible = true;
            this.btnSaveDraft.Visible = true;

            StringBuilder sbMessageHTML = new StringBuilder("<div></div><div></div>", 8192);

            if (PassedTo.HasValue())
            {
                // A trailing "; " follows the address so the recipient box is ready for the next
                // address.
                this.txtTo.Text = PassedTo + "; ";
            }

            if (PassedToGuid.HasValue())
            {
                this.txtTo.Text = (string)Context.Cache["--ContactListData" + PassedToGuid];
            }

            if (PassedSubject.HasValue())
            {
                this.txtSubject.Text = PassedSubject;
            }

            if (PassedCardGuid.HasValue())
            {
                var cards = (List<ContactData>)Context.Cache["--ContactListData" + PassedCardGuid];
                foreach (var card in cards)
                {
                    AttachmentsHelper.AttachContact(InstanceGuid, card);
                }
            }

            string signature = "";
            if (PassedAction.HasValue())
            {
                PerformAction(sbMessageHTML, ref signature);
                SetupSignatureState();
            }
            else
            {
                SetNewMessage(sbMessageHTML, ref signature);
            }

            AttachmentsHelper.ReplaceCidWithLinks(InstanceGuid, sbMessageHTML);

            if (PassedTemplateID == 0)
            {
                // A template id suppresses writing the built body into the editor.
                this.ckeditor.Text = sbMessageHTML.ToString();
            }

            //If there are connected services, enable those.
            ConnectedServiceAccount[] connectedServices = RemoteWrapper.GetUsersConnectedServiceAccounts(Global.CurrentUser);
            btnGoogleDrach.Visible = (DomainSettings.EnableGoogleDriveIntegration && connectedServices.Any(p => p.Type == ServiceAccountType.GoogleCloudConnect)) || DomainSettings.EnableFileStorage;
        }

        /// <summary>
        /// Does nothing unless the request is both flagged as a draft and carries a message id. The
        /// draft is fetched from the user's own mailbox in the passed folder, an empty folder name
        /// when none was given. Its custom header "originaluid,action,folder" is stored in session
        /// under the draft id so Send can later mark the original message. Recipients, subject,
        /// body, follow-up flag and attachments are then copied into the form.
        /// </summary>
        public void LoadDraftIfRequested()
        {
            if (!PassedDraftIndicator || !PassedMessageID.HasValue)
                return;

            string folder = PassedFolder ?? "";
            var msg = RemoteWrapper.GetMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, folder, PassedMessageID.Value);
            var draftHeaders = ComposeHelper.ExtractDraftParamsInMessageHeader(msg);
            // A header without a comma has no saved action and is skipped; one with too few parts
            // or a non-numeric uid lands in the catch, which clears all three session entries so
            // Send does not see half a set.
            if (draftHeaders.Length > 0 && draftHeaders.Contains(","))
            {
                try
                {
                    string[] splitted = draftHeaders.Split(',');
                    Session[PassedMessageID + "PassedOriginalMessageID"] = uint.Parse(splitted[0]);
                    Session[PassedMessageID + "PassedAction"] = splitted[1];
                    Session[PassedMessageID + "PassedOriginalMessageFolder"] = splitted[2];
                }
                catch (Exception)
                {
                    Session[PassedMessageID + "PassedOriginalMessageID"] = null;
                    Session[PassedMessageID + "PassedAction"] = null;
                    Session[PassedMessageID + "PassedOriginalMessageFolder"] = null;
                }
                
            }
            this.txtTo.Text = msg.to;
            this.txtCC.Text = msg.cc;
            this.txtBCC.Text = CommonTextConverter.FindAndDecodeWords(ComposeHelper.ExtractBccInMessageHeader(msg));
            this.txtSubject.Text = msg.subject;
            // The draft body is read as HTML using the body name of the user's text encoding.
            this.ckeditor.Text = msg.GetHTML(EvbeDex.Common.Text.Encoder.GetEncoder(UserSettings.TextEncoding).BodyName);
            this.menuFollowUp.Checked = menuFollowUp2.Checked = ComposeHelper.ExtractMessageFollowUpInMessageHeader(msg);

            int attachmentCount = 0;
            bool attachmentLoadFailure = false;
            // Saved draft attachments are copied into this window's store; a load failure shows an
            // error but the rest of the draft stays loaded.
            AttachmentsHelper.LoadAttachmentsInDraft(InstanceGuid, msg.mainPart, msg.uid, folder, ref attachmentLoadFailure, ref attachmentCount);
            if (attachmentLoadFailure)
                ResultFailure = Strings.Main.frmCompose.ErrorLoadingAttachment;

            // When the draft was sent from an address other than the primary, the matching From
            // entry is found by comparing its text with the first sender address, trimmed and
            // lower-cased. If none matches, "Primary" is selected.
            string[] fromAddresses = ComposeHelper.ParseAndVerifyEmailAddresses(msg.from);
            // Ensure we select the proper from address on the list, it may not be the primary address
            if (fromAddresses.Length > 0 && !Global.CurrentUser.EmailAddress.EqualsInvariant(fromAddresses[0]))
            {
                string fromAddress = fromAddresses[0].Trim().ToLowerInvariant();
                string foundItemValue = "Primary";
                foreach (ListItem li in this.ddFromList.Items)
                {
                    if (fromAddress.EqualsInvariant(li.Text))
                    {
                        foundItemValue = li.Value;
                        break;
                    }
                }
                this.SetListValue(this.ddFromList, foundItemValue);
            }
        }

        /// <summary>
        /// Rebuilds the upload list markup for attachments already present, such as reply, forward
        /// or draft attachments, in the list format the upload widget uses, each with a delete link
        /// by unique id. Entries not finished are removed from the list before rendering. A client
        /// script clearing old upload history is registered on every prerender.
        /// </summary>
        private void ShowAttachmentsWindowIfNeeded()
        {
            StringBuilder sbInitialFileList = new StringBuilder();
            var attachments = AttachmentsHelper.UserUploadedAttachments(InstanceGuid);
            attachments.RemoveAll(p => !p.IsDone);
            if (attachments.Count > 0)
            {
                InitialAttachments = true;
                InitialAttachmentsCount = attachments.Count;
                foreach (var a in attachments)
                {
                    string ssize = "";
                    // Sizes above 10 MB show in MB and sizes above 1024 bytes in KB, so a 5 MB
                    // file shows as 5,120 KB; the N0 format drops the rounded decimal, so 2,560
                    // bytes shows as 3 KB (2.5 rounded to even gives 2? no rounding) and 1,024
                    // bytes shows in bytes.
                    if (a.Size > 1048576 * 10)
                        ssize = string.Format("{0:N0} {1}", Math.Round(a.Size / (1048576.0), 1), GlobalStrings.MB);
                    else if (a.Size > 1024)
                        ssize = string.Format("{0:N0} {1}", Math.Round(a.Size / 1024.0, 1), GlobalStrings.KB);
                    else
                        ssize = string.Format("{0:N0} {1}", a.Size, GlobalStrings.BytesAbreviation);

                    sbInitialFileList.AppendFormat("<li id='{0}' class='plupload_done'>", a.UniqueID);
                    sbInitialFileList.AppendFormat("<div class='plupload_file_name'>{0}</div>", HttpUtility.HtmlEncode(a.ActualFileName));
                    sbInitialFileList.AppendFormat("<div class='plupload_file_size'>{0}</div>", ssize);
                    sbInitialFileList.AppendFormat("<div class='plupload_file_status'>100%</div>");
                    sbInitialFileList.AppendFormat("<div class='plupload_file_action'><a id='{0}_delete' href=\"javascript:deleteUploadedFileByID('{0}');\"></a></div>", a.UniqueID);
                    sbInitialFileList.AppendFormat("</li>");
                }
            }
            ExistingAttachments.Text = sbInitialFileList.ToString();
            ScriptManager.RegisterStartupScript(this, GetType(), "clearAllUploadHistory", "if (clearAllUploadHistory) clearAllUploadHistory();", true);
        }

        /// <summary>
        /// The signature list is filled before the From list because SetupFromAddressList shows the
        /// From row when there is more than the default signature. Receipt and normal priority
        /// start from the user's defaults, then, when a folder and message id are passed, are
        /// replaced by the receipt request and importance read from that message in the resource
        /// owner's mailbox.
        /// </summary>
        private void LoadEmailPrefillItems()
        {
            this.SetupSignatureList();
            this.SetupFromAddressList();
            SetupSignatureState();

            // Start from the user's default settings.
            this.menuReadReceipt.Checked = UserSettings.RequestReceipts;
            this.menuReadReceipt2.Checked = UserSettings.RequestReceipts;
            this.menuPriorityNormal.Checked = true;
            this.menuPriorityNormal2.Checked = true;

            if (PassedFolder == null || PassedMessageID == null)
                return;

            var message = RemoteWrapper.GetMessage(Global.CurrentUser, ResourceOwnerEmail, PassedFolder, PassedMessageID.Value);
            if (message == null)
                return;

            this.menuReadReceipt.Checked = this.menuReadReceipt2.Checked = ComposeHelper.ReturnReceiptNeedsToBeSent(message);

            switch (ComposeHelper.GetImportanceHeaderValue(message))
            {
                case ComposeHelper.MessagePriorities.High:
                    this.menuPriorityHigh.Checked = true;
                    this.menuPriorityNormal.Checked = false;
                    this.menuPriorityHigh2.Checked = true;
                    this.menuPriorityNormal2.Checked = false;
                    break;
                case ComposeHelper.MessagePriorities.Low:
                    this.menuPriorityLow.Checked = true;
                    this.menuPriorityNormal.Checked = false;
                    this.menuPriorityLow2.Checked = true;
                    this.menuPriorityNormal2.Checked = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// SMTP accounts are listed only when both the domain and the user allow them. The From row
        /// stays hidden and the list empty when there are no aliases, no SMTP accounts and only the
        /// default signature. Otherwise the list holds the primary address, each alias as
        /// username@alias, and each SMTP account, with values tagged "Primary", "DomainAlias:" or
        /// "SmtpAccount:" that CreateSendArgs later splits on the colon.
        /// </summary>
        private void SetupFromAddressList()
        {
            ZallaLio.Config.SmtpAccount.SmtpAccountConfig[] smtpAccounts = DomainSettings.EnableSmtpAccounts && Global.CurrentUser.EnableSmtpAccounts ? RemoteWrapper.GetUsersSmtpAccounts(Global.CurrentUser, Global.CurrentUser.EmailAddress) : new ZallaLio.Config.SmtpAccount.SmtpAccountConfig[0];

            FromField.Visible = false;
            if (DomainAliases.Length + smtpAccounts.Length <= 0 && this.ddSignatureList.Items.Count <= 1)
                return;

            ddFromList.Items.Clear();
            ddFromList.Items.Add(Global.CurrentUser.EmailAddress, "Primary");

            foreach (DomainAliasData domainAlias in DomainAliases)
            {
                string domainAliasAddress = string.Format("{0}@{1}", Global.CurrentUser.UserName, domainAlias.Name);
                ddFromList.Items.Add(domainAliasAddress, string.Format("DomainAlias:{0}", domainAliasAddress));
            }

            foreach (ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAccount in smtpAccounts)
            {
                ddFromList.Items.Add(smtpAccount.emailAddress, string.Format("SmtpAccount:{0}", smtpAccount.guid));
            }

            FromField.Visible = true;
        }

        /// <summary>
        /// The signature list may be changed when the domain allows overriding the primary
        /// signature or the From entry is not the primary one. For an alias From entry the alias's
        /// own domain signature mapping decides: only a mapping whose first entry forbids
        /// overriding disables the list, and an alias not found leaves it enabled. The From row is
        /// hidden when the list is disabled and only one From entry exists.
        /// </summary>
        private void SetupSignatureState()
        {
            string selectedFromInfo = ddFromList.SelectedValue;
            this.ddSignatureList.Enabled = DomainSettings.AllowUsersToOverridePrimarySignature || !selectedFromInfo.EqualsInvariant("primary");

            if (selectedFromInfo.StartsWith("DomainAlias:"))
            {
                string address = selectedFromInfo.Substring("DomainAlias:".Length);
                string domainAliasName = Parser.StripDomain(address).Trim();

                DomainAliasData domainAlias = DomainAliases.FirstOrDefault(da => da.Name.EqualsInvariant(domainAliasName));
                if (domainAlias == null)
                {
                    this.ddSignatureList.Enabled = true;
                }
                else
                {
                    //Check their domain settings for an override
                    ZallaLio.Config.Signatures.SignatureMap[] mappings = RemoteWrapper.GetDomainSignatureMappings(Global.CurrentUser, Global.CurrentUser.Domain).Where(s => s.key.EqualsInvariant(domainAliasName)).ToArray();
                    bool allowUserOverride = true;
                    if (mappings.Length > 0 && !mappings[0].allowUsersToOverride)
                    {
                        // Disabled by domain.
                        allowUserOverride = false;
                    }

                    this.ddSignatureList.Enabled = allowUserOverride;
                }
            }

            // Hides the whole row when it would show a single fixed From address beside a disabled
            // signature list.
            if (!ddSignatureList.Enabled && ddFromList.Items.Count == 1)
                FromField.Visible = false;

            SignatureListUpdatePAnel.Update();
        }

        /// <summary>
        /// The default entry is always first, which UpdateSignature relies on by treating index 0
        /// as default; user signatures follow, valued by their guid.
        /// </summary>
        private void SetupSignatureList()
        {
            ZallaLio.Config.Signatures.SignatureConfig[] signatures = RemoteWrapper.GetUsersSignatures(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            ddSignatureList.Items.Clear();
            ddSignatureList.Items.Add(GlobalStrings.DefaultSignature, "default");
            foreach (var signature in signatures)
            {
                ddSignatureList.Items.Add(signature.name, signature.guid);
            }
        }

        /// <summary>
        /// Performs an action upon loading onto the page. Will attach a previous message to the new message.
        /// </summary>
        /// <param name="sbMessageHtml">HTML that populates the HTML editor with the contents of the message.</param>
        /// <param name="signature">Signature to place at the end of the message.</param>
        private void PerformAction(StringBuilder sbMessageHtml, ref string signature)
        {
            // Reply and forward load the original from the resource owner's mailbox, pick the best
            // From entry for it, and write the signature ahead of the quoted or embedded content.
            // When the active signature is empty, an empty signature block is added and client
            // script calls ReplaceSignature with an empty value after 1000 ms. Any failure,
            // including a missing original uid, is logged and shown as a failed-attach error.
            try
            {
                switch (PassedAction.ToLowerInvariant())
                {
                    case "reply":
                    case "replytoall":
                        {
                            // Load original message
                            var message = RemoteWrapper.GetMessage(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, PassedFolder, PassedOriginalMessageID.Value);

                            if (this.ddFromList.Items.Count > 0)
                                this.SetListValue(this.ddFromList, ComposeHelper.DetermineBestFromAddress(message, this.ddFromList.Items));

                            signature = ComposeHelper.GetActiveSignature(SelectedFromID);
                            LastSetSignature = signature;
                            if (signature.IsNullOrEmpty())
                            {
                                sbMessageHtml.AppendFormat(SignatureString, signature);
                                ScriptManager.RegisterStartupScript(Page, GetType(), "UpdateSignature", "setTimeout(function(){ReplaceSignature('');},1000);", true);
                            }
                            else
                            {
                                sbMessageHtml.AppendFormat(SignatureString, "<br>" + signature);
                            }

                            // A Reply-To header that is not blank takes precedence over the From
                            // address as the reply target.
                            string properReplyAddress = message.replyTo != null && message.replyTo.Trim().Length > 0 ? message.replyTo : message.from;

                            LoadMessageForReply(sbMessageHtml, message, properReplyAddress, PassedAction.EqualsInvariant("replytoall"));
                            break;
                        }
                    case "forward":
                        {
                            // Load original message
                            var message = RemoteWrapper.GetMessage(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, PassedFolder, PassedOriginalMessageID.Value);

                            if (this.ddFromList.Items.Count > 0)
                                this.SetListValue(this.ddFromList, ComposeHelper.DetermineBestFromAddress(message, this.ddFromList.Items));

                            signature = ComposeHelper.GetActiveSignature(SelectedFromID);
                            LastSetSignature = signature;
                            if (signature.IsNullOrEmpty())
                            {
                                sbMessageHtml.AppendFormat(SignatureString, signature);
                                ScriptManager.RegisterStartupScript(Page, GetType(), "UpdateSignature", "setTimeout(function(){ReplaceSignature('');},1000);", true);
                            }
                            else
                            {
                                sbMessageHtml.AppendFormat(SignatureString, "<br>" + signature);
                            }

                            LoadMessageForForward(sbMessageHtml, message);
                            break;
                        }
                    // Forward-many does not load a single original; the signature goes in first
                    // and then each selected message is attached as a file.
                    case "forwardmany":
                        signature = ComposeHelper.GetActiveSignature(SelectedFromID);
                        LastSetSignature = signature;
                        if (signature.IsNullOrEmpty())
                        {
                            sbMessageHtml.AppendFormat(SignatureString, signature);
                            ScriptManager.RegisterStartupScript(Page, GetType(), "UpdateSignature", "setTimeout(function(){ReplaceSignature('');},1000);", true);
                        }
                        else
                        {
                            sbMessageHtml.AppendFormat(SignatureString, "<br>" + signature);
                        }

                        LoadMessageForForwardMany();
                        break;
                    default:
                        //Unrecognized action; ignored
                        break;
                }
            }
            catch (Exception ex)
            {
                Utility.LogError(ex, "Failed to attach original message");
                ResultFailure = Strings.Main.frmCompose.ErrorFailedToAttachMessage;
            }
        }

        /// <summary>
        /// Sets up the FORM for a new message. Will put the signature into the HTML editor.
        /// </summary>
        /// <param name="sbMessageHTML">HTML that populates the HTML editor with the contents of the message.</param>
        /// <param name="signature">Signature to place at the end of the message.</param>
        private void SetNewMessage(StringBuilder sbMessageHTML, ref string signature)
        {
            // Same signature handling as the actions: a non-empty signature is written after a
            // line break inside the signature block, an empty one gets the delayed client
            // replacement.
            signature = ComposeHelper.GetActiveSignature(SelectedFromID);
            LastSetSignature = signature;

            if (signature.IsNullOrEmpty())
            {
                sbMessageHTML.AppendFormat(SignatureString, signature);
                ScriptManager.RegisterStartupScript(Page, GetType(), "UpdateSignature", "setTimeout(function(){ReplaceSignature('');},1000);", true);
            }
            else
            {
                sbMessageHTML.AppendFormat(SignatureString, "<br>" + signature);
            }
        }
        #endregion

        #region Send Logic
        #region Validation
        /// <summary>
        /// Validates recipient addresses. To, CC and BCC addresses must parse and also abide by domain limits, if a limit is set.
        /// </summary>
        /// <param name="recipients">Recipients parsed from the TO, CC and BCC fields.</param>
        /// <returns>True if valid, otherwise false.</returns>
        private bool ValidateRecipients(out string[] recipients)
        {
            // To, CC and BCC are joined with "; " and parsed together, so the limit counts all
            // three fields. A MaxRecipients of 0 or less means no limit; with a limit of 50, 51
            // recipients fail. Each failure clears the send flag so the user can try again.
            recipients = ComposeHelper.ParseAndVerifyEmailAddresses(this.txtTo.Text + "; " + this.txtCC.Text + "; " + this.txtBCC.Text);
            if (recipients.Length == 0)
            {
                Session["sendmail" + InstanceGuid] = null; // Nothing to send
                ResultFailure = Strings.Main.frmCompose.ErrorNoRecipients;
                return false;
            }

            if (this.DomainSettings.MaxRecipients > 0 && recipients.Length > this.DomainSettings.MaxRecipients)
            {
                Session["sendmail" + InstanceGuid] = null; // To many recipients
                ResultFailure = Strings.Main.frmCompose.TooManyRcpts;
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Anything needed to tell the parent page when the compose page frame should close.
        /// </summary>
        private void CloseWindow()
        {
            // Flags the closing for prerender and has client script close the popup.
            WindowClosing = true;
            ScriptManager.RegisterStartupScript(Page, GetType(), "closeWindow", "DoPopupWindowClose();", true);
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Populates the initial content for a forwarded message (appends to sbMessageHTML).
        /// </summary>
        /// <param name="sbMessageHTML">String builder that represents the initial HTML contents of the HTML editor.</param>
        /// <param name="msg">Message to add as forwarded.</param>
        private void LoadMessageForForward(StringBuilder sbMessageHTML, MessageData msg)
        {
            // Adds the "fw: " prefix, passing "fw:" and "fwd:" as the prefixes that count as
            // already present.
            txtSubject.Text = ComposeHelper.AddIndicatorToSubject(msg.subject, "fw: ", new string[] { "fw:", "fwd:" });

            // ForwardAs "attachment" attaches the whole original and writes a short note in the
            // body; any other setting embeds the original's content and copies its attachments, as
            // plain text only when the setting is "plain".
            if (UserSettings.ForwardAs == "attachment")
            {
                //  Add the original message as an attachment
                AttachmentsHelper.AttachOriginalMessage(InstanceGuid, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, PassedFolder, PassedOriginalMessageID.Value);
                sbMessageHTML.AppendFormat("<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'>{0}</span>", OriginalMessageAttachedText);
            }
            else
            {
                //  Embed the original message content and carry over its attachments
                AttachmentsHelper.LoadAttachments(this.InstanceGuid, msg, PassedFolder, false);
                sbMessageHTML.Append(ComposeHelper.GetEmbeddedMessageContent(UserSettings, msg, UserSettings.ForwardAs == "plain"));
            }
        }

        /// <summary>
        /// Populates the attachments for all of the selected messages to forward
        /// </summary>
        private void LoadMessageForForwardMany()
        {
            // Each selected uid is attached from the resource owner's mailbox in the passed
            // folder, named after its subject; an empty selection attaches nothing.
            var resourceOwnerEmailAddress = WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain;
           
            foreach (var uid in SelectedUidsForForward)
            {
                AttachmentsHelper.AttachMessageWithSubjectAsFilename(InstanceGuid, resourceOwnerEmailAddress, PassedFolder, uid);    
            }
        }

        /// <summary>
        /// Populates the initial content for a replied message (appends to sbMessageHTML).
        /// </summary>
        /// <param name="sbMessageHTML">String builder that represents the initial HTML contents of the HTML editor.</param>
        /// <param name="msg">Message being replied to.</param>
        /// <param name="properReplyAddress">Address that the reply should be ultimately delivered to.</param>
        /// <param name="replyAll">Whether or not to addresses the recipients of the original message.</param>
        private void LoadMessageForReply(StringBuilder sbMessageHTML, MessageData msg, string properReplyAddress, bool replyAll)
        {
            // Reply-all builds To from the original To without duplicates, CC from the original CC
            // minus anything already in To, and adds the reply target to To unless it is already
            // in either. The user's own addresses are then removed. For example, From a@x, To me@d
            // and b@y, CC b@y and c@z gives To "b@y, a@x" and CC "c@z". If removing the user
            // leaves no one, the unfiltered lists are used so the reply still has recipients.
            txtSubject.Text = ComposeHelper.AddIndicatorToSubject(msg.subject, "re: ", new string[] { "re:" });
            if (replyAll)
            {
                EmailAddress[] toFields = ComposeHelper.GetEmailAddresses(msg.to);
                List<EmailAddress> addressList = new List<EmailAddress>();
                foreach (var address in toFields)
                {
                    if (addressList.Any(a => a.Address.EqualsInvariant(address.Address)))
                        continue;

                    addressList.Add(address);
                }
                EmailAddress[] ccFields = ComposeHelper.GetEmailAddresses(msg.cc);
                List<EmailAddress> ccList = new List<EmailAddress>();
                foreach (var address in ccFields)
                {
                    if (addressList.Any(a => a.Address.EqualsInvariant(address.Address)))
                        continue;
                    if (ccList.Any(a => a.Address.EqualsInvariant(address.Address)))
                        continue;

                    ccList.Add(address);
                }

                foreach (var address in ComposeHelper.GetEmailAddresses(properReplyAddress))
                {
                    if (addressList.Any(a => a.Address.EqualsInvariant(address.Address)))
                        continue;
                    if (ccList.Any(a => a.Address.EqualsInvariant(address.Address)))
                        continue;

                    addressList.Add(address);
                }

                EmailAddress[] currentUserAddresses = GetCurrentUserEmailAddresses();

                var toOut = addressList.Where(a => !currentUserAddresses.Any(c => c.Address.EqualsInvariant(a.Address))).ToArray();
                var ccOut = ccList.Where(a => !currentUserAddresses.Any(c => c.Address.EqualsInvariant(a.Address))).ToArray();

                if (toOut.Length + ccOut.Length > 0)
                {
                    this.txtTo.Text = string.Join(", ", toOut.Select(a => a.FormatWithBrackets));
                    this.txtCC.Text = string.Join(", ", ccOut.Select(a => a.FormatWithBrackets));
                }
                else
                {
                    this.txtTo.Text = string.Join(", ", addressList.Select(a => a.FormatWithBrackets));
                    this.txtCC.Text = string.Join(", ", ccList.Select(a => a.FormatWithBrackets));
                }
            }
            else
            {
                // A plain reply addresses only the reply target.
                this.txtTo.Text = ComposeHelper.GetUnencodedEmailAddressList(properReplyAddress);
            }

            // Should reply be embedded in the message ?
            if (UserSettings.EmbedReplies)
            {
                sbMessageHTML.Append(ComposeHelper.GetEmbeddedMessageContent(UserSettings, msg, false));
            }

            // Load any attachments
            AttachmentsHelper.LoadAttachments(this.InstanceGuid, msg, PassedFolder, true);

            // The From choice is set again after reply setup, matching the choice PerformAction
            // made before the body was built.
            if (this.ddFromList.Items.Count > 0)
                this.SetListValue(this.ddFromList, ComposeHelper.DetermineBestFromAddress(msg, this.ddFromList.Items));
        }

        /// <summary>
        /// Gets the email addresses that is associated to this user.
        /// </summary>
        /// <returns></returns>
        private EmailAddress[] GetCurrentUserEmailAddresses()
        {
            // Includes the primary address and username@alias for each domain alias; display names
            // are left empty because only the address part is compared.
            List<EmailAddress> addresses = new List<EmailAddress>() { new EmailAddress("", Global.CurrentUser.EmailAddress) };

            foreach (DomainAliasData alias in DomainAliases)
            {
                addresses.Add(new EmailAddress("", String.Format("{0}@{1}", Global.CurrentUser.UserName, alias.Name)));
            }

            return addresses.ToArray();
        }

        /// <summary>
        /// Saves the current form as a draft, putting any stylesheet definition kept in session in
        /// front of the editor contents. The draft helper receives the current draft id and the
        /// draft/original parameters.
        /// </summary>
        private bool DoSaveDraft()
        {
            string contents = this.ckeditor.Text;

            // Only a non-empty stored stylesheet is added to the front of the body.
            if (Session["CurrentStyleSheetDef"] != null && Session["CurrentStyleSheetDef"].ToString() != "")
                contents = Session["CurrentStyleSheetDef"] + contents;

            SaveAsDraftResult result = DraftHelper.SaveDraft(new DraftHelper.SaveDraftParams(Context, SelectedFromID, true, contents, AttachmentsHelper.UserUploadedAttachments(InstanceGuid), txtSubject.Text, txtTo.Text, txtCC.Text, txtBCC.Text, SelectedMessagePriority, SelectedReturnReceiptRecipient, CurrentMessageID, PassedDraftIndicator, PassedMessageID, SelectedMarkedForFollowUp, PassedOriginalMessageID, PassedAction, PassedFolder));
            // The returned id is kept so the next save or the send replaces this draft.
            CurrentMessageID = result.MessageID;

            return result.Success;
        }

        /// <summary>
        /// Sends the message once per window. The send flag is set under the shared lock before any
        /// work and cleared on every failure path, so only a failed attempt can be retried; a
        /// second press while the flag is set just closes the window. After a successful send the
        /// original message is marked, the old draft deleted, the sent uploads removed and the
        /// window closed.
        /// </summary>
        private void Send()
        {
            #region Double Send Protection
            lock (SendTwiceCheckLocker)
            {
                // Prevent user from pressing the Send button twice
                if (Session["sendmail" + InstanceGuid] != null)
                {
                    CloseWindow();
                    return;
                }
                Session["sendmail" + InstanceGuid] = true;
            }
            #endregion

            // With automatic trust on, recipients are added to the trusted list before validation,
            // so they are added even if the send later fails.
            if (UserSettings.AutoTrustRecipients)
            {
                AddRecipientsToTrustedSenders();
            }

            // Reply-To comes from the user's setting or, when blank, the selected From address;
            // anything that does not parse to exactly one address falls back to the From address.
            string replyToAddress = UserSettings.ReplyToAddress.Trim();
            if (replyToAddress.Length == 0)
            {
                replyToAddress = SelectedFromEmail;
            }

            string[] replyToAddresses = ComposeHelper.ParseAndVerifyEmailAddresses(replyToAddress);
            if (replyToAddresses.Length != 1)
            {
                //Invalid reply-to address. Can't have multiple reply to addresses.  Just use the return address as specified in the From field.
                replyToAddresses = new[] { SelectedFromEmail };
            }

            string[] recipients;
            if (!ValidateRecipients(out recipients))
            {
                Session["sendmail" + InstanceGuid] = null;
                return;
            }

            try
            {
                // Decides whether an HTML alternative part is built; the plain-text part is always
                // built.
                bool htmlMessage = UserSettings.ComposeMethod == "html";
                string html = this.ckeditor.Text.Trim();

                // Ensure content is wrapped and closed in the expected syles
                int signatureIndex = html.IndexOfInvariant("<span style=\"font-size: 10pt; font-family: tahoma,arial,sans-serif;\"><hr size=\"2\" align=\"center\" width=\"100%\" />");
                // Opens the content with the editor's div block and closes the wrapping span; when
                // the marker of an embedded original (a span holding an hr) is found, the closing
                // tag goes right before it, otherwise at the end.
                html = signatureIndex == -1 ? EditorStyleSheetHandler.GetDivBlock() + html + "</span>" : EditorStyleSheetHandler.GetDivBlock() + html.Insert(signatureIndex, "</span>");

                // Line endings are first reduced to LF and then all turned into CRLF, so text
                // mixing CRLF and bare LF ends with CRLF only.
                string plain = HtmlConverter.HtmlToPlainText(html, false).Replace("\r\n", "\n").Replace("\n", "\r\n"); // Also normalize
                StringBuilder sbModifiedHTML = new StringBuilder(html);

                // Pull in image attachments
                List<AttachmentsHelper.AttachmentFileInfo> outboundMessageAttachmentList = AttachmentsHelper.UserUploadedAttachments(InstanceGuid);
                // Image links pointing at uploaded files are turned back into cid references so
                // inline images travel as related parts.
                AttachmentsHelper.ReplaceLinkWithCids(InstanceGuid, sbModifiedHTML);

                html = sbModifiedHTML.ToString();

                // Remove overly strict drag & drop signature wrapper div
                html = html.Replace(" id=\"divSignature\"", "");

                // The Received value is folded: the host and "via HTTP;" on the first line, the
                // date on a continuation line starting with a tab.
                string receivedText = string.Format("by {0} via HTTP;\r\n\t{1}", GlobalSettings.ServerSettings.hostName, Utility.GetRfc822Date());
                EvbeDex.Common.MIME.MimeMessageCreator outbound = CreateMessage(replyToAddresses, htmlMessage, html, plain, receivedText);
                SendMessageArgs args = CreateSendArgs(recipients);
                try
                {
                    RemoteWrapper.SendMessage(Global.CurrentUser, args, outbound);
                }
                catch (ZallaLio.Config.Throttling.ThrottledException)
                {
                    // Throttling and blocked outbound mail clear the send flag and show their own
                    // message without logging.
                    Session["sendmail" + InstanceGuid] = null; // No need to process again, let'em send it again on their own.
                    ResultFailure = GlobalStrings.UserIsThrottled;
                    return;
                }
                catch (ZallaLio.Config.Security.OutboundMailBlockedException)
                {
                    Session["sendmail" + InstanceGuid] = null; // No need to process again, let'em send it again on their own.
                    ResultFailure = GlobalStrings.UserIsBlockedFromOutgiongSmtp;
                    return;
                }


                // A draft opened without an action gets back the action, original uid and folder
                // stored by LoadDraftIfRequested, and those session entries are cleared so they
                // are used only once.
                if (PassedAction == null)
                {
                    PassedAction = Session[PassedMessageID + "PassedAction"] as string;
                    Session[PassedMessageID + "PassedAction"] = null;

                    PassedOriginalMessageID = Session[PassedMessageID + "PassedOriginalMessageID"] as uint?;
                    Session[PassedMessageID + "PassedOriginalMessageID"] = null;

                    PassedFolder = Session[PassedMessageID + "PassedOriginalMessageFolder"] as string;
                    Session[PassedMessageID + "PassedOriginalMessageFolder"] = null;
                }

                if (PassedAction == "forward")
                {
                    // The original is marked only for forward and the two reply actions;
                    // forward-many and a new message mark nothing.
                    ComposeHelper.MarkMessageAsForwarded(PassedFolder, PassedOriginalMessageID.Value);
                    
                }
                else if (PassedAction == "reply" || PassedAction == "replytoall")
                {
                    ComposeHelper.MarkMessageAsRepliedTo(PassedFolder, PassedOriginalMessageID.Value);
                    
                }

                // Deletes the draft only after the send succeeded, passing false where cancel
                // passes true.
                DraftHelper.DeleteOldDraft(false, Context, CurrentMessageID, PassedDraftIndicator, PassedMessageID);

                AttachmentsHelper.DeleteSentAttachments(outboundMessageAttachmentList);
                //Close the window
                CloseWindow();
            }
            catch (Exception ex)
            {
                // Any other failure clears the send flag, logs, and shows a general send error,
                // replaced with the size message when a domain limit was exceeded.
                Session["sendmail" + InstanceGuid] = null; // Failure to send

                Utility.LogError(ex, "Failed to send message");
                ResultFailure = Strings.Main.frmCompose.ErrorSendingMessage;

                if (ex is ZallaLio.Config.Exceptions.DomainLimitExceededException)
                    ResultFailure = String.Format(Strings.Main.frmCompose.MessageTooBig, MaxAttachmentSizeKB);
            }
        }

        /// <summary>
        /// Adds each parsed To, CC or BCC address to the user's trusted list unless an entry
        /// already equals it ignoring case after trimming; the mail settings are written back only
        /// when at least one address was added.
        /// </summary>
        private void AddRecipientsToTrustedSenders()
        {
            List<ZallaLio.Config.EmailWhiteListEntry> entries = new List<ZallaLio.Config.EmailWhiteListEntry>();
            string[] recipients = ComposeHelper.ParseAndVerifyEmailAddresses(this.txtTo.Text + "; " + this.txtCC.Text + "; " + this.txtBCC.Text);
            for (int i = 0; i < recipients.Length; i++)
            {
                var recipientAddress = recipients[i];
                if (UserSettings.WhitelistAddresses.Any(w => w.Value.Equals(recipientAddress.Trim(), StringComparison.InvariantCultureIgnoreCase)))
                    continue;

                entries.Add(new ZallaLio.Config.EmailWhiteListEntry(ZallaLio.Config.AddressOrDomain.Address, recipientAddress.Trim()));
            }

            if (entries.Count == 0)
                return;

            UserSettings.WhitelistAddresses.AddRange(entries);
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, UserSettings);
        }

        /// <summary>
        /// Builds the MIME tree from the inside out: a text/plain part, wrapped with an HTML part
        /// in multipart/alternative when composing in HTML, then in multipart/related with every
        /// upload that has a content id, then in multipart/mixed with every other upload. Each
        /// wrapper is added only when needed, so a plain message without attachments is a single
        /// text part. Headers for subject, addresses, date, threading, priority, receipt and
        /// Received follow.
        /// </summary>
        private EvbeDex.Common.MIME.MimeMessageCreator CreateMessage(string[] froms, bool isHTML, string body, string textbody, string receivedText)
        {
            EvbeDex.Common.MIME.MimeMessageCreator msg;

            EvbeDex.Common.MIME.MIMETransferEncoding bodyEncoding = EvbeDex.Common.MIME.MIMETransferEncoding.Base64;
            // Code page 65001 (UTF-8) and Base64 stay in use if choosing the best transfer
            // encoding or reading the user's encoding throws.
            int textEncoding = 65001;
            try
            {
                bodyEncoding = EvbeDex.Common.MIME.MimeEncoder.GetBestEncoding(textbody);
                textEncoding = UserSettings.TextEncoding;
            }
            catch
            {
                //Just use the defaults.
            }

            EvbeDex.Common.MIME.MimePart textPart = null;
            {
                EvbeDex.Common.MIME.MimePart p = new EvbeDex.Common.MIME.MimePart("text", "plain", textEncoding, bodyEncoding);
                p.Data = textbody;
                textPart = p;
            }

            if (isHTML)
            {
                // The HTML part always uses quoted-printable, whatever encoding was chosen for the
                // plain text.
                EvbeDex.Common.MIME.MimePart htmlTextPart = new EvbeDex.Common.MIME.MimePart("text", "html", textEncoding, EvbeDex.Common.MIME.MIMETransferEncoding.QuotedPrintable);
                htmlTextPart.Data = body;

                EvbeDex.Common.MIME.MimePart alt = new EvbeDex.Common.MIME.MimePart("multipart", "alternative");
                alt.Parts.Add(textPart);
                alt.Parts.Add(htmlTextPart);

                textPart = alt;
            }

            string inReplyTo = "";
            string references = "";
            // Threading headers are looked up only for actions starting with "reply"; a failed
            // lookup leaves them empty and they are then not set.
            if (PassedAction != null && PassedAction.StartsWithInvariant("reply"))
            {
                GetReplyConversationHeaders(out inReplyTo, out references);
            }

            // Make the attachments now
            List<AttachmentsHelper.AttachmentFileInfo> mixedAttachments = new List<AttachmentsHelper.AttachmentFileInfo>();
            List<AttachmentsHelper.AttachmentFileInfo> relatedAttachments = new List<AttachmentsHelper.AttachmentFileInfo>();
            foreach (AttachmentsHelper.AttachmentFileInfo fileInfo in AttachmentsHelper.UserUploadedAttachments(InstanceGuid))
            {
                // Uploads with a content id are inline images referenced from the HTML; others are
                // ordinary attachments.
                if (fileInfo.ContentID.HasValue())
                    relatedAttachments.Add(fileInfo);
                else
                    mixedAttachments.Add(fileInfo);
            }


            if (relatedAttachments.Count > 0)
            {
                EvbeDex.Common.MIME.MimePart related = new EvbeDex.Common.MIME.MimePart("multipart", "related");
                related.Parts.Add(textPart);
                foreach (var attachment in relatedAttachments)
                {
                    // Inline part names use the bare file name, encoded as a header string in the
                    // message's text encoding.
                    EvbeDex.Common.Text.EncodedResult encodedResult = EvbeDex.Common.Text.Encoder.EncodeHeaderString(Path.GetFileName(attachment.ActualFileName), textEncoding, "Attachment:");
                    related.Parts.Add(new EvbeDex.Common.MIME.MimePart(attachment.TempFileName, encodedResult.text, attachment.ContentID));
                }

                textPart = related;
            }

            if (mixedAttachments.Count > 0)
            {
                EvbeDex.Common.MIME.MimePart mixed = new EvbeDex.Common.MIME.MimePart("multipart", "mixed");
                mixed.Parts.Add(textPart);
                foreach (var attachment in mixedAttachments)
                {
                    // Ordinary attachment names are first made into valid file names, then reduced
                    // to the bare name and encoded.
                    EvbeDex.Common.Text.EncodedResult encodedResult = EvbeDex.Common.Text.Encoder.EncodeHeaderString(Path.GetFileName(TextHelper.MakeValidFileName(attachment.ActualFileName)), textEncoding, "Attachment:");
                    mixed.Parts.Add(new EvbeDex.Common.MIME.MimePart(attachment.TempFileName, encodedResult.text, attachment.ContentID));
                }

                textPart = mixed;
            }



            msg = new EvbeDex.Common.MIME.MimeMessageCreator(textPart, Global.CurrentUser.Domain);

            // The subject is header-encoded with the same code page as the body.
            EvbeDex.Common.Text.EncodedResult result = EvbeDex.Common.Text.Encoder.EncodeHeaderString(txtSubject.Text, textEncoding, "Subject: ");
            msg.Subject = result.text;

            msg.From = ComposeHelper.GetFromAddress(textEncoding, this.UserSettings.UserContactInfo.DisplayAs, SelectedFromID);

            // Multiple froms would be to their root address and not separate send headers
            if (froms.Length == 1)
                msg.SetHeader("Reply-To", froms[0]);

            // To, CC and BCC are encoded address lists; CC and BCC headers are set only when the
            // encoded list is not empty.
            msg.To = ComposeHelper.GetEncodedEmailAddressList(txtTo.Text, textEncoding);
            string ccList = ComposeHelper.GetEncodedEmailAddressList(txtCC.Text, textEncoding);
            if (ccList.HasValue())
            {
                msg.CC = ccList;
            }
            string bccList = ComposeHelper.GetEncodedEmailAddressList(txtBCC.Text, textEncoding);
            if (bccList.HasValue())
            {
                msg.BCC = bccList;
            }

            msg.Date = EvbeDex.Common.Text.Rfc822DateTime.ToString(DateTime.Now);
            // The client IP header is added unless turned off globally or in the user's own mail
            // settings, which are fetched again here.
            if (!GlobalSettings.DeliverySettings.DisableOriginatingIP && !RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).DisableXOrig)
                msg.SetHeader("X-Originating-IP", "[" + Request.UserHostAddress + "]");
            if(inReplyTo.HasValue())
                msg.SetHeader("In-Reply-To", inReplyTo);
            if (references.HasValue())
                msg.SetHeader("References", references);

            // Priority headers are written only for high or low priority, checking both menu sets;
            // normal priority adds none.
            if (menuPriorityLow.Checked || this.menuPriorityHigh.Checked || this.menuPriorityLow2.Checked || this.menuPriorityHigh2.Checked)
            {
                msg.SetHeader("X-Priority", ComposeHelper.GetMessagePriorityWeightHeader(this.SelectedMessagePriority));
                msg.SetHeader("X-MSMail-Priority", ComposeHelper.GetMessagePriorityTextHeader(this.SelectedMessagePriority));
                msg.SetHeader("Importance", ComposeHelper.GetMessagePriorityTextHeader(this.SelectedMessagePriority));
            }

            // The receipt header uses the address from SelectedReturnReceiptRecipient, which is
            // non-empty whenever either receipt item is checked.
            if (this.menuReadReceipt.Checked || menuReadReceipt2.Checked)
            {
                msg.SetHeader("Disposition-Notification-To", SelectedReturnReceiptRecipient);
            }

            //Received headers SHOULD be on the messages you send
            if (this.GlobalSettings.SMTPSettings.recievedAppendOption == ZallaLio.Config.SMTP.AppendReceivedOption.All)
                msg.SetHeader("Received", receivedText);

            return msg;
        }

        /// <summary>
        /// Produces In-Reply-To and References for a reply from the original message: In-Reply-To
        /// is its Message-ID, and References is its References with the Message-ID appended, or the
        /// Message-ID alone. Both stay empty when the original cannot be loaded, is empty, has no
        /// Message-ID, or anything throws.
        /// </summary>
        private void GetReplyConversationHeaders(out string inReplyTo, out string references)
        {
            inReplyTo = "";
            references = "";
            try
            {
                // If current action is reply, we need to load the original message so that we can include its "in-reply-to and references" headers. We also need to get the message-id set so it can be put in the in-reply-to and references header.
                MessageData msg = RemoteWrapper.GetMessage(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, PassedFolder, PassedOriginalMessageID.Value);
                if (msg != null && msg != MessageData.Empty)
                {
                    // Get the message-id header
                    string msgId = ExtractHeaderValue(ref msg.header, "message-id");
                    if (msgId.HasValue())
                        msgId = msgId.Trim(new char[] { ' ', '\t', '\r', '\n' });
                    if (msgId.HasValue())
                    {
                        // Use this message-id for in-reply-to
                        inReplyTo = msgId;

                        // Get the references header
                        string msgRef = ExtractHeaderValue(ref msg.header, "references");
                        if (msgRef.HasValue())
                        {
                            // Append the message-id to the references and fold the references between each appended reference
                            references = msgRef + " " + msgId;
                            // Folds the list: each space becomes CRLF plus tab, so "<a> <b>" plus
                            // "<c>" becomes three lines with continuation tabs.
                            references = references.Replace(" ", "\r\n\t");
                        }
                        else
                        {
                            // Use the message-id only
                            references = msgId;
                        }
                    }
                }
            }
            catch
            {
                // Error is ignored.  We will not include in-reply-to and references headers this time.
            }
        }

        /// <summary>
        /// Finds the first line starting with the name plus ":" and returns its trimmed value,
        /// joining following lines that begin with a space or tab with single spaces. For
        /// "References: &lt;a&gt;" followed by "\t&lt;b&gt;" it returns "&lt;a&gt; &lt;b&gt;".
        /// Collection stops at an empty line or a line not starting with whitespace; an absent
        /// header gives an empty string.
        /// </summary>
        private string ExtractHeaderValue(ref string headerText, string headerName)
        {
            string value = "";
            string[] lines = headerText.Replace("\r\n", "\n").Split('\n');
            bool wasFound = false;
            string findMe = headerName + ":";

            foreach (string line in lines)
            {
                if (!wasFound)
                {
                    // Find the header
                    if (line.StartsWithInvariant(findMe))
                    {
                        wasFound = true;
                        value = line.Substring(findMe.Length).Trim(new char[] { ' ', '\t', '\r', '\n' });
                    }
                }
                else
                {
                    // Check if multi-line header value
                    if (line.Length == 0 || (line[0] != ' ' && line[0] != '\t'))
                        break;

                    value += " " + line.Trim(new char[] { ' ', '\t', '\r', '\n' });
                }
            }

            return value;
        }

        /// <summary>
        /// Sender and requesting address start as the user's primary address; with no From entries
        /// listed they are returned unchanged. The follow-up flag is taken from the second
        /// follow-up menu item only.
        /// </summary>
        private SendMessageArgs CreateSendArgs(string[] recipients)
        {
            SendMessageArgs args = new SendMessageArgs()
            {
                requestingUsersAddress = Global.CurrentUser.EmailAddress,
                senderAddress = Global.CurrentUser.EmailAddress,
                recipients = recipients,
                markForFollowUp = menuFollowUp2.Checked
            };

            if (ddFromList.Items.Count == 0)
                return args;

            // Splits the stored From value on the colon: "DomainAlias:user@alias" sends as that
            // alias, "SmtpAccount:guid" looks up the account and sends through it, and "Primary"
            // or any other value leaves the primary sender. An SMTP account that no longer exists
            // also leaves the primary sender.
            string[] addressing = ddFromList.SelectedValue.Split(':');
            switch (addressing[0].ToLowerInvariant())
            {
                case "domainalias":
                    args.senderAddress = addressing[1];
                    break;
                case "smtpaccount":
                    ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAccount = RemoteWrapper.GetUsersSmtpAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, addressing[1]);
                    if (smtpAccount != null)
                    {
                        args.senderAddress = smtpAccount.emailAddress;
                        args.smtpAccountGuid = smtpAccount.guid;
                    }
                    break;
            }

            return args;
        }
        #endregion
    }
}
