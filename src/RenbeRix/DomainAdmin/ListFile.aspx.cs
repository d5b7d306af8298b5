/*
 * Lets a domain admin view and replace one text file of a mailing list through the remote
 * interface. On the first request, Page_Load reads the list name and file type from the query
 * string and keeps both in ViewState. Setting the file type also sets the page title and info
 * label, and the file text is then loaded into the editor. Saving writes the editor text back and
 * redirects to the mailing list page. If saving fails, the page shows an error, logs it and
 * reloads the stored file.
 */
using System;
using System.Drawing.Imaging;

using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using RenbeRix.UserControls;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.DomainAdmin
{
	/// <summary>
	/// Page for editing the files of a mailing list.
	/// </summary>
	public class frmListFile : CustomPage
	{
		public enum PageModes
		{
			Header,
			Footer
		};

		#region Class PageText Keys
		private const string PAGE_TITLE_EditHeader = "TITLE_EditHeader";
		private const string PAGE_HeaderFor = "HeaderFor";

		private const string PAGE_TITLE_EditFooter = "TITLE_EditFooter";
		private const string PAGE_FooterFor = "FooterFor";

		private const string PAGE_TITLE_EditDigestHeader = "TITLE_EditDigestHeader";
		private const string PAGE_TITLE_EditDigestFooter = "TITLE_EditDigestFooter";
		private const string PAGE_DigestHeaderFor = "DigestHeaderFor";
		private const string PAGE_DigestFooterFor = "DigestFooterFor";

		private const string PAGE_TITLE_EditDigestSep = "TITLE_EditDigestSep";
		private const string PAGE_DigestSepFor = "DigestSepFor";

		private const string PAGE_TITLE_EditHelpFile = "TITLE_EditHelpFile";
		private const string PAGE_HelpFileFor = "HelpFileFor";


		private const string PAGE_TITLE_EditSubscribeFile = "TITLE_EditSubscribeFile";
		private const string PAGE_SubscribeFileFor = "SubscribeFileFor";
		#endregion
		
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.Label lblInfo;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected RenbeRix.UserControls.SkinTextImageButton SaveTextImageButton;
		protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator1;
		protected RenbeRix.UserControls.SkinTextImageButton CancelTextImageButton;
		protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtMain;

		#region Web Form Designer generated code
		
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);

		}


		private void InitializeComponent()
		{
			this.SaveTextImageButton.Click += new EventHandler(SaveTextImageButton_Click);
			this.Load += new EventHandler(Page_Load);
			this.PreRender += new EventHandler(frmListFile_PreRender);
		}

		#endregion

		public frmListFile()
		{
			SkinPart = "Standard";
		}

		#region Event Handlers

		private void Page_Load(object sender, EventArgs e)
		{
			// Runs on every request, postbacks included, so the Cancel button always points back
			// to the mailing list page.
			SetLinks();
			if(!IsPostBack)
			{
				// ListName must be set before SetFileType, because the FileType setter builds the
				// title and info label from ListName. A missing listname parameter gives null, and
				// the ListName setter then throws when it calls Split.
				ListName = Request.QueryString["listname"];
				SetFileType();
				LoadFile();
			}
		}

		public void SetLinks()
		{
			CancelTextImageButton.NavigateURL = ZallaLioPaths.MailListPageName;
		}

        void frmListFile_PreRender(object sender, EventArgs e)
        {
        }

		private void LoadFile()
		{
			txtMain.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, FullListName, FileType);
		}

		private void SetFileType()
		{
			string strPageMode = Request.QueryString["filetype"];
            // The setter called here throws for any parsed value outside the seven handled types,
            // and that exception leaves Page_Load.
            FileType = Utility.ParseMailListFileType(strPageMode);
		}

		private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			try
			{
				RemoteWrapper.SetMailListFile(Global.CurrentUser, FullListName, FileType, txtMain.Text);
				Response.Redirect(ZallaLioPaths.MailListPageName);
			}
			catch(Exception ex)
			{
				// Sets the localized failure text for the page to show, then logs the full list
				// name and file type.
				ResultFailure = GlobalString(GLOBAL_FailedToSaveSettings);
				Utility.LogError(ex, string.Format("Failed to save list file for {0} ({1})", FullListName, FileType.ToString()));
			}
			try
			{
				// Replaces the editor text with the copy on the server, so the user's unsaved
				// edits are lost. Any error from this reload is ignored.
				LoadFile();
			}
			catch{}
		}
		#endregion
		
		#region Properties

        /// <summary>
        /// Gets the full list name that this control is currently working with
        /// </summary>
		protected string FullListName
		{
			get
			{
				// Holds only the part of the name before any '@'. The current user's domain is
				// added each time this property is read, so it is never stored.
				object o = ViewState["__FullListName"];
				if(o != null)
					return o as string + "@" + Global.CurrentUser.domain;
				return string.Empty;
			}
		}

        /// <summary>
        /// Gets or sets the list name that this control is currently working with
        /// </summary>
		protected string ListName
		{
			set
			{
				ViewState["__FullListName"] = value.Split('@')[0];
			}
			get
			{
				object o = ViewState["__FullListName"];
				if(o != null)
					return o as string;
				return string.Empty;
			}
		}

        /// <summary>
        /// Gets or sets the list file type that this form is currently editing
        /// </summary>
        protected ZallaLio.RemoteInterface.DataClasses.MailListFileType FileType
		{
			set
			{
				// Stored in ViewState so that the save handler on postback uses the same type that
				// was loaded.
				ViewState["__FileType"] = value;

				// Every handled case overwrites this title, and the default case throws. The list
				// name is HTML-encoded before it goes into the info label.
				Title = ListName;
				string listNameHtml = System.Web.HttpUtility.HtmlEncode(ListName);
				switch (value)
				{
				case MailListFileType.Header:
					Title = PageString(PAGE_TITLE_EditHeader);
					lblInfo.Text = string.Format(PageString(PAGE_HeaderFor), listNameHtml);
					break;
				case MailListFileType.Footer:
					Title = PageString(PAGE_TITLE_EditFooter);
					lblInfo.Text = string.Format(PageString(PAGE_FooterFor), listNameHtml);
					break;
				case MailListFileType.DigestHeader:
					Title = PageString(PAGE_TITLE_EditDigestHeader);
					lblInfo.Text = string.Format(PageString(PAGE_DigestHeaderFor), listNameHtml);
					break;
				case MailListFileType.DigestFooter:
					Title = PageString(PAGE_TITLE_EditDigestFooter);
					lblInfo.Text = string.Format(PageString(PAGE_DigestFooterFor), listNameHtml);
					break;
				case MailListFileType.DigestSeparator:
					Title = PageString(PAGE_TITLE_EditDigestSep);
					lblInfo.Text = string.Format(PageString(PAGE_DigestSepFor), listNameHtml);
					break;
				case MailListFileType.HelpFile:
					Title = PageString(PAGE_TITLE_EditHelpFile);
					lblInfo.Text = string.Format(PageString(PAGE_HelpFileFor), listNameHtml);
					break;
				case MailListFileType.SubscribeFile:
					Title = PageString(PAGE_TITLE_EditSubscribeFile);
					lblInfo.Text = string.Format(PageString(PAGE_SubscribeFileFor), listNameHtml);
					break;
				default:
					throw new Exception("Invalid mail list file type: " + value.ToString());
				}
			}
			get
			{
				object o = ViewState["__FileType"];
				if(o != null)
					return (MailListFileType)o;
				else
					return MailListFileType.Header;
			}
		}
		#endregion
	}
}
