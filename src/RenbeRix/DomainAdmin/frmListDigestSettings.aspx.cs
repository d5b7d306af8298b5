/*
 * Edits the digest settings of one mailing list, named in the "listname" query string, in a tabbed
 * form. On the first load the list name is kept in ViewState without its domain, and the settings
 * and the header, separator and trailer texts are fetched through RemoteWrapper using the name
 * joined to the current user's domain. Saving fetches the current settings again, copies the form
 * values over them, writes the three text files in a separate step, reloads everything, and
 * redirects to the mailing list page only if no step set ResultFailure. A send-now button asks the
 * service to send the digest and then refreshes the next send date.
 */
using System;
using RenbeRix.HelperClasses;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.DomainAdmin
{
    public class frmListDigestSettings : CustomPage
    {
        #region Controls
        protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
        protected RenbeRix.UserControls.SkinTextImageButton SaveTextImageButton;
        protected RenbeRix.UserControls.SkinTextImageButton CancelTextImageButton;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.Label lblListName;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected System.Web.UI.WebControls.Label lblDigestFolderSize;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected System.Web.UI.WebControls.Label lblLastSendDate;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtSubject;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
        protected System.Web.UI.WebControls.DropDownList lstTriggerTypes;
        protected RenbeRix.UserControls.SkinTextImageButton SendNowImageButton;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtTriggerSize;
        protected System.Web.UI.WebControls.Label lblTriggerUnits;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
        protected EvbeDex.Web.Controls.ValidatedTextBox txtNextSendDate;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel11;
        protected System.Web.UI.WebControls.DropDownList lstSendTypes;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
        protected CheckBox chkStripNonTextAtts;
        protected CheckBox chkUseHeader;
        protected CheckBox chkUseSeparator;
        protected CheckBox chkUseTrailer;
        protected HtmlTableRow rowTriggerSize;
        protected Label lblInfoHeader;
        protected ValidatedTextBox txtHeader;
        protected Label lblInfoSeparator;
        protected ValidatedTextBox txtSeparator;
        protected Label lblInfoFooter;
        protected ValidatedTextBox txtFooter;
        protected ComponentArt.Web.UI.TabStrip TabStrip1;
        protected ComponentArt.Web.UI.MultiPage MultiPage1;
        protected HtmlTableRow rowNextSendDate;

        #endregion

        public frmListDigestSettings()
        {
            SkinPart = "Standard";
        }

        /// <summary>
        /// Every RemoteWrapper call on this page uses this value, so ListName must already be set
        /// in ViewState; an empty ListName yields just "@" and the domain.
        /// </summary>
        protected string FullListName
        {
            get
            {
                // this is used to ensure the domain is attached when we look for the list info
                return ListName + "@" + Global.CurrentUser.domain;
            }
        }
        /// <summary>
        /// Stored in ViewState so it survives postbacks. The setter keeps only the text before the
        /// first '@', so a name with a domain attached is stored as the bare name. Reading before
        /// any set gives an empty string.
        /// </summary>
        protected string ListName
        {
            get
            {
                object val = ViewState["__ListName"];
                if (val != null)
                    return (string)val;
                return string.Empty;
            }
            set
            {
                // this is to ensure that if they enter it with the domain attached, it is stripped
                ViewState["__ListName"] = value.Split('@')[0];
            }
        }
 
        #region Page Population
        #region Page Events

        /// <summary>
        /// SetLinks runs on every request. The remaining setup runs only on the first load, and its
        /// order matters: the drop-downs must be filled before LoadList selects values in them.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            SetLinks();
            if (!IsPostBack)
            {
                string listname = Request.QueryString["listname"];
                // A missing or blank name sends the browser back to the list page;
                // Response.Redirect with a single argument ends the response, so the rest of the
                // setup does not run.
                if (listname == null || listname.Trim().Length == 0)
                    Response.Redirect("frmLists.aspx");

                SetupTabstripControl();

                // The raw query-string text is HTML-encoded before display, so characters such as
                // '<' show as text rather than markup.
                lblListName.Text = HttpUtility.HtmlEncode(listname);
                PopulateTriggerTypes();
                // query string
                ListName = listname;
                // ListName has been set just above, which LoadList and LoadFiles need. A failure
                // in either one, including an unknown list, is logged and reported through
                // ResultFailure instead of breaking the page.
                try
                {
                    LoadList();
                    LoadFiles();
                }
                catch (Exception ex)
                {
                    ResultFailure = String.Format(PageString("FailedToLoad"), ListName);
                    Utility.LogError(ex, ResultFailure);
                }
            }
        }

        /// <summary>
        /// Fetches the three text files into their tab text boxes, in the same order that
        /// SaveTextImageButton_Click writes them back.
        /// </summary>
        private void LoadFiles()
        {
            txtHeader.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, FullListName, MailListFileType.Header);
            txtSeparator.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, FullListName, MailListFileType.Separator);
            txtFooter.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, FullListName, MailListFileType.Trailer);
        }

        #endregion
        #region Localization
        /// <summary>
        /// Localizes the check boxes and info labels and points Cancel at the mailing list page, on
        /// every request.
        /// </summary>
        private void SetLinks()
        {
            CancelTextImageButton.NavigateURL = RenbeRix.HelperClasses.ZallaLioPaths.MailListPageName;
            chkStripNonTextAtts.Text = PageString("StripAttachments");
            chkUseHeader.Text = PageString("EnableHeader");
            chkUseSeparator.Text = PageString("EnableSep");
            chkUseTrailer.Text = PageString("EnableFooter");
            lblInfoHeader.Text = PageString("lblInfoHeader");
            lblInfoSeparator.Text = PageString("lblInfoSeparator");
            lblInfoFooter.Text = PageString("lblInfoFooter");
        }
        #endregion
        #endregion
        #region Controls

        /// <summary>
        /// Tabs are added in the same order as the MultiPage views (settings, header, separator,
        /// footer), and SelectedIndex 0 opens the settings view.
        /// </summary>
        private void SetupTabstripControl()
        {
            MultiPage1.SelectedIndex = 0;
            TabStrip1.MultiPageId = "MultiPage1";
            TabStripHelper.SetupTabStrip(TabStrip1);
            TabStripHelper.ClearTabs(TabStrip1);
            TabStripHelper.AddTab(TabStrip1, PageString("TabSettings"), "PageViewSettings");
            TabStripHelper.AddTab(TabStrip1, GlobalString("@Header"), "PageViewHeader");
            TabStripHelper.AddTab(TabStrip1, PageString("TabSeparator"), "PageViewSeparator");
            TabStripHelper.AddTab(TabStrip1, PageString("TabFooter"), "PageViewFooter");
            MultiPage1.CssClass = "MultiPage"; 
        }

        /// <summary>
        /// Each item's value is the integer of its enum member written as a string; LoadList
        /// selects items by that string and the save handler parses it back with int.Parse.
        /// Clearing first prevents duplicate items if the lists are filled again.
        /// </summary>
        private void PopulateTriggerTypes()
        {
            // Trigger types
            lstTriggerTypes.Items.Clear();
            lstTriggerTypes.Items.Add(new ListItem(PageString("Trigger_Monthly"), ((int)MailListDigestSendTriggerType.Monthly).ToString()));
            lstTriggerTypes.Items.Add(new ListItem(PageString("Trigger_Biweekly"), ((int)MailListDigestSendTriggerType.Biweekly).ToString()));
            lstTriggerTypes.Items.Add(new ListItem(PageString("Trigger_Weekly"), ((int)MailListDigestSendTriggerType.Weekly).ToString()));
            lstTriggerTypes.Items.Add(new ListItem(GlobalString("@Daily"), ((int)MailListDigestSendTriggerType.Daily).ToString()));
            lstTriggerTypes.Items.Add(new ListItem(PageString("Trigger_Manual"), ((int)MailListDigestSendTriggerType.Manual).ToString()));
            lstTriggerTypes.Items.Add(new ListItem(PageString("Trigger_Days"), ((int)(MailListDigestSendTriggerType.Days)).ToString()));
            lstTriggerTypes.Items.Add(new ListItem(PageString("Trigger_Size"), ((int)(MailListDigestSendTriggerType.DigestSize)).ToString()));
            // Index 0 (Monthly and Both) is only a default until LoadList selects the stored
            // values.
            lstTriggerTypes.SelectedIndex = 0;

            lstSendTypes.Items.Clear();
            lstSendTypes.Items.Add(new ListItem(PageString("SendBoth"), ((int)MailListDigestSendType.Both).ToString()));
            lstSendTypes.Items.Add(new ListItem(GlobalString("@HTML"), ((int)MailListDigestSendType.Html).ToString()));
            lstSendTypes.Items.Add(new ListItem(PageString("SendPlainText"), ((int)MailListDigestSendType.PlainText).ToString()));
            lstSendTypes.SelectedIndex = 0;
        }
        /// <summary>
        /// Shows the inputs that apply to the selected trigger. Days shows the size box with a days
        /// unit and the next send date; DigestSize shows the size box with a KB unit and hides the
        /// date; Manual hides both; the remaining calendar triggers hide the size box and show the
        /// date. No selection hides both.
        /// </summary>
        private void lstTriggerTypes_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // default settings
            if (lstTriggerTypes.SelectedItem == null) // trap for no item selected
            {
                txtTriggerSize.Visible = false;
                txtNextSendDate.Visible = false;
                rowTriggerSize.Visible = false;
            }
            else if (lstTriggerTypes.SelectedItem.Value == ((int)MailListDigestSendTriggerType.Days).ToString())
            {
                txtNextSendDate.Visible = true;
                txtTriggerSize.Visible = true;
                lblTriggerUnits.Text = GlobalString(GLOBAL_Days);
                rowTriggerSize.Visible = true;
            }
            else if (lstTriggerTypes.SelectedItem.Value == ((int)MailListDigestSendTriggerType.DigestSize).ToString())
            {
                txtTriggerSize.Visible = true;
                lblTriggerUnits.Text = GlobalString(GLOBAL_KB);
                txtNextSendDate.Visible = false;
                rowTriggerSize.Visible = true;
            }
            else
            {
                txtTriggerSize.Visible = false;
                if (lstTriggerTypes.SelectedItem.Value == ((int)MailListDigestSendTriggerType.Manual).ToString())
                    txtNextSendDate.Visible = false;
                else
                    txtNextSendDate.Visible = true;
                rowTriggerSize.Visible = false;
            }
        }
        #endregion

        #region DataRetrieval
        /// <summary>
        /// Fills the form from the stored settings. The digest size is divided by 1024 and shown
        /// with group separators and no decimals, so 1536000 becomes "1,500" followed by the KB
        /// unit. A lastSendDate of DateTime.MinValue is treated as never sent and shown as the
        /// not-available text.
        /// </summary>
        private void LoadList()
        {
            MailListDigestSettings digestSettings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, FullListName);

            // digest info
            lblDigestFolderSize.Text = string.Format("{0:n0} {1}", digestSettings.digestSize / 1024, GlobalString(GLOBAL_KB));
            if (digestSettings.lastSendDate == DateTime.MinValue)
                lblLastSendDate.Text = GlobalString(GLOBAL_NA);
            else
                lblLastSendDate.Text = digestSettings.lastSendDate.ToString().ToLower();

            txtNextSendDate.Text = digestSettings.nextSendDate.ToString().ToLower();
            txtTriggerSize.Text = digestSettings.sendTriggerSize.ToString();
            // Setting SelectedValue to a value that is not in the list throws, so an enum value
            // missing from PopulateTriggerTypes makes LoadList fail at this point.
            lstTriggerTypes.SelectedValue = ((int)digestSettings.sendTriggerType).ToString();
            lstSendTypes.SelectedValue = ((int)digestSettings.sendType).ToString();
            chkStripNonTextAtts.Checked = digestSettings.stripNonTextAttachments;
            txtSubject.Text = digestSettings.subject;

            chkUseHeader.Checked = digestSettings.useHeader;
            chkUseTrailer.Checked = digestSettings.useTrailer;
            chkUseSeparator.Checked = digestSettings.useSeparator;

            // Called directly because choosing an item in code does not raise
            // SelectedIndexChanged, and without it the trigger inputs would not match the loaded
            // trigger type.
            lstTriggerTypes_SelectedIndexChanged(this, EventArgs.Empty);
        } 

        #endregion
        #region Post/Get Handling

        #region POST
        /// <summary>
        /// Runs three independent steps: save the settings, save the text files, then reload. A
        /// failure in the first step does not stop the files from being saved. The redirect happens
        /// only when ResultFailure is still empty, so errors stay visible on the page.
        /// </summary>
        private void SaveTextImageButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The stored settings are fetched again and only the fields edited on the form are
                // overwritten, so values the form does not set, such as the send dates and digest
                // size, keep their stored values when written back.
                MailListDigestSettings digestSettings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, FullListName);

                digestSettings.sendType = (MailListDigestSendType)int.Parse(lstSendTypes.SelectedValue);
                // int.Parse throws on empty or non-numeric text, even for triggers that hide the
                // size box. The catch then sets ResultFailure and the settings are not written.
                digestSettings.sendTriggerSize = int.Parse(txtTriggerSize.Text);
                digestSettings.sendTriggerType = (MailListDigestSendTriggerType)int.Parse(lstTriggerTypes.SelectedValue);
                digestSettings.stripNonTextAttachments = chkStripNonTextAtts.Checked;
                digestSettings.subject = txtSubject.Text;

                digestSettings.useHeader = chkUseHeader.Checked;
                digestSettings.useTrailer = chkUseTrailer.Checked;
                digestSettings.useSeparator = chkUseSeparator.Checked;

                RemoteWrapper.SetMailListDigestSettings(Global.CurrentUser, FullListName, digestSettings);
            }
            catch (Exception ex)
            {
                ResultFailure = GlobalString(GLOBAL_FailedToSaveSettings);
                Utility.LogError(ex, "Failed to apply digest settings for list '" + FullListName + "'");
            }
            // Header, separator and trailer are written in order; if one call throws, the later
            // ones are skipped, and the error is reported without being logged.
            try
            {
                RemoteWrapper.SetMailListFile(Global.CurrentUser, FullListName, MailListFileType.Header, txtHeader.Text);
                RemoteWrapper.SetMailListFile(Global.CurrentUser, FullListName, MailListFileType.Separator, txtSeparator.Text);
                RemoteWrapper.SetMailListFile(Global.CurrentUser, FullListName, MailListFileType.Trailer, txtFooter.Text);
            }
            catch (Exception)
            {
                ResultFailure = GlobalString(GLOBAL_FailedToSaveSettings);
            }

            try
            {
                // The files are reloaded so the form shows what the service now holds; any failure
                // here is ignored.
                LoadFiles();
            }
            catch { }
            // LoadList runs outside any try block, so an exception here escapes the handler and no
            // redirect takes place.
            LoadList();
            if (ResultFailure.Trim().Length == 0)
                Response.Redirect(RenbeRix.HelperClasses.ZallaLioPaths.MailListPageName);

        }

        /// <summary>
        /// Refreshes only the next send date shown on the form, leaving the user's other unsaved
        /// edits untouched.
        /// </summary>
        private void LoadNextSendDate()
        {
            MailListDigestSettings digestSettings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, FullListName);
            txtNextSendDate.Text = digestSettings.nextSendDate.ToString().ToLower();
        }

        /// <summary>
        /// A send failure is logged and reported, and the next send date is still refreshed
        /// afterwards; that refresh is outside the try block, so an error there escapes the
        /// handler.
        /// </summary>
        private void SendNowImageButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                RemoteWrapper.SendDigestList(Global.CurrentUser, FullListName);
            }
            catch (Exception ex)
            {
                ResultFailure = PageString("ErrorFailedToSend");
                Utility.LogError(ex, "Failed to manually send list " + FullListName);
            }
            LoadNextSendDate();
        }
        #endregion
        #endregion

        #region UI Controls

        /// <summary>
        /// Runs after the event handlers on every request, so the next-send-date row stays hidden
        /// whatever lstTriggerTypes_SelectedIndexChanged did to txtNextSendDate.
        /// </summary>
        private void frmListDigestSettings_PreRender(object sender, System.EventArgs e)
        {
            rowNextSendDate.Visible = false;
        } 
        #endregion

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
            this.SendNowImageButton.Click += new System.EventHandler(this.SendNowImageButton_Click);
            this.lstTriggerTypes.SelectedIndexChanged += new System.EventHandler(this.lstTriggerTypes_SelectedIndexChanged);
            this.Load += new System.EventHandler(this.Page_Load);
            this.PreRender += new EventHandler(this.frmListDigestSettings_PreRender);
        }
        #endregion
    }
}
