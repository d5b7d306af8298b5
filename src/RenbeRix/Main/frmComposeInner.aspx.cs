/*
 * Runs the web page for writing mail. On the first request it fills the compose form for a new
 * message, a reply, a forward, a draft, a mailing-list message or a list template; later postbacks
 * send the message as MIME text, save it as a draft or save the template. Page_Load does the
 * setup, and the button and drop-down handlers attached in OnInit handle the postbacks. A
 * per-window key in HiddenGuid is part of the session keys for attachments, the current draft uid
 * and the send guard. Attachments live in two places: items of lstRealAttachments whose values are
 * encoded TempFileInfo records, and a session string read through UploadAttachments; building a
 * message or a draft reads both. After a send, save or cancel, CloseWindow either redirects or
 * registers script that closes the popup.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using EvbeDex.Common.Text;
using EvbeDex.Common.MIME;
using System.Web.Security;
using Telerik.Web.UI;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvbeDex.Web;
using ZallaLio.Config;
using ZallaLio.Config.SmtpAccount;
using ZallaLio.Config.Messages;
using System.IO;
using EvbeDex.ZallaLio.Remoting;
using Abderaware.Net.Mime;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Skinning;
using RenbeRix.UserControls;
using MasterPages = EvbeDex.MasterPages.V5;
using System.Text;
using Encoder = EvbeDex.Common.Text.Encoder;
using Permission = ZallaLio.RemoteInterface.Sharing.SharingItem;
using Permissions = ZallaLio.RemoteInterface.Sharing.ShareAccess;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
    public partial class frmComposeInner : CustomPage
    {
        #region Constants

        /// <summary>
        /// Link template for an attachment served from the stored message. AddAttachment fills the
        /// numbered slots with the URL-encoded folder, the uid, the part id, the URL-encoded file
        /// name, the resource owner's user name and the shared-resource flag. The finished link is
        /// kept on the attachment. ReplaceInlineImages uses it to show the image in the editor, and
        /// ReplaceCIDLinks and SaveDraft turn the same link back into a cid: reference.
        /// </summary>
        private const string attString = "frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}";

        #endregion

        #region Member Variables

        /// <summary>
        /// Set by CloseWindow during an event handler. OnPreRender runs after the handlers and
        /// checks it, so the cached folder counts are invalidated on the request that ends the
        /// compose session.
        /// </summary>
        private bool WindowClosing = false;
        /// <summary>
        /// Both are filled through the out parameters of VerifyAccess in CheckSharing on every
        /// non-callback request.
        /// </summary>
        private Permissions m_access;
        private bool m_shared = false;
        /// <summary>
        /// Delimiters between addresses in the recipient boxes. txtTo_ItemsRequested matches only
        /// the text after the last one.
        /// </summary>
        private static char[] seperators = {',', ';'};
        /// <summary>
        /// Static, so one lock is shared by every request in the application. DontSendTwice holds
        /// it so that checking and setting the per-window send key happen as one step, even when
        /// two postbacks arrive together.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Read from the templateid query value in OnInit, 0 when absent. A nonzero value names the
        /// template that SetupListMode loads and btnSaveTemplate_Click updates. It also stops
        /// PrefillItems from writing over the editor content.
        /// </summary>
        private int templateId;
        /// <summary>
        /// Per-request flag. SaveDraft sets it when the server returns the failure uid or an
        /// exception is thrown, and btnSaveAsDraft_Click reads it right after the call.
        /// </summary>
        private bool failedToSaveDraft = false;

        /// <summary>
        /// Control fields declared by the markup. The page framework creates them before OnInit
        /// runs, which OnInit needs when it attaches handlers to them.
        /// </summary>
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSend;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSaveAsDraft;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSaveTemplate;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected global::Telerik.Web.UI.RadTabStrip TabStrip;
        protected global::Telerik.Web.UI.RadTab Tab1;
        protected global::Telerik.Web.UI.RadTab Tab3;
        protected global::Telerik.Web.UI.RadTab Tab2;
        protected global::Telerik.Web.UI.RadTab Tab4;
        protected global::Telerik.Web.UI.RadMultiPage MP1;
        protected global::Telerik.Web.UI.RadPageView ComposeTab;
        protected global::System.Web.UI.HtmlControls.HtmlTable tblFrom;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
        protected global::System.Web.UI.UpdatePanel FromListUpdatePanel;
        protected global::System.Web.UI.WebControls.DropDownList ddFromList;
        protected global::System.Web.UI.HtmlControls.HtmlTable NormalToTable;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell LabelColumn;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell TextColumn;
        protected global::Telerik.Web.UI.RadComboBox txtTo;
        protected global::EvbeDex.HyperControls.SettingsContainer TemplateNameSettingContainer;
        protected global::EvbeDex.HyperControls.TextSetting txtTemplateNameSetting;
        protected global::System.Web.UI.UpdatePanel ListUpdatePanel;
        protected global::System.Web.UI.HtmlControls.HtmlTable ListToTable;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell Td1;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell Td2;
        protected global::System.Web.UI.WebControls.DropDownList lstMailingLists;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell TemplateLabelCell;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel TemplateLabel;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell TemplateDropDownCell;
        protected global::System.Web.UI.WebControls.DropDownList lstTemplates;
        protected global::System.Web.UI.WebControls.LinkButton btnRefreshTemplateList;
        protected global::System.Web.UI.HtmlControls.HtmlTable CcBccTable;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected global::Telerik.Web.UI.RadComboBox txtCC;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected global::Telerik.Web.UI.RadComboBox txtBCC;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected global::System.Web.UI.UpdatePanel SubjectPanel;
        protected global::System.Web.UI.WebControls.TextBox txtSubject;
        protected global::RenbeRix.UserControls.RadEditorEx RadText;
        protected global::System.Web.UI.WebControls.TextBox PlainTextBox1;
        /// <summary>
        /// Its Items are the Attachments collection. Each item's text is the file name shown to the
        /// user, and its value is a TempFileInfo encoded by its ToString.
        /// </summary>
        protected global::System.Web.UI.WebControls.ListBox lstRealAttachments;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl keepaliveIFrame;
        protected global::System.Web.UI.UpdatePanel UP1;
        protected global::System.Web.UI.WebControls.LinkButton lnkSaveDraft;
        protected global::System.Web.UI.WebControls.LinkButton lnkAttachmentError;
        /// <summary>
        /// Holds the per-window key. A new value is made only on the first request and comes back
        /// with every postback. All session entries built from it (attachments, draft uid, send
        /// guard) therefore stay with this window.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField HiddenGuid;
        protected global::Telerik.Web.UI.RadPageView OptionsTab;
        protected global::EvbeDex.HyperControls.DropDownSetting drpMessagePriority;
        protected global::EvbeDex.HyperControls.CheckBoxSetting chkReadReceipt;
        protected global::Telerik.Web.UI.RadPageView AttachTab;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl UploadIFrame;
        protected global::Telerik.Web.UI.RadPageView PreviewTab;
        protected global::System.Web.UI.WebControls.LinkButton btnRefreshPreview;
        protected global::System.Web.UI.HtmlControls.HtmlTable PreviewToNormalTable;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell Td3;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell Td4;
        protected global::System.Web.UI.UpdatePanel PreviewPanel;
        protected global::System.Web.UI.WebControls.TextBox txtPreviewTo;
        protected global::System.Web.UI.HtmlControls.HtmlTable PreviewToListTable;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel PreviewToLabel;
        protected global::System.Web.UI.UpdatePanel UpdatePanel5;
        protected global::Telerik.Web.UI.RadComboBox txtPreviewToList;
        protected global::System.Web.UI.HtmlControls.HtmlTable PreviewCcBccTable;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.TextBox txtPreviewCc;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.TextBox txtPreviewBcc;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
        protected global::System.Web.UI.UpdatePanel UpdatePanel4;
        protected global::System.Web.UI.WebControls.TextBox txtPreviewSubject;
        protected global::System.Web.UI.UpdatePanel UpdatePanel3;
        protected global::System.Web.UI.WebControls.Literal MailPreview;
        protected global::Telerik.Web.UI.RadWindowManager RadWindowManager1;
        protected global::Telerik.Web.UI.RadWindow GenericWindow;

        #endregion

        #region Properties

        /// <summary>
        /// Each access calls UserCache again; the page keeps no copy of its own.
        /// </summary>
        private UserMailSettingsData UserSettings
        {
            get { return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress); }
        }

        private GlobalMailSettingsData GlobalSettings
        {
            get { return UserCache.GetGlobalMailSettings(Global.CurrentUser); }
        }

        private SpamSettingsData SpamSettings
        {
            get { return RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser); }
        }

        /// <summary>
        /// Each access makes a remote call. SetupSenderList reads it to decide whether domain
        /// aliases are offered as senders.
        /// </summary>
        private DomainSettingsData DomainSettings
        {
            get { return RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain); }
        }
        /// <summary>
        /// The currently active message id, if any.
        /// </summary>
        private string CurrentMessageID
        {
            // The getter stores an empty string the first time it runs for a window, so later
            // reads, including the direct session read in DeleteOldDraft, never meet a null entry.
            // A non-empty value is the uid, as text, of the latest draft SaveDraft stored from
            // this window.
            get
            {
                if (Session["ComposeMessage" + HiddenGuid.Value] == null)
                    Session["ComposeMessage" + HiddenGuid.Value] = "";

                return Session["ComposeMessage" + HiddenGuid.Value].ToString();
            }
            set
            {
                Session["ComposeMessage" + HiddenGuid.Value] = value;
            }
        }

        /// <summary>
        /// Kept in view state and starts at -1, the same value as the None entry that
        /// SetupTemplatesDropdown puts first.
        /// </summary>
        protected int SelectedTemplateId
        {
            get
            {
                if (ViewState["frmComposeInner_SelectedTemplateId"] == null)
                    ViewState["frmComposeInner_SelectedTemplateId"] = -1;

                return (int)ViewState["frmComposeInner_SelectedTemplateId"];
            }
            set { ViewState["frmComposeInner_SelectedTemplateId"] = value; }
        }

        /// <summary>
        /// Kept in view state so it survives postbacks, and SetupListMode sets it for every list
        /// mode. When true, recipients come from the selected mailing list, previews strip the list
        /// password, and the preview recipient box searches list subscribers.
        /// </summary>
        protected bool IsListMode
        {
            get
            {
                if (ViewState["frmComposeInner_IsListMode"] == null)
                    ViewState["frmComposeInner_IsListMode"] = false;

                return (bool)ViewState["frmComposeInner_IsListMode"];
            }
            set { ViewState["frmComposeInner_IsListMode"] = value; }
        }

        /// <summary>
        /// Stored under a fixed session key rather than one built from HiddenGuid, so every compose
        /// window in the session reads the same object. The first read creates an empty template.
        /// </summary>
        public ZallaLio.Config.MailingLists.MessageTemplate TemplateToSave
        {
            get
            {
                if (Session["_TemplateToSave"] == null)
                    Session["_TemplateToSave"] = new ZallaLio.Config.MailingLists.MessageTemplate();

                return (ZallaLio.Config.MailingLists.MessageTemplate)Session["_TemplateToSave"];
            }
            set { Session["_TemplateToSave"] = value; }
        }

        /// <summary>
        /// Also stored under a fixed session key, so its value is whatever the most recently loaded
        /// compose page in this session set. CheckAndSetupListMode writes it on the first request,
        /// and SetupListMode branches on it.
        /// </summary>
        protected ListMode CurrentListMode
        {
            get
            {
                if (Session["frmComposeInner_ListMode"] == null)
                    Session["frmComposeInner_ListMode"] = ListMode.None;
                return (ListMode)Session["frmComposeInner_ListMode"];
            }
            set { Session["frmComposeInner_ListMode"] = value; }
        }

        public string TipTextDiv
        {
            get { return (Master as MasterPages.Inner).TipTextDivClientID; }
        }

        public string AttachmentsPageUrl
        {
            // Upload page address without a window key. The AttachmentsPage field and the upload
            // frame source add AttachGuid to the same path.
            get { return EvbeDex.Web.WebPath.VirtualAppPath + "UserControls/UploadAttachments.aspx"; }
        }

        public string AttachmentsText
        {
            get { return GlobalStrings.Attachments; }
        }

        /// <summary>
        /// Autosave interval in milliseconds for the page script. Positive values below one minute
        /// are raised to 60000, so 15000 becomes 60000. Zero, negative values and values of a
        /// minute or more pass through unchanged.
        /// </summary>
        public string AutoRefreshInterval
        {
            get
            {
                // default to one minute minimum for autosaving
                int tempRf = UserSettings.autoSaveDraftTime;
                if (tempRf < 60000 && tempRf > 0)
                    tempRf = 60000;

                return tempRf.ToString();
            }
        }

        /// <summary>
        /// Rebuilt on every non-callback load in Page_Load with this window's AttachGuid; empty
        /// until then.
        /// </summary>
        public string AttachmentsPage = "";

        /// <summary>
        /// Returns the displayed text of the chosen sender, which is the address itself and not the
        /// item value. With no items (the sender row hidden) it falls back to the user's primary
        /// address.
        /// </summary>
        public string SendFromAddress
        {
            get
            {
                if (ddFromList.Items.Count <= 0)
                    return Global.CurrentUser.EmailAddress;

                return ddFromList.SelectedItem.Text;
            }
        }

        /// <summary>
        /// Address of the resource owner's mailbox in the current user's domain. Reading through it
        /// lets reply, forward and message options work on a mailbox shared with the user rather
        /// than only the user's own.
        /// </summary>
        private string ResourceOwnerEmail
        {
            get { return RenbeRix.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain; }
        }
        
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handlers are attached here rather than in markup. To, CC and BCC share one autocomplete
        /// handler, which tells the boxes apart through its sender argument. templateId is read
        /// here so it is ready before Page_Load and any click handler runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            ddFromList.SelectedIndexChanged += ddFromList_SelectedIndexChanged;
            btnCancel.Click += btnCancel_Click;
            txtTo.ItemsRequested += txtTo_ItemsRequested;
            txtCC.ItemsRequested += txtTo_ItemsRequested;
            txtBCC.ItemsRequested += txtTo_ItemsRequested;
            txtPreviewToList.ItemsRequested += TxtPreviewToOnItemsRequested;
            btnSend.Click += btnSend_Click;
            btnSaveAsDraft.Click += btnSaveAsDraft_Click;
            lnkAttachmentError.Click += lnkAttachmentError_Click;
            lnkSaveDraft.Click += lnkSaveDraft_Click;
            Load += Page_Load;
            btnRefreshTemplateList.Click += btnRefreshTemplateList_Click;
            btnSaveTemplate.Click += btnSaveTemplate_Click;
            btnRefreshPreview.Click += btnRefreshPreview_Click;
            lstTemplates.SelectedIndexChanged += lstTemplates_SelectedIndexChanged;
            lstMailingLists.SelectedIndexChanged += lstMailingLists_SelectedIndexChanged;
            txtPreviewToList.SelectedIndexChanged += TxtPreviewToOnSelectedIndexChanged;
            RadText.SetupVariables += RadTextOnSetupVariables;
            templateId = Request.QueryInt("templateid", 0);
            base.OnInit(e);
        }

        /// <summary>
        /// Runs after the postback event handlers. A WindowClosing flag set by a send, save or
        /// cancel in this request is therefore already visible to the check below.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            (Master as MasterPages.Inner).TipTextCssClass = "ComposeBackground";
            base.OnPreRender(e);

            // atempt to invalidate since it doesn't always refresh.
            if (WindowClosing)
            {
                // Clears the folder counts held in session so the next folder view reads them
                // again.
                FolderCountHelper.InvalidateFolderCounts(Session);
            }
        }

        /// <summary>
        /// Setup order matters. Compose controls are configured on every non-callback request. The
        /// sender list, list mode, contact cache, options, body prefill and attachment staging run
        /// only on the first request, and later requests rely on view state and session for them.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            if ((Master as MasterPages.Inner) != null && Request.Browser.Browser == "IE" && Request.Browser.MajorVersion >= 8)
            {
                (Master as MasterPages.Inner).DisableQuirksMode();
            }
            // Callback requests stop before any setup, so they do not reset the tab, the editor
            // mode or the attachment data.
            if (Page.IsCallback)
                return;

			Title = RenbeRix.HelperClasses.GlobalStrings.NewMessage;
            HideTabStripBreak = true;

            // Generated only on the first request. Postbacks bring the same value back in the
            // hidden field, which keeps this window's session keys stable.
            if (!IsPostBack)
                HiddenGuid.Value = Guid.NewGuid().ToString("n");

            AttachmentsPage = EvbeDex.Web.WebPath.VirtualAppPath + "UserControls/UploadAttachments.aspx?AttachGuid=" + HiddenGuid.Value;

            // The upload frame gets the same AttachGuid as AttachmentsPage, so the upload page
            // works against this window's key.
            UploadIFrame.Attributes["src"] = EvbeDex.Web.WebPath.VirtualAppPath + "UserControls/UploadAttachments.aspx?AttachGuid=" + HiddenGuid.Value;

            // Registered on every non-callback request. If an opener window exists and exposes
            // CloseMessage, the page asks it to close its message view.
            string closeScript = "if (window.opener && window.opener.CloseMessage) window.opener.CloseMessage();";
            ClientScript.RegisterStartupScript(GetType(), "closeWindow", closeScript, true);

            // check if we should open with rad editor or plain text (downlevel, or based on user settings)
            SetupTelerikControls();
            // Runs on postbacks too, so the choice between the HTML editor and the plain box is
            // made again on each request. GetBodyText, SaveDraft and SetupReply decide from that
            // Visible flag.
            SetupComposeArea();

            // check sharing permissions
            if (!CheckSharing())
                return;

            // When CheckSharing fails, Page_Load has already returned, leaving its error and
            // skipping this block. The sender list is built before PrefillItems because
            // SetFromAddress and GetSignature read it. List mode is set before prefill because
            // IsListMode picks the focused control. LoadDraftIfRequested runs after PrefillItems
            // so draft fields replace the prefilled ones. SessionizeAttachments runs last to move
            // any attachments those steps added into session.
            if (!IsPostBack)
            {
                SetupSenderList();
                SetCancelButtonVisibility();
                CheckAndSetupListMode();
                CacheContacts();
                SetupOptions();
                try
                {
                    PrefillItems();
                    LoadDraftIfRequested();
                }
                catch (Exception err)
                {
                    // A failure in prefill or draft loading is logged and shown as a general page
                    // error. The page still renders and SessionizeAttachments still runs.
                    ResultFailure = GlobalStrings.GeneralPageError;
                    Utility.LogError(err, "Failed to create reply or forward");
                }
                SessionizeAttachments();
            }
        }

        /// <summary>
        /// Builds the sender drop-down. Item values follow one format, which GetSignature,
        /// GetFromAddress, SetSendArgsSenderInfo and SetFromAddress read: 'Primary',
        /// 'DomainAlias:&lt;address&gt;' or 'SmtpAccount:&lt;account guid&gt;'. With neither an
        /// alias nor an SMTP account, the row is hidden and the list stays empty, which those
        /// methods treat as the primary address.
        /// </summary>
        private void SetupSenderList()
        {
            string mode = Request.QueryString["mode"];
            if (mode.IsNullOrEmpty())
                CurrentListMode = ListMode.None;
            
            #region Sender

            // Any mode value (template or list pages) hides the sender row and skips the remote
            // alias and account calls.
            if (Request.QueryString["mode"].HasValue()) // Hide for Templates
            {
                tblFrom.Visible = false;
            }
            else
            {
                // Aliases are fetched only when the domain settings enable the alias menu.
                // Otherwise an empty array keeps the checks below uniform.
                DomainAliasData[] domainAliases = DomainSettings.showDomainAliasMenu ? RemoteWrapper.GetDomainAliases(Global.CurrentUser, Global.CurrentUser.domain) : new DomainAliasData[0];
                SmtpAccountConfig[] smtpAccounts = RemoteWrapper.GetUsersSmtpAccounts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                if (domainAliases.Length == 0 && smtpAccounts.Length == 0)
                {
                    tblFrom.Visible = false;
                }
                else
                {
                    ddFromList.Items.Clear();
                    ddFromList.Items.Add(new ListItem(Global.CurrentUser.EmailAddress, "Primary"));
                    string email;
                    foreach (DomainAliasData domainAlias in domainAliases)
                    {
                        email = string.Format("{0}@{1}", Global.CurrentUser.userName, domainAlias.Name);
                        ddFromList.Items.Add(email, string.Format("DomainAlias:{0}", email));
                    }
                    foreach (SmtpAccountConfig smtpAccount in smtpAccounts)
                    {
                        // The value carries the account guid rather than the address.
                        // SetSendArgsSenderInfo and GetFromAddress look the account up again by
                        // that guid at send time.
                        ddFromList.Items.Add(smtpAccount.emailAddress, string.Format("SmtpAccount:{0}", smtpAccount.guid));
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Determines if the cancel button should be visible.
        /// </summary>
        private void SetCancelButtonVisibility()
        {
            // Show the cancel button if the user actually did anything.  Basically disable the button if they haven't.
            if ((Request.QueryString["isDraft"] != null) || (Request.QueryString["fromPreview"] != null) || (Request.QueryString["fromReadMessage"] != null) || UserSettings.popupNewMessage || Request.QueryString["toguid"] != null || Request.QueryString["fromMessages"] != null)
            {
                // The button is shown when the page was opened from a draft, a preview, a read
                // view, a contact list or the message list, or when the user composes in popup
                // windows; otherwise it is hidden. A query key only has to be present; its value
                // is not read.
                btnCancel.Visible = true;
            }
            else
            {
                btnCancel.Visible = false;
            }
        }

        /// <summary>
        /// Applies the shared Telerik setup to the window manager, the tab strip with its pages and
        /// all four address combo boxes, then shows the first page. It runs on every non-callback
        /// request, so a postback returns to the first page unless a later step changes it.
        /// </summary>
        private void SetupTelerikControls()
        {
            PrometheusHelper.Setup(RadWindowManager1, Page);
            PrometheusHelper.Setup(TabStrip, MP1, this);
            PrometheusHelper.Setup(txtTo, this);
            PrometheusHelper.Setup(txtCC, this);
            PrometheusHelper.Setup(txtBCC, this);
            PrometheusHelper.Setup(txtPreviewToList, this);
            MP1.SelectedIndex = 0;
        }

        /// <summary>
        /// Adjusts the form for the list mode stored in session. Compose keeps the send button,
        /// clears the preview and fills the mailing list choices. EditTemplate and NewTemplate hide
        /// the recipients and the send and draft buttons, and show the template name and the save
        /// button. EditTemplate also loads the template named by templateId.
        /// </summary>
        private void SetupListMode()
        {
            IsListMode = true;
            if (CurrentListMode == ListMode.Compose)
            {
                TabStrip.SelectedIndex = 0;
                MP1.SelectedIndex = 0;
                txtPreviewTo.Text = string.Empty;
                txtPreviewToList.Text = string.Empty;
                txtPreviewSubject.Text = string.Empty;
                MailPreview.Text = string.Empty;
                SetupListDisplay();
                btnSend.Visible = true;
                NormalToTable.Style["display"] = "none";
                ListToTable.Visible = true;
            }
            else if (CurrentListMode == ListMode.EditTemplate)
            {
                // Update Mode
                btnSaveTemplate.Visible = true;
                NormalToTable.Style["display"] = "none";
                ListToTable.Visible = false;
                CcBccTable.Style["display"] = "none";
                TemplateNameSettingContainer.Visible = true;
                btnSaveAsDraft.Visible = false;
                btnSend.Visible = false;
                Tab1.Text = GlobalStrings.Template;
                Tab3.Visible = false;
                Tab2.Visible = false;
                PreviewToNormalTable.Style["display"] = "none";
                PreviewCcBccTable.Style["display"] = "none";

                // Without a templateid query value there is nothing to load; the error is shown
                // and the fields stay empty.
                if (templateId == 0)
                {
                    ResultFailure = GlobalStrings.FailedToLoad;
                    return;
                }

                ZallaLio.Config.MailingLists.MessageTemplate temp = RemoteWrapper.GetMessageTemplateForList(Global.CurrentUser, templateId);
                if (temp == null)
                {
                    ResultFailure = GlobalStrings.FailedToLoad;
                    return;
                }

                txtSubject.Text = temp.Subject;
                txtTemplateNameSetting.Text = temp.Name;

                // Uses the same composeMethod test as btnSaveTemplate_Click, so the template text
                // goes into the editor it is later read back from.
                if (!UserSettings.composeMethod.EqualsInvariant("html"))
                    PlainTextBox1.Text = temp.Text;
                else
                    RadText.Content = temp.Text;
            }
            else if (CurrentListMode == ListMode.NewTemplate)
            {
                // New Mode
                btnSaveTemplate.Visible = true;
                ListToTable.Style["display"] = "none";
                CcBccTable.Style["display"] = "none";
                NormalToTable.Style["display"] = "none";
                PreviewToNormalTable.Style["display"] = "none";
                PreviewCcBccTable.Style["display"] = "none";
                TemplateNameSettingContainer.Visible = true;
                btnSaveAsDraft.Visible = false;
                btnSend.Visible = false;
                RadText.HideVariablesDropDown = false;
                Tab3.Visible = false;
                Tab2.Visible = false;
            }
        }

        /// <summary>
        /// Fills the mailing list drop-down for list compose. A remote error or a null result shows
        /// a load error. An empty list returns quietly and leaves the rest of the form as it is.
        /// Each item shows 'list@domain' and carries the list id as its value, which later handlers
        /// convert back with Convert.ToInt32.
        /// </summary>
        private void SetupListDisplay()
        {
            List<ZallaLio.Config.MailingLists.MailingList> temps = new List<ZallaLio.Config.MailingLists.MailingList>();
            try
            {
                temps = RemoteWrapper.GetMailLists(Global.CurrentUser);
            }
            catch (Exception)
            {
                ResultFailure = GlobalStrings.FailedToLoad;
                return;
            }

            if (temps == null)
            {
                ResultFailure = GlobalStrings.FailedToLoad;
                return;
            }

            if (temps.Count == 0)
                return;

            lstMailingLists.Items.Clear();
            foreach (ZallaLio.Config.MailingLists.MailingList temp in temps)
            {
                lstMailingLists.Items.Add(string.Format("{0}@{1}", temp.ListAddress, Global.CurrentUser.domain), temp.ID);
            }

            // The subject starts with the password marker of the first list, the one selected by
            // default. Example: password 'abc' gives '[:abc:]'. StripListPassword removes this
            // marker again for previews.
            txtSubject.Text = temps[0].RequirePassword ? string.Format("[:{0}:]", temps[0].Password) : string.Empty;
            // Rebuilt with no selection passed in, so the None entry stays selected.
            SetupTemplatesDropdown(null);
            txtTo.Text = lstMailingLists.Items[0].Text;

            // Mailing list messages start without attachments, so page-held attachments are
            // dropped before SessionizeAttachments runs.
            Attachments.Clear();
            NormalToTable.Style["display"] = "none";
            ListToTable.Style["display"] = string.Empty;
            CcBccTable.Style["display"] = "none";
            Tab2.Visible = false;
            btnSaveAsDraft.Visible = false;
            PreviewCcBccTable.Visible = false;
            RadText.HideVariablesDropDown = false;
            PreviewToListTable.Visible = true;
        }

        /// <summary>
        /// Moves attachments into this window's session string. Page list items are encoded first,
        /// then any entries already in session are appended, and the combined string replaces the
        /// old one. The page list is then cleared, so at send time each item is read once, from
        /// session, and not again from the list.
        /// </summary>
        private void SessionizeAttachments()
        {
            List<AttachmentItem> otherAttachments = null;

            if (Session["Attachment" + HiddenGuid.Value] != null)
            {
                string attachData = (string)Session["Attachment" + HiddenGuid.Value];
                otherAttachments = UploadAttachments.DecodeAttachmentString(attachData, false);
            }

            StringBuilder sb = new StringBuilder();
            foreach (ListItem item in Attachments)
            {
                TempFileInfo info = new TempFileInfo();
                info.Parse(item.Value);
                // Each page item is decoded from its TempFileInfo value and re-encoded in the
                // AttachmentItem format that UploadAttachments.DecodeAttachmentString reads back.
                sb.Append(new AttachmentItem(info.TempFileName, info.ActualFileName, (int)info.Size, info.ContentID, info.link).ToString());
            }

            if (otherAttachments != null)
				foreach (AttachmentItem item in otherAttachments)
                    sb.Append(item.ToString());

			// Just store the string in a session variable and we can create a list later.
            Session["Attachment" + HiddenGuid.Value] = sb.ToString();
            Attachments.Clear();
        }

        /// <summary>
        /// Fills the priority list with the values '', 'low' and 'high', which
        /// DeterminePriorityWeight and DeterminePriorityText map to headers. When both folder and
        /// messageid are in the query, receipt and priority are copied from that stored message
        /// instead of the user defaults.
        /// </summary>
        private void SetupOptions()
        {
            // setup controls
            chkReadReceipt.Text = RenbeRix.HelperClasses.Strings.Main.frmComposeInner.EnableReceipt;
            drpMessagePriority.Items.Add(new ListItem(GlobalStrings.Normal, ""));
            drpMessagePriority.Items.Add(new ListItem(GlobalStrings.Low, "low"));
            drpMessagePriority.Items.Add(new ListItem(GlobalStrings.High, "high"));

            // setup for viewing all current message details if on folder/uid
            string folder = Request.QueryString["folder"];
            string messageID = Request.QueryString["messageid"];
            if (folder != null)
            {
                if (messageID != null)
                {
                    // The messageid value must be a whole number; uint.Parse throws otherwise.
                    uint uid = uint.Parse(messageID);
                    MessageData msg = RemoteWrapper.GetMessage(Global.CurrentUser, ResourceOwnerEmail, folder, uid);
                    if (msg != null)
                    {
                        // Checked only when GetReceiptNameValue finds a receipt request that the
                        // message has not already answered.
                        chkReadReceipt.Checked = (GetReceiptNameValue(msg) != "") ? true : false;
                        // The returned text is lowercased before it is used as the selected value,
                        // whose items are '', 'low' and 'high'.
                        drpMessagePriority.SelectedValue = this.GetImportanceHeaderValue(msg).ToLowerInvariant();
                    }
                    else
                    {
                        chkReadReceipt.Checked = UserSettings.requestReceipts;
                    }

                    // Returning here skips the user default below. A missing message still gets
                    // requestReceipts, and a found one keeps its own values.
                    return;
                }
            }

            // default figuring
            chkReadReceipt.Checked = UserSettings.requestReceipts;
        }

        /// <summary>
        /// Picks the editor for this request. The HTML editor is used only when composeMethod is
        /// 'html' in any letter case and RadHelper does not report a downlevel browser; otherwise
        /// the plain text box is used. The Visible flag set here is what the send and save paths
        /// test.
        /// </summary>
        private void SetupComposeArea()
        {
            PrometheusHelper.Setup(RadText, this, Request.Browser);
            if (UserSettings.composeMethod.ToLowerInvariant() == "html" && !RadHelper.EditorDownlevel(Request.Browser))
            {
                PlainTextBox1.Visible = false;
                RadText.Visible = true;
            }
            else
            {
                PlainTextBox1.Visible = true;
                // With the fallback values this yields 'font-family: Courier New; font-size:
                // 10pt;'.
                PlainTextBox1.Attributes["style"] = string.Format("font-family: {0}; font-size: {1};", GetFontFace(), GetFontSize());
                RadText.Visible = false;
            }
        }

        /// <summary>
        /// Any exception from VerifyAccess counts as denied access. Its message becomes the page
        /// error, and false makes Page_Load stop before first-request setup.
        /// </summary>
        private bool CheckSharing()
        {
            #region Folder Permissions

            try
            {
                string folder = Request.QueryString["folder"];
                RenbeRix.HelperClasses.Sharing.WebHelper.Current.VerifyAccess(Permission.Mail, folder, out m_shared, out m_access);
            }
            catch (Exception e)
            {
                this.ResultFailure = e.Message;
                return false;
            }

            #endregion

            return true;
        }

        /// <summary>
        /// Rebuilds the template list with None (value -1) first. SelectedIndex 0 then means no
        /// template and any higher index is a real template, which
        /// lstMailingLists_SelectedIndexChanged relies on.
        /// </summary>
        private void SetupTemplatesDropdown(string selectedItemText)
        {
            var templates = RemoteWrapper.GetMessageTemplatesForUser(Global.CurrentUser);
            lstTemplates.Items.Clear();
            lstTemplates.Items.Add(GlobalStrings.None, -1);
            foreach (ZallaLio.Config.MailingLists.MessageTemplate temp in templates)
            {
                lstTemplates.Items.Add(temp.Name, temp.ID);
            }

            // The previous selection is restored only when that name is still among the templates.
            ListItem selectedItem = selectedItemText.HasValue() ? lstTemplates.Items.FindByText(selectedItemText) : null;
            if (selectedItem != null)
                selectedItem.Selected = true;
        }

        /// <summary>
        /// Maps the mode query value, in any letter case, to a ListMode and sets template titles.
        /// An empty value resets the mode to None. A non-empty value that matches no case leaves
        /// the session value as it was. Any mode other than None then configures the form through
        /// SetupListMode.
        /// </summary>
        private void CheckAndSetupListMode()
        {
            string mode = Request.QueryString["mode"];
            if (mode.IsNullOrEmpty())
                CurrentListMode = ListMode.None;
            else
            {
                switch (mode.ToLowerInvariant())
                {
                    case "newtemplate":
                        CurrentListMode = ListMode.NewTemplate;
                        Title = GlobalStrings.Template;
                        break;
                    case "edittemplate":
                        CurrentListMode = ListMode.EditTemplate;
                        Title = GlobalStrings.Template;
                        break;
                    case "listcompose":
                        CurrentListMode = ListMode.Compose;
                        break;
                }
            }

            if (CurrentListMode != ListMode.None)
                SetupListMode();
        }

        /// <summary>
        /// Reads the settings straight from RemoteWrapper rather than UserCache. When
        /// autoTrustRecipients is on, every To, CC and BCC address is added to the whitelist and
        /// saved before sending, so the whitelist changes even if the send later fails.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            UserMailSettingsData curSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);


            if (curSettings != null && curSettings.autoTrustRecipients)
            {
                List<string> tempWhitelistAddresses = new List<string>(curSettings.whitelistAddresses);
                string[] emailStrings = ParseAddresses(txtTo.Text + "; " + txtCC.Text + "; " + txtBCC.Text);
                foreach (string email in emailStrings)
                {
                    if (!tempWhitelistAddresses.Contains(email))
                    {
                        tempWhitelistAddresses.Add(email);
                    }
                }
                curSettings.whitelistAddresses = tempWhitelistAddresses.ToArray();
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, curSettings);
            }
            Send();
        }

        /// <summary>
        /// Saves a list template from the form and closes the window. ValidateSettings must pass
        /// first. With a templateid the stored template is loaded and updated; otherwise a new one
        /// is made. The owner is set only when empty, so editing keeps the original owner.
        /// </summary>
        private void btnSaveTemplate_Click(object sender, EventArgs args)
        {
            if (!ValidateSettings())
                return;

            ZallaLio.Config.MailingLists.MessageTemplate messageTemplate = (templateId != 0) ? RemoteWrapper.GetMessageTemplateForList(Global.CurrentUser, templateId) : new ZallaLio.Config.MailingLists.MessageTemplate();

            messageTemplate.Name = txtTemplateNameSetting.Text;
            messageTemplate.Subject = txtSubject.Text;
            // The text comes from the same editor SetupListMode filled, chosen by the same
            // composeMethod test.
            messageTemplate.Text = UserSettings.composeMethod.EqualsInvariant("html") ? RadText.Content : PlainTextBox1.Text;

            if (messageTemplate.OwnerUsername.IsNullOrEmpty())
                messageTemplate.OwnerUsername = Global.CurrentUser.userName;

            RemoteWrapper.SaveMailListTemplate(Global.CurrentUser, messageTemplate);

            CloseWindow(false);
        }

        /// <summary>
        /// The item value is a subscriber id supplied by TxtPreviewToOnItemsRequested. The server
        /// merges the subject and the HTML editor content with that subscriber's data, and the
        /// merged subject has its list password marker removed before display. An empty value
        /// changes nothing.
        /// </summary>
        private void TxtPreviewToOnSelectedIndexChanged(object o, RadComboBoxSelectedIndexChangedEventArgs args)
        {
            if (args.Value.IsNullOrEmpty())
                return;
            string outputSubject = string.Empty;
            string outputMessage = RemoteWrapper.GetMailListParsedMessage(Global.CurrentUser, txtSubject.Text, RadText.Content, Convert.ToInt32(args.Value), out outputSubject);
            MailPreview.Text = outputMessage;
            txtPreviewSubject.Text = StripListPassword(outputSubject);
        }

        /// <summary>
        /// Copies the current form into the preview tab. The body comes from the plain box unless
        /// composeMethod is exactly 'html'. In list mode the password marker is stripped and the
        /// subscriber box is cleared, so the preview shows the unmerged text until a subscriber is
        /// picked.
        /// </summary>
        private void btnRefreshPreview_Click(object sender, EventArgs args)
        {
            //Preview
            txtPreviewTo.Text = txtTo.Text;
            txtPreviewBcc.Text = txtBCC.Text;
            txtPreviewCc.Text = txtCC.Text;
            MailPreview.Text = UserSettings.composeMethod != "html" ? PlainTextBox1.Text : RadText.Content;
            string toPreview = txtSubject.Text;
            if (IsListMode)
            {
                toPreview = StripListPassword(toPreview);
                txtPreviewToList.Text = string.Empty;
            }
            txtPreviewSubject.Text = toPreview;
        }

        private void btnRefreshTemplateList_Click(object sender, EventArgs args)
        {
            // The current selection is carried over by its text. SetupTemplatesDropdown selects it
            // again only if a template of that name still exists.
            string selectedText = lstTemplates.SelectedItem.Text;
            SetupTemplatesDropdown(selectedText);
            RadText.ShowVariables();
        }

        /// <summary>
        /// Fills the editor's variable menu with one '#Name#' token per subscriber field (field
        /// 'City' gives '#City#'), adds the unsubscribe link token, then marks the variables as set
        /// up.
        /// </summary>
        private void RadTextOnSetupVariables(object sender, EventArgs args)
        {
            var defs = RemoteWrapper.GetMailListSubscriberFieldDefinitions(Global.CurrentUser);
            foreach (ZallaLio.Config.MailingLists.SubscriberFieldDefinition def in defs)
            {
                RadText.Variables.Add(string.Format("#{0}#", def.Name), def.Name);
            }
            RadText.Variables.Add("#UnsubscribeLink#", RenbeRix.HelperClasses.Strings.Main.frmComposeInner.UnsubscribeLinkVariable);
            RadText.VariablesSetup = true;
        }

        /// <summary>
        /// Rebuilds the subject for the newly chosen list: its password marker, if the list needs
        /// one, followed by the selected template's subject. Example: password 'abc' and template
        /// subject 'News' give '[:abc:]News'. A subject typed by hand is replaced. Only the subject
        /// update panel is refreshed.
        /// </summary>
        private void lstMailingLists_SelectedIndexChanged(object sender, EventArgs args)
        {
            string listText = string.Empty;
            ZallaLio.Config.MailingLists.MailingList list = RemoteWrapper.GetMailListById(Global.CurrentUser, Convert.ToInt32(lstMailingLists.SelectedValue));
            if (list.RequirePassword)
            {
                listText += string.Format("[:{0}:]", list.Password);
            }
            if (lstTemplates.SelectedIndex > 0)
            {
                ZallaLio.Config.MailingLists.MessageTemplate template = RemoteWrapper.GetMessageTemplateForList(Global.CurrentUser, Convert.ToInt32(lstTemplates.SelectedItem.Value));
                listText += template.Subject;
            }
            txtSubject.Text = listText;
            SubjectPanel.Update();
        }

        /// <summary>
        /// Applies the chosen template. The subject becomes the template subject with the selected
        /// list's password marker inserted in front. The body is pushed into the active editor by a
        /// client script, after Escape has made it fit inside a single-quoted script string.
        /// </summary>
        private void lstTemplates_SelectedIndexChanged(object sender, EventArgs args)
        {
            ZallaLio.Config.MailingLists.MessageTemplate template = RemoteWrapper.GetMessageTemplateForList(Global.CurrentUser, Convert.ToInt32(lstTemplates.SelectedItem.Value));
            ZallaLio.Config.MailingLists.MailingList mailList = RemoteWrapper.GetMailListById(Global.CurrentUser, Convert.ToInt32(lstMailingLists.SelectedValue));
            txtSubject.Text = template.Subject;
            if (mailList.RequirePassword)
            {
                txtSubject.Text = txtSubject.Text.Insert(0, String.Format("[:{0}:]", mailList.Password));
            }

            string escapedBody = Escape(template.Text);

            // Forcing a postback here causes it to load the normal message list, so setting
            // the editors content directly from the server.
            if (UserSettings.composeMethod != "html")
                ScriptManager.RegisterStartupScript(this, GetType(), "updatePlain", "UpdatePlainTextBox('" + escapedBody + "');", true);
            else
                ScriptManager.RegisterStartupScript(this, GetType(), "updatePlain", "UpdateRadEditor('" + escapedBody + "');", true);

            SubjectPanel.Update();
            RadText.ShowVariables();
        }

        /// <summary>
        /// Only sets the error text; no attachment data is changed.
        /// </summary>
        private void lnkAttachmentError_Click(object sender, EventArgs e)
        {
            ResultFailure = RenbeRix.HelperClasses.GlobalStrings.AttachmentTooBig;
        }

        /// <summary>
        /// Passing true removes only the draft autosaved from this window, and not one the user
        /// saved with the Save As Draft button. The draft the page was opened from is kept.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DeleteOldDraft(true);
            CloseWindow(false);
        }

        /// <summary>
        /// After a successful save, the draft uid is flagged in session so that a later cancel
        /// keeps it. On failure the flag is not set and an error is shown instead.
        /// </summary>
        private void btnSaveAsDraft_Click(object sender, EventArgs e)
        {
            SaveDraft();
            // save it!
            if (failedToSaveDraft)
            {
                ResultFailure = RenbeRix.HelperClasses.GlobalStrings.FailedToSaveDraft;
                return;
            }
            Session["DoNotDeleteDraft" + CurrentMessageID] = true;
            this.ResultSuccess = RenbeRix.HelperClasses.Strings.Main.frmComposeInner.DraftSaved;
        }

        /// <summary>
        /// The periodic autosave path. It saves without setting the keep flag or showing a message,
        /// so a later cancel deletes this draft.
        /// </summary>
        private void lnkSaveDraft_Click(object sender, EventArgs e)
        {
            SaveDraft();
        }

        /// <summary>
        /// Produces text for a single-quoted script string. SanitizeForScript runs first; then
        /// carriage returns and line feeds become the two-character sequences backslash-r and
        /// backslash-n, so a multi-line body stays on one script line.
        /// </summary>
        private string Escape(string text)
        {
            return EvbeDex.Common.XSS.XSSHelper.SanitizeForScript(text).Replace("\r", "\\r").Replace("\n", "\\n");
        }

		/// <summary>
		/// Handles the From Address being changed and the signatures needing to be updated
		/// </summary>
		private void ddFromList_SelectedIndexChanged(object sender, EventArgs e)
		{
			#region Update Signature
			
			// Get new signature /from user selection
			string signature = GetSignature();

			// Swaps the signature after the sender changes. In HTML mode the new signature goes to
			// the client function ReplaceSignature and the method returns at once, so
			// LastSetSignature is updated only on the plain text path. In plain mode the body is
			// rebuilt on the server and pushed to the text box by script.
			if (UserSettings.composeMethod.ToLowerInvariant() == "html")
			{
				signature = signature.Replace("\r", "").Replace("\n", "");

				// rid signature of any server-breaking chars (/r, /n)
				string sig = Escape(signature);
				string sigReplace = "ReplaceSignature('" + sig + "');";
				ScriptManager.RegisterStartupScript(Page, this.GetType(), "UpdateSignature", sigReplace, true);
				return;
			}
			else // method == "plain"
			{
				// The previous signature, converted to plain text, is what gets searched for in
				// the body. A blank previous signature takes the insert branch below.
				string signatureText = HtmlConverter.HtmlToPlainText(LastSetSignature).Replace("\r\n", "\n");
				if (signatureText.Trim(' ', '\t', '\r', '\n').Length > 0)
				{
					string newSignatureText = HtmlConverter.HtmlToPlainText(signature).Replace("\r\n", "\n");

					// this is no good when signature is composed of more than one line with same text on those lines...
					string message = PlainTextBox1.Text;
					// Every occurrence of the old signature text is replaced by the new one.
					string newMessage = message.Replace(signatureText, newSignatureText);

					ScriptManager.RegisterStartupScript(this, GetType(), "updatePlain", "UpdatePlainTextBox('" + Escape(newMessage) + "');", true);
				}
				else
				{
					string message = PlainTextBox1.Text;
					string newSignatureText = HtmlConverter.HtmlToPlainText(signature);
					// The quoted original in replies and forwards starts with this dash marker, so
					// the signature is placed before it. Example: a body of 'Hi', a line break and
					// the marker line becomes 'Hi', a blank line, the signature, a blank line and
					// the quoted text. Without a marker, the signature goes at the end after a
					// blank line.
					string replyMessageIndicator = "-------- ";
					int indexOfIndicator = message.IndexOf(replyMessageIndicator);
					string newMessage = string.Empty;
					if (indexOfIndicator != -1)
					{
						newMessage = message.Substring(0, indexOfIndicator).TrimEnd() + "\r\n\r\n" + newSignatureText +
						             "\r\n\r\n" + message.Substring(indexOfIndicator);
					}
					else
					{
						newMessage = message.TrimEnd() + "\r\n\r\n" + newSignatureText;
					}
					
					ScriptManager.RegisterStartupScript(this, GetType(), "updatePlain", "UpdatePlainTextBox('" + Escape(newMessage) + "');", true);
				}
			}

			LastSetSignature = signature;

			#endregion
		}

    	/// <summary>
    	/// View state copy of the signature last written into the body, '' when none. The plain
    	/// text sender change needs it to find the text it has to replace.
    	/// </summary>
    	private string LastSetSignature
    	{
    		get
    		{
    			object temp = ViewState["LastSetSignature"];
    			if (temp == null) return "";
    			return (string) temp;
    		}
    		set { ViewState["LastSetSignature"] = value; }
    	}

    	private void txtTo_ItemsRequested(object o, RadComboBoxItemsRequestedEventArgs e)
        {
            if (Global.CurrentUser == null)
                return;
            //cache check
            int index = e.Text.LastIndexOfAny(seperators) + 1;
            string email;
            // LastIndexOfAny returns -1 when there is no separator, so index is 0 and the whole
            // text is the fragment.
            if (index > 0)
                email = e.Text.Substring(index, e.Text.Length - index);
            else
                email = e.Text;

            email = email.Trim().ToLowerInvariant();
            // An empty fragment, such as text ending in '; ', adds no items.
            if (0 == email.Length)
                return;

            object cache = UserCache.GetCachedItem(Global.CurrentUser.EmailAddress + "~ContactsCache");
            List<object> results = cache as List<object>;

            // If the cache entry is still missing after one rebuild, the request ends with no
            // items.
            if (results == null)
            {
                CacheContacts();
                cache = UserCache.GetCachedItem(Global.CurrentUser.EmailAddress + "~ContactsCache");
                results = cache as List<object>;
                if (results == null)
                    return;
            }


            Dictionary<string, string> matches = new Dictionary<string, string>();
            string currentEmail;
            string currentName;

            foreach (object res in results)
            {
                // The cache holds only ContactData and GALUser objects, as built by CacheContacts,
                // so anything that is not a contact is read as a directory user.
                if (res is ContactData)
                {
                    currentEmail = ((ContactData)res).email.Trim().ToLowerInvariant();
                    currentName = ((ContactData)res).DisplayAs.Trim();
                }
                else
                {
                    currentEmail = ((ZallaLio.RemoteInterface.DataClasses.GALUser)res).email.Trim().ToLowerInvariant();
                    currentName = ((ZallaLio.RemoteInterface.DataClasses.GALUser)res).DisplayAs.Trim();
                }
                if (!currentEmail.IsNullOrEmpty())
                {
                    // An entry matches when its address starts with the fragment, its display name
                    // starts with it, or a later word of the name starts with it. The last case is
                    // found by searching for a space followed by the fragment.
                    if (currentEmail.StartsWithInvariant(email) || ((currentName.HasValue() && currentName.StartsWithInvariant(email) || (currentName.HasValue() && currentName.ContainsInvariant(" " + email)))))
                    {
                        // Keyed by address, so an address found in several sources appears once,
                        // with the name from the last source read.
                        matches[currentEmail] = currentName;
                    }
                    // Scanning stops once 30 distinct addresses have matched.
                    if (matches.Count > (30 - 1))
                    {
                        break;
                    }
                }
            }

            // Items are ordered by address, not by name.
            List<string> keys = new List<string>(matches.Keys);
            keys.Sort();

            RadComboBox combo = o as RadComboBox;
            string val;
            foreach (string key in keys)
            {         
                val = matches[key];
                if (val.HasValue())
                {
                    // Named matches are shown as '"Name" <address>'; entries without a name show
                    // only the address.
                    combo.Items.Add(new RadComboBoxItem(string.Format("\"{1}\" <{0}>", key, val)));
                }
                else
                {
                    combo.Items.Add(new RadComboBoxItem(key));
                }
            }
        }

        /// <summary>
        /// Subscriber search for the preview box, active only in list mode. Each item shows the
        /// subscriber's address and carries its id, which TxtPreviewToOnSelectedIndexChanged sends
        /// back to merge the preview.
        /// </summary>
        private void TxtPreviewToOnItemsRequested(object o, RadComboBoxItemsRequestedEventArgs args)
        {
            if (!IsListMode)
                return;

            int listId = lstMailingLists.SelectedValue.ToInt32();
            var subscribers = RemoteWrapper.GetMailListSubscribersFilteredByEmailFragment(Global.CurrentUser, args.Text, listId);
            RadComboBox combo = o as RadComboBox;
            foreach (var subscriber in subscribers)
            {
                combo.Items.Add(new RadComboBoxItem(subscriber.EmailAddress, subscriber.ID.ToString()));
            }
        }

        /// <summary>
        /// Tries to hit the session variable.  If the session variable has already been hit once then
        /// the function will return true, otherwise it will return false.
        /// </summary>
        /// <returns>Whether or not the session variable was able to be created.</returns>
        private bool DontSendTwice()
        {
            // The first call for a window stores the send key and returns false. A later call
            // finds the key, closes the window as if the message had gone, and returns true. Send
            // clears the key when validation or sending fails, so the user can try again.
            lock(lockObj)
            {
                if (Session["sendmail" + HiddenGuid.Value] != null)
                {
                    CloseWindow(true);
                    return true;
                }
                else
                {
                    Session["sendmail" + HiddenGuid.Value] = true;
                }
            }
            return false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sends the message and closes the window, or calls for a series of automatic validations to occur
        /// </summary>
        private void Send()
        {
            // don't want to let them send the same message twice if they hit the button twice.
            if (DontSendTwice())
            {
                return;
            }

            // get attachment list from session
            List<AttachmentItem> attList = GetAttachmentList();
            
            // check if we need to flag messages for replied and forwarded
            SetReplyAndForwardFlags();

            // get our proper address to reply to, and get our default address as a fallback
            string replyTo = GetReplyTo();
            // GetFromAddress keeps the reply address only when it parses to exactly one address,
            // and CreateMessage uses the array for the Reply-To header. Reply and forward flags
            // are already stored by this point, before recipients are validated.
            string[] defaultAddress = GetFromAddress(replyTo);
            string[] recipients;

            // A failed validation has already cleared the send key and set the error text.
            if (!ValidateRecipients(out recipients))
                return;

            try
            {
                string body = string.Empty;
                string textbody = string.Empty;
                // Fills both body strings. The return value tells CreateMessage whether to add an
                // HTML part.
                bool isHTML = GetBodyText(ref body, ref textbody);

                // handle replacing our inserted cids with the proper links (when save draft/resend happens)
                // replace attached images and attached emls with cid links.
                body = ReplaceCIDLinks(attList, body);

                // build the received line
                string received = GetReceivedLine();

                // build the message
                string msgText = received + "\r\n" +
                                 CreateMessage(attList, defaultAddress, isHTML, body, textbody);

                // send our message
                SendMessageArgs args = SetSendArgsSenderInfo(recipients);
                // The recipient list from ValidateRecipients goes in the arguments, which is how
                // BCC addresses are reached, since CreateMessage writes only To and CC headers.
                RemoteWrapper.SendMessage(Global.CurrentUser, args, msgText);

                // delete our old drafts, and close
                DeleteOldDraft(false);
                // Deleting with false removes both this window's autosaved draft and the draft the
                // page was opened from.
                CloseWindow(true);
            }
            catch (Exception err)
            {
                // Clearing the key lets a retry pass DontSendTwice.
                Session["sendmail" + HiddenGuid.Value] = null;
                Utility.LogError(err, "Failed to send message");
                this.ResultFailure = RenbeRix.HelperClasses.Strings.Main.frmComposeInner.ErrorSendingMessage;
            }
        }

        /// <summary>
        /// Creates the message from the different pieces we've collected
        /// </summary>
        private string CreateMessage(List<AttachmentItem> attList, string[] froms, bool isHTML, string body, string textbody)
        {
            // Builds the MIME text; the layout depends on HTML and attachments. HTML with
            // attachments gives multipart/mixed holding a nested part with the text and HTML
            // versions. HTML alone gives multipart/alternative. Plain text with attachments gives
            // multipart/mixed with one text part, and plain text alone is a single text/plain
            // message.
            MimeMessageCreator msg;
            MIMETransferEncoding cte = MIMETransferEncoding.Transparent;
            int encoding = 65001;
            // If choosing the transfer encoding or reading the user's encoding throws, the values
            // set above are kept.
            try
            {
                cte = MimeEncoder.GetBestEncoding(textbody);
                encoding = UserSettings.textEncoding;
            }
            catch { }
            MimePart textPart = new MimePart("text", "plain", encoding, cte);
            textPart.Data = textbody;
            
            if (isHTML)
            {
                // The HTML part always uses quoted-printable; the text part uses whatever
                // MimeEncoder chose for the plain text.
                MimePart htmlPart = new MimePart("text", "html", encoding, MIMETransferEncoding.QuotedPrintable);
                htmlPart.Data = body;

                // Attachments counts the page list items and attList the session entries; either
                // one is enough to make the message mixed.
                if (Attachments.Count > 0 || attList.Count > 0)
                {
                    msg = new MimeMessageCreator("multipart", "mixed");
                    MimePart altPart = new MimePart();
                    altPart.Parts.Add(textPart);
                    altPart.Parts.Add(htmlPart);
                    msg.Parts.Add(altPart);
                }
                else
                {
                    msg = new MimeMessageCreator("multipart", "alternative");
                    msg.Parts.Add(textPart);
                    msg.Parts.Add(htmlPart);
                }
            }
            else
            {
                if (Attachments.Count > 0 || attList.Count > 0)
                {
                    msg = new MimeMessageCreator("multipart", "mixed");
                    msg.Parts.Add(textPart);
                }
                else
                {
                    // Plain text with no attachments puts the body directly on the message rather
                    // than in a part.
                    msg = new MimeMessageCreator("text", "plain", encoding, cte);
                    msg.Data = textbody;
                }
            }

            // now attach rest of outlook style components
            msg.Subject = Encoder.EncodeHeaderString(txtSubject.Text, encoding, "Subject: ").text;
            // The From header shows the display name and address of the chosen sender; see
            // GetFromAddress(int).
            msg.From = GetFromAddress(encoding);
            // Reply-To is written only when froms holds exactly one address.
            if (froms.Length == 1)
                msg.SetHeader("Reply-To", froms[0]);
            // To is always set, CC only when non-empty, and BCC never appears in the headers.
            msg.To = GetEmailsEncoded(txtTo.Text, encoding);
            string cc = GetEmailsEncoded(txtCC.Text, encoding);
            if (cc.HasValue())
                msg.CC = cc;
            msg.Date = Abderaware.Net.Mime.Rfc822DateTime.ToString(DateTime.Now);

            // The client address goes into X-Originating-IP unless the global delivery settings
            // turn this off.
            if (!GlobalSettings.DeliverySettings.disableOriginatingIP)
                msg.SetHeader("X-Originating-IP", "[" + Request.UserHostAddress + "]");
            // All three priority headers get the same weight string, for example '1 (Highest)' for
            // high. Normal priority adds none of them.
            if (drpMessagePriority.SelectedValue != "")
            {
                msg.SetHeader("X-Priority", DeterminePriorityWeight());
                msg.SetHeader("X-MSMail-Priority", DeterminePriorityWeight());
                msg.SetHeader("Importance", DeterminePriorityWeight());
            }

            // The receipt header is set to the formatted From value of the chosen sender.
            if (chkReadReceipt.Checked)
                msg.SetHeader("Disposition-Notification-To", DetermineReceiptHeader());

            // reattach old attachments (FYI, WE ARE ASSUMING THAT THEIR FRIENDLY NAMES ARE STILL INTACT)
            foreach (ListItem item in Attachments)
            {
                // Page list attachments are added before session ones. Each uses its temp file
                // path, its display name encoded for the header and its content id.
                TempFileInfo info = new TempFileInfo();
                info.Parse(item.Value);
                EncodedResult fileName = Encoder.EncodeHeaderString(Path.GetFileName(item.Text), encoding, "Attachment:");
                MimePart attachPart = new MimePart(info.TempFileName, fileName.text, info.ContentID);
                msg.Parts.Add(attachPart);
            }

            // reattach old attachments from reply/forward
            if (attList != null)
            {
                foreach (AttachmentItem item in attList)
                {
                    EncodedResult fileName = Encoder.EncodeHeaderString(Path.GetFileName(item.fileName), encoding, "Attachment:");
                    MimePart attachPart = new MimePart(item.filePath, fileName.text, item.contentID);
                    msg.Parts.Add(attachPart);
                }
            }

            return msg.ToString();
        }

        /// <summary>
        /// Generate the "Received" line of the header.
        /// </summary>
        /// <returns></returns>
        private string GetReceivedLine()
        {
            // Example: host 'mail.example.test' gives 'Received: by mail.example.test via HTTP;'
            // followed by CRLF, a tab and the date, which folds the header over two lines. Send
            // puts it in front of the message text.
            return String.Format("Received: by {0} via HTTP;\r\n\t{1}", GlobalSettings.ServerSettings.hostName, Utility.GetRFC822Date());
        }

        /// <summary>
        /// Replaces all of the inline images and attachments with CID links.
        /// </summary>
        /// <remarks>
        /// If the HTML editor was used to replace an image and an embedded msg they need to
        /// be converted back to cid links
        /// </remarks>
        private string ReplaceCIDLinks(List<AttachmentItem> attList, string body)
        {
            foreach (ListItem item in Attachments)
            {
                TempFileInfo info = new TempFileInfo();
                info.Parse(item.Value);
                string cid = "cid:" + info.ContentID.Trim('<', '>');

                if (!string.IsNullOrEmpty(info.link) && !string.IsNullOrEmpty(cid))
                {
                    body = body.Replace(info.link, cid);
                    body = body.Replace(info.link.Replace("&", "&amp;"), cid);
                }
            }
            if (attList != null)
            {
                foreach (AttachmentItem item in attList)
                {
                    string cid = "cid:" + item.contentID.Trim('<', '>');

                    if (!string.IsNullOrEmpty(item.link) && !string.IsNullOrEmpty(cid))
                    {
                        body = body.Replace(item.link, cid);
                        body = body.Replace(item.link.Replace("&", "&amp;"), cid);
                    }
                }
            }
            return body;
        }

        /// <summary>
        /// Gets the message body text from the plain text box or the rich text editor.
        /// </summary>
        private bool GetBodyText(ref string body, ref string textbody)
        {
            // Returns true for HTML. The plain box is the source when it is visible; otherwise the
            // editor content becomes the HTML body and a text version is derived from it.
            bool isHTML;
            if (PlainTextBox1.Visible)
            {
                // Line endings are normalized in two steps, first CRLF to LF and then LF to CRLF.
                // Mixed input such as 'a' CRLF 'b' LF 'c' ends up with CRLF everywhere, and
                // existing CRLFs are not doubled.
                body = PlainTextBox1.Text.Replace("\r\n", "\n").Replace("\n", "\r\n");
                textbody = PlainTextBox1.Text.Replace("\r\n", "\n").Replace("\n", "\r\n");
                isHTML = false;
            }
            else
            {
                // get the text
                body = RadText.Content.Trim();

                // slap the default editor font style on the front of the HTML body, so it still looks good
                // in clients where our controls aren't loaded.
                int signatureIndex = body.IndexOfInvariant("<span style=\"font-size: 10pt; font-family: tahoma,arial,sans-serif;\"><hr size=\"2\" align=\"center\" width=\"100%\" />");
                //check if we even have to parse for the no-signature case
                if (signatureIndex != -1)
                    // place the beginning, that came from the editor, before the beginning of the removed defaults in the signature	
                    body = RenbeRix.HelperClasses.Handler.EditorStyleSheetHandler.GetDivBlock() + body.Insert(signatureIndex, "</span>");
                else
                    // if we didn't have a signature, attach the whole thing, including the last span that the editor creates at the end
                    body = RenbeRix.HelperClasses.Handler.EditorStyleSheetHandler.GetDivBlock() + RadText.Content.Trim() + "</span>";

                // we will compose a text-based version of what was on the HTML page
                textbody = HtmlConverter.HtmlToPlainText(body).Replace("\r\n", "\n").Replace("\n", "\r\n");

                // standardize newlines
                body = body.Replace("\r\n", "\n").Replace("\n", "\r\n");
                isHTML = true;
            }
            return isHTML;
        }

        /// <summary>
        /// Validates the recipients for the message.  Checks for max recipients and recipients existing.
        /// </summary>
        private bool ValidateRecipients(out string[] recipients)
        {
            // In list mode the only recipient is the selected mailing list address; otherwise To,
            // CC and BCC are joined. A maxRecipients of 0 or less means no limit. Over the limit,
            // or with no recipients, the send key is cleared and an error is set.
            recipients = IsListMode ? ParseAddresses(lstMailingLists.SelectedItem.Text) : ParseAddresses(txtTo.Text + "; " + txtCC.Text + "; " + txtBCC.Text + "; ");
            int maxrecip = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).maxRecipients;

            if (recipients.Length > maxrecip && maxrecip > 0)
            {
                this.Session["sendmail" + HiddenGuid.Value] = null;
                this.ResultFailure = RenbeRix.HelperClasses.Strings.Main.frmComposeInner.TooManyRcpts;
                return false;
            }

            if (recipients.Length == 0)
            {
                this.Session["sendmail" + HiddenGuid.Value] = null;
                this.ResultFailure = RenbeRix.HelperClasses.Strings.Main.frmComposeInner.ErrorNoRecipients;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the 'from' address for the message.
        /// </summary>
        private string[] GetFromAddress(string replyTo)
        {
            string[] froms = GetEmailArray(replyTo);
            if (froms.Length != 1)
                froms = new[] {SendFromAddress};
            return froms;
        }

        /// <summary>
        /// Determines the address to reply to.  This will be the users setting, or the senders address.
        /// </summary>
        private string GetReplyTo()
        {
            // A blank reply address setting falls back to the chosen sender.
            string replyTo = UserSettings.replyToAddress.Trim();
            if (replyTo.Length == 0)
                replyTo = SendFromAddress;
            return replyTo;
        }

        /// <summary>
        /// Set the flags that the original message was replied to/forwarded
        /// </summary>
        private void SetReplyAndForwardFlags()
        {
            // Acts only when an action is in the query. Forward sets the forwarded flag, reply and
            // replytoall set the replied flag, and any other action stores an empty flag update.
            // The flags go to the shared owner's mailbox. Every error, such as a missing or
            // non-numeric uid, is swallowed, so flags never stop a send.
            string action = Request.QueryString["action"];
            if (action != null)
            {
                try
                {
                    string folder = Request.QueryString["folder"];
                    string uid = Request.QueryString["uid"];
                    MessageFlagsUpdateData flags = new MessageFlagsUpdateData();
                    if (action == "forward")
                        flags.IsForwarded = MessageFlagUpdateType.Yes;
                    else if (action == "reply" || action == "replytoall")
                        flags.IsReplied = MessageFlagUpdateType.Yes;
                    RemoteWrapper.StoreMessageFlags(Global.CurrentUser, RenbeRix.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain, folder, uint.Parse(uid), flags);
                }
                catch { }
            }
        }

        /// <summary>
        /// Gets the list of attachments from session.
        /// </summary>
        private List<AttachmentItem> GetAttachmentList()
        {
            // Returns null when no session entry exists for this window; otherwise the decoded
            // list.
            List<AttachmentItem> attList = null;
            if (Session["Attachment" + HiddenGuid.Value] != null)
            {
                string attachData = (string)Session["Attachment" + HiddenGuid.Value];
                attList = UploadAttachments.DecodeAttachmentString(attachData, false);
            }
            return attList;
        }

        /// <summary>
        /// Creates a SendArgs object and fills out the sender information.
        /// </summary>
        /// <param name="recipients">The recipients of the message.</param>
        /// <returns></returns>
        private SendMessageArgs SetSendArgsSenderInfo(string[] recipients)
        {
            // Fills the envelope arguments. The sender defaults to the primary address. A domain
            // alias value supplies the address after the colon. An SMTP account value supplies the
            // account's address and guid, keeping the primary address if the account no longer
            // exists. 'Primary', and an empty list, leave the default.
            SendMessageArgs args = new SendMessageArgs();
            args.requestingUsersAddress = Global.CurrentUser.EmailAddress;
            args.recipients = recipients;

            args.senderAddress = Global.CurrentUser.EmailAddress;
            if (ddFromList.Items.Count == 0)
            {
                return args;
            }

            string[] froma = ddFromList.SelectedValue.Split(':');
            switch (froma[0])
            {
                case "DomainAlias":
                    args.senderAddress = froma[1];
                    break;
                case "SmtpAccount":
                    string guid = froma[1];
                    SmtpAccountConfig smtpConfig = RemoteWrapper.GetUsersSmtpAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, guid);
                    if (smtpConfig != null)
                    {
                        args.senderAddress = smtpConfig.emailAddress;
                        args.smtpAccountGuid = smtpConfig.guid;
                    }
                    break;
            }

            return args;
        }

        /// <summary>
        /// Removes the list password marker from a subject for display. The subject is decoded from
        /// RFC 2047 words first and encoded again in its original charset at the end. Example:
        /// '[:abc:]Weekly news' finds '[:' at 0 and ':]' at 5, giving '' plus 'Weekly news'.
        /// Without a marker the decoded subject is returned unchanged.
        /// </summary>
        private static string StripListPassword(string subject)
        {
            string newSubject = null;
            int encoding = 0;
            bool isRFC2047 = CommonTextConverter.GetEncodingCharset(subject, out encoding);

            subject = CommonTextConverter.FindAndDecodeWords(subject);

            string tempSubject = "";

            // Support for [:PASSWORD:] in mailing list subject
            int indexOf = subject.IndexOf("[:");
            // This finds the first ':]'. The marker is removed only when that starts after the
            // '[:' pair ends, so '[:]' alone is not treated as a marker.
            int lastIndexOf = subject.IndexOf(":]");
            if (lastIndexOf > indexOf + 1)
            {
                tempSubject = subject.Substring(0, indexOf).Trim();
                tempSubject += subject.Substring(lastIndexOf + 2).Trim();
            }
            if (tempSubject.Length > 0)
            {
                newSubject = tempSubject;
            }
            else
            {
                // If nothing remains outside the marker, the text after ':]' is used; for a
                // subject that is only a marker, that is ''.
                if (lastIndexOf != -1)
                {
                    newSubject = subject.Substring(lastIndexOf + 2).Trim();
                }
                else
                {
                    newSubject = subject;
                }
            }
            if (isRFC2047 && encoding != 0)
            {
                EncodedResult result = Encoder.EncodeHeaderString(newSubject, encoding, "");
                return result.text;
            }
            return newSubject;
        }

        private string GetFromAddress(int encoding)
        {
            string from = "";
            string email = "";

            string froma = "Primary";
            if (ddFromList.Items.Count > 0)
            {
                froma = ddFromList.SelectedValue;
            }
            string[] f = froma.Split(':');
            switch (f[0])
            {
                case "Primary":
                    from = UserSettings.UserContactInfo.DisplayAs.Trim();
                    email = Global.CurrentUser.EmailAddress;
                    break;
                case "DomainAlias":
                    from = UserSettings.UserContactInfo.DisplayAs.Trim();
                    email = f[1];
                    break;
                case "SmtpAccount":
                    string guid = f[1];
                    SmtpAccountConfig smtpConfig = RemoteWrapper.GetUsersSmtpAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, guid);
                    if (smtpConfig != null)
                    {
                        from = smtpConfig.displayName;
                        email = smtpConfig.emailAddress;
                    }
                    else
                    {
                        from = UserSettings.UserContactInfo.DisplayAs.Trim();
                        email = Global.CurrentUser.EmailAddress;
                    }
                    break;
            }
            if (from.Length > 0)
            {
                EncodedResult fromName = Encoder.EncodeHeaderString(from, encoding, "");
                return string.Format("\"{0}\" <{1}>", fromName.text, email);
            }
            return email;
        }

        private string GetEmails(string toText)
        {
            return GetEmails(toText, string.Empty);
        }

        /// <summary>
        /// Gets an array of the email addresses without display names
        /// </summary>
        /// <param name="toText"></param>
        /// <returns></returns>
        private string[] GetEmailArray(string toText)
        {
            toText = toText.Replace('<', ' ').Replace('>', ' ').Replace(',', ' ').Replace(';', ' ').Replace('"', ' ');

            string[] toString = toText.Split(' ');
            ArrayList toSend = new ArrayList();

            foreach (string check in toString)
            {
                // make sure it has a domain attached at least
                if (check.IndexOf('@') > -1 && EvbeDex.Common.Parser.VerifyEmail(check))
                {
                    toSend.Add(check);
                }
            }


            return (string[])toSend.ToArray(typeof(string));
        }

        /// <summary>
        /// Gets a comma-separated string of the email addresses as text/address or "text/address"
        /// </summary>
        private string GetEmails(string toText, string excludeAddress)
        {
            // Parses the text and keeps only verified addresses other than excludeAddress
            // (compared ignoring case), joining their bracketed forms with ', '. An address that
            // throws while being read is skipped. Reply all passes the user's own address so it is
            // not put back among the recipients.
            excludeAddress = excludeAddress.ToLowerInvariant().ToLowerInvariant();
            EmailAddress[] results = EmailParser.GetEmailAddressesFromString(toText.Trim(' ', ';'));
            StringBuilder toSend = new StringBuilder();
            foreach (EmailAddress result in results)
            {
                try
                {
                    string address = result.Address.Trim();
                    if (address.IndexOf('@') > -1 && EvbeDex.Common.Parser.VerifyEmail(address) && string.Compare(address, excludeAddress, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                    {
                        toSend.Append(result.FormatWithBrackets.Trim() + ", ");
                    }
                }
                catch { }
            }
            return toSend.ToString().Trim(',', ' ');
        }

        /// <summary>
        /// Same parsing as GetEmails but without exclusion. Each address is written with
        /// FormatWithBracketsEncoded using the user's text encoding, for use in message headers.
        /// </summary>
        private string GetEmailsEncoded(string toText, int Encoding)
        {
            EmailAddress[] results = EmailParser.GetEmailAddressesFromString(toText.Trim(' ', ';'));
            StringBuilder toSend = new StringBuilder();
            foreach (EmailAddress result in results)
            {
                try
                {
                    string address = result.Address.Trim();
                    if (EvbeDex.Common.Parser.VerifyEmail(address))
                    {
                        toSend.Append(result.FormatWithBracketsEncoded(this.UserSettings.textEncoding) + ", ");
                    }
                }
                catch { }
            }
            return toSend.ToString().Trim(',', ' ');
        }

        /// <summary>
        /// Breaks a long line into many indepenedent lines (breaking it after one of the provided characters, if possible), so text can't be left unreadable
        /// </summary>
        /// <param name="text"></param>
        /// <param name="linelenmax"></param>
        /// <param name="breakafterchars">these will typically be punctuation marks, spaces, that SHOULD be where it's broken if possible</param>
        /// <returns></returns>
        private string BreakLine(string text, int linelenmax, char[] breakafterchars)
        {
            // Cuts text into lines of at most linelenmax characters. Each piece ends after the
            // last break character it contains, or at the full length when there is none. Example:
            // 'aaaa bbbb cccc' with max 6 and a space gives 'aaaa ', 'bbbb ' and 'cccc', each
            // followed by CRLF.
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            while (pos < text.Length)
            {
                int len = text.Length - pos;
                if (len > linelenmax)
                {
                    len = linelenmax;
                    string tstr = text.Substring(pos, len);
                    int newlen = tstr.LastIndexOfAny(breakafterchars, len - 1, len);
                    if (newlen == -1)
                        newlen = len - 1;

                    sb.Append(tstr.Substring(0, newlen + 1));
                    sb.Append("\r\n");
                    pos += newlen + 1;
                }
                else
                {
                    sb.Append(text.Substring(pos, len));
                    sb.Append("\r\n");
                    pos = text.Length;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Breaks the lines of a provided string, so that they stay within the number of characters they should
        /// </summary>
        /// <param name="text"></param>
        /// <param name="linelenmax"></param>
        /// <param name="breakafterchars"></param>
        /// <returns></returns>
        private string BreakString(string text, int linelenmax, char[] breakafterchars)
        {
            // Splits text into lines, copies those shorter than linelenmax as they are, and passes
            // longer ones to BreakLine. Every output line ends with CRLF, including the last.
            StringBuilder sb = new StringBuilder(text.Length + 2048);
            StringReader sr = new StringReader(text);

            string temp = "";
            while ((temp = sr.ReadLine()) != null) // breaking everything down to lines, and then if the line is longer than we want, then break it again
            {
                if (temp.Length < linelenmax) // (-1 for newline)
                {
                    sb.Append(temp);
                    sb.Append("\r\n");
                }
                else
                {
                    sb.Append(BreakLine(temp, linelenmax, breakafterchars));
                }
            }
            sr.Close();
            return sb.ToString();
        }

        /// <summary>
        /// Returns bare addresses in input order; duplicates are kept and names are dropped.
        /// </summary>
        private string[] ParseAddresses(string emails)
        {
            EmailAddress[] addresses = EmailParser.GetEmailAddressesFromString(emails.Trim(' ', ';'));
            List<string> returnAddresses = new List<string>();
            foreach (EmailAddress address in addresses)
            {
                returnAddresses.Add(address.Address);
            }
            return returnAddresses.ToArray();
        }

        /// <summary>
        /// Attachment record kept in the value of a page list item. ToString joins the temp path,
        /// display name, size, content id and link with '|' and base64-encodes the result. Any '|'
        /// inside a field is first swapped for a marker string, which Parse turns back into '|'.
        /// </summary>
        private class TempFileInfo
        {
            public string ContentID = string.Empty;
            public long Size;
            public string TempFileName;
            public string ActualFileName;
            public string link = string.Empty;

            public override string ToString()
            {
                return CommonTextConverter.base64Encode(
                                TempFileName.Replace("|", "@@PIPE92347@@") + "|" +
                                ActualFileName.Replace("|", "@@PIPE92347@@") + "|" + Size + "|" +
                                ContentID.Replace("|", "@@PIPE92347@@") + "|" +
                                link.Replace("|", "@@PIPE92347@@"));
            }

            /// <summary>
            /// Values with only three fields leave ContentID and link empty, and a size that does
            /// not parse leaves Size at 0.
            /// </summary>
            public void Parse(string val)
            {
                string[] tok = CommonTextConverter.base64Decode(val).Split('|');
                TempFileName = tok[0].Replace("@@PIPE92347@@", "|");
                ActualFileName = tok[1].Replace("@@PIPE92347@@", "|");
                long.TryParse(tok[2], out Size);
                if (tok.Length > 3)
                    ContentID = tok[3].Replace("@@PIPE92347@@", "|");
                if (tok.Length > 4)
                    link = tok[4].Replace("@@PIPE92347@@", "|");


            }
        }
        /// <summary>
        /// Gets the receipt name email address value if it exists.
        /// </summary>
        public string GetReceiptNameValue(MessageData message)
        {
            int dHeaderLocation = message.header.ToLowerInvariant().IndexOf("disposition-notification-to:");
            if (dHeaderLocation != -1)
            {
                if (!message.isReceiptChecked)
                {
                    string firstLine = message.header.Substring(dHeaderLocation);
                    firstLine = firstLine.Split('\n')[0].Trim();
                    string[] firstLines = firstLine.Split(new char[] { ':' }, 2);
                    if (firstLines.Length == 2)
                    {
                        int firstQuote = firstLines[1].IndexOf("\"");
                        int lastQuote = firstLines[1].LastIndexOf("\"");
                        if (lastQuote > firstQuote)
                            return firstLines[1].Substring(firstQuote + 1, lastQuote - (firstQuote + 1));
                        return firstLines[1].Trim();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// An Importance header decides by itself: 'low' or 'high' return the localized string for
        /// that word, and any other value returns ''. X-Priority is read only when that header is
        /// absent. Its value is tested with digit substring checks in the order 1 or 2, then 3,
        /// then 4 or 5.
        /// </summary>
        public string GetImportanceHeaderValue(ZallaLio.Config.Messages.MessageData message)
        {
            int importanceLocation = message.header.ToLowerInvariant().IndexOf("importance:");
            if (importanceLocation != -1)
            {
                string firstLine = message.header.Substring(importanceLocation);
                firstLine = firstLine.Split('\n')[0].Trim();
                string[] firstLines = firstLine.Split(new char[] { ':' }, 2);
                if (firstLines.Length == 2)
                {
                    switch (firstLines[1].Trim().ToLowerInvariant())
                    {
                        case "low":
                            return GlobalString("@" + firstLines[1].Trim());
                        case "high":
                            return GlobalString("@" + firstLines[1].Trim());
                    }
                }
            }
            else
            {
                //1 - 2 is High
                //3 is Normal
                //4 - 5 is Low
                int priorityLocation = message.header.ToLowerInvariant().IndexOf("x-priority:");
                if (priorityLocation != -1)
                {
                    string firstLine = message.header.Substring(priorityLocation);
                    firstLine = firstLine.Split('\n')[0].Trim();
                    string[] firstLines = firstLine.Split(new char[] { ':' }, 2);
                    if (firstLines.Length == 2)
                    {
                        if (firstLines[1].Trim().Contains("1") || firstLines[1].Trim().Contains("2"))
                            return GlobalStrings.High;
                        if (firstLines[1].Trim().ToLowerInvariant().Contains("3"))
                            return "";
                        if (firstLines[1].Trim().Contains("4") || firstLines[1].Trim().Contains("5"))
                            return GlobalStrings.Low;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Gets the compose font face. This will be Courier New by default.
        /// </summary>
        private string GetFontFace()
        {
            // Any exception while reading the settings gives the fallback font.
            try
            {
                return UserSettings.composeFont;
            }
            catch
            {
                return "Courier New";
            }
        }

        /// <summary>
        /// Gets the compose font size. This will be 10pt by default.
        /// </summary>
        private string GetFontSize()
        {
            try
            {
                return UserSettings.composeFontSize;
            }
            catch
            {
                return "10pt";
            }
        }

        /// <summary>
        /// Returns the same formatted From value used for the From header, or '' when no receipt is
        /// requested.
        /// </summary>
        private string DetermineReceiptHeader()
        {
            if (chkReadReceipt.Checked)
                return GetFromAddress(this.UserSettings.textEncoding);
            else
                return "";
        }

        /// <summary>
        /// Maps 'low' to '5 (Lowest)' and 'high' to '1 (Highest)'; normal and any other value give
        /// ''. Used for the X-Priority header.
        /// </summary>
        private string DeterminePriorityWeight()
        {
            switch (drpMessagePriority.SelectedValue)
            {
                case "low":
                    return "5 (Lowest)";
                case "high":
                    return "1 (Highest)";
            }
            return "";
        }

        /// <summary>
        /// Word form of the priority, used by SaveDraft for X-MSMail-Priority and Importance.
        /// </summary>
        private string DeterminePriorityText()
        {
            switch (drpMessagePriority.SelectedValue)
            {
                case "low":
                    return "Low";
                case "high":
                    return "High";
            }
            return "";
        }

        /// <summary>
        /// Writes the full original message to a temp .eml and lists it as an attachment. The
        /// source is the mailbox given by the email argument.
        /// </summary>
        private void AttachOriginalMessage(string email, string folder, uint uid)
        {
            // The temp file gets a new guid name with a .tmp extension in the mail processing
            // folder. The shown name is the localized original-message string plus '.eml'. The
            // list item is added without a content id or link, so it is sent as a plain
            // attachment.
            TempFileInfo info = new TempFileInfo();

            info.TempFileName = Path.Combine(ZallaLioPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
            info.ActualFileName = RenbeRix.HelperClasses.Strings.Main.frmComposeInner.OriginalMessage + ".eml";

            using (StreamWriter sw = new StreamWriter(info.TempFileName, false))
            {
                sw.Write(RemoteWrapper.GetFullMessageText(Global.CurrentUser, email, folder, uid));

                lstRealAttachments.Items.Add(new ListItem(info.ActualFileName, info.ToString()));
            }
        }

        /// <summary>
        /// Alters the subject of the message to have fwd in it.  Does not do this if it's already there.
        /// </summary>
        /// <param name="subject">The subject to prefix.</param>
        /// <returns>The prefixed subject.</returns>
        private string MakeFwdSubject(string subject)
        {
            // The check ignores case and needs the space after the colon. 'Fwd: Report' stays as
            // it is, 'Report' becomes 'fw: Report', and 'FW:Report' becomes 'fw: FW:Report'.
            if (subject.ToLowerInvariant().StartsWith("fw: ") || subject.ToLowerInvariant().StartsWith("fwd: "))
                return subject;

            return "fw: " + subject;
        }

        /// <summary>
        /// Alters the subject of the message to have re in it.  Does not do this if it's already there.
        /// </summary>
        /// <param name="subject">The subject to prefix.</param>
        /// <returns>The prefixed subject.</returns>
        private string MakeReSubject(string subject)
        {
            //if the subject starts with re: we really don't need to do anything
            if (subject.ToLowerInvariant().StartsWith("re: "))
                return subject;

            // Example: 'Re: Lunch' stays as it is; 'Lunch' becomes 're: Lunch'.
            return "re: " + subject;
        }

        /// <summary>
        /// Gets an embedded version the provides message within the provided text.
        /// </summary>
        private string GetEmbeddedMessageContent(UserMailSettingsData settings, MessageData msg, bool PlainTextOnly)
        {
            // Builds the quoted original for replies and forwards. Plain mode, or PlainTextOnly,
            // quotes plain text line by line; HTML mode embeds the HTML body. Full header display
            // shows the raw header block; otherwise a short From, Sent, To and Subject block is
            // built.
            StringBuilder sb = new StringBuilder();

            bool isHTMLMessage;
            string bodyContent;
            string fullformat = "";
            string smallformat = "";

            // The indicator is HTML-encoded and followed by a space. An empty setting leaves only
            // ' ', which is turned into '' so lines get no prefix. Example: '>' becomes '&gt; '.
            string ReplyMessageIndicator = HttpUtility.HtmlEncode(settings.replyMessageIndicator) + " ";
            if (ReplyMessageIndicator == " ")
            {
                ReplyMessageIndicator = "";
            }
            if (!settings.composeMethod.EqualsInvariant("html") || PlainTextOnly)
            {
                bodyContent = msg.GetPlainText(out isHTMLMessage, Encoder.GetEncoder(settings.textEncoding).BodyName);
                if (!isHTMLMessage)
                {
                    bodyContent = HtmlConverter.HtmlToPlainText(bodyContent);
                }
                // Each CRLF of the encoded body becomes a break plus the indicator, so every
                // quoted line starts with it.
                bodyContent = ReplyMessageIndicator + "<br />" + ReplyMessageIndicator + HttpUtility.HtmlEncode(bodyContent.Trim()).Replace("\r\n", "<br />" + ReplyMessageIndicator);

                // Placeholders are filled by position in the AppendFormat calls below. For full
                // headers: {0} indicator, {1} header, {2} body, {3} title. For the short form: {0}
                // indicator, {1} From, {2} To, {3} subject, {4} date, {5} body, {6} title, and {7}
                // to {10} the Subject, From, Sent and To labels.
                fullformat = "<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'>-------- {3} --------<br />{0}{1}<br />{2}</span><br />";
                smallformat = "<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'>-------- {6} --------<br />{0}{8}: {1}<br />{0}{9}: {4}<br />{0}{10}: {2}<br />{0}{7}: {3}<br />{5}</span><br />";
            }
            else
            {
                bool htmlfix = false;
                string body = msg.GetHTML(ref htmlfix, Encoder.GetEncoder(settings.textEncoding).BodyName);
                // When GetHTML sets its flag, the body is converted for embedding as HTML.
                // Otherwise it is HTML-encoded and its CRLFs become breaks.
                if (htmlfix)
                    bodyContent = HtmlConverter.HtmlToEmbeddableHtml(body);
                else
                    bodyContent = HttpUtility.HtmlEncode(body).Replace("\r\n", "<br />");

                // give a little spacing by forcing a newline
                bodyContent = "<br />" + bodyContent.Trim();

                fullformat = "<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'><hr size=2 width=\"100%\" align=center>{1}</span><br />{2}<br />";
                smallformat = "<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'><hr size=2 width=\"100%\" align=center><b>{8}</b>: {1}<br /><b>{9}</b>: {4}<br /><b>{10}</b>: {2}<br /><b>{7}</b>: {3}</span><br />{5}<br />";
                // HTML quoting marks the original with a rule line instead of a prefix, so the
                // indicator is cleared.
                ReplyMessageIndicator = "";
            }

            if (settings.headerDisplay.EqualsInvariant("full"))
            {
                sb.AppendFormat(fullformat, ReplyMessageIndicator, HttpUtility.HtmlEncode(msg.header.Trim()).Replace("\r\n", "<br />" + ReplyMessageIndicator), bodyContent, RenbeRix.HelperClasses.Strings.Main.frmComposeInner.OriginalMessage);
            }
            else
            {
                EmailAddress[] tempto = EmailParser.GetEmailAddressesFromString(msg.to);
                EmailAddress[] tempfrom = EmailParser.GetEmailAddressesFromString(msg.from);

                // Update the from and to to have the brackets around them
                StringBuilder FormattedToErr = new StringBuilder();
                foreach (EmailAddress temp in tempto)
                {
                    FormattedToErr.Append(temp.Format + ", ");
                }
                string To = FormattedToErr.ToString().Trim(',', ' ');
                FormattedToErr = new StringBuilder();
                foreach (EmailAddress temp in tempfrom)
                {
                    FormattedToErr.Append(temp.Format + ", ");
                }
                string From = FormattedToErr.ToString().Trim(',', ' ');

                // The stored date is converted to UTC and shifted by the user's time zone bias,
                // then shown in the long 'f' date and time pattern.
                DateTime datedoohh = msg.internalDate.ToUniversalTime();

                DateTime timedoohh = datedoohh.Add(UserInformation.GetUserTimeZoneBias(datedoohh));

                sb.AppendFormat(smallformat, ReplyMessageIndicator, HttpUtility.HtmlEncode(From), HttpUtility.HtmlEncode(To), HttpUtility.HtmlEncode(msg.subject.Trim()), HttpUtility.HtmlEncode(timedoohh.ToString("f")), bodyContent, RenbeRix.HelperClasses.Strings.Main.frmComposeInner.OriginalMessage, RenbeRix.HelperClasses.GlobalStrings.Subject, RenbeRix.HelperClasses.GlobalStrings.From, RenbeRix.HelperClasses.Strings.Main.frmComposeInner.Sent, RenbeRix.HelperClasses.GlobalStrings.To);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sets the from address of the messages.
        /// </summary>
        private void SetFromAddress(MessageData msg)
        {
            List<string> to = new List<string>();
            to.AddRange(GetEmailArray(msg.to));
            to.AddRange(GetEmailArray(msg.cc));

            int i;
            for (i = 0; i < to.Count; i++)
                to[i] = to[i].Trim().ToLowerInvariant();

            string currentUserEmail = Global.CurrentUser.EmailAddress.Trim().ToLowerInvariant();
            if (to.Contains(currentUserEmail))
                return;

            string email;
            string selectedFrom = "Primary";
            foreach (ListItem item in ddFromList.Items)
            {
                email = item.Text.Trim().ToLowerInvariant();
                if (to.Contains(email))
                {
                    selectedFrom = item.Value;
                    break;
                }
            }
            SetListValue(ddFromList, selectedFrom);
        }

        /// <summary>
        /// Reads the signature for the chosen sender type, matching the value prefix in any letter
        /// case; an empty list uses the primary signature. A value with no part after the colon, or
        /// an unknown prefix, gives ''. The result is passed through TextHelper.Trim with both
        /// break tag forms.
        /// </summary>
        private string GetSignature()
        {
            string returnValue = "";
            if (ddFromList.Items.Count == 0)
            {
                returnValue = RenbeRix.HelperClasses.Misc.SignatureHelper.GetPrimarySignature();
            }
            else
            {
                string type = ddFromList.SelectedValue;
                string[] temp = type.Split(':');

                switch (temp[0].Trim().ToLowerInvariant())
                {
                    case "primary":
                        returnValue = RenbeRix.HelperClasses.Misc.SignatureHelper.GetPrimarySignature();
                        break;
                    case "domainalias":
                        if (temp.Length > 1)
                            returnValue = RenbeRix.HelperClasses.Misc.SignatureHelper.GetDomainAliasSignature(temp[1]);
                        break;
                    case "smtpaccount":
                        if (temp.Length > 1)
                            returnValue = RenbeRix.HelperClasses.Misc.SignatureHelper.GetSmtpAccountSignature(temp[1]);
                        break;

                }
            }
            return EvbeDex.Common.TextHelper.Trim(returnValue, new string[] { "<br>", "<br />"});
        }

        /// <summary>
        /// Fills the body and recipient fields on the first request. The HTML starts with two
        /// breaks so there is space above the signature. A reply or forward action goes through
        /// PerformAction; otherwise SetNewMessage adds just the signature.
        /// </summary>
        private void PrefillItems()
        {
            string message = "";
            StringBuilder sbMessageHTML = new StringBuilder("<br /><br />", 1024 * 8);
            
            // focus the composed text area if we don't have some fields typed in already
            Control ToFocus = (!IsListMode) ? txtTo as Control : txtSubject as Control;

            //load prefrenced controls
            SetToAndSubject();

            // Allow message pre-filling
            if (Request.QueryString["action"].HasValue())
                PerformAction(sbMessageHTML, ref ToFocus, ref message);
            else
                SetNewMessage(sbMessageHTML, ref message);

            SetFocusedControl(ToFocus);
            string html;
            // replace inline images with proper, cid images before showing message to current user (for reply-forward or regular compose)
            html = ReplaceInlineImages(sbMessageHTML.ToString());
            // With a template id, the editor already holds the template text from SetupListMode,
            // so the generated body is not written over it.
            if (templateId == 0)
                RadText.Content = html;
            
            // do text version too for plain editor or downlevel browsers on resend
            PlainTextBox1.Text = HtmlConverter.HtmlToPlainText(RadText.Content).TrimStart(new char[] { });
            // The plain box text is derived from whatever the editor holds, with leading
            // whitespace removed, since TrimStart with an empty array trims whitespace. When it is
            // not empty, three line breaks are put in front to leave room to type.
            if (PlainTextBox1.Text.Length > 0)
                PlainTextBox1.Text = "\r\n\r\n\r\n" + PlainTextBox1.Text;
        }

        /// <summary>
        /// Chooses a focus method by exact control type. A combo box focuses its inner '&lt;client
        /// id&gt;_Input' element and an editor calls setFocus, both inside a client function named
        /// InitialFocus. Other controls use the server Focus call.
        /// </summary>
        private void SetFocusedControl(Control ToFocus)
        {
            if (ToFocus.GetType() == typeof(RadComboBox))
                ScriptManager.RegisterClientScriptBlock(Page, GetType(), "Focus", "function InitialFocus() { $get('" + ToFocus.ClientID + "_Input').focus(); }", true);
            else if (ToFocus.GetType() == typeof(RadEditor) || ToFocus.GetType() == typeof(RenbeRix.UserControls.RadEditorEx))
                ScriptManager.RegisterClientScriptBlock(Page, GetType(), "Focus", "function InitialFocus() { $find('" + ToFocus.ClientID + "').setFocus(); }", true);
            else
                ToFocus.Focus();
        }

        /// <summary>
        /// Used when no action is given. The signature is handed back through the ref parameter and
        /// remembered in LastSetSignature. It is wrapped in the divSignature element except in
        /// new-template mode.
        /// </summary>
        private void SetNewMessage(StringBuilder sbMessageHTML, ref string signature)
        {
            signature = GetSignature();
            LastSetSignature = signature;
            if (Request.QueryString["mode"] != "newtemplate")
                sbMessageHTML.AppendFormat("<div id=\"divSignature\">{0}</div>", signature);
        }

        /// <summary>
        /// Loads the source message from the shared owner's mailbox; the uid query value must be
        /// numeric. The sender is chosen before GetSignature so the signature fits that sender. An
        /// action other than reply, replytoall or forward leaves only the signature.
        /// </summary>
        private void PerformAction(StringBuilder sbMessageHTML, ref Control ToFocus, ref string signature)
        {
            MessageData msg = RemoteWrapper.GetMessage(Global.CurrentUser, RenbeRix.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain, Request.QueryString["folder"], uint.Parse(Request.QueryString["uid"]));

            // Setup from address
            if (ddFromList.Items.Count > 0)
            {
                SetFromAddress(msg);
            }
            signature = GetSignature();
            if (Request.QueryString["mode"] != "newtemplate")
                sbMessageHTML.AppendFormat("<div id=\"divSignature\">{0}</div><br /><br />", signature);
            LastSetSignature = signature;

            // The original's Reply-To is used when it is not blank; otherwise its From.
            string properReplyAddress = (msg.replyTo != null && msg.replyTo.Trim().Length > 0) ? msg.replyTo : msg.from;

            // Two more breaks are added when the user has a signature and the original will be
            // attached or embedded.
            if (UserSettings.signature.Trim().HasValue() && (Request.QueryString["attachmsg"] == "true" || UserSettings.embedReplies))
            {
                sbMessageHTML.Append("<br /><br />");
            }
            switch (Request.QueryString["action"].ToLowerInvariant())
            {
                case "reply":
                    SetupReply(sbMessageHTML, ref ToFocus, msg, properReplyAddress, false);
                    break;
                case "replytoall":
                    SetupReply(sbMessageHTML, ref ToFocus, msg, properReplyAddress, true);
                    break;
                case "forward":
                    SetupForward(sbMessageHTML, msg);
                    break;
            }
        }

        /// <summary>
        /// Prefills from the query. To gets '; ' appended so the next address can follow. A toguid
        /// replaces To with a recipient string held in the application cache. Subject is copied as
        /// given.
        /// </summary>
        private void SetToAndSubject()
        {
            if (Request.QueryString["To"].HasValue())
                txtTo.Text = Request.QueryString["To"] + "; ";
            if (Request.QueryString["toguid"].HasValue())
                txtTo.Text = (string)Context.Cache["--ContactListData" + Request.QueryString["toguid"]];
            if (Request.QueryString["Subject"].HasValue())
                txtSubject.Text = Request.QueryString["Subject"];
        }

        /// <summary>
        /// Inverse of ReplaceCIDLinks: each 'cid:' reference of a page list attachment is replaced
        /// with its link so the editor can show the image. It runs before SessionizeAttachments
        /// empties the list.
        /// </summary>
        private string ReplaceInlineImages(string html)
        {
            foreach (ListItem item in Attachments)
            {
                TempFileInfo info = new TempFileInfo();
                info.Parse(item.Value);
                string cid = "cid:" + info.ContentID.Trim('<', '>');

                if (!string.IsNullOrEmpty(info.link) && !string.IsNullOrEmpty(cid))
                    html = html.Replace(cid, info.link);
            }
            return html;
        }

        /// <summary>
        /// The forward layout follows the forwardAs setting. 'attachment' adds the whole original
        /// as an .eml file with a short note. 'normal' and 'plain' copy the original's attachments
        /// and embed the body, as HTML or forced plain text. Any other value adds no body. The
        /// subject gets its fw: prefix in every case.
        /// </summary>
        private void SetupForward(StringBuilder sbMessageHTML, MessageData msg)
        {
            // Forwarding
            if (UserSettings.forwardAs == "attachment")
            {
                sbMessageHTML.Append("<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'>Original message attached.</span>");
                try
                {
                    AttachOriginalMessage(ResourceOwnerEmail, Request.QueryString["folder"], uint.Parse(Request.QueryString["uid"]));
                }
                catch (Exception err)
                {
                    Utility.LogError(err, "Failed to attach original message");
                    ResultFailure = RenbeRix.HelperClasses.Strings.Main.frmComposeInner.ErrorFailedToAttachMessage;
                }
            }
            else if (UserSettings.forwardAs == "normal")
            {
                LoadAttachments(msg);
                sbMessageHTML.Append(GetEmbeddedMessageContent(UserSettings, msg, false));
            }
            else if (UserSettings.forwardAs == "plain")
            {
                LoadAttachments(msg);
                sbMessageHTML.Append(GetEmbeddedMessageContent(UserSettings, msg, true));
            }
            txtSubject.Text = MakeFwdSubject(msg.subject);
        }

        /// <summary>
        /// Reply all puts the reply address plus the original To into To, and the original CC into
        /// CC, each without the user's own address. A plain reply uses only the reply address. The
        /// body gets the quoted original only when embedReplies is on. Focus moves to whichever
        /// editor is visible.
        /// </summary>
        private void SetupReply(StringBuilder sbMessageHTML, ref Control ToFocus, MessageData msg, string properReplyAddress, bool replyAll)
        {
            if (replyAll)
            {
                txtTo.Text = GetEmails(properReplyAddress + "; " + msg.to, Global.CurrentUser.EmailAddress);
                txtCC.Text = GetEmails(msg.cc, Global.CurrentUser.EmailAddress);
            }
            else
            {
                txtTo.Text = GetEmails(properReplyAddress);
            }

            // Setup subject
            txtSubject.Text = MakeReSubject(msg.subject);

            // Setup content
            if (UserSettings.embedReplies)
            {
                sbMessageHTML.Append(GetEmbeddedMessageContent(UserSettings, msg, false));
            }
            if (RadText.Visible)
                ToFocus = RadText;
            else
                ToFocus = PlainTextBox1;

            if (ddFromList.Items.Count > 0)
            {
                SetFromAddress(msg);
            }
        }

        /// <summary>
        /// Reopens a draft. It acts only when isdraft is present, not empty and not 'false', and
        /// messageid is given. Fields are filled from the stored message, BCC from the custom
        /// header that SaveDraft writes, and the attachments are copied to temp files.
        /// </summary>
        public void LoadDraftIfRequested()
        {
            string draft = Request.QueryString["isdraft"];
            if (draft == null)
                return;
            if (draft == "" || draft == "false")
                return;

            string messageID = Request.QueryString["messageid"];
            if (messageID == null || messageID == "")
                return;

            string folder = Request.QueryString["folder"];
            if (string.IsNullOrEmpty(folder))
                folder = "";

            // IMAP is not supported here, so we don't need to pass in the sharing user.
            MessageData msg = RemoteWrapper.GetMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, folder, uint.Parse(messageID));

            txtTo.Text = msg.to;
            txtCC.Text = msg.cc;
            txtBCC.Text = GetBccInHeader(msg);
            txtSubject.Text = msg.subject;
            RadText.Content = msg.GetHTML(Encoder.GetEncoder(UserSettings.textEncoding).BodyName);
            bool dummy = false;
            PlainTextBox1.Text = msg.GetPlainText(out dummy, Encoder.GetEncoder(UserSettings.textEncoding).BodyName);

            // remove any attachments that the page may have had already created
            int counter = 0;
            Dictionary<string, TempFileInfo> items = new Dictionary<string, TempFileInfo>();
            CheckForAtts(msg.mainPart, items, ref counter, msg, folder);


            Attachments.Clear();
            // CheckForAtts keys the dictionary by file name, so parts with the same name end up as
            // one item: the last one read.
            foreach (string item in items.Keys)
            {
                ListItem newItem = new ListItem(item, items[item].ToString());
                Attachments.Add(newItem);
            }

            // When the draft's first From address is not the primary one, the sender entry with
            // that address text is selected, or Primary if none matches.
            string[] froms = GetEmailArray(msg.from);
            if (froms.Length > 0 && !Global.CurrentUser.EmailAddress.EqualsInvariant(froms[0]))
            {
                string email = froms[0].Trim().ToLowerInvariant();
                string selectedFrom = "Primary";
                foreach (ListItem item in ddFromList.Items)
                {
                    if (email.EqualsInvariant(item.Text))
                    {
                        selectedFrom = item.Value;
                        break;
                    }
                }
                SetListValue(ddFromList, selectedFrom);
            }
        }

        public string GetBccInHeader(MessageData message)
        {
            // Reads the BCC that SaveDraft stored in X-ZallaLio-BCC; only the first line of
            // that header is used.
            int bccLocation = message.header.ToLowerInvariant().IndexOf("x-zallalio-bcc:");
            if (bccLocation != -1)
            {
                string firstLine = message.header.Substring(bccLocation);
                firstLine = firstLine.Split('\n')[0].Trim();
                string[] firstLines = firstLine.Split(new char[] { ':' }, 2);
                if (firstLines.Length == 2)
                    return firstLines[1].Trim();
            }

            return "";
        }

        /// <summary>
        /// Walks the part tree depth first and copies each leaf marked attachment or inline to a
        /// temp file. The shared counter numbers unnamed parts across the whole tree, and
        /// message/rfc822 parts get '.eml' appended. Parts are read from the user's own mailbox.
        /// Only files with data are listed. On error, the message is logged, an error is shown and
        /// the temp file is removed.
        /// </summary>
        private void CheckForAtts(MessagePartData part, Dictionary<string, TempFileInfo> lst, ref int attachmentCount, MessageData msg, string currentFolder)
        {
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData mp in part.MessageParts)
                {
                    CheckForAtts(mp, lst, ref attachmentCount, msg, currentFolder);
                }
            }
            else
            {
                if (part.disposition.ToLowerInvariant().StartsWith("attachment") || part.disposition.ToLowerInvariant().StartsWith("inline"))
                {
                    // Because at some point, EMLs were being displayed as non-attachments, the attachment counter has to be this high, so we can make sure
                    // all of the attachments display properly.
                    attachmentCount++;

                    string filename = part.fileName;

                    if (filename.Trim().Length == 0)
                        filename = String.Format(RenbeRix.HelperClasses.Strings.Main.frmComposeInner.UnnamedAttachment, attachmentCount);

                    if (part.type.ToLowerInvariant() == "message" && part.subType.ToLowerInvariant() == "rfc822")
                    {
                        filename += ".eml";
                    }

                    TempFileInfo info = new TempFileInfo();
                    try
                    {
                        info.TempFileName = Path.Combine(ZallaLioPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
                        info.ActualFileName = Path.GetFileName(filename);

                        MessagePartData newpart = RemoteWrapper.GetMessagePart(Global.CurrentUser, Global.CurrentUser.EmailAddress, currentFolder, msg.uid, part.partID);
                        byte[] data = newpart.GetBytes();

                        FileStream fs = new FileStream(info.TempFileName, FileMode.Create);
                        fs.Write(data, 0, data.Length);
                        fs.Close();

                        FileInfo ahh = new FileInfo(info.TempFileName);
                        info.Size = ahh.Length;

                        if (ahh.Length > 0)
                        {
                            lst[info.ActualFileName] = info;
                        }
                    }
                    catch (Exception e)
                    {
                        Utility.LogError(e, "Failed Attachment");
                        this.ResultFailure = RenbeRix.HelperClasses.Strings.Main.frmComposeInner.ErrorLoadingAttachment;
                        if (info.TempFileName.Length > 0)
                        {
                            try
                            {
                                File.Delete(info.TempFileName);
                            }
                            catch { }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The page list of attachments. ReplaceCIDLinks, ReplaceInlineImages,
        /// SessionizeAttachments and message building all read it.
        /// </summary>
        protected ListItemCollection Attachments
        {
            get { return lstRealAttachments.Items; }
        }

        /// <summary>
        /// Writes a message part to a new temp file and lists it. If the write fails, the finally
        /// block removes the partial file and the exception continues, so no list item is added. On
        /// success, Size is the number of bytes written.
        /// </summary>
        private void AttachFile(MessagePartData part, String friendlyFileName, String contentID, string link)
        {
            TempFileInfo info = new TempFileInfo();
            info.link = link;

            info.TempFileName = Path.Combine(ZallaLioPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
            info.ContentID = contentID;
            info.ActualFileName = friendlyFileName;

            byte[] bodyBytes = part.GetBytes();

            //Part created, write to disk.
            FileStream fs = null;
            Boolean success = false;
            try
            {
                fs = new FileStream(info.TempFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                fs.Write(bodyBytes, 0, bodyBytes.Length);
                success = true;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
                if (!success)
                {
                    try
                    {
                        File.Delete(info.TempFileName);
                    }
                    catch { }
                }
                else
                {
                    info.Size = bodyBytes.Length;
                }
            }

            Attachments.Add(new ListItem(info.ActualFileName, info.ToString()));
        }

        /// <summary>
        /// Copies the original's attachments for a forward. The main part counts when it is itself
        /// an attachment, and a multipart main part is searched through the depth-limited overload.
        /// </summary>
        private void LoadAttachments(MessageData msg)
        {
            string currentFolder = Request.QueryString["folder"];
            int attachmentCount = 0;

            if (msg.mainPart.disposition.ToLowerInvariant().StartsWith("attachment"))
            {
                attachmentCount++;
                AddAttachment(msg.uid, currentFolder, attachmentCount, msg.mainPart);
            }


            if (msg.mainPart.type.ToLowerInvariant() == "multipart")
            {
                LoadAttachments(msg.mainPart, msg.uid, 0);
            }
        }

        /// <summary>
        /// Goes through the direct children, adding each part marked attachment and descending into
        /// multipart children. Depth starts at 0 and a call at depth 5 returns at once, so at most
        /// five nesting levels are read. Unnamed attachments are numbered from 1 again in each
        /// call.
        /// </summary>
        private void LoadAttachments(MessagePartData messagePart, uint uid, int depth)
        {
            // Just in case there's some horrible recursion error - limit the max depth
            if (depth >= 5)
            {
                return;
            }

            string currentFolder = Request.QueryString["folder"];
            int attachmentCount = 0;

            foreach (MessagePartData part in messagePart.MessageParts)
            {
                if (part.disposition.ToLowerInvariant().StartsWith("attachment"))
                {
                    attachmentCount++;
                    AddAttachment(uid, currentFolder, attachmentCount, part);
                }


                if (part.type.ToLowerInvariant() == "multipart")
                {
                    LoadAttachments(part, uid, depth + 1);
                }
            }
        }

        /// <summary>
        /// Reads the part from the shared owner's mailbox and decodes its file name and content id
        /// from header encoding. An unnamed part gets the numbered page string as its name. The
        /// download link is built from attString before the temp file is written.
        /// </summary>
        private void AddAttachment(uint uid, string folder, int attCount, MessagePartData part)
        {
            // IMAP not supported here
            MessagePartData tempPart = RemoteWrapper.GetMessagePart(Global.CurrentUser, RenbeRix.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain, folder, uid, part.partID);
            string filename = Encoder.DecodeHeaderString(part.fileName);
            if (filename.Trim().Length == 0)
                filename = String.Format(PageString("UnnamedAttachment"), attCount);

            string contentID = Encoder.DecodeHeaderString(part.contentId);

            string linkAtt = String.Format(attString, HttpUtility.UrlEncode(folder), uid, part.partID, HttpUtility.UrlEncode(filename), filename, RenbeRix.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername, RenbeRix.HelperClasses.Sharing.WebHelper.Current.IsSharedResource);

            AttachFile(tempPart, filename, contentID, linkAtt);
        }
        /// <summary>
        /// This function can be called to properly close the window from this ASPX page
        /// </summary>
        private void CloseWindow(bool fromSave)
        {
            // Ends the compose page. When opened from the message list, it redirects there at
            // once, carrying user, folder, mapped and leftnav when present. Otherwise the page is
            // hidden, WindowClosing is set, and either a close script is registered or the browser
            // is redirected to GetRedirectUrl.
            string redirectUrl;
            if (Request.QueryString["fromMessages"] != null)
            {
                string user = Request.QueryString["user"] != null ? ("&user=" + HttpUtility.UrlEncode(Request.QueryString["user"])) : "";
                string folder = Request.QueryString["folder"] != null ? ("&folder=" + HttpUtility.UrlEncode(Request.QueryString["folder"])) : "";
                string mapped = Request.QueryString["mapped"] != null ? ("&mapped=" + HttpUtility.UrlEncode(Request.QueryString["mapped"])) : "";
                string leftNav = Request.QueryString["leftnav"] != null ? ("&leftnav=" + HttpUtility.UrlEncode(Request.QueryString["leftnav"])) : "";

                Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmMessages.aspx?fromCompose=true" + user + folder + mapped + leftNav);
                return;
            }
            else
            {
                redirectUrl = GetRedirectUrl();
            }
            MP1.Visible = false; // hide EVERYTHING, just in case

            // close our window for real this time
            WindowClosing = true;
            
            // if the user composes in popups, or this popup wasn't opened from the read message window, close it with script
            // (otherwise they get sent back with a redirect)
            string fromReadMessage = Request.QueryString["fromReadMessage"];
            // && binds tighter than ||, so the script is used when there is no fromReadMessage and
            // popup is 'true', or whenever the user composes in popups.
            if (fromReadMessage == null && Request.QueryString["popup"] != null && Request.QueryString["popup"].ToLowerInvariant() == "true" || UserSettings.popupNewMessage)
            {
                // The script closes windows whose name starts with 'popupCompose', first asking
                // the opener chain to refresh. Any other window goes to the redirect URL, which is
                // passed through SanitizeForScript.
                string closeScript = @"
                    if (window.name.indexOf('popupCompose')==0) 
                    { 
	                    try 
	                    { 
		                    if (window.opener)
		                    {
			                    if (window.opener.Invalidate) window.opener.Invalidate();
			                    if (window.opener.opener && window.opener.opener.Invalidate) window.opener.opener.Invalidate();
			                    if (window.opener.parent.Invalidate) window.opener.parent.Invalidate(); 
		                    }
							//location.href = ""javascript:'';"";
	                    } catch (err) { }; 
		
	                    window.close(); 
                    } 
                    else 
                    { 
	                    location.href = '" + EvbeDex.Common.XSS.XSSHelper.SanitizeForScript(redirectUrl) + @"'; }";

                ScriptManager.RegisterClientScriptBlock(Page, GetType(), "closeWindow", closeScript, true);
            }
            else
            {
                // otherwise just return right to the page with that extra bit of information on the query string
                Response.Redirect(redirectUrl);
            }
        }

        /// <summary>
        /// Works out where to return. Session values for the list folder and owner win over the
        /// query, with 'Inbox' and the current user as defaults. mapped is true when the owner
        /// differs from the current user, ignoring case. Branches are tried in order: read view,
        /// draft, contacts or directory, then the message list.
        /// </summary>
        private string GetRedirectUrl()
        {
            string rowNum = Request.QueryString["rowNumber"] ?? "0";
            string folder = HttpUtility.UrlEncode((string)Session["MessageListFolder"] ?? Request.QueryString["folder"] ?? "Inbox");
            string userName = HttpUtility.UrlEncode((string)Session["MessagesListOwnerName"] ?? Global.CurrentUser.userName);
            bool mapped = !(String.Compare(userName, Global.CurrentUser.userName, true, System.Globalization.CultureInfo.InvariantCulture) == 0);
            string uid = Request.QueryString["uid"];
            string messageID = Request.QueryString["messageid"];

            string popup = "";
            if (UserSettings.openMessageInWindow && Request.QueryString["fromReadMessage"] != null && Request.QueryString["popup"] != null)
                popup = "&popup=" + Request.QueryString["popup"];

            string redirectUrl;
            if (Request.QueryString["fromReadMessage"] != null && uid != null)
            {
                // The uid fills the messageid slot. popup is added only when messages open in
                // windows and the caller passed popup.
                redirectUrl = String.Format("frmReadMessage.aspx?folder={1}&messageid={4}&mapped={2}&user={0}&rowNumber={3}{5}", userName, folder, mapped, rowNum, uid, popup);
            }
            else if (Request.QueryString["isdraft"] != null && messageID != null)
            {
                redirectUrl = String.Format("frmMessages.aspx?user={0}&folder={1}&mapped={2}&rowNumber={3}", userName, folder, mapped, rowNum);
            }
            else if (Request.QueryString["toguid"] != null)
            {
                if (Request.QueryString["GAL"] != null)
                {
                    redirectUrl = "frmGAL.aspx";
                }
                else
                {
                    redirectUrl = "frmContacts.aspx";
                    if (Request.QueryString["mapped"] != null)
                    {
                        redirectUrl += "?mapped=" + bool.Parse(Request.QueryString["mapped"]);
                    }
                    if (Request.QueryString["friendlyName"] != null)
                    {
                        if (!redirectUrl.Contains("?"))
                        {
                            redirectUrl += "?friendlyName=" + Request.QueryString["friendlyName"];
                        }
                        else
                        {
                            redirectUrl += "&friendlyName=" + Request.QueryString["friendlyName"];
                        }
                    }

                    if (Request.QueryString["category"] != null)
                    {
                        if (!redirectUrl.Contains("?"))
                        {
                            redirectUrl += "?category=" + Request.QueryString["category"];
                        }
                        else
                        {
                            redirectUrl += "&category=" + Request.QueryString["category"];
                        }
                    }
                }
            }
            else
            {
                redirectUrl = String.Format("frmMessages.aspx?user={0}&folder={1}&mapped={2}&rowNumber={3}", userName, folder, mapped, rowNum);
            }

            return redirectUrl;
        }

        /// <summary>
        /// Stores the form as a draft. It reads the same two attachment sources as Send but builds
        /// the MIME text through the Message and Part classes. The previous drafts are deleted just
        /// before the new one is saved, and the new uid is kept in CurrentMessageID.
        /// </summary>
        private void SaveDraft()
        {
            // get attachment list from session
            List<AttachmentItem> otherAttachments = null;

            if (Session["Attachment" + HiddenGuid.Value] != null)
            {
                string attachData = (string)Session["Attachment" + HiddenGuid.Value];
                otherAttachments = UploadAttachments.DecodeAttachmentString(attachData, false);
            }

            // get our proper address to reply to, and get our default address as a fallback
            string replyTo = UserSettings.replyToAddress.Trim();
            if (replyTo.Length == 0)
                replyTo = SendFromAddress;

            string[] defaultAddress = GetEmailArray(replyTo);
            if (defaultAddress.Length != 1)
                defaultAddress = new[] {SendFromAddress};

            try
            {
                bool isHTML;
                Message msg;
                // get prepped body text and encoding
                string body = "";
                string textbody = "";

                // The body source follows the editor choice: the plain box when it is visible,
                // otherwise the editor content, prefixed with the style sheet text held in session
                // when there is any. Unlike GetBodyText, line endings are left as typed.
                if (PlainTextBox1.Visible)
                {
                    body = PlainTextBox1.Text;
                    textbody = PlainTextBox1.Text;
                    isHTML = false;
                }
                else
                {
                    // get the text
                    body = RadText.Content;

                    // put on style
                    if (Session["CurrentStyleSheetDef"] != null && Session["CurrentStyleSheetDef"].ToString() != "")
                        body = Session["CurrentStyleSheetDef"] + body;

                    // we will compose a text-based version of what was on the HTML page
                    textbody = HtmlConverter.HtmlToPlainText(body);
                    isHTML = true;
                }

                // handle replacing our inserted cids with the proper links (when save draft/resend happens)
                foreach (ListItem item in Attachments)
                {
                    // Same link-to-cid replacement as ReplaceCIDLinks, done here for page items
                    // and then for session items.
                    TempFileInfo info = new TempFileInfo();
                    info.Parse(item.Value);
                    string cid = "cid:" + info.ContentID.Trim('<', '>');

                    if (!string.IsNullOrEmpty(info.link) && !string.IsNullOrEmpty(cid))
                    {
                        body = body.Replace(info.link, cid);
                        body = body.Replace(info.link.Replace("&", "&amp;"), cid);
                    }
                }
                if (otherAttachments != null)
                {
                    foreach (AttachmentItem item in otherAttachments)
                    {
                        string cid = "cid:" + item.contentID.Trim('<', '>');

                        if (!string.IsNullOrEmpty(item.link) && !string.IsNullOrEmpty(cid))
                        {
                            body = body.Replace(item.link, cid);
                            body = body.Replace(item.link.Replace("&", "&amp;"), cid);
                        }
                    }
                }

                // setup our encodings
                EncodedResult encBodyText = Encoder.EncodeBodyString(textbody, UserSettings.textEncoding);
                // The encoder returns the encoded text together with the charset and transfer
                // encoding it chose; these are copied into each part's headers below.
                textbody = encBodyText.text;
                if (isHTML) // r it an html thing, do another encoding
                {
                    EncodedResult encBodyHTML = Encoder.EncodeBodyString(body, UserSettings.textEncoding);
                    body = encBodyHTML.text;

                    #region multipart
                    // HTML message content
                    msg = new Message("multipart", "alternative");

                    Part plainPart = new Part("text", "plain");
                    plainPart.Body = textbody;
                    plainPart.ContentSubtypeParameters.Remove("charset");
                    plainPart.ContentSubtypeParameters.Add("charset", encBodyText.encoding.HeaderName);
                    // The header reads quoted-printable when the encoder chose it, and 7bit
                    // otherwise.
                    plainPart.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", (encBodyText.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable) ? "quoted-printable" : "7bit");
                    msg.Parts.Add(plainPart);


                    Part htmlPart = new Part("text", "html");
                    htmlPart.Body = body;
                    htmlPart.ContentSubtypeParameters.Remove("charset");
                    htmlPart.ContentSubtypeParameters.Add("charset", encBodyHTML.encoding.HeaderName);
                    htmlPart.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", (encBodyHTML.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable) ? "quoted-printable" : "7bit");
                    msg.Parts.Add(htmlPart);
                    #endregion
                }
                    #region Single or Multipart, no HTML

                else if (Attachments.Count > 0 || otherAttachments.Count > 0)
                {
                    // Plain text with attachments becomes multipart/mixed, with a trailing CRLF
                    // added to the text part; plain text alone is a single text/plain message.
                    msg = new Message("multipart", "mixed");

                    Part textPart = new Part("text", "plain");
                    textPart.Body = textbody + "\r\n";
                    textPart.ContentSubtypeParameters.Remove("charset");
                    textPart.ContentSubtypeParameters.Add("charset", encBodyText.encoding.HeaderName);
                    textPart.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", (encBodyText.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable) ? "quoted-printable" : "7bit");
                    msg.Parts.Add(textPart);
                }
                else // no attachments
                {
                    msg = new Message("text", "plain");
                    msg.Body = textbody;
                    msg.ContentSubtypeParameters.Remove("charset");
                    msg.ContentSubtypeParameters.Add("charset", encBodyText.encoding.HeaderName);
                    msg.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", (encBodyText.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable) ? "quoted-printable" : "7bit");
                }
                #endregion

                // get encoded headers
                EncodedResult encSubject = Encoder.EncodeHeaderString(txtSubject.Text, UserSettings.textEncoding, "Subject: ");

                // now attach rest of outlook style components
                msg.Subject = encSubject.text;
                msg.From = GetFromAddress(UserSettings.textEncoding);

                if (defaultAddress.Length == 1)
                    msg.ReplyTo = defaultAddress[0];

                // Unlike CreateMessage, the draft writes BCC as well, and the BCC list is also
                // copied into the custom header that LoadDraftIfRequested reads back.
                msg.To = GetEmails(txtTo.Text);
                msg.CC = GetEmails(txtCC.Text);
                msg.BCC = GetEmails(txtBCC.Text);
                Header MIDh = new Header();
                MIDh.Name = "Message-ID";
                Guid msgid = Guid.NewGuid();
                // Hyphens are removed from the guid, so the id is '<' plus 32 hex digits, '@', the
                // user's domain and '>'.
                MIDh.Value = String.Format("<{0}@{1}>", msgid.ToString().Replace("-", ""), Global.CurrentUser.domain);
                msg.Headers.Add(MIDh);

                // b/c we want to not transfer the bcc in the draft to others (since we manually add bcc), we stick them in the header.
                if (msg.BCC.Length > 0)
                {
                    Header BCCh = new Header();
                    BCCh.Name = "X-ZallaLio-BCC";
                    BCCh.Value = msg.BCC;
                    msg.Headers.Add(BCCh);
                }

                // For 'high' this writes X-Priority '1 (Highest)' and 'High' for the other two
                // headers.
                if (drpMessagePriority.SelectedValue != "")
                {
                    Header Priority = new Header();
                    Priority.Name = "X-Priority";
                    Priority.Value = DeterminePriorityWeight();
                    msg.Headers.Add(Priority);

                    Header MSPriority = new Header();
                    MSPriority.Name = "X-MSMail-Priority";
                    MSPriority.Value = DeterminePriorityText();
                    msg.Headers.Add(MSPriority);

                    Header Importance = new Header();
                    Importance.Name = "Importance";
                    Importance.Value = DeterminePriorityText();
                    msg.Headers.Add(Importance);

                }

                if (chkReadReceipt.Checked)
                {
                    Header ReceiptHeader = new Header();
                    ReceiptHeader.Name = "Disposition-Notification-To";
                    ReceiptHeader.Value = DetermineReceiptHeader();
                    msg.Headers.Add(ReceiptHeader);
                }

                if (drpMessagePriority.SelectedValue != "")
                {
                    Header Priority = new Header();
                    Priority.Name = "X-Priority";
                    Priority.Value = DeterminePriorityWeight();
                    msg.Headers.Add(Priority);

                    Header MSPriority = new Header();
                    MSPriority.Name = "X-MSMail-Priority";
                    MSPriority.Value = DeterminePriorityText();
                    msg.Headers.Add(MSPriority);

                    Header Importance = new Header();
                    Importance.Name = "Importance";
                    Importance.Value = DeterminePriorityText();
                    msg.Headers.Add(Importance);

                }

                if (chkReadReceipt.Checked)
                {
                    Header ReceiptHeader = new Header();
                    ReceiptHeader.Name = "Disposition-Notification-To";
                    ReceiptHeader.Value = DetermineReceiptHeader();
                    msg.Headers.Add(ReceiptHeader);
                }

                // reattach old attachments (FYI, WE ARE ASSUMING THAT THEIR FRIENDLY NAMES ARE STILL INTACT)
                foreach (ListItem item in Attachments)
                {
                    TempFileInfo info = new TempFileInfo();
                    info.Parse(item.Value);

                    // attach it up
                    msg.AttachFile(info.TempFileName, item.Text, info.ContentID);
                }

                // reattach old attachments from reply/forward
                if (otherAttachments != null)
                {
                    foreach (AttachmentItem item in otherAttachments)
                    {
                        // attach it up
                        msg.AttachFile(item.filePath, item.fileName, item.contentID);
                    }
                }

                Guid msgid2 = Guid.NewGuid();
                msg.MessageID = String.Format("<{0}@{1}>", msgid2.ToString().Replace("-", ""), Global.SystemDnsName);

                string textToSend = msg.GetMimeText();
                string[] recips = ParseAddresses(txtTo.Text + "; " + txtCC.Text + "; " + txtBCC.Text);

                // Deleting before saving removes both this window's last autosave and the draft
                // the page was opened from, so only the new copy remains.
                DeleteOldDraft(false);
                uint uid = RemoteWrapper.SaveDraftMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, textToSend);
                // uint.MaxValue from the server means the draft was not stored; CurrentMessageID
                // is then left unchanged.
                if (uid == uint.MaxValue)
                    failedToSaveDraft = true;

                // The new uid is remembered, so the next save, send or cancel can delete it.
                if (uid != uint.MaxValue)
                {
                    CurrentMessageID = uid.ToString();
                }

                msg.Dispose();
                msg = null;
            }
            catch (Exception e)
            {
                // Any exception marks the save as failed and shows an error without rethrowing.
                Utility.LogError(e, "Failed to save message");
                failedToSaveDraft = true;
                ResultFailure = RenbeRix.HelperClasses.GlobalStrings.FailedToSaveSettings;
            }
        }

        /// <summary>
        /// Deletes drafts from the drafts folder. The draft last saved from this window is deleted
        /// unless OnlyDeleteAutoSaved is true and the user saved it on purpose. When
        /// OnlyDeleteAutoSaved is false, the draft named by isdraft and messageid is deleted too.
        /// Cancel passes true; send and SaveDraft pass false. All errors are swallowed.
        /// </summary>
        private void DeleteOldDraft(bool OnlyDeleteAutoSaved)
        {
            string isDraft = Request.QueryString["isdraft"];
            string messageID = Request.QueryString["messageid"];
            try
            {
                // The second condition compares the session value with itself, so in effect this
                // runs whenever a current id exists.
                if (CurrentMessageID != "" && Session["ComposeMessage" + HiddenGuid.Value].ToString() == CurrentMessageID)
                {
                    // The keep flag defaults to false when btnSaveAsDraft_Click never set it for
                    // this uid.
                    bool doNotDeleteDraft = (bool)(Session["DoNotDeleteDraft" + CurrentMessageID] ?? false);
                    if (!OnlyDeleteAutoSaved || !doNotDeleteDraft)
                        RemoteWrapper.DeleteMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, "drafts", uint.Parse(CurrentMessageID), true);
                }


                if (!OnlyDeleteAutoSaved)
                {
                    if (isDraft.HasValue() && messageID.HasValue())
                    {
                        RemoteWrapper.DeleteMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, "drafts", uint.Parse(messageID), true);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Save the list of email addresses in cache in case the user is reading multiple messages from different sources at the same time.
        /// </summary>
        private void CacheContacts()
        {
            // Builds the autocomplete source. It holds the user's own contacts, plus directory
            // users not hidden from LDAP when the license and domain allow a shared directory,
            // plus contacts of every owner who shares a contacts folder with the user. The list
            // holds only ContactData and GALUser objects and is cached for five minutes under the
            // user's address plus '~ContactsCache'.
            List<object> results = new List<object>();

            DomainSettingsData domainsettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            bool shareContacts = domainsettings.sharedContacts;
            bool shareGAL = (LicensingHelper.Details.HasEnterpriseFunctionality && domainsettings.sharedGlobalAddressList);

            RenbeRix.HelperClasses.Contacts.AddressBook ab = RenbeRix.HelperClasses.Contacts.AddressBook.LoadUserAB(Global.CurrentUser.EmailAddress);
            foreach (ContactData contact in ab.GetContacts())
                results.Add(contact);

            if (shareGAL)
            {
                ZallaLio.RemoteInterface.DataClasses.GALCache cache = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);

                foreach (ZallaLio.RemoteInterface.DataClasses.GALUser user in cache.RawUserList)
                {
                    if (!user.HideFromLdap)
                        results.Add(user);
                }
            }

            if (shareContacts)
            {
                ArrayList availableContacts = new ArrayList();
                ZallaLio.RemoteInterface.Sharing.ShareConnectorData[] reports = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
                foreach (ZallaLio.RemoteInterface.Sharing.ShareConnectorData x in reports)
                {
                    if (x.ShareType == Permission.Contacts)
                    {
                        string email = x.OwnerUsername + "@" + Global.CurrentUser.domain;
                        RenbeRix.HelperClasses.Contacts.AddressBook ab2 = RenbeRix.HelperClasses.Contacts.AddressBook.LoadUserAB(email);
                        foreach (ContactData contact in ab2.GetContacts())
                            results.Add(contact);
                    }
                }
            }

            UserCache.CacheItem(Global.CurrentUser.EmailAddress + "~ContactsCache", results, TimeSpan.FromMinutes(5));
        }


        /// <summary>
        /// None is the default when no mode query is given; the others come from 'newtemplate',
        /// 'edittemplate' and 'listcompose'.
        /// </summary>
        protected enum ListMode
        {
            NewTemplate,
            EditTemplate,
            Compose,
            None
        }

        #endregion
    }
}
