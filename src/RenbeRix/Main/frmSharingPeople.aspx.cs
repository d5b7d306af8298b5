using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using Strings = RenbeRix.HelperClasses.Strings.Main.frmSharingPeople;

namespace RenbeRix.Main
{
	/// <summary>
	/// Adds a user or a group to an item's shares, or changes the access of one already there, as
	/// frmSharingPermissions and frmSelectResource link it: mode (add, edit), people (user, group),
	/// type and data (the item), id (the user or group being edited), domainResource, wiz, and
	/// from=DS when opened in a popup window from the permissions grid.
	/// </summary>
	public class frmSharingPeople : CustomPage
	{
		protected MenuBar menuSharingPeople;
		protected EvbeDex.Web.WebControls.MenuItem btnSave;
		protected EvbeDex.Web.WebControls.MenuItem btnCancel;
		protected SettingsContainer settingsPeople;
		protected TextSetting txtUser;
		protected DropDownSetting ddGroup;
		protected DropDownSetting ddAccess;
		protected Literal litSharedWith;

		private SharingItem _item;
		private string _data;
		private WebHelper.Mode _mode;
		private bool _isUser;

		private bool IsDomainResource { get { return Request.QueryBool("domainResource", false); } }

		private bool IsPopup { get { return Request.QueryString["from"] == "DS"; } }

		protected override void OnInit(EventArgs e)
		{
			btnSave.Click += btnSave_Click;
			Load += Page_Load;
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.SharedResources;

			if (!WebHelper.Current.GetSharingItemFromQuery(out _item) || !WebHelper.Current.GetDataFromQuery(out _data))
				Response.Redirect(WebPath.VirtualAppPath, true);
			WebHelper.Current.GetMode(out _mode);
			// The wizard's link (frmSelectResource) names no people: it adds a user.
			_isUser = Request.QueryString["people"] == null || WebHelper.Current.IsPeopleUser(out _isUser) && _isUser;

			txtUser.Visible = _isUser;
			ddGroup.Visible = !_isUser;
			btnCancel.NavigateUrl = IsPopup ? "" : PermissionsUrl();
			if (IsPopup)
				btnCancel.ClientSideCommand = "ClosePopup(); return false;";

			if (IsPostBack)
				return;

			ddAccess.Items.Add(new ListItem(GlobalStrings.Sharing_Availability, ShareAccess.Availability.ToString()));
			ddAccess.Items.Add(new ListItem(GlobalStrings.Sharing_Read, ShareAccess.Read.ToString()));
			ddAccess.Items.Add(new ListItem(GlobalStrings.Sharing_Full, ShareAccess.Full.ToString()));
			if (!_isUser)
			{
				foreach (UserGroup group in RemoteWrapper.GetUserGroupCollection(Global.CurrentUser, Global.CurrentUser.Domain).CustomUserGroups)
					ddGroup.Items.Add(new ListItem(group.Name, group.Uid));
			}

			ShareUser[] users = SharedWith();
			litSharedWith.Text = Strings.SharedWith + "<br/>" + string.Join("<br/>", users.Select(u => HttpUtility.HtmlEncode(u.User ?? u.Group) + " (" + GlobalString("@Sharing_" + u.Access) + ")"));

			string id = Request.QueryString["id"];
			if (_mode == WebHelper.Mode.Edit && id != null)
			{
				ShareUser current = users.FirstOrDefault(u => string.Equals(_isUser ? u.User : u.Group, id, StringComparison.OrdinalIgnoreCase));
				txtUser.Text = id;
				txtUser.ReadOnly = true;
				if (!_isUser)
					ddGroup.SelectedValue = id;
				if (current != null && ddAccess.Items.FindByValue(current.Access.ToString()) != null)
					ddAccess.SelectedValue = current.Access.ToString();
			}
		}

		private ShareUser[] SharedWith()
		{
			return IsDomainResource
				? RemoteWrapper.GetDomainResourceShares(Global.CurrentUser, Global.CurrentUser.Domain, _data)
				: RemoteWrapper.GetShareUsers(Global.CurrentUser, _item, _data);
		}

		private string PermissionsUrl()
		{
			return string.Format("{0}Main/frmSharingPermissions.aspx?type={1}&data={2}{3}", WebPath.VirtualAppPath, _item,
				HttpUtility.UrlEncode(_data), IsDomainResource ? "&domainResource=true" : "");
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			string who = _isUser ? txtUser.Text.Trim() : ddGroup.SelectedValue;
			if (string.IsNullOrEmpty(who))
			{
				ResultFailure = Strings.Error_NoInput;
				return;
			}

			ShareUser shareUser = new ShareUser { Access = (ShareAccess)Enum.Parse(typeof(ShareAccess), ddAccess.SelectedValue) };
			if (_isUser)
				shareUser.User = who;
			else
				shareUser.Group = who;

			try
			{
				if (IsDomainResource)
					RemoteWrapper.ShareDomainResource(Global.CurrentUser, _item, _data, new[] { shareUser });
				else
					RemoteWrapper.ShareItem(Global.CurrentUser, _item, _data, new[] { shareUser });
			}
			catch (Exception ex)
			{
				ResultFailure = ex.Message;
				return;
			}

			if (IsPopup)
				ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
			else
				Response.Redirect(PermissionsUrl(), true);
		}
	}
}
