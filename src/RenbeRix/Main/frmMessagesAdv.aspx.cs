/*
 * Lists the messages of one mail folder, either the user's own or one shared by another user, in a
 * ComponentArt grid, and handles paging, sorting, searching and message actions through grid
 * events and callbacks. State that must survive between requests and callbacks lives in Session:
 * folder name, page, sort field and direction, saved search, shared flag and share access.
 * Page_Load resolves the folder and its access, configures the grid and calls SetLinks for
 * headings and templates. On a full request it clears cached pages, binds the grid and builds the
 * actions menu; grid callbacks rebind only while Session["NeedBuildGrid"] is true.
 * MenuCallback_Callback decodes selected messages, groups them by folder and owner, and checks
 * share access per folder before changing anything.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Util;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;
using System.Globalization;
using ComponentArt.Web.UI;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
	/// <summary>
	/// Message list page; its grid columns and client templates are addressed by index, so their
	/// order in the markup must match the indexes used in SetLinks.
	/// </summary>
	public class frmMessagesAdv : CustomPage
	{
		public frmMessagesAdv() : base()
		{
			this.SkinPart = "Standard";
		}

		/// <summary>
		/// Controls bound from the page markup; Grid1 column indexes 3 to 9 and client template
		/// indexes 2 to 11 are set by position in SetLinks.
		/// </summary>
		protected ComponentArt.Web.UI.Grid Grid1;
		protected System.Web.UI.WebControls.Literal FriendlyTitleLiteral;
		protected System.Web.UI.WebControls.Literal UsageGraphLiteral;
		protected System.Web.UI.HtmlControls.HtmlTable ListMessagesTable;
		protected ComponentArt.Web.UI.Menu ActionsMenu;
		protected ComponentArt.Web.UI.Menu MoveMenu;
		protected System.Web.UI.HtmlControls.HtmlTableRow ButtonBarMessagesRow;
		protected System.Web.UI.HtmlControls.HtmlTableCell trActionMenu;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdMoveMenu;
		protected ComponentArt.Web.UI.CallBack MenuCallback;


		/// <summary>
		/// Image tags built in SetLinks and copied into each row by LoadMessageInfoRow, so SetLinks
		/// must run before any rows are built.
		/// </summary>
		string attString;
		string newString;
		protected System.Web.UI.WebControls.Literal MessageLiteral;
		protected EvbeDex.Web.Controls.GlobalizedLabel lblSearch;
		protected System.Web.UI.WebControls.TextBox txtSearchString;
		protected RenbeRix.UserControls.SkinTextImageButton btnGo;
		protected System.Web.UI.HtmlControls.HtmlTableRow trSearchBar;
		protected RenbeRix.UserControls.SkinTextImageButton btnShowHideSearchBar;
		protected RenbeRix.UserControls.IconBarSeparator sepButtons;
		protected ComponentArt.Web.UI.CallBack SearchCallback;
		protected System.Web.UI.WebControls.CheckBox chkNewOnly;
		protected ComponentArt.Web.UI.CallBack cb;

		protected System.Web.UI.WebControls.Literal Literal1;
		protected System.Web.UI.WebControls.Literal Literal2;
		protected System.Web.UI.WebControls.Literal Literal3;
		protected System.Web.UI.WebControls.Literal PopUpLiteral;
		protected System.Web.UI.WebControls.DropDownList ddFolder;
		protected System.Web.UI.WebControls.DropDownList ddCrit;
		protected ComponentArt.Web.UI.CallBack TitleCallback;
		protected System.Web.UI.WebControls.Literal FixGrid;
		protected ComponentArt.Web.UI.CallBack ButtonBarCallback;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.Button Button1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;

		protected System.Web.UI.WebControls.Literal DeleteConfirm;
		protected System.Web.UI.WebControls.Literal ShareLiteral;
		protected System.Web.UI.HtmlControls.HtmlTableRow trShareInfo;



		/// <summary>
		/// Derived on every read from SortString, so the first read in a session can load the
		/// user's mail settings.
		/// </summary>
		protected ZallaLio.RemoteInterface.DataClasses.MessageSortType SortType
		{
			get
			{
				return RenbeRix.Main.Utility.GetMessageSortType(SortString);
			}
		}

		/// <summary>
		/// Search criteria kept in Session between callbacks; an empty folder means every folder of
		/// the current user except drafts, and the constructor defaults to a subject search in
		/// Inbox.
		/// </summary>
		public class ServerSearch
		{
			public MailboxSearchType type;
			public string search;
			public string folder;
			public bool newonly;
			public ServerSearch()
			{
				newonly = false;
				type = MailboxSearchType.Subject;
				search = "";
				folder = "Inbox";
			}
		}

		/// <summary>
		/// A null value means no search is active; Page_Load then turns on manual paging so the
		/// server returns one page at a time.
		/// </summary>
		private ServerSearch ServerSideSearch
		{
			get
			{
				if(Session["__SEARCH"] == null)
				{
					return null;
				}

				return (ServerSearch)Session["__SEARCH"];
			}
			set
			{
				Session["__SEARCH"] = value;
			}
		}

		/// <summary>
		/// Defaults to descending (false) the first time it is read in a session.
		/// </summary>
		private bool SortAscending
		{
			get
			{
				if(Session["___SortAscending"]==null)
				{
					Session["___SortAscending"] = false;
				}

				return (bool)Session["___SortAscending"];
			}
			set
			{
				Session["___SortAscending"]=value;
			}
		}
		private void ToggleAscending()
		{
			if(SortAscending)
			{
				SortAscending = false;
			}
			else
			{
				SortAscending = true;
			}
		}
		/// <summary>
		/// On first read, takes sortBy and sortDescending from the user's mail settings and stores
		/// the field name in Session.
		/// </summary>
		protected string SortString
		{
			get
			{
				string s = (string)Session["___SortString"];
				if(s == null || s == "")
				{
					ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData data = UserCache.GetUsersMailSettings(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress);
					s = data.sortBy;
					Session["___SortString"] = s;
					SortAscending = !(data.sortDescending );
				}
				return s;
			}
			set
			{
				// Assigning the stored field again flips the direction, while a new field starts
				// ascending; for example, with "Subject" stored, setting "Subject" gives
				// descending and setting "Size" gives ascending.
				if((string)Session["___SortString"] == value)
				{
					ToggleAscending();

				}
				else
				{
					SortAscending = true;
				}
				Session["___SortString"]=value;
			}
		}

		/// <summary>
		/// On first read, the name comes from the "folder" query value or "Inbox"; later reads
		/// return the stored name.
		/// </summary>
		private string FolderName
		{
			get
			{
				if(Session["__FOLDER"]==null)
				{
					if(Request.QueryString["folder"]!=null)
					{
						Session["__FOLDER"]=Request.QueryString["folder"];
					}
					else
					{
						Session["__FOLDER"]="Inbox";
					}
				}
				// Matches the stored name case-insensitively against the current user's folder
				// list to return the server's spelling, for example "INBOX" becomes "Inbox" when
				// listed; if nothing matches the stored name comes back unchanged.
				string foldername = (string)Session["__FOLDER"];
				string[] folders = UserCache.ListFolderNames(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress);
				string searchLower = foldername.ToLower(CultureInfo.InvariantCulture);
				for(int i = 0; i < folders.Length; i++)
				{
					string listedLower = folders[i].ToLower(CultureInfo.InvariantCulture);
					if(listedLower == searchLower)
					{
						return folders[i];
					}
				}
				return foldername;
			}
			set
			{
				Session["__FOLDER"]=value;
			}
		}

		/// <summary>
		/// Owner of the mailbox being viewed, as reported by the sharing helper; the setter does
		/// not store anything.
		/// </summary>
		private string ownerUserName
		{
			get
			{
				return RenbeRix.HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername;
			}
			set
			{
			}
		}

		/// <summary>
		/// Always builds the address in the current user's domain, so every owner this page works
		/// with is assumed to share that domain.
		/// </summary>
		private string ownerEmailAddress
		{
			get
			{
				return ownerUserName + "@" + RenbeRix.Global.CurrentUser.domain;
			}
			set
			{
			}
		}

		/// <summary>
		/// Computed once per session from the owner and FolderName, then overwritten by Page_Load
		/// and by several callbacks as the folder changes.
		/// </summary>
		private ShareAccess Access
		{
			get
			{
				if(Session["__ShareAccess"] == null)
				{
					Session["__ShareAccess"] = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(RenbeRix.Global.CurrentUser, ownerUserName, SharingItem.Folder, FolderName);
				}
				return (ShareAccess)Session["__ShareAccess"];
			}
			set
			{
				Session["__ShareAccess"] = value;
			}
		}
		/// <summary>
		/// Read from the "mapped" query value; any value bool.Parse rejects, or no value, becomes
		/// false.
		/// </summary>
		private bool IsShared
		{
			get
			{
				if(Session["__IsShared"] == null)
				{
					if(Request.QueryString["mapped"]!=null)
					{
						try
						{
							Session["__IsShared"] = bool.Parse(Request.QueryString["mapped"]);
						}
						catch
						{
							Session["__IsShared"] = false;
						}
					}
					else
					{
						Session["__IsShared"] = false;
					}
				}
				return (bool)Session["__IsShared"];
			}
			set
			{
				Session["__IsShared"] = value;
			}
		}
		/// <summary>
		/// Seeded from the "page" query value or 0, then kept in Session; Page_Load resets it to 0
		/// when the requested folder changes.
		/// </summary>
		private int CurPage
		{
			get
			{
				if(Session["__CURPAGE"]==null)
				{
					if(Request.QueryString["page"]!=null)
					{
						Session["__CURPAGE"]=int.Parse(Request.QueryString["page"]);
					}
					else
					{
						Session["__CURPAGE"]=0;
					}
				}
				return (int)Session["__CURPAGE"];
			}
			set
			{
				Session["__CURPAGE"]=value;
			}
		}
		/// <summary>
		/// Returns HTML for a quota bar, or an empty string when the quota (maxSize, in MB) is zero
		/// or less or when any step throws.
		/// </summary>
		public string UsageGraph
		{
			get
			{
				string retVal = "";
				try
				{
						string ownerEmail = ownerEmailAddress;
						double maxSize = UserCache.GetUsersMailSettings(RenbeRix.Global.CurrentUser, ownerEmail).maxSize;
						if(maxSize > 0)
						{
							Folder[] folders = RemoteWrapper.ListFolders(RenbeRix.Global.CurrentUser, ownerEmail);

							long ownerBytes = 0;
							foreach(Folder f in folders)
							{
								ownerBytes += f.Size;
							}

							// Bytes used divided by the quota in bytes; for example, 52,428,800
							// bytes against 100 MB gives 0.5, which rounds to 50 percent.
							double percent = ownerBytes / (maxSize * 1024 * 1024);

							int percentInt = (int)System.Math.Round((percent * 100), 0);
							if(percentInt > 100)
								percentInt = 100;
							if(percentInt < 0)
								percentInt = 0;
							// Below 99 the bar has a used cell, a 1% black marker and a remainder;
							// at 50 percent the cells are 50%, 1% and 49%. From 99 upward the
							// remainder would be zero or negative, so a single full cell is drawn.
							if(percentInt < 99)
							{
								retVal = @"
							<table cellpadding=0 cellspacing=0 border=0>
								<tr>
									<td class=header2 nowrap>0 {3}&nbsp;</td>
									<td class=header2 align=center nowrap>
										<table width=120 cellpadding=0 cellspacing=0 border=0 class=diskspaceusagechart>
											<tr>
												<td height=12 width={1}% class=diskspaceusagechartfull><img src='{4}spacer.gif' width=1 height=1></td>
												<td bgcolor=black width=1%><img alt=""{5}"" src='{4}spacer.gif' width=1 height=1></td>
												<td width={2}%><img src='{4}spacer.gif' width=1 height=1></td>
											</tr>
										</table>
									</td>
									<td class=header2 align=right nowrap>&nbsp;{0:N0} {3}</td>
								</tr>
							</table>";
								// Placeholders: {0} quota with N0 grouping, {1} used percent, {2}
								// remaining width, {3} MB label, {4} application path for
								// spacer.gif, {5} the tooltip text.
								retVal = String.Format(retVal,
									maxSize,
									percentInt,
									100-percentInt-1,
									GlobalString(GLOBAL_MB),
									EvbeDex.Web.WebPath.VirtualAppPath,
									String.Format(PageString("PercentUsage"), percentInt));
							}
							else // don't show imperceptible part of graph if value too large
							{
								retVal = @"
							<table cellpadding=0 cellspacing=0 border=0>
								<tr>
									<td class=header2 nowrap>0 {1}&nbsp;</td>
									<td class=header2 align=center nowrap>
										<table width=120 cellpadding=0 cellspacing=0 border=0 class=diskspaceusagechart>
											<tr>
												<td height=12 width=100% class=diskspaceusagechartfull><img alt=""{3}"" src='{2}spacer.gif' width=1 height=1></td>
											</tr>
										</table>
									</td>
									<td class=header2 align=right nowrap>&nbsp;{0:N0} {1}</td>
								</tr>
							</table>";
								retVal = String.Format(retVal,
									maxSize,
									GlobalString(GLOBAL_MB),
									EvbeDex.Web.WebPath.VirtualAppPath,
									String.Format(PageString("PercentUsage"), 100));
							}
						}
				}
				catch
				{
				}
				return retVal;
			}

		}
		/// <summary>
		/// Runs on every Page_Load, callbacks included, and sets column headings and visibility,
		/// client template markup, the search criteria and folder lists, and hover styling.
		/// </summary>
		private void SetLinks()
		{
			// Take care of new "outlook mode" option

			if(Request.QueryString["outlookmode"]!=null)
			{
				// Outlook mode wraps column 5 and later makes the subject a plain link with the
				// body appended.
				Grid1.Levels[0].Columns[5].TextWrap=true;
			}

			#region Set Strings
			chkNewOnly.Text = PageString("NewOnly");

			string folder=FolderName.ToLower();
			Grid1.Levels[0].Columns[3].HeadingText = GlobalString("@From");
			// The From column is shown everywhere except folders named "sent items", "sent" or
			// "drafts" (lowercased); the To column below uses the opposite test.
			Grid1.Levels[0].Columns[3].Visible = (folder != "sent items" && folder != "sent" && folder != "drafts");
			Grid1.Levels[0].Columns[6].HeadingText = GlobalString(GLOBAL_Subject);

			Grid1.Levels[0].Columns[5].HeadingText = GlobalString("@To");
			Grid1.Levels[0].Columns[5].Visible = (folder == "sent items" || folder == "sent" || folder == "drafts");

			Grid1.Levels[0].Columns[7].Visible=false;
			Grid1.Levels[0].Columns[7].HeadingText = GlobalString("@Folder");

			Grid1.Levels[0].Columns[8].HeadingText = GlobalString("@Date");
			Grid1.Levels[0].Columns[9].HeadingText = GlobalString("@Size");
			Grid1.Levels[0].Columns[4].Visible = false; //hide url, so ugly

			((ClientTemplate)Grid1.ClientTemplates[2]).Text = String.Format(
				@"<table cellspacing=""0"" cellpadding=""0"" border=""0""><tr><td style=""font-family: verdana; font-weight: bold; font-size:10px;"">{0}&nbsp;&nbsp;&nbsp;</td><td><img src=""{1}images/grid/spinner.gif"" width=""16"" height=""16"" border=""0""></td></tr></table>",
				PageString("loading"),
				RenbeRix.Global.SelectedSkinVPath);
			((ClientTemplate)Grid1.ClientTemplates[4]).Text = @"<a onclick=""javascript:DeleteMail('## DataItem.GetMember(""id"").Text ##*## escape(DataItem.GetMember(""folder"").Text) ##*## escape(DataItem.GetMember(""owner"").Text) ##')"" style=""text-decoration: none !important;"" href=""#"">" + GlobalString(GLOBAL_Delete) +"</a>";
			// A FUNCOLORS query value is kept in Session and passed to ShowToolTip as an extra
			// quoted argument after escaping.
			if(Request.QueryString["FUNCOLORS"] != null)
				Session["__FUNCOLORS"] = Request.QueryString["FUNCOLORS"];
			string funcColors = string.Empty;
			if(Session["__FUNCOLORS"]!=null)
				funcColors = ",'" + EscapeForScriptAttribute((string)Session["__FUNCOLORS"]) + "'";
			// A preview line setting of 0 empties template 6, the preview icon whose click calls
			// ReadMail and whose hover shows From, Subject, Date and Preview in a tooltip.
			if(UserCache.GetUsersMailSettings(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress).previewLines == 0)
			{
				((ClientTemplate)Grid1.ClientTemplates[6]).Text = "";
			}
			else
			{
				((ClientTemplate)Grid1.ClientTemplates[6]).Text = @"
				<img border=0 align=absmiddle height=20 width=20 src='" + RenbeRix.Global.SelectedSkinVPath + @"Images/Icons/search.gif' onclick=""javascript: ReadMail('## DataItem.GetMember(""id"").Text ##*## escape(DataItem.GetMember(""folder"").Text) ##*## escape(DataItem.GetMember(""owner"").Text) ##');"" onmouseover=""javascript: ShowToolTip('<table width=100% height=150><tr class=ToolTipText><td width=20%><b>" + GlobalString("@From") + @": </b></td><td>## DataItem.GetMember(""From"").Text.replace(/'/g,""&amp;#039;"") ##</td></tr><tr class=ToolTipText><td width=20%><b>" + GlobalString(GLOBAL_Subject)+ @": </b></td><td>## DataItem.GetMember(""Subject"").Text.replace(/'/g,""&amp;#039;"") ##</td></tr><tr class=ToolTipText><td width=20%><b>" + GlobalString("@Date")+ @": </b></td><td>## DataItem.GetMember(""DateSentFriendly"").Text.replace(/'/g,""&amp;#039;"") ##</td></tr><tr class=ToolTipText height=100% valign=top><td colspan=2><hr>## DataItem.GetMember(""Preview"").Text ##</td></tr></table>','400'" + funcColors +@");"" onmouseout=""javascript:HideToolTip();"">";
			}
			attString = "<img width=7 height=14 src='" + RenbeRix.Global.SelectedSkinVPath + "Images/Misc/Paperclip.gif'>";
			newString = "<img width=13 height=11 src='" + RenbeRix.Global.SelectedSkinVPath + "Images/Misc/Unread.gif'>";
			#endregion

			#region Grid Client Templates

			((ClientTemplate)Grid1.ClientTemplates[10]).Text = "";
			((ClientTemplate)Grid1.ClientTemplates[11]).Text = "";
			((ClientTemplate)Grid1.ClientTemplates[7]).Text = "";
			((ClientTemplate)Grid1.ClientTemplates[9]).Text = String.Format(PageString("PagerInfo"),"## Parent.CurrentPageIndex + 1 ##","## if (Parent.PageCount==0) {1} else {Parent.PageCount} ##","## Parent.RecordCount ##");
			// Template 6 markup is reused as the start of the subject cell, so the preview icon
			// sits before the subject; when previews are off the subject column drops its template
			// and shows the bound value.
			string campString = ((ClientTemplate)Grid1.ClientTemplates[6]).Text;
			if(Request.QueryString["outlookmode"] == null)
			{
				if(UserCache.GetUsersMailSettings(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress).previewLines < 1)
				{
					((ClientTemplate)Grid1.ClientTemplates[8]).Text = "";
					Grid1.Levels[0].Columns[6].DataCellClientTemplateId = "";
				}
				else
				{
					((ClientTemplate)Grid1.ClientTemplates[8]).Text = campString + "## DataItem.GetMember(\"Subject\").Text ##</a>";
				}
			}
			else
			{
				((ClientTemplate)Grid1.ClientTemplates[8]).Text = "<a style=\"text-decoration:none;\" href=\"## DataItem.GetMember(\"url\").Text ##\">## DataItem.GetMember(\"Subject\").Text ##</a>";
			}
			// The slider popup shows "page X of Y" from client-side expressions; the pager info in
			// template 9 shows 1 as the page count when the grid reports 0.
			string sTemplateText = String.Format(PageString("PagerString"), "## DataItem.PageIndex + 1 ##", "## Grid1.PageCount ##");
			((ClientTemplate)Grid1.ClientTemplates[3]).Text = String.Format(
				@"
				<table cellspacing=""0"" cellpadding=""0"" border=""0"">
					<tr>
						<td class=""SliderPopup"" align=""center"">{0}</td>
					</tr>
				</table>",
				sTemplateText);

			UsageGraphLiteral.Text = UsageGraph;

			// Only a folder named "sent items" offers "to" instead of "from"; the values "to",
			// "from", "subject" and "body" are the strings SearchCallback_Callback maps to search
			// types.
			if(FolderName.ToLower(CultureInfo.InvariantCulture) == "sent items")
			{
				ddCrit.Items.Add(new ListItem(GlobalString("@To"),"to"));
			}
			else
			{
				ddCrit.Items.Add(new ListItem(GlobalString("@From"),"from"));
			}
			ddCrit.Items.Add(new ListItem(GlobalString(GLOBAL_Subject),"subject"));
			ddCrit.Items.Add(new ListItem(GlobalString("@Body"),"body"));

			string[] folders = UserCache.ListFolderNames(RenbeRix.Global.CurrentUser,RenbeRix.Global.CurrentUser.EmailAddress);

			string currentLower = FolderName.ToLower(CultureInfo.InvariantCulture);
			// Without enterprise features, or when viewing one's own mailbox, the list gets the
			// current folder (unless it is drafts) with a lowercase value. Otherwise it gets the
			// friendly name of the first share connector for this folder and owner.
			if((CustomPage.HasEnterpriseFunctionality == false) || (ownerEmailAddress == RenbeRix.Global.CurrentUser.EmailAddress))
			{
				for(int i = 0; i < folders.Length; i++)
				{
					string strFolderLower = folders[i].ToLower(CultureInfo.InvariantCulture);
					if(strFolderLower != "drafts" && strFolderLower == currentLower)
						ddFolder.Items.Add(new ListItem(folders[i], strFolderLower));
				}
			}
			else if(CustomPage.HasEnterpriseFunctionality == true)
			{
				ShareConnectorData[] shareConnectors = RemoteWrapper.GetUsersShareConnectors(RenbeRix.Global.CurrentUser);
				foreach(ShareConnectorData shareConnector in shareConnectors)
				{
					if(shareConnector.ShareType == SharingItem.Folder && shareConnector.ItemID.ToLower(CultureInfo.InvariantCulture) == currentLower && shareConnector.OwnerUsername == ownerUserName)
					{
						ddFolder.Items.Add(new ListItem(shareConnector.FriendlyName, shareConnector.ItemID.ToLower(CultureInfo.InvariantCulture)));
						break;
					}
				}
			}
			// The empty value means all local folders; SearchCallback_Callback stores it as folder
			// "" and GetDataSearch then searches every folder.
			ddFolder.Items.Add(new ListItem(GlobalString("@AllLocalFoldersBracket"),""));

			#endregion

			#region Disable animations, if needed
			// Animations are turned off only when Session holds an explicit false; a missing value
			// leaves the hover classes in place.
			object o = Session["enableAnimations"];
			if(o != null && (bool)o == false)
			{
				Grid1.Levels[0].HoverRowCssClass = "";
				Grid1.Levels[0].ConditionalFormats[0].HoverRowCssClass = "";
				Grid1.Levels[0].ConditionalFormats[0].SelectedHoverRowCssClass = "";
				Grid1.Levels[0].ConditionalFormats[1].HoverRowCssClass = "";
				Grid1.Levels[0].ConditionalFormats[1].SelectedHoverRowCssClass = "";
				Grid1.Levels[0].ConditionalFormats[2].HoverRowCssClass = "";
				Grid1.Levels[0].ConditionalFormats[2].SelectedHoverRowCssClass = "";
				Grid1.Levels[0].ConditionalFormats[3].HoverRowCssClass = "";
				Grid1.Levels[0].ConditionalFormats[3].SelectedHoverRowCssClass = "";
			}
			#endregion
		}

		private static string EscapeForScriptAttribute(string value)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach(char c in value)
			{
				if((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
					sb.Append(c);
				else
					sb.Append("\\u" + ((int)c).ToString("x4"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes the DeleteConfirm and PurgeConfirm script into its literal and returns an empty
		/// string for FixGrid; a "deleteall" argument uses the global confirmation text and
		/// anything else the page text.
		/// </summary>
		public string GenerateFixGrid()
		{
			DeleteConfirm.Text = @"<script type=text/javascript> 
			function DeleteConfirm(param)
			{
				if (param==""deleteall"")
					return confirm('" + GlobalString("@DeleteConfirm") + @"');
				return confirm('" + PageString("DeleteConfirm") + @"');
			}
			function PurgeConfirm(param)
			{
				return confirm('" + PageString("DeletePurge") + @"');
			}
			</script>";
			return "";
		}

		/// <summary>
		/// With MarkAsDeletedAndHide, deleted messages are left out of the count the pager uses;
		/// for example, 120 total with 20 deleted gives 100.
		/// </summary>
		private int RealCount(FolderInfo fi)
		{
			if(UserCache.GetUsersMailSettings(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress).deleteOption == DeleteOptionType.MarkAsDeletedAndHide)
			{
				return fi.TotalMessages - fi.DeletedMessages;
			}
			return fi.TotalMessages;
		}

		#region InitializeComponent
		/// <summary>
		/// Event handlers are wired before base.OnInit so they are in place for the rest of the
		/// page cycle.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			#region AdditonalSettings
			SetupToolTip();
			#endregion
		}
		/// <summary>
		/// Adds ToolTip.js to the page head and the div that SetToolTip binds; ShowToolTip in the
		/// preview template depends on both.
		/// </summary>
		private void SetupToolTip()
		{
			this.AddHeadItem(@"
<script type=""text/javascript"" src=""" + EvbeDex.Web.WebPath.VirtualAppPath + @"aspnet_client/ToolTip.js""></script>");
			this.PopUpLiteral.Text = @"<div id=""divToolTip"" style=""text-align: left;""></div><script type=""text/javascript"">
<!--
 SetToolTip('divToolTip'); // -->
</script>";
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TitleCallback.Callback += new ComponentArt.Web.UI.CallBack.CallbackEventHandler(this.TitleCallback_Callback);
			this.Grid1.NeedRebind += new ComponentArt.Web.UI.Grid.NeedRebindEventHandler(this.OnNeedRebind);
			this.Grid1.PageIndexChanged += new ComponentArt.Web.UI.Grid.PageIndexChangedEventHandler(this.OnPageChanged);
			this.Grid1.NeedDataSource +=new ComponentArt.Web.UI.Grid.NeedDataSourceEventHandler(this.OnNeedDataSource);
			this.Grid1.FilterCommand +=new ComponentArt.Web.UI.Grid.FilterCommandEventHandler(this.Grid1_FilterCommand);
			this.Grid1.SortCommand +=new ComponentArt.Web.UI.Grid.SortCommandEventHandler(this.OnSort);
			this.Grid1.ItemCheckChanged +=new ComponentArt.Web.UI.Grid.ItemCheckChangedEventHandler(this.Grid1_ItemCheckChanged);
			this.MenuCallback.Callback +=new ComponentArt.Web.UI.CallBack.CallbackEventHandler(this.MenuCallback_Callback);
			this.SearchCallback.Callback +=new ComponentArt.Web.UI.CallBack.CallbackEventHandler(this.SearchCallback_Callback);

			this.Title = "[$TITLE]";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region Page_Load
		/// <summary>
		/// Every request passes through here, including grid and menu callbacks, so the session
		/// folder, access and grid setup are refreshed before any event handler runs.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Without a logged-in user, a grid callback gets a single timeout row because a
			// redirect cannot be followed inside a callback; a normal request is sent to the login
			// page with the current URL to return to.
			if(RenbeRix.Global.CurrentUser == null)
			{
				string logonRedirect = EvbeDex.Web.WebPath.VirtualAppPath + "login.aspx?RedirectUrl=" + HttpUtility.UrlEncode(Request.Url.ToString());
				if(Grid1.IsCallback)
				{
					buildTimeoutGrid();
					Grid1.DataBind();
					return;
				}
				Response.Redirect(logonRedirect);
			}

			// Setup custom folder environment
			try
			{
				// The folder comes from the query string on every request, defaulting to Inbox,
				// and replaces the session folder below.
				string folder = Request.QueryString["folder"];
				if (folder == null || folder.Length < 1)
				{
					folder = "Inbox";
				}
				// Compared before FolderName is overwritten, so a change of folder resets the
				// stored page to 0.
				if(folder.ToLower() != FolderName.ToLower())
				{
					CurPage = 0;
				}
				bool isSharedFolder;
				ShareAccess access;
				// The sharing helper decides whether the folder is shared and with what access;
				// both are stored in Session for later callbacks, which do not carry this
				// information.
				RenbeRix.HelperClasses.Sharing.WebHelper.Current.VerifyAccess(SharingItem.Folder, folder, out isSharedFolder, out access);
				FolderName = folder;
				this.IsShared = isSharedFolder;
				Access = access;

				// The share banner text combines the owner's name with the localized "@Sharing"
				// string for the access level.
				if(IsShared)
				{
					trShareInfo.Visible = true;
					ShareLiteral.Text = String.Format(GlobalString("@SharedResource"), ownerUserName, GlobalString("@Sharing" + Access.ToString()));
				}
				else
				{
					trShareInfo.Visible = false;
				}

				FixGrid.Text = GenerateFixGrid();
			}
			catch(Exception ex)
			{
				// Any failure while resolving the folder stops loading here, leaving the grid
				// unconfigured and showing the error message.
				ResultFailure = ex.Message;
				return;
			}
			// Browsers without callback support are sent to frmMessages.aspx with the same query,
			// or "folder=inbox" when the query is empty.
			if (MenuCallback.IsDownLevelBrowser)
			{
				string repl = this.Page.Request.Url.AbsolutePath.ToLower().Replace("frmmessagesadv.aspx", "frmmessages.aspx");
				string query = this.Page.Request.QueryString.ToString();
				if(query.Length < 1)
				{
					query = "folder=inbox";
				}
				Response.Redirect(repl + "?" + query);
				return;
			}
			// Only a full request registers the auto-refresh script and sets grid visuals; the
			// refresh rate is in seconds, so 60 becomes 60000 milliseconds.
			if(!Grid1.IsCallback)
			{
				int nMilliSecRefresh = UserCache.GetUsersMailSettings(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress).messageRefreshRateInSeconds * 1000;
				this.Page.RegisterStartupScript(
					"AutoCallback",
					"<script language=\"javascript\"> SetupAutoCallback(" + nMilliSecRefresh + "); </script>");

				Grid1.ImagesBaseUrl = RenbeRix.Global.SelectedSkinVPath + "Images/Grid";
				// This page size is replaced a few lines later by the user's messagesPerPage
				// setting.
				Grid1.PageSize = 15;
				Grid1.PagerStyle = GridPagerStyle.Numbered;
				Grid1.PagerTextCssClass = "GridFooterText";
				Grid1.PagerButtonWidth = 41;
				Grid1.PagerButtonHeight = 22;
				Grid1.SliderHeight = 20;
				Grid1.SliderWidth = 150;
				Grid1.SliderGripWidth = 9;
				Grid1.SliderPopupOffsetX = 20;
				Grid1.SliderPopupClientTemplateId = "SliderTemplate";
				Grid1.PreExpandOnGroup = true;
				Grid1.GroupingPageSize = 5;
				Grid1.TreeLineImagesFolderUrl = RenbeRix.Global.SelectedSkinVPath + "Images/Grid/Lines";
				Grid1.TreeLineImageWidth = 22;
				Grid1.TreeLineImageHeight = 19;
				Grid1.PagerImagesFolderUrl = RenbeRix.Global.SelectedSkinVPath + "Images/Grid/Pager";
			}

			// Setup links at the top to support each function
			SetLinks();

			//set drop box to selction
			if((!this.Page.IsPostBack) && (!Grid1.IsCallback))
			{
				// On the first request, a saved search for this same folder refills the search
				// bar; a search saved for another folder is dropped.
				if( ServerSideSearch != null)
				{
					if(ServerSideSearch.folder.ToLower() == this.FolderName.ToLower())
					{
						this.trSearchBar.Attributes["style"] = "";
						this.txtSearchString.Text = ServerSideSearch.search;
						this.ddCrit.SelectedValue = ServerSideSearch.type.ToString().ToLower();
						if(ServerSideSearch.folder.Length<1)
						{
							this.ddFolder.SelectedValue = "";
						}
						else
						{
							this.ddFolder.SelectedValue = ServerSideSearch.folder;
						}
					}
					else
					{
						ServerSideSearch = null;
						Grid1.ManualPaging = true;
					}
				}
			}

			#region Set page size

			// Applied on every request so paging arithmetic in GetData uses the user's setting.
			Grid1.PageSize = UserCache.GetUsersMailSettings(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress).messagesPerPage;

			#endregion

			#region Setup search method
			// Without a search, the server returns one page at a time and RecordCount holds the
			// folder total so the pager covers every message. With a search, every hit is loaded
			// and the grid pages the rows itself.
			if(ServerSideSearch == null)
			{
				Grid1.ManualPaging = true;
			}
			else
			{
				Grid1.ManualPaging = false;
			}
			#endregion
			#region SortProtect
			string strPreSort = "";
			if(SortAscending)
			{
				strPreSort = " asc";
			}
			else
			{
				strPreSort = " desc";
			}

			// Restores the grid's sort from Session, renaming the server field InternalDate to the
			// grid column DateSent; for example, InternalDate with descending order gives
			// "DateSent desc".
			string myPreSort = SortString.Replace("InternalDate", "DateSent");

			myPreSort = myPreSort + strPreSort;
			Grid1.Sort = myPreSort;
			#endregion

			// A full request clears cached pages so the list shows current data, and marks the
			// grid for rebuilding on later callbacks.
			if(!Grid1.IsCallback)
			{
				InvalidateCache();
				Session["NeedBuildGrid"]=true;
				// The menu falls back to the user's own inbox when the requested folder cannot be
				// read.
				Folder currentfolder = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetUserFolder(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser, "inbox");
				Grid1.RecordCount = 0;
				#region Takes care of sharing access
				// A shared folder with no access shows no rows; failures while reading the folder
				// are caught so the actions menu is still built.
				if((IsShared == false)||(this.Access != ShareAccess.None))
				{
					try
					{
						FolderInfo fi2 = RemoteWrapper.GetFolderInfo(RenbeRix.Global.CurrentUser, ownerEmailAddress, this.FolderName);
						buildGrid();
						Grid1.DataBind();
						Grid1.RecordCount = RealCount(fi2);
						SetTitle(fi2);
						currentfolder = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetUserFolder(RenbeRix.Global.CurrentUser, ownerEmailAddress, FolderName);
					}
					catch
					{
						//Folder does not exist?
					}
				}
				#endregion

				RenbeRix.HelperClasses.MENU_Functions.BuildActionsMenu_MessagesCombinedMenusAJAX(this.ActionsMenu, this, currentfolder, this.IsShared, this.Access);
				HidePurgeIfNeeded();
			}
			else if(((bool)Session["NeedBuildGrid"]))
			{
				// Basically, catch the case that we got the Need Grid Rebind from a callback
				buildGrid();
				// Once OnPageChanged clears the session flag, later grid callbacks skip this
				// branch until the next full request sets it again.
				Grid1.DataBind();
				if(ServerSideSearch==null)
				{
					FolderInfo fi = RemoteWrapper.GetFolderInfo(RenbeRix.Global.CurrentUser, ownerEmailAddress, this.FolderName);
					Grid1.RecordCount = RealCount(fi);

				}
			}
			// Menu properties are applied on every request, callbacks included.
			RenbeRix.HelperClasses.MENU_Functions.SetupActionsMenuProperties(ActionsMenu);
		}
		#endregion

		#region Title Setup Function
		/// <summary>
		/// Shows the folder name with the unread count when it is above zero, for example "Inbox
		/// (1,234)", and uses the same text as the page title.
		/// </summary>
		private void SetTitle(FolderInfo fi)
		{
			int unreadCount = fi.UnreadCount;
			if(unreadCount > 0)
			{
				FriendlyTitleLiteral.Text = string.Format("{0} ({1:N0})", this.FolderName, unreadCount);
			}
			else
			{
				FriendlyTitleLiteral.Text = string.Format("{0}", this.FolderName);
			}
			this.Title = FriendlyTitleLiteral.Text;
		}
		#endregion


		/// <summary>
		/// Builds a one-row table whose subject is the session timeout text, using the standard
		/// schema so the grid columns still bind.
		/// </summary>
		private void buildTimeoutGrid()
		{
			#region Build Data Table

			DataTable dt = GetEmptyTable();
			DataRow newrow = dt.NewRow();
			newrow["id"] = 1;
			newrow["From"] = "";
			newrow["Subject"] = PageString("SessionTimeOut");
			newrow["DateSentFriendly"] = "";
			newrow["DateSentFriendlyFull"] = "";
			newrow["SizeFriendlyString"] = "";
			newrow["HasBeenRead"] = true;
			dt.Rows.Add(newrow);

			#endregion
			Grid1.DataSource = dt;
		}
		/// <summary>
		/// For a folder listing, RecordCount is the folder total from RealCount; GetDataSearch sets
		/// RecordCount itself to the number of hits.
		/// </summary>
		private void buildGrid()
		{
			if(ServerSideSearch == null)
			{
				Grid1.DataSource = GetData(this.FolderName);
				FolderInfo fi = RemoteWrapper.GetFolderInfo(RenbeRix.Global.CurrentUser, ownerEmailAddress, FolderName);
				Grid1.RecordCount = RealCount(fi);
			}
			else
			{
				Grid1.DataSource = GetDataSearch(this.FolderName);
			}
		}
		/// <summary>
		/// With NoTrash or JustMarkMessages there is nothing to purge, so the menu item with ID
		/// "purge deleted items" is hidden.
		/// </summary>
		private void HidePurgeIfNeeded()
		{
			DeleteOptionType opt = UserCache.GetUsersMailSettings(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress).deleteOption;
			if(opt == DeleteOptionType.NoTrash || opt == DeleteOptionType.JustMarkMessages)
			{
				foreach(ComponentArt.Web.UI.MenuItem n in ActionsMenu.Items)
				{
					if(n.ID=="purge deleted items")
					{
						n.Visible = false;
					}
				}
			}
		}
		/// <summary>
		/// Binds first, then, when there is a user and no search, resets RecordCount to the folder
		/// total for manual paging.
		/// </summary>
		public void OnNeedRebind(object sender, System.EventArgs oArgs)    {
			Grid1.DataBind();
			if(RenbeRix.Global.CurrentUser == null) return;
			if(this.ServerSideSearch == null)
			{
				FolderInfo fi = RemoteWrapper.GetFolderInfo(RenbeRix.Global.CurrentUser, ownerEmailAddress, FolderName);
				Grid1.RecordCount = RealCount(fi);
			}
		}

		/// <summary>
		/// Supplies the grid's data when it asks for it; without a user it shows the timeout row
		/// instead of querying the mailbox.
		/// </summary>
		public void OnNeedDataSource(object sender, System.EventArgs oArgs)
		{
			//The sender is the DataGrid, while
			//the oArgs is empty in this case
			if(RenbeRix.Global.CurrentUser == null)
			{
				buildTimeoutGrid();
				return;
			}
			buildGrid();
		}

		/// <summary>
		/// Clears NeedBuildGrid so later callbacks rely on NeedDataSource, and stores the new page
		/// index in Session.
		/// </summary>
		public void OnPageChanged(object sender, GridPageIndexChangedEventArgs oArgs)
		{
			Session["NeedBuildGrid"]=false;
			if(RenbeRix.Global.CurrentUser == null) return;

			//The sender is the DataGrid, while
			//the oArgs holds the new page number
			Grid1.CurrentPageIndex = oArgs.NewIndex;
			CurPage = Grid1.CurrentPageIndex;
		}

		/// <summary>
		/// The grid sends a column and direction such as "SizeFriendlyString asc". The grid sorts
		/// by the raw column ("Size asc"), while Session stores the server field ("Size") and the
		/// direction.
		/// </summary>
		public void OnSort(object sender, GridSortCommandEventArgs oArgs )
		{
			if(RenbeRix.Global.CurrentUser == null) return;

			Grid1.Sort = oArgs.SortExpression.Replace("DateSentFriendly", "DateSent").Replace("SizeFriendlyString", "Size");

			// Translate to sort and asc
			string[] temp = oArgs.SortExpression.Split(' ');

			// DateSentFriendly maps to InternalDate, the name SortType and the server listing use.
			SortString = temp[0].Replace("DateSentFriendly", "InternalDate").Replace("SizeFriendlyString", "Size");

			// Sets the direction explicitly after the SortString setter, overriding the toggle
			// that setter applies when the field is unchanged.
			SortAscending = ((temp[1].ToLower() == "asc")?true:false);
		}
		/// <summary>
		/// Pairs a search hit with the folder and owner address it came from, because a
		/// multi-folder search mixes folders in one list.
		/// </summary>
		class MessageInfoWfolder{
			public MessageInfo MessageInfo=null;
			public string folder=string.Empty;
			public string owner = string.Empty;
			public MessageInfoWfolder(MessageInfo mi, string folderName, string owner)
			{
				MessageInfo = mi;
				this.folder = folderName;
				this.owner = owner;
			}

			public MessageInfoWfolder()
			{

			}

		}
		/// <summary>
		/// Schema shared by every table the grid binds to; the names must match the grid's data
		/// fields and the DataItem.GetMember calls in client templates. Lookups such as
		/// row["folder"] find the "Folder" column because DataTable column names match
		/// case-insensitively when only one column fits.
		/// </summary>
		private DataTable GetEmptyTable()
		{
			DataTable dt = new DataTable("data");
			dt.Columns.Add("id", typeof(uint));
			dt.Columns.Add("NewIcon");
			dt.Columns.Add("Attachment");
			dt.Columns.Add("url");
			dt.Columns.Add("status");
			dt.Columns.Add(new DataColumn("HasBeenRead", typeof(bool)));
			dt.Columns.Add(new DataColumn("Deleted", typeof(bool)));
			dt.Columns.Add("From");
			dt.Columns.Add("To");
			dt.Columns.Add("Preview");
			dt.Columns.Add("Subject");
			dt.Columns.Add(new DataColumn("DateSent", typeof(DateTime)));
			dt.Columns.Add(new DataColumn("DateSentFriendly"));
			dt.Columns.Add(new DataColumn("Size", typeof(int)));
			dt.Columns.Add("SizeFriendlyString");
			dt.Columns.Add("Folder");
			dt.Columns.Add("owner");
			dt.Columns.Add("RealFolder");
			dt.Columns.Add("DeleteLink");
			dt.Columns.Add(new DataColumn("CheckboxControls", typeof(bool)));
			dt.Columns.Add(new DataColumn("DateSentFriendlyFull"));
			return dt;
		}

		/// <summary>
		/// Fetches one page from the server and returns its rows, caching the table briefly.
		/// </summary>
		private DataTable GetData(String FolderName)
		{
			#region SetVars
			// First and one-past-last message index of the page; for example, 25 per page on page
			// index 2 gives 50 to 74.
			int firstEmail = Grid1.PageSize * Grid1.CurrentPageIndex;
			int lastEmail = firstEmail + Grid1.PageSize;

			#endregion

			#region Current Messages


			DataTable myTable = GetEmptyTable();

			if(IsShared && (this.Access == ShareAccess.None))
			{
				return myTable;
			}

			// The listing is always fetched, even when a cached table exists, because its total
			// message count is part of the cache key.
			MessageListing messageListing = RemoteWrapper.GetMessageList(RenbeRix.Global.CurrentUser, this.ownerEmailAddress, FolderName, firstEmail, Grid1.PageSize, this.SortType, this.SortAscending);

			// The key includes owner, folder, offset, page size, mailbox count and sort, so new or
			// removed mail or a different sort produces a new entry.
			string cacheKey = "MADVCACHE" + ownerEmailAddress + FolderName + firstEmail + Grid1.PageSize + messageListing.MailboxMessageCount + SortType + SortAscending;
			object objCacheMyTable = UserCache.cache[cacheKey];


			int nNumMessage = messageListing.MailboxMessageCount;
			if(objCacheMyTable == null)
			{
				// Walks the absolute indexes of this page and reads the returned list from 0; for
				// example, with 60 messages and a start of 50, indexes 50 to 59 map to entries 0
				// to 9.
				for(int i = 0; i < nNumMessage; i++)
				{
					if(i < firstEmail) continue;
					if(i >= lastEmail) break;

					int nIndex = i-firstEmail;
					MessageInfo info = messageListing.MessageInfoList[nIndex];
					DataRow newrow = myTable.NewRow();
					// Rows keep only the user part of the owner address; callbacks add the domain
					// back.
					newrow["owner"] = this.ownerEmailAddress.Split('@')[0];
					newrow["folder"] = this.FolderName;
					LoadMessageInfoRow(info, newrow);
					myTable.Rows.Add(newrow);
				}
				Grid1.RecordCount = messageListing.MailboxMessageCount;

				try
				{
					// Entries expire 15 seconds after their last use (no absolute expiry); a
					// failed insert is ignored and the fresh table is still returned.
					UserCache.cache.Insert(cacheKey, myTable, null, DateTime.MaxValue, TimeSpan.FromSeconds(15));
				}
				catch
				{
				}
			}
			else
			{
				myTable = (DataTable)objCacheMyTable;
			}

			#endregion

			return myTable;
		}

		/// <summary>
		/// Returns an empty table for a shared folder with no access; otherwise RecordCount becomes
		/// the number of hits.
		/// </summary>
		private DataTable GetDataSearch(String FolderName)
		{
			ArrayList al = new ArrayList();

			if(IsShared && (this.Access == ShareAccess.None))
			{
				return BuildTableFromMessageInfoArray(al);
			}

			// A search across all folders always uses the current user's own mailbox and skips
			// drafts; a single-folder search uses the viewed owner's folder.
			if(this.ServerSideSearch.folder == "")
			{
				Folder[] folders = RemoteWrapper.ListFolders(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress);
				foreach(Folder f in folders)
				{
					if(f.Name.ToLower()== "drafts") continue;
					SearchFolder(RenbeRix.Global.CurrentUser.EmailAddress, f.Name, ServerSideSearch.type, ServerSideSearch.search, ServerSideSearch.newonly, ref al);
				}
			}
			else
			{
				MessageInfo[] messages = RemoteWrapper.SearchMailbox(RenbeRix.Global.CurrentUser, this.ownerEmailAddress, this.FolderName, ServerSideSearch.type, ServerSideSearch.search, ServerSideSearch.newonly);
				foreach(MessageInfo mi in messages)
				{
					al.Add(new MessageInfoWfolder(mi, FolderName, this.ownerEmailAddress));
				}
			}
			Grid1.RecordCount = al.Count;
			return BuildTableFromMessageInfoArray(al);
		}
		/// <summary>
		/// Appends every hit from one folder, tagged with that folder and owner, to the shared
		/// list.
		/// </summary>
		private void SearchFolder(string owneremail, string foldername, MailboxSearchType type, string search, bool newonly, ref ArrayList Messages)
		{
			MessageInfo[] messages = RemoteWrapper.SearchMailbox(RenbeRix.Global.CurrentUser, owneremail, foldername, type, search, newonly);
			foreach(MessageInfo mi in messages)
			{
				Messages.Add(new MessageInfoWfolder(mi, foldername, owneremail));
			}
		}

		/// <summary>
		/// Converts search hits into grid rows, keeping each hit's own folder and only the user
		/// part of its owner.
		/// </summary>
		private DataTable BuildTableFromMessageInfoArray(ArrayList Messages)
		{
			DataTable dt = GetEmptyTable();


			foreach(MessageInfoWfolder info in Messages)
			{
				MessageInfo mi = info.MessageInfo;
				DataRow newrow = dt.NewRow();
				newrow["folder"] = info.folder;
				newrow["owner"] = info.owner.Split('@')[0];
				LoadMessageInfoRow(mi, newrow);
				dt.Rows.Add(newrow);
			}


			return dt;
		}

		/// <summary>
		/// Escapes angle brackets so an address such as "Name &lt;user@host&gt;" keeps its brackets
		/// visible when rendered.
		/// </summary>
		public string GetFriendlyEmail(string address)
		{
			return EvbeDex.Common.Parser.GetFriendlyEmail(address).Replace("<", "&lt;").Replace(">", "&gt;");
		}
		/// <summary>
		/// Fills one grid row from a message: display strings are HTML-encoded, while dates and
		/// sizes use &amp;nbsp; so they stay on one line.
		/// </summary>
		private void LoadMessageInfoRow(MessageInfo info, DataRow row)
		{
			string sub = "";
			string body = "";
			string from = GetFriendlyEmail(info.From).Trim();

			if(from.Length<1)
			{
				from = GlobalString("@NoFromAddressBracket");
			}

			// Subjects longer than 75 characters are cut and get "..." appended; the empty check
			// runs afterwards, so a blank subject gets the placeholder instead.
			sub = EvbeDex.Common.TextHelper.SizeDownString(info.Subject.Trim(), 75);
			if(sub != info.Subject.Trim())
			{
				sub += "...";
			}

			if(sub.Length<1)
			{
				sub = GlobalString("@NoSubjectBracket");
			}
			string to;

			// Only the first recipient is shown in the To column.
			if(info.Recipients.Length == 0)
			{
				to = "";
			}
			else
			{
				to = GetFriendlyEmail(info.Recipients[0]).Trim();
			}


			row["id"]=info.Uid;

			// Drafts open in the compose page; search hits open with previous and next hidden and
			// their own folder; plain listings pass sort type and direction. Every link then gets
			// mapped=true when the row owner differs from the current user's name.
			if(FolderName.ToLower() == "drafts")
			{
				row["url"] = String.Format("frmComposeInner.aspx?folder={0}&messageid={1}&isdraft=true&adv=true",HttpUtility.UrlEncode(FolderName),info.Uid);
			}
			else if(ServerSideSearch != null)
			{
				row["url"] = String.Format("frmReadMail.aspx?folder={0}&messageid={1}&hideprevnext=true&adv=true&advp={2}",row["folder"],info.Uid,Grid1.CurrentPageIndex);
			}
			else
			{
				row["url"] = String.Format("frmReadMail.aspx?folder={0}&messageid={1}&sortType={2}&sortAscending={3}&adv=true&advp={4}",HttpUtility.UrlEncode(FolderName),info.Uid,SortType,SortAscending,Grid1.CurrentPageIndex);
			}
			// add the sharing parameters
			row["url"] = (string)row["url"] + String.Format("&mapped={0}&user={1}", (string)row["owner"] != RenbeRix.Global.CurrentUser.userName, row["owner"]);

			// The check box column is always false for the rows built here.
			row["CheckboxControls"] = false; //at the moment.
			row["HasBeenRead"] = info.MessageFlags.IsSeen;
			row["Attachment"] = info.HasAttachments ? attString : "";
			row["NewIcon"] = info.MessageFlags.IsSeen ? "" : newString;
			row["Deleted"] = info.MessageFlags.IsDeleted;
			row["DateSent"] = info.InternalDate;
			row["Size"] = info.Size;

			// Trims spaces, tabs and line breaks; an empty body shows "NoPreview" when previews
			// are off and the "no content" text otherwise.
			body = info.ExtraInfo.Trim(' ', '\t', '\r', '\n');

			if(body.Length<1)
			{
				if(UserCache.GetUsersMailSettings(RenbeRix.Global.CurrentUser, RenbeRix.Global.CurrentUser.EmailAddress).previewLines==0)
				{
					body = PageString("NoPreview");
				}
				else
				{
					body = GlobalString("@MessageHasNoContentBracket");
				}
			}
			string barebody = EvbeDex.Common.TextHelper.EscapeString(body);
			// The fragment is HTML-encoded twice, once for the text and once together with its
			// font tag, before CRLF pairs become <br>; template 6 places this inside the tooltip's
			// onmouseover attribute.
			row["Preview"] = HttpUtility.HtmlEncode("<font face=\"arial,helvetica,sans-serif\">" + HttpUtility.HtmlEncode(barebody) + "</font>").Replace(("\r\n"), "<br>");
			// Outlook mode shows the encoded full body in grey italics after the subject.
			if(Request.QueryString["outlookmode"] == null)
			{
				row["Subject"] = HttpUtility.HtmlEncode(sub);
			}
			else
			{
				string QuotedMail = HttpUtility.HtmlEncode(body);
				row["Subject"] = string.Format(
					"{0}<span style=\"color: #6375d6;font-weight:normal;overflow: hidden;\"><i> - {1}</i></span>",
					HttpUtility.HtmlEncode(sub), QuotedMail);
			}
			row["From"] = HttpUtility.HtmlEncode(from);
			row["To"] = HttpUtility.HtmlEncode(to);
			row["SizeFriendlyString"] = info.SizeFriendlyString.Replace(" ", "&nbsp;");
			// Today shows only the time, the previous six days show the weekday and time (for
			// example "Mon, 10:15"), and anything older shows the short date; formats follow the
			// current culture.
			DateTime dateSent = RenbeRix.HelperClasses.UserInformation.ConvertUtcToLocal(info.InternalDate.ToUniversalTime());
			DateTime userTime = RenbeRix.HelperClasses.UserInformation.GetUsersLocalTime();
			string dateVal = null;
			string dateValFull = dateSent.ToString("d") + " " + dateSent.ToString("t");
			// Both dates are in the user's local time, so the day comparison uses the user's
			// calendar day.
			if (dateSent.Date == userTime.Date) dateVal = dateSent.ToString("t");
			else if (userTime.AddDays(-6).Date <= dateSent.Date) dateVal = dateSent.ToString("ddd") + ", " + dateSent.ToString("t");
			else dateVal = dateSent.ToString("d");
			row["DateSentFriendly"] = dateVal.Replace(" ", "&nbsp;");
			row["DateSentFriendlyFull"] = dateValFull.Replace(" ", "&nbsp;");

			row["DeleteLink"] = "";
		}

		/// <summary>
		/// Only items whose ID starts with "movemessages" are handled, by passing them to
		/// MoveMenu_ItemSelected; anything else shows an error message.
		/// </summary>
		private void ActionsMenu_ItemSelected(object sender, ComponentArt.Web.UI.MenuItemEventArgs e)
		{
			if(RenbeRix.Global.CurrentUser == null) return;

			if(((NavigationNode)e.Item).ID.ToLower(CultureInfo.InvariantCulture).StartsWith("movemessages"))
			{
				MoveMenu_ItemSelected(sender, e);
				return;
			}

			ResultFailure = PageString("ErrorSelectAnAction");

		}
		/// <summary>
		/// Returns without doing anything when the chosen item has no target folder value.
		/// </summary>
		private void MoveMenu_ItemSelected(object sender, ComponentArt.Web.UI.MenuItemEventArgs e)
		{
			if(RenbeRix.Global.CurrentUser == null) return;
			string target = ((NavigationNode)e.Item).Value;
			if(target == null || target == "") return;
		}



		private void Grid1_ItemCheckChanged(object sender, ComponentArt.Web.UI.GridItemCheckChangedEventArgs e)
		{
		}
		/// <summary>
		/// Drops every cached page table (keys starting with MADVCACHE) so the next read comes from
		/// the server; any exception during the sweep is caught and ignored.
		/// </summary>
		private void InvalidateCache()
		{
			try
			{
				foreach(DictionaryEntry o in UserCache.cache)
				{
					string key = (string)o.Key;
					if(key.StartsWith("MADVCACHE"))
					{
						UserCache.cache.Remove(key);
					}
				}
			}
			catch(Exception e)
			{
				string a = e.Message;
			}
		}

		/// <summary>
		/// Runs message actions sent as "action argument". Without a user it writes a script that
		/// sends the browser to the login page.
		/// </summary>
		private void MenuCallback_Callback(object sender, ComponentArt.Web.UI.CallBackEventArgs e)
		{
			if(RenbeRix.Global.CurrentUser == null)
			{
				string logonRedirect = EvbeDex.Web.WebPath.VirtualAppPath + "login.aspx?RedirectUrl=" + HttpUtility.UrlEncode(Request.Url.ToString());
				e.Output.WriteLine("<script type=\"text/javascript\">window.location.href='" + logonRedirect + "';</script>");
				return;
			}

			// Cached tables are cleared before any change so the grid's next fetch shows the
			// result.
			InvalidateCache();

			// Anything without both an action and an argument is ignored.
			string[] args = e.Parameter.Split(' ');
			if(args.Length < 2)
			{
				return;
			}
			string mAction = args[0];
			try
			{
				// Parsed for every action; delete1, read1 and the move actions read their own
				// arguments below.
				MessageList[] msgs = GetSelected(args[1]);
				switch(mAction)
				{
				case "changefolder":
					break;
				// The argument is URL-decoded and split on '*' into id, folder and owner user
				// name, for example "42*Inbox*owner". EditItems access to that folder is required,
				// and the access found is stored in Session.
				case "delete1":
					// Anti-XSS: the inline event onclick will cause the parameters to be converted
					// into HTML before the javascript even fires. We need to convert back.
					int index = e.Parameter.IndexOf(' ');
					string param = HttpUtility.UrlDecode(e.Parameter.Substring((index == -1) ? 0 : index).Trim());
					string[] paramsList = param.Split('*'); // call is in the form id,foldername,owneruser, but now it's a URL encoded string to get around json filter

					if(paramsList.Length < 3)
					{
						break;
					}

					this.Access = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(RenbeRix.Global.CurrentUser, paramsList[2], SharingItem.Folder, paramsList[1]);
					if(this.Access < ShareAccess.EditItems)
					{
						break;
					}

					// The owner address is rebuilt from the user name and the current user's
					// domain.
					RemoteWrapper.DeleteMessage(RenbeRix.Global.CurrentUser, paramsList[2] + "@" + RenbeRix.Global.CurrentUser.domain, paramsList[1], Convert.ToUInt32(paramsList[0]), false);
					break;
				// Uses the same argument form and access check as delete1, then sets the seen flag
				// on that one message.
				case "read1":
					// Anti-XSS: the inline event onclick will cause the parameters to be converted
					// into HTML before the javascript even fires. We need to convert back.
					int indexValue = e.Parameter.IndexOf(' ');
					string paramValue = HttpUtility.UrlDecode(e.Parameter.Substring((indexValue == -1) ? 0 : indexValue).Trim());
					string[] paramValueList = paramValue.Split('*'); // call is in the form id,foldername,owneruser, but now it's a URL encoded string to get around json filter

					if(paramValueList.Length < 3)
					{
						break;
					}

					this.Access = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(RenbeRix.Global.CurrentUser, paramValueList[2], SharingItem.Folder, paramValueList[1]);
					if(this.Access < ShareAccess.EditItems)
					{
						break;
					}

					ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData flags2 = new ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData();
					flags2.IsSeen = ZallaLio.RemoteInterface.DataClasses.MessageFlagUpdateType.Set;
					RemoteWrapper.StoreMessageFlags(RenbeRix.Global.CurrentUser, paramValueList[2] + "@" + RenbeRix.Global.CurrentUser.domain, paramValueList[1], Convert.ToUInt32(paramValueList[0]), flags2);
					break;
				// Each folder group is checked separately, so groups without EditItems access are
				// skipped while the rest are still processed.
				case "delete":
					foreach(MessageList msg in msgs)
					{
						if(GetFolderAccess(msg) < ShareAccess.EditItems) continue;
						RemoteWrapper.DeleteMessages(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, msg.selected, false);
					}
					break;
				// Clears the deleted flag one message at a time.
				case "undelete":
					foreach(MessageList msg in msgs)
					{
						if(GetFolderAccess(msg) < ShareAccess.EditItems) continue;
						//Restore messages
						foreach(uint u in msg.selected)
						{
							ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData flags = new ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData();
							flags.IsDeleted = ZallaLio.RemoteInterface.DataClasses.MessageFlagUpdateType.Unset;
							RemoteWrapper.StoreMessageFlags(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, u, flags);
						}
					}
					break;
				// The mark read and unread cases set or clear the seen flag one message at a time,
				// for groups with EditItems access.
				case "markread":
					foreach(MessageList msg in msgs)
					{
						if(GetFolderAccess(msg) < ShareAccess.EditItems) continue;
						foreach(uint u in msg.selected)
						{
							ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData flags = new ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData();
							flags.IsSeen = ZallaLio.RemoteInterface.DataClasses.MessageFlagUpdateType.Set;
							RemoteWrapper.StoreMessageFlags(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, u, flags);
						}
					}
					break;
				case "markunread":
					foreach(MessageList msg in msgs)
					{
						if(GetFolderAccess(msg) < ShareAccess.EditItems) continue;
						foreach(uint u in msg.selected)
						{
							ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData flags = new ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData();
							flags.IsSeen = ZallaLio.RemoteInterface.DataClasses.MessageFlagUpdateType.Unset;
							RemoteWrapper.StoreMessageFlags(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, u, flags);
						}
					}
					break;
				// Reports each message. Outside "junk e-mail" it copies the message into the
				// current user's own Junk E-Mail folder, then deletes the whole group from its
				// source.
				case "markasspam":
					foreach(MessageList msg in msgs)
					{
						if(GetFolderAccess(msg) < ShareAccess.EditItems) continue;
						foreach(uint u in msg.selected)
						{
							RemoteWrapper.ReportSpam(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, u);
							if(msg.folder.ToLower() != "junk e-mail")
							{
								RemoteWrapper.CopyMessage(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, u, "Junk E-Mail", RenbeRix.Global.CurrentUser.EmailAddress);
							}
						}
						if(msg.folder.ToLower() != "junk e-mail")
						{
							RemoteWrapper.DeleteMessages(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, msg.selected, true);
						}

					}
					break;
				// Reports each message as not spam; the copy to the current user's Inbox and the
				// deletion happen only when the page's current folder is "junk e-mail".
				case "unmarkasspam":
					foreach(MessageList msg in msgs)
					{
						if(GetFolderAccess(msg) < ShareAccess.EditItems) continue;
						foreach(uint u in msg.selected)
						{
							RemoteWrapper.ReportNotSpam(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, u);
							if(FolderName.ToLower() == "junk e-mail")
							{
								RemoteWrapper.CopyMessage(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, u, "Inbox", RenbeRix.Global.CurrentUser.EmailAddress);
							}
						}
						if(FolderName.ToLower() == "junk e-mail")
						{
							RemoteWrapper.DeleteMessages(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, msg.selected, true);
						}
					}
					break;
				// Purge and delete-all act on the page's current folder and are skipped while a
				// search is active.
				case "purgedeleteditems":
					if(ServerSideSearch != null) break;
					RemoteWrapper.ExpungeMessages(RenbeRix.Global.CurrentUser, ownerEmailAddress, FolderName);
					break;
				case "deleteall":
					if(ServerSideSearch != null) break;
					RemoteWrapper.ClearFolder(RenbeRix.Global.CurrentUser, ownerEmailAddress, FolderName);
					break;
				// The target folder arrives in double quotes, as in movemessage "Archive"
				// 42*Inbox*owner|43*Inbox*owner. After splitting on '"', part 1 is the folder and
				// part 2, trimmed of '|' and spaces, is the selection.
				case "movemessage":
					string[] cdom = e.Parameter.Split('"');
					string targetfolder = cdom[1];
					string mrest = cdom[2].Trim('|', ' ');
					msgs = GetSelected(mrest);
					foreach(MessageList msg in msgs)
					{
						ShareAccess msgAccess = GetFolderAccess(msg);
						if(msgAccess == ShareAccess.None) continue;
						foreach(uint u in msg.selected)
						{
							RemoteWrapper.CopyMessage(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, u, targetfolder, RenbeRix.Global.CurrentUser.EmailAddress);
						}
						// Copies always go to the current user's mailbox; sources are deleted
						// unless the access is View, so View access copies without moving.
						if(msgAccess != ZallaLio.RemoteInterface.Sharing.ShareAccess.View)
						{
							RemoteWrapper.DeleteMessages(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, msg.selected, true);
						}
					}

					break;
				// The target is "folder@user"; splitting at the last '@' gives the folder and an
				// owner in the current user's domain. EditItems access to the target is required,
				// and a target without '@' does nothing.
				case "movemessageshare":
					cdom = e.Parameter.Split('"');
					targetfolder = cdom[1];
					int aiInd = targetfolder.LastIndexOf('@');
					string targetowner = null;
					if(aiInd >= 0)
					{
						string targetUser = targetfolder.Substring(aiInd + 1);
						targetowner = targetUser + "@" + RenbeRix.Global.CurrentUser.domain;
						targetfolder = targetfolder.Substring(0, aiInd);

						if(RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(RenbeRix.Global.CurrentUser, targetUser, SharingItem.Folder, targetfolder) < ShareAccess.EditItems)
						{
							break;
						}

						mrest = cdom[2].Trim('|', ' ');
						msgs = GetSelected(mrest);
						foreach(MessageList msg in msgs)
						{
							ShareAccess msgAccess = GetFolderAccess(msg);
							if(msgAccess == ShareAccess.None) continue;
							foreach(uint u in msg.selected)
							{
								RemoteWrapper.CopyMessage(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, u, targetfolder, targetowner);
							}
							if(msgAccess != ZallaLio.RemoteInterface.Sharing.ShareAccess.View)
							{
								RemoteWrapper.DeleteMessages(RenbeRix.Global.CurrentUser, msg.owner, msg.folder, msg.selected, true);
							}
						}
					}
					break;
				}
			}
			catch(MailboxSizeLimitExceededException)
			{
				// Quota errors show a message; any other exception is caught and the callback ends
				// without output.
				ResultFailure = GlobalString("@MailboxSizeLimitExceeded");
			}
			catch(DomainSizeLimitExceededException)
			{
				ResultFailure = GlobalString("@DomainSizeLimitExceeded");
			}
			catch(Exception ex)
			{
				string a = ex.Message;
			}
		}
		/// <summary>
		/// One folder's selected message ids, with the owner's full address.
		/// </summary>
		class MessageList{
			public uint[] selected;
			public string folder;
			public string owner;
		}
		/// <summary>
		/// Share access is checked with the user part of the owner address.
		/// </summary>
		private ShareAccess GetFolderAccess(MessageList msg)
		{
			string ownerUser = msg.owner.Split('@')[0];
			return RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(RenbeRix.Global.CurrentUser, ownerUser, SharingItem.Folder, msg.folder);
		}
		/// <summary>
		/// Parses "id*folder*owner" entries separated by '|' and groups them by "folder:owner",
		/// URL-decoding folder and owner. For example, "42*Inbox*owner|43*Inbox*owner|7*Sent*owner"
		/// gives two groups, one of them with two ids.
		/// </summary>
		private MessageList[] GetSelected(string list)
		{
			string[] preselected = list.Split('|');
			Hashtable total = new Hashtable();
			foreach(string s in preselected)
			{
				if(s.Length<1) continue;

				// Entries with fewer than three parts are skipped; duplicate ids stay in their
				// group twice.
				string[] sel = s.Split('*');
				if(sel.Length<3) continue;
				uint test = 0;
				string folder = "inbox";
				string owner = RenbeRix.Global.CurrentUser.UserName;

				// If the id conversion throws, the entry keeps id 0 and the key "inbox" with no
				// owner, which the loop below turns into the current user's own inbox.
				try
				{
					test = Convert.ToUInt32(sel[0]);
					folder = HttpUtility.UrlDecode(sel[1]);
					owner = HttpUtility.UrlDecode(sel[2]);

					folder = folder + ":" + owner;
				}
				catch{}

				if(total[folder]==null)
				{
					ArrayList l = new ArrayList();
					l.Add(test);
					total[folder]=l;
				}
				else
				{
					((ArrayList)total[folder]).Add(test);
				}
			}

			MessageList[] response = new MessageList[total.Count];
			int i = 0;
			foreach(string folder in total.Keys)
			{
				string [] fldowner = folder.Split(':');
				MessageList t = new MessageList();
				// Keys holding an owner get that owner in the current user's domain; keys without
				// one use the current user's address.
				if(fldowner.Length > 1)
				{
					t.folder = fldowner[0];
					t.owner = fldowner[1] + "@" + RenbeRix.Global.CurrentUser.domain;
				}
				else
				{
					t.folder = fldowner[0];
					t.owner = RenbeRix.Global.CurrentUser.EmailAddress;
				}
				t.selected = (uint[])((ArrayList)total[folder]).ToArray(typeof(uint));
				response[i++] = t;
			}

			return response;
		}



		private void Grid1_FilterCommand(object sender, ComponentArt.Web.UI.GridFilterCommandEventArgs e)
		{
			if(RenbeRix.Global.CurrentUser == null) return;
		}

		/// <summary>
		/// Starts or clears a server-side search; the results are loaded on the grid's next data
		/// request.
		/// </summary>
		private void SearchCallback_Callback(object sender, ComponentArt.Web.UI.CallBackEventArgs e)
		{
			if(RenbeRix.Global.CurrentUser == null) return;

			//Expand out the callback parameters
			int i = e.Parameter.IndexOf(" ");
			if(i == -1) return;

			// The parameter is "newonly crit folder words..."; for example, "true subject inbox
			// quarterly report" gives new-only, Subject, folder inbox and the search text
			// "quarterly report". An empty folder part, made by two spaces in a row, searches all
			// folders.
			string[] strArray = e.Parameter.Split(' ');
			if(strArray.Length < 4) return;
			string NewOnly = strArray[0];
			string XCrit = strArray[1];
			string XFolder = HttpUtility.UrlDecode(strArray[2]);
			// Everything after the third space is joined back, so the search text can contain
			// spaces.
			string XSearch = string.Join(" ", strArray, 3, strArray.Length - 3);


			Grid1.ManualPaging = false;

			ServerSearch curSearch = new ServerSearch();
			if(XFolder=="")
			{
				curSearch.folder ="";
			}
			else
			{
				curSearch.folder = XFolder;
			}
			curSearch.search = XSearch;
			if(XCrit == "body")
				curSearch.type = MailboxSearchType.Body;
			else if(XCrit == "from")
				curSearch.type = MailboxSearchType.From;
			else if(XCrit == "to")
				curSearch.type = MailboxSearchType.To;
			else
				curSearch.type = MailboxSearchType.Subject;
			curSearch.newonly = (NewOnly=="true");
			// Empty search text removes the saved search and returns the grid to server paging.
			if(XSearch == "")
			{
				ServerSideSearch = null;
				ServerSideSearch = null;
				Grid1.ManualPaging = true;
				return;
			}
			else
			{
				ServerSideSearch = curSearch;
			}

			return;

		}
		/// <summary>
		/// An empty parameter or "page" refreshes the current folder's title and the browser title;
		/// anything else is a folder change whose folder, share flag and access replace the session
		/// values before the title is rendered.
		/// </summary>
		private void TitleCallback_Callback(object sender, ComponentArt.Web.UI.CallBackEventArgs e)
		{
			if(RenbeRix.Global.CurrentUser == null) return;
			// The browser title is written through EscapeString because it goes inside a quoted
			// script string.
			if (e.Parameter == "" || e.Parameter == "page")
			{
				FolderInfo fi = RemoteWrapper.GetFolderInfo(RenbeRix.Global.CurrentUser, ownerEmailAddress, this.FolderName);
				SetTitle(fi);
				FriendlyTitleLiteral.RenderControl(e.Output);
				e.Output.WriteLine("<script type=\"text/javascript\">document.title='" + EvbeDex.Common.TextHelper.EscapeString(this.Title) + "';</script>");
			}
			else
			{
				// Anti-XSS: fix a potential xss vulnerability where a user could send
				// a url encoded folder name that the server would "de code", thus re-introducing the attack when it was
				// asp:RenderText(), etc.
				string calledFolder;
				bool called_IsShared;
				string called_Owner;
				// The folder name is taken from the decoded argument as plain text and is not
				// URL-decoded a second time.
				ParseCallbackArgument(e.Parameter, out calledFolder, out called_IsShared, out called_Owner);
				FolderName = calledFolder;
				this.IsShared = called_IsShared;
				this.Access = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(RenbeRix.Global.CurrentUser, called_Owner, SharingItem.Folder, calledFolder);
				FolderInfo fi = RemoteWrapper.GetFolderInfo(RenbeRix.Global.CurrentUser, called_Owner + '@' + RenbeRix.Global.CurrentUser.domain, FolderName);
				SetTitle(fi);
				FriendlyTitleLiteral.RenderControl(e.Output);
			}

		}

		/// <summary>
		/// Parses arguments such as changefolder "Junk E-Mail" true owner into folder "Junk
		/// E-Mail", shared true and owner "owner". When the text does not fit, the outputs keep
		/// whatever was set so far, which can leave the folder filled and the owner empty.
		/// </summary>
		private void ParseCallbackArgument(string argument, out string folder, out bool shared, out string owner)
		{
			folder = string.Empty;
			shared = false;
			owner = string.Empty;
			string findFolder = HttpUtility.UrlDecode(argument);
			// Decoded input shorter than 13 characters (the length of "changefolder ") yields the
			// empty defaults.
			if (findFolder == null || findFolder.Length < 13)
			{
				return;
			}

			if (findFolder.Substring(0, 13).ToLower() == "changefolder ")
			{
				findFolder = findFolder.Substring(13);
			}

			// Searching from index 1 skips the opening quote and finds the closing one.
			int index = findFolder.IndexOf('\"', 1);
			if (index < 0 || findFolder.Length < (index + 1))
			{
				return;
			}

			//fix the encoding of the folder name
			folder = findFolder.Substring(0, index).Trim('\"');

			//split by the space to get the rest of the parameters
			string[] tail = findFolder.Substring(index + 1).Trim().Split(' ');
			// The remainder must be exactly two words, the shared flag and the owner; a flag
			// bool.Parse rejects stays false.
			if (tail.Length != 2)
			{
				return;
			}

			try
			{
				shared = bool.Parse(tail[0]);
			}
			catch
			{
			}

			owner = tail[1];
		}

		/// <summary>
		/// Rebuilds the actions menu for a folder named in the callback and writes its markup to
		/// the response.
		/// </summary>
		private void ButtonBarCallback_Callback(object sender, ComponentArt.Web.UI.CallBackEventArgs e)
		{
			if(RenbeRix.Global.CurrentUser == null) return;

			// Anti-XSS: fix a potential xss vulnerability where a user could send
			// a url encoded folder name that the server would "de code", thus re-introducing the attack when it was
			// asp:RenderText(), etc.
			string calledFolder;
			bool called_IsShared;
			string called_Owner;
			ParseCallbackArgument(e.Parameter, out calledFolder, out called_IsShared, out called_Owner);
			// The folder is looked up in the page's current owner mailbox, while access is
			// computed for the owner named in the callback.
			Folder fol = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetUserFolder(RenbeRix.Global.CurrentUser, ownerEmailAddress, calledFolder);
			Access = RenbeRix.HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(RenbeRix.Global.CurrentUser, called_Owner, SharingItem.Folder, calledFolder);
			RenbeRix.HelperClasses.MENU_Functions.BuildActionsMenu_MessagesCombinedMenusAJAX(ActionsMenu, this, fol, called_IsShared, Access);
			e.Output.Write(""); // Required: without it, it appears that something with rendering programmatic menus is dependent upon this,
			// and IE won't take it
			ActionsMenu.RenderControl(e.Output);
			e.Output.Write("");
		}
	}
}
