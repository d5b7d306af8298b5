/*
 * Lets the current user map a share offered by another user (or a domain resource) into their own
 * list under a chosen display name. On every request, Page_Load reads owner, id and the sharing
 * type from the query string, fetches the matching share into m_conn, and fills the read-only
 * labels. On postback, the Save handler reuses that m_conn, stores the trimmed friendly name and a
 * calendar color, asks the remote side to connect, and then returns to frmMyShares.aspx. Because
 * ASP.NET runs Page_Load before control click events, m_conn is already filled when the handler
 * runs.
 */
using System;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.RemoteInterface;
using EvbeDex.Common.Text;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using RenbeRix.Main;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web.WebControls;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;
using FolderInfo = EvbeDex.ZallaLio.MailStore.FolderInfo;

namespace RenbeRix.Main.Sharing
{
	/// <summary>
	/// Content management for adding a mapped folders to the current user
	/// </summary>
	/// <remarks>
	/// <para>Defining the code behind class as a CustomPage provides a consistently branded look and feel</para>
	/// </remarks>
	public partial class frmMappedFolder : CustomPage
	{
		#region Fields
		/// <summary>
		/// Share description loaded in Page_Load on every request; btnConnect_Click edits it and
		/// sends it back to the remote side.
		/// </summary>
		private ShareConnectorData m_conn;
		/// <summary>
		/// Set only for folder shares, where it holds the FolderInfo used for the original name.
		/// </summary>
		private object m_item;
		
		#endregion

		#region Controls
		
		protected MenuBar menuMappedShare;
		
		protected MenuItem btnSave;
		
		protected MenuItem btnCancel;
		
		protected TextSetting lblFolderType;
		
		protected TextSetting lblFolderUsername;
		
		protected TextSetting lblFolderOriginalName;
		
		protected TextSetting lblFolderAccess;
		
		protected TextSetting txtFolderFriendlyName;
		#endregion

		#region Procedures
		/// <summary>
		/// Page initialization
		/// </summary>
		/// <remarks>
		/// You are able to attach event handlers to any control on the aspx file (View all controls for this user interface page in the ASPX file above)
		/// </remarks>
		protected override void OnInit(EventArgs e)
		{
			// Save is wired to btnConnect_Click here, while Cancel only navigates through the
			// NavigateUrl set in Page_Load.
			btnSave.Click += btnConnect_Click;

			this.Load += Page_Load;
			// This call is required by the ASP.NET Web Form Designer.
			base.OnInit(e);
		}

		/// <summary>
		/// Page loads data
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			// The footer is hidden only when popup equals exactly "true".
			ShowGridFooter = Request["popup"] != "true";

			Title = GlobalStrings.MappedResources;

			string popupRedirect = "";
			// Any popup value, even "false", makes Cancel return as "frmMyShares.aspx?popup=true".
			if (Request.QueryString["popup"] != null)
				popupRedirect = "?popup=true";
			btnCancel.NavigateUrl = string.Format("frmMyShares.aspx{0}", popupRedirect);

			//get associated data
			SharingItem type;

			string owner = Request.QueryString["owner"];
			string id = Request.QueryString["id"];
			// A missing owner or id, or a type that can't be read from the query, sends the user
			// back to the share list.
			if (!HelperClasses.Misc.WebHelper.Current.GetSharingItemFromQuery(out type) || owner == null || id == null)
				Response.Redirect("frmMyShares.aspx", true);

			//grab the share

			try
			{
				// A null result means no share matches owner, type and id for this user.
				m_conn = RemoteWrapper.GetAvailableShare(Global.CurrentUser, owner, type, id);

				if (m_conn == null)
					Response.Redirect("frmMyShares.aspx", true);
			}
			catch (Exception ex)
			{
				// Leaves the labels empty and stops here, so nothing below runs without a share.
				ResultFailure = Strings.Main.Sharing.frmMappedFolder.Error_NoFolderInfo + "<br/>" + ex.Message;
				return;
			}

			
			//grab user information
			UserData ud = m_conn.IsDomainResource ?
				new UserData(SecurityFlagsData.BasicUser, GlobalStrings.DomainResource, GlobalStrings.DomainResource, Global.CurrentUser.AdUsername, Global.CurrentUser.Domain, "", 0) : 
				RemoteWrapper.GetUser(Global.CurrentUser, (m_conn.OwnerUsername + "@" + Global.CurrentUser.Domain));
			
			//resolve who we are trying to connect to
			string dispOwner;

			if (ud.FullName != null && ud.FullName.Length > 0)
				dispOwner = ud.UserName;
			else
				dispOwner = ud.UserName;

			//encapsulate sharing data displaying info
			lblFolderType.Text = GlobalString("@" + m_conn.ShareType.ToString());
			// Shows the owner as the user name.
			lblFolderUsername.Text = dispOwner;

			switch (m_conn.ShareType)
			{
				case SharingItem.AddressBook:
					lblFolderOriginalName.Text = GlobalStrings.MyContacts;
					break;
				case SharingItem.Calendar:
					lblFolderOriginalName.Text = GlobalStrings.MyCalendar;
					break;
				case SharingItem.Folder:
					// get info about the folder
					m_item = RemoteWrapper.GetFolderInfo(Global.CurrentUser, ud.EmailAddress, m_conn.ItemID);
					// The cast holds because m_item was just set to the folder info in this
					// branch.
					lblFolderOriginalName.Text = FolderNameTranslater.UnTranslate(((FolderInfo)m_item).Name);
					break;
				case SharingItem.Tasks:
					lblFolderOriginalName.Text = GlobalStrings.MyTasks;
					break;
				case SharingItem.Notes:
					lblFolderOriginalName.Text = GlobalStrings.MyNotes;
					// Notes override the type label set above with a fixed string.
					lblFolderType.Text = GlobalStrings.Notes;
					break;
				default:
					break;
			}

			lblFolderAccess.Text = GlobalString("@Sharing_" + m_conn.Access.ToString());

			// Defaults are filled only on first load, so a name typed before a postback is kept.
			if (!IsPostBack)
			{
				// With no stored name, the default is built from MappedFolderDescription using the
				// original name and owner, falling back to the localized type name when the
				// original name is empty.
				if (m_conn.FriendlyName == null && lblFolderOriginalName.Text.Length > 0)
					txtFolderFriendlyName.Text = String.Format(GlobalStrings.MappedFolderDescription, FolderNameTranslater.UnTranslate(lblFolderOriginalName.Text), m_conn.OwnerUsername);
				else if (m_conn.FriendlyName == null)
					txtFolderFriendlyName.Text = String.Format(GlobalStrings.MappedFolderDescription, GlobalString("@" + m_conn.ShareType.ToString()), m_conn.OwnerUsername);
				else
					txtFolderFriendlyName.Text = m_conn.FriendlyName;
			}
		}
		#endregion

		#region Events
		private void btnConnect_Click(object sender, System.EventArgs e)
		{
			// A name of only spaces counts as empty and blocks the save.
			if (txtFolderFriendlyName.Text.Trim().Length == 0)
			{
				ResultFailure = Strings.Main.Sharing.frmMappedFolder.NoName;
				return;
			}

			m_conn.FriendlyName = txtFolderFriendlyName.Text.Trim();
			// A color is assigned only when the share has none, so a color already set is kept.
			if (m_conn.CalendarColor == null)
				m_conn.CalendarColor = ColorFunctions.NextColor;

			bool connected = false;

			//connect
			try { connected = RemoteWrapper.ConnectToShare(Global.CurrentUser, m_conn); }
			catch (Exception ex) { ResultFailure = Strings.Main.Sharing.frmMappedFolder.Error_NotConnected + "<br/>" + ex.Message; }

			//show message
			if (!connected)
			{
				ResultFailure = Strings.Main.Sharing.frmMappedFolder.Error_NotConnected;
				return;
			}

			string redirectURL = "";
			if (Request.QueryString["popup"] != null)
			    redirectURL = "&popup=true";
			// With popup present this goes to
			// "frmMyShares.aspx?reload=true&popup=true&editing=true", and without it to
			// "frmMyShares.aspx?reload=true&editing=true".
			Response.Redirect(string.Format("frmMyShares.aspx?reload=true{0}&editing=true", redirectURL), true);
		}
		#endregion
	}
}
