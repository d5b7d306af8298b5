/*
 * Edits one of a mail list's text files, choosing the file type from the filetype query value. On
 * first load the bare list name and the parsed file type are stored in view state. Setting
 * FileType also sets the title, tip text and info label for that type, so ListName has to be
 * stored first. The file text is fetched into a single text box and saved back through
 * RemoteWrapper, after which the page returns to the mail list page.
 */
namespace RenbeRix.DomainAdmin.ListAdmin {
	using System;
using RenbeRix.HelperClasses;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	
	using EvbeDex;
	using EvbeDex.ZallaLio;
	using EvbeDex.ZallaLio.Remoting;
	using global::ZallaLio.RemoteInterface.DataClasses;

	public class frmEditFile : CustomPage {
		public enum PageModes {
			Header,
			Footer
		}

		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected System.Web.UI.WebControls.LinkButton btnSave;

		protected System.Web.UI.WebControls.Label lblInfo;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected EvbeDex.WebControls.ValidatedTextBox txtMain;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

#region Page Events
		/// <summary>
		/// Order matters here. ListName must be stored before SetFileType, because the FileType
		/// setter puts the list name into lblInfo, and LoadFile needs both values.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e) {
			// Do dynamic menu
			RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);

			if(!IsPostBack) {
				TipText = "TIPTEXT WILL GO HERE";
				ListName = Request.QueryString["listname"];
				SetFileType();
				LoadFile();
			}
		}
#endregion

	#region Methods
		/// <summary>
		/// Replaces the text box contents with the server's copy of the selected file for this
		/// list.
		/// </summary>
		private void LoadFile() {
			txtMain.Text = RemoteWrapper.GetMailListFile(Global.CurrentUser, FullListName, FileType);
		}
		private void SetFileType() {
			string type = Request.QueryString["filetype"];
			FileType = Utility.ParseMailListFileType(type);
		}
	#endregion
		
	#region Page Control Events
		/// <summary>
		/// The redirect runs only if SetMailListFile returns without throwing. On failure, the page
		/// stays, shows the error and reloads the stored text, which discards the unsaved edit. A
		/// failure of that reload is ignored, so the save error remains the message shown.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e) {
			try {
				RemoteWrapper.SetMailListFile(Global.CurrentUser, FullListName, FileType, txtMain.Text);
				Response.Redirect(Utility.WebSiteConstants.MailListPageName);				
			}
			catch(Exception ex) {
				ErrorText = "Failed to save.";
				Utility.LogError(ex, string.Format("Failed to save list file for {0} ({1})", FullListName, FileType.ToString()));
			}
			try { LoadFile();	}
			catch {}
		}

		private void btnCancel_Click(object sender, System.EventArgs e) {
			Response.Redirect(Utility.WebSiteConstants.MailListPageName);
		}
	#endregion
		#region ViewState Properties
		/// <summary>
		/// Reads the same view-state entry as ListName and appends the user's domain. When no name
		/// is stored it returns an empty string, with no '@'.
		/// </summary>
		protected string FullListName {
			get {
				object o = ViewState["__FullListName"];
				if(o != null)
					return (string)o + "@" + Global.CurrentUser.domain;
				return string.Empty;
			}
		}

		/// <summary>
		/// The setter stores only the text before the first '@', so FullListName can safely append
		/// the current domain.
		/// </summary>
		protected string ListName {
			get {
				object o = ViewState["__FullListName"];
				if(o != null)
					return (string)o;
				return string.Empty;
			}
			set {
				ViewState["__FullListName"] = value.Split('@')[0];
			}
		}

		/// <summary>
		/// A missing view-state entry reads as Header. The setter stores the value first and then
		/// fills the title, tip text and info label, HTML-encoding the list name for the label. A
		/// type other than the seven handled cases throws, after the value has already been written
		/// to view state.
		/// </summary>
		protected MailListFileType FileType {
			get {
				object o = ViewState["__FileType"];
				if(o != null)
					return (MailListFileType)o;
				return MailListFileType.Header;
			}
			set {
				ViewState["__FileType"] = value;
				Title = ListName;
				string listNameHtml = HttpUtility.HtmlEncode(ListName);
				switch(value) {
					case MailListFileType.Header:
						Title = "Edit Header";
						TipText = "This text is added to the top of every message before it is sent to subscribers.  This does not get added to digest subscribers as they have their own header text.";
						lblInfo.Text = string.Format("Header for {0}", listNameHtml);
						break;
					case MailListFileType.Footer:
						Title = "Edit Footer";
						TipText = "This text is appended to the bottom of every message before it is sent to subscribers.  This does not get added to digest subscribers as they have their own footer text.";
						lblInfo.Text = string.Format("Footer for {0}", listNameHtml);
						break;
					case MailListFileType.HeaderDigest:
						Title = "Edit Digest Header";
						TipText = "This text is added to the top of every message before it is sent to digest subscribers.  This does not get added to regular subscribers as they have their own header text.";
						lblInfo.Text = string.Format("Digest header for {0}", listNameHtml);
						break;
					case MailListFileType.FooterDigest:
						Title = "Edit Digest Footer";
						TipText = "This text is appended to the bottom of every message before it is sent to digest subscribers.  This does not get added to regular subscribers as they have their own footer text.";
						lblInfo.Text = string.Format("Digest footer for {0}", listNameHtml);
						break;
					case MailListFileType.Separator:
						Title = "Edit Digest Separator";
						TipText = "This text is placed between each message that a digest subscriber receives.";
						lblInfo.Text = string.Format("Digest separator for {0}", listNameHtml);
						break;
					case MailListFileType.Help:
						Title = "Edit Help File";
						TipText = "When people fail to subscribe properly or they do not post messages properly a response will be sent to view the help.  This text will be sent when they request help for this list.";
						lblInfo.Text = string.Format("Help file for {0}", listNameHtml);
						break;
					case MailListFileType.Subscribe:
						Title = "Edit Subscribe File";
						TipText = "When a user successfully subscribes to your list, this text will be sent.  Often this is used to welcome them to the list and what rules they should follow.";
						lblInfo.Text = string.Format("Subscribe file for {0}", listNameHtml);
						break;
					default:
						throw new Exception("Invalid mail list file type: " + value.ToString());
				}
			}
		}
		#endregion
	}
}
