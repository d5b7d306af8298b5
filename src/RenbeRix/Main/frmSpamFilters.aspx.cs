/*
 * Shows and edits the signed-in user's address whitelist as one address per line in a text box. On
 * first load, LoadWhitelist fetches the user's mail settings and writes the trimmed, non-blank
 * entries in sorted order. On save, the handler fetches the settings again, replaces only the
 * whitelist with the box's non-blank lines, sorted, and writes the whole settings object back.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;


namespace RenbeRix.Main
{
	/// <summary>
	/// Form that shows the user's spam filters
	/// </summary>
	public class frmSpamFilters : CustomPage
	{

		#region Designer Controls
		protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;
		protected System.Web.UI.WebControls.Label CancelLabel;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.RadioButton RadioButton1;
		protected System.Web.UI.WebControls.RadioButton Radiobutton2;
		protected System.Web.UI.WebControls.RadioButton Radiobutton3;
		protected System.Web.UI.WebControls.RadioButton Radiobutton4;
		protected System.Web.UI.WebControls.RadioButton Radiobutton5;
		protected System.Web.UI.WebControls.DropDownList DropDownList1;
		protected System.Web.UI.WebControls.RadioButton Radiobutton6;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.RadioButton Radiobutton7;
		protected System.Web.UI.WebControls.TextBox Textbox2;
		protected System.Web.UI.WebControls.RadioButton Radiobutton8;
		protected System.Web.UI.WebControls.TextBox Textbox3;
		protected System.Web.UI.HtmlControls.HtmlTable Table2;
		protected System.Web.UI.HtmlControls.HtmlTable EditTable;
		protected EvbeDex.Web.Controls.GlobalizedLabel SelectedSpamRatingLabel;
		protected System.Web.UI.WebControls.DropDownList FolderList;
		protected System.Web.UI.WebControls.RadioButton Radiobutton12;
		protected System.Web.UI.WebControls.RadioButton Radiobutton9;
		protected System.Web.UI.WebControls.RadioButton Radiobutton10;
		protected System.Web.UI.WebControls.RadioButton Radiobutton11;
		protected System.Web.UI.WebControls.DropDownList DropDownList2;
		protected System.Web.UI.WebControls.TextBox txtWhiteListAddresses;
		protected System.Web.UI.WebControls.TextBox txtWhiteListDomains;
		protected System.Web.UI.WebControls.TextBox txtWhiteListIPs;
		protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected RenbeRix.UserControls.SkinTextImageButton SaveTextImageButton;
		#endregion
	
		#region Controls
		protected System.Web.UI.HtmlControls.HtmlTable FolderViewTable;
		#endregion
	
		public enum SpamLevels
		{
			Very_High = 90,
			High = 70,
			Medium = 50,
			Low = 30,
			Very_Low = 10
		}

		#region Constructor
		/// <summary>
		/// Default constructor for the frmSpamFilters page
		/// </summary>
		public frmSpamFilters()
		{
			SkinPart="Standard";		// sets the directory of the skin
		}
		#endregion

		#region Events
		private void Page_Load(object sender, System.EventArgs e)
		{
			SetLinks();

			// Loading only on the first request keeps the text the user typed when the page posts
			// back to save.
			if (!IsPostBack)
			{
				LoadWhitelist();
			}
		}
		
		/// <summary>
		/// helper function to set the text of the page's links.
		/// </summary>
		public void SetLinks()
		{
			
		}

		public void LoadWhitelist()
		{
			StringBuilder WL = new StringBuilder(); 
			UserMailSettingsData umsdata = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			// The fetched array is sorted in place before trimming, then blank entries are skipped
			// and CRLF goes only between kept entries. Example: ["b@x", " ", "a@x "] sorts to ["
			// ", "a@x ", "b@x"] and displays as "a@x\r\nb@x".
			Array.Sort(umsdata.whitelistAddresses);
			foreach (string a in umsdata.whitelistAddresses)
			{
				if (a.Trim().Length > 0)
				{
					if (WL.Length > 0)
						WL.Append("\r\n");
					WL.Append(a.Trim());
				}
			}
			txtWhiteListAddresses.Text = WL.ToString();
		}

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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			ArrayList lines = new ArrayList();
			// Settings are fetched fresh at save time so every field other than the whitelist is
			// written back as the server holds it now.
			UserMailSettingsData umsdata = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			string s = txtWhiteListAddresses.Text;
			// Splitting on '\n' alone leaves a trailing '\r' on lines typed with CRLF; Trim
			// removes it together with spaces, and empty lines are dropped. Example: "b@x\r\n\r\n
			// a@x" becomes ["a@x", "b@x"] after the sort.
			foreach (string line in s.Split('\n'))
			{
				string ln = line.Trim();
				if (ln.Length > 0)
					lines.Add(ln);
			}
			// The list is replaced as a whole, so an empty box saves an empty array; no result
			// message is set and the page stays where it is.
			umsdata.whitelistAddresses = (string[])lines.ToArray(typeof(string));
			Array.Sort(umsdata.whitelistAddresses);
			RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, umsdata);
		}		
	}
}
