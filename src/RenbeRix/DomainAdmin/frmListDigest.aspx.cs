/*
 * Shows and changes the digest settings of an existing mailing list and can send its digest
 * immediately. The list comes from the "listname" query value on the first request; when that
 * value is missing, the user is redirected to frmLists.aspx. The local part is kept in view state
 * through ListName, and FullListName adds the current user's domain for every RemoteWrapper call.
 * LoadList copies MailListDigestSettings into the controls and then runs the trigger-type handler
 * to show the inputs that fit the trigger. Saving fetches the current settings, overwrites the
 * fields edited here, writes them back, reloads, and redirects only on success.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.LicensingEx;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.DomainAdmin
{
	public class frmListDigest : CustomPage
	{
		/// <summary>
		/// Keys passed to PageString to get this page's localized texts.
		/// </summary>
		private const string PAGE_FailedToLoad = "FailedToLoad";
		private const string PAGE_StripAttachments = "StripAttachments";
		private const string PAGE_EnableHeader = "EnableHeader";
		private const string PAGE_EnableSep = "EnableSep";
		private const string PAGE_EnableFooter = "EnableFooter";
		private const string PAGE_SendNow = "SendNow";
		private const string PAGE_Trigger_Biweekly = "Trigger_Biweekly";
		private const string PAGE_Trigger_Daily = "Trigger_Daily";
		private const string PAGE_Trigger_Manual = "Trigger_Manual";
		private const string PAGE_Trigger_Monthly = "Trigger_Monthly";
		private const string PAGE_Trigger_Size = "Trigger_Size";
		private const string PAGE_Trigger_Days = "Trigger_Days";
		private const string PAGE_Trigger_Weekly = "Trigger_Weekly";
		private const string PAGE_ErrorFailedToSend = "ErrorFailedToSend";
		private const string PAGE_ErrorInvalidNextSendDate = "ErrorInvalidNextSendDate";
		protected System.Web.UI.HtmlControls.HtmlTableRow rowNextSendDate;
		protected System.Web.UI.HtmlControls.HtmlTableRow rowTriggerSize;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtListName;
		protected System.Web.UI.WebControls.Label lblListName;
		protected System.Web.UI.WebControls.DropDownList lstListAdmin;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtDescription;
		protected System.Web.UI.WebControls.DropDownList lstPostOption;
		protected System.Web.UI.WebControls.CheckBox chkReplyToList;
		protected System.Web.UI.WebControls.CheckBox chkDisableListCommand;
		protected System.Web.UI.WebControls.CheckBox chkDisableSubscriptions;
		protected System.Web.UI.WebControls.CheckBox chkEnableDigestMode;
		protected System.Web.UI.WebControls.CheckBox chkEnablePostersList;
		protected System.Web.UI.WebControls.CheckBox chkEnableSubjectPrefix;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtSubjectPrefix;
		protected System.Web.UI.WebControls.CheckBox chkEnablePassword;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtPassword;
		protected System.Web.UI.WebControls.CheckBox chkEnableHeader;
		protected System.Web.UI.WebControls.CheckBox chkEnableFooter;
		protected System.Web.UI.WebControls.CheckBox chkAllowUnsubscribeFromSubject;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtMaxMessageSize;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtNextSendDate;
		protected System.Web.UI.WebControls.DropDownList lstTriggerTypes;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtSubject;
		protected System.Web.UI.WebControls.CheckBox chkStripNonTextAtts;
		protected System.Web.UI.WebControls.CheckBox chkUseHeader;
		protected System.Web.UI.WebControls.CheckBox chkUseSeparator;
		protected System.Web.UI.WebControls.CheckBox chkUseTrailer;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtTriggerSize;
		protected System.Web.UI.WebControls.Label lblLastSendDate;
		protected System.Web.UI.WebControls.Label lblTriggerUnits;
		protected System.Web.UI.WebControls.Label lblDigestFolderSize;
		protected System.Web.UI.WebControls.Label titleLabel;
		protected System.Web.UI.WebControls.Label CancelLink;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
		protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected RenbeRix.UserControls.SkinTextImageButton SaveTextImageButton;
		protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator1;
		protected RenbeRix.UserControls.SkinTextImageButton CancelTextImageButton;
		protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
		protected RenbeRix.UserControls.SkinTextImageButton SendNowImageButton;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtMaxRecipientsPerMessage;
	
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
			this.lstTriggerTypes.SelectedIndexChanged += new System.EventHandler(this.lstTriggerTypes_SelectedIndexChanged);
			this.SendNowImageButton.Click += new System.EventHandler(this.SendNowImageButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.PreRender += new System.EventHandler(this.frmListDigest_PreRender);

		}
		#endregion

		public frmListDigest() : base()
		{
			this.SkinPart = "Standard";
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on every request, postbacks included, before the IsPostBack check.
			SetLinks();
			if (!IsPostBack)
			{
				string listName = Request.QueryString["listname"];
				if (listName == null || listName.Trim().Length == 0)
				{
					Response.Redirect("frmLists.aspx");
					return;
				}

				// Shows the query value as given, HTML-encoded, including any domain part;
				// ListName itself keeps only the part before '@'.
				lblListName.Text = HttpUtility.HtmlEncode(listName);
				// Must come before LoadList, which selects a trigger type by value.
				PopulateTriggerTypes();
				// Must be set before LoadList, because FullListName is built from it.
				ListName = listName;

				try
				{
					LoadList();
				}
				catch (Exception ex)
				{
					ResultFailure = string.Format(PageString(PAGE_FailedToLoad), ListName);
					Utility.LogError(ex, ResultFailure);
				}
			}
		}

		/// <summary>
		/// Sets all links on the page
		/// </summary>
		public void SetLinks()
		{
			CancelTextImageButton.NavigateURL = ZallaLioPaths.MailListPageName;
			chkStripNonTextAtts.Text = PageString(PAGE_StripAttachments);
			chkUseHeader.Text = PageString(PAGE_EnableHeader);
			chkUseSeparator.Text = PageString(PAGE_EnableSep);
			chkUseTrailer.Text = PageString(PAGE_EnableFooter);
		}
	
		/// <summary>
		/// Refreshes only the next-send date after a manual send. The date is formatted with the
		/// current culture and lowercased, so for example "PM" shows as "pm".
		/// </summary>
		private void LoadNextSendDate()
		{
			MailListDigestSettings settings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, FullListName);
			txtNextSendDate.Text = settings.nextSendDate.ToString().ToLower();
		}

		private void LoadList()
		{
			MailListDigestSettings settings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, FullListName);
			// Treats digestSize as bytes and shows it in KB with group separators and no decimals;
			// for example 2,097,152 becomes "2,048" followed by the KB text.
			lblDigestFolderSize.Text = string.Format("{0:n0} {1}", settings.digestSize / 1024, GlobalString(GLOBAL_KB));
			// DateTime.MinValue means the digest has not been sent, shown as the global "N/A"
			// text.
			if (settings.lastSendDate == DateTime.MinValue)
				lblLastSendDate.Text = GlobalString(GLOBAL_NA);
			else
				lblLastSendDate.Text = settings.lastSendDate.ToString().ToLower();
			txtNextSendDate.Text = settings.nextSendDate.ToString().ToLower();
			txtTriggerSize.Text = settings.sendTriggerSize.ToString();
			// A trigger type that is not among the listed items throws here, and Page_Load's catch
			// reports the load failure.
			lstTriggerTypes.SelectedValue = ((int)settings.sendTriggerType).ToString();
			chkStripNonTextAtts.Checked = settings.stripNonTextAttachments;
			txtSubject.Text = settings.subject;
			chkUseHeader.Checked = settings.useHeader;
			chkUseTrailer.Checked = settings.useTrailer;
			chkUseSeparator.Checked = settings.useSeparator;
			// Setting SelectedValue from code does not raise SelectedIndexChanged, so the handler
			// is called directly to set which inputs are visible.
			lstTriggerTypes_SelectedIndexChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The items appear in this display order, not enum order; index 0 (Monthly) is selected
		/// until LoadList sets the stored type.
		/// </summary>
		private void PopulateTriggerTypes()
		{
			lstTriggerTypes.Items.Clear();
			lstTriggerTypes.Items.Add(new ListItem(PageString(PAGE_Trigger_Monthly), ((int)MailListDigestSendTriggerType.Monthly).ToString()));
			lstTriggerTypes.Items.Add(new ListItem(PageString(PAGE_Trigger_Biweekly), ((int)MailListDigestSendTriggerType.Biweekly).ToString()));
			lstTriggerTypes.Items.Add(new ListItem(PageString(PAGE_Trigger_Weekly), ((int)MailListDigestSendTriggerType.Weekly).ToString()));
			lstTriggerTypes.Items.Add(new ListItem(PageString(PAGE_Trigger_Days), ((int)MailListDigestSendTriggerType.UserDefined).ToString()));
			lstTriggerTypes.Items.Add(new ListItem(PageString(PAGE_Trigger_Daily), ((int)MailListDigestSendTriggerType.Daily).ToString()));
			lstTriggerTypes.Items.Add(new ListItem(PageString(PAGE_Trigger_Manual), ((int)MailListDigestSendTriggerType.Manual).ToString()));
			lstTriggerTypes.Items.Add(new ListItem(PageString(PAGE_Trigger_Size), ((int)MailListDigestSendTriggerType.SizeExceeds).ToString()));
			lstTriggerTypes.SelectedIndex = 0;
		}

		/// <summary>
		/// With no ListName in view state this gives "@" plus the domain.
		/// </summary>
		protected string FullListName
		{
			get 
			{ 
				return ListName + "@" + Global.CurrentUser.domain; 
			}
		}

		protected string ListName
		{
			get 
			{ 
				object o = ViewState["__ListName"];
				if (o != null)
					return (string)o;
				return string.Empty;
			}
			set
			{
				ViewState["__ListName"] = value.Split('@')[0];
			}
		}
		
		/// <summary>
		/// Sets the visible inputs for four cases. User-defined shows the size box labelled in days
		/// plus the date box; size-exceeds shows the size box in KB without the date box; manual
		/// shows neither; every other scheduled type shows only the date box.
		/// </summary>
		private void lstTriggerTypes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With no item selected, both inputs and the size row are hidden.
			if (lstTriggerTypes.SelectedItem == null)
			{
				txtTriggerSize.Visible = false;
				txtNextSendDate.Visible = false;
				rowTriggerSize.Visible = false;
			}
			else if (lstTriggerTypes.SelectedItem.Value == ((int)MailListDigestSendTriggerType.UserDefined).ToString())
			{
				// Days
				txtNextSendDate.Visible = true;
				txtTriggerSize.Visible = true;
				lblTriggerUnits.Text = GlobalString(GLOBAL_Days);
				rowTriggerSize.Visible = true;
			}
			else if (lstTriggerTypes.SelectedItem.Value == ((int)MailListDigestSendTriggerType.SizeExceeds).ToString())
			{
				// KB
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

		private void frmListDigest_PreRender(object sender, System.EventArgs e)
		{
			// Runs after the event handlers on every request, so this row stays hidden whatever
			// the handlers set earlier.
			rowNextSendDate.Visible = false;
		}

		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The parsed date is discarded; an unparsable date blocks saving only while its
				// box is visible, and otherwise saving goes on.
				DateTime.Parse(txtNextSendDate.Text);
			}
			catch
			{
				if (txtNextSendDate.Visible)
				{
					ResultFailure = PageString(PAGE_ErrorInvalidNextSendDate);
					return;
				}
			}
			
			try
			{
				// The current server settings are the starting point, so fields not edited here
				// keep their stored values.
				MailListDigestSettings settings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, FullListName);
				
				// Parsed even when the size box is hidden; text that is not a number throws, and
				// the catch below shows the generic save-failure message.
				settings.sendTriggerSize = int.Parse(txtTriggerSize.Text);
				settings.sendTriggerType = (MailListDigestSendTriggerType)(int.Parse(lstTriggerTypes.SelectedValue));
				settings.stripNonTextAttachments = chkStripNonTextAtts.Checked;
				settings.subject = txtSubject.Text;
				settings.useHeader = chkUseHeader.Checked;
				settings.useTrailer = chkUseTrailer.Checked;
				settings.useSeparator = chkUseSeparator.Checked;
			
				RemoteWrapper.SetMailListDigestSettings(Global.CurrentUser, FullListName, settings);
			}
			catch (Exception ex)
			{
				ResultFailure = GlobalString(GLOBAL_FailedToSaveSettings);
				Utility.LogError(ex, "Failed to apply digest settings for list '" + FullListName + "'");
			}
			// Reloads from the server on success and on failure, replacing anything the user
			// entered; the redirect happens only when no failure message was set.
			LoadList();
			if (ResultFailure.Trim().Length == 0)
				Response.Redirect(ZallaLioPaths.MailListPageName);
		}

		private void SendNowImageButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// A failed send is logged and reported; in either case the page stays put and only
				// the next-send date is refreshed.
				RemoteWrapper.SendDigestList(Global.CurrentUser, FullListName);
			}
			catch (Exception ex)
			{
				ResultFailure = PageString(PAGE_ErrorFailedToSend);
				Utility.LogError(ex, "Failed to manually send list " + FullListName);
			}

			LoadNextSendDate();
		}
	}
}
