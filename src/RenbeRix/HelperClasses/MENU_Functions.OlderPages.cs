using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Web;
using ASPnetMenu = CYBERAKT.WebControls.Navigation.ASPnetMenu;
using MenuGroup = CYBERAKT.WebControls.Navigation.MenuGroup;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The top menus of the older pages (ASPnetMenu): the user's Mailbox, Address Book, Config and
	/// Help menus, and the system administrator's menu. Without script, the page's alternate menu
	/// label links each menu to Menu/frmShowMenu.aspx, which lists the same items.
	/// </summary>
	public partial class MENU_Functions
	{
		static readonly string[] UserMenuNames = { "Mailbox", "Address Book", "Compose Message", "Config", "Help" };

		public static void AddMenuBreak(MenuGroup group)
		{
			group.Items.Add().CssClass = CLASS_MENU_BREAK;
		}

		public static void AddMenuBreakDark(MenuGroup group)
		{
			group.Items.Add().CssClass = CLASS_MENU_BREAK_DARK;
		}

		/// <summary>
		/// The user's menus on the page's menu bar, and their links on the alternate menu label.
		/// </summary>
		public static void BuildDynamicMenu(ASPnetMenu menu, CustomPage thePage, ref Label lblAltMenu)
		{
			menu.TopGroup.Items.Clear();
			VirtualMenuItem.BuildMenu("Mailbox", menu, GetUserMailboxMenu());
			VirtualMenuItem.BuildMenu("Address Book", menu, GetUserAddressBookMenu());
			VirtualMenuItem.BuildMenu("Compose Message", menu, new VirtualMenuItem[] { new VirtualMenuItem("Compose Message", WebPath.VirtualAppPath + "Main/frmCompose.aspx") });
			VirtualMenuItem.BuildMenu("Config", menu, GetUserConfigMenu());
			VirtualMenuItem.BuildMenu("Help", menu, GetUserHelpMenu());

			if (lblAltMenu == null)
				return;
			StringBuilder links = new StringBuilder();
			foreach (string name in UserMenuNames)
			{
				if (links.Length > 0)
					links.Append(" | ");
				if (name == "Compose Message")
					links.AppendFormat("<a href=\"{0}Main/frmCompose.aspx\">{1}</a>", WebPath.VirtualAppPath, name);
				else
					links.AppendFormat("<a href=\"#\" onclick=\"window.open('{0}Menu/frmShowMenu.aspx?MenuItem={1}', 'menu', 'width=250,height=300'); return false;\">{2}</a>",
						WebPath.VirtualAppPath, HttpUtility.UrlEncode(name), name);
			}
			lblAltMenu.Text = links.ToString();
		}

		/// <summary>
		/// The system administrator's menu on the older settings pages' menu bar.
		/// </summary>
		public static void BuildAdminMenu(ASPnetMenu menu, CustomPage thePage)
		{
			string path = WebPath.VirtualAppPath;
			menu.TopGroup.Items.Clear();
			VirtualMenuItem.BuildMenu("Domains", menu, new VirtualMenuItem[] {
				new VirtualMenuItem("Manage Domains", path + "SystemAdmin/frmManageDomains.aspx") });
			VirtualMenuItem.BuildMenu("Settings", menu, new VirtualMenuItem[] {
				new VirtualMenuItem("SMTP", path + "SystemAdmin/frmSMTPSettings.aspx"),
				new VirtualMenuItem("POP3", path + "SystemAdmin/frmPOP3Settings.aspx"),
				new VirtualMenuItem("IMAP4", path + "SystemAdmin/frmIMAP4Settings.aspx"),
				new VirtualMenuItem("Spam", path + "SystemAdmin/frmGeneralSpamSettings.aspx"),
				new VirtualMenuItem("IP Access", path + "SystemAdmin/frmIPBlackListWhiteList.aspx"),
				new VirtualMenuItem("SMTP Authentication Bypass", path + "SystemAdmin/frmIPBypassForSMTPAuthentication.aspx"),
				new VirtualMenuItem("SMTP Kill List", path + "SystemAdmin/frmSmtpKillList.aspx") });
			VirtualMenuItem.BuildMenu("Manage", menu, new VirtualMenuItem[] {
				new VirtualMenuItem("Spool", path + "frmManageSpool.aspx"),
				new VirtualMenuItem("Connections", path + "SystemAdmin/frmConnections.aspx"),
				new VirtualMenuItem("Blocked IPs", path + "SystemAdmin/frmCurrentlyBlockedIPs.aspx"),
				new VirtualMenuItem("Server Statistics", path + "SystemAdmin/frmServerStatistics.aspx"),
				new VirtualMenuItem("Domain Statistics", path + "SystemAdmin/frmSystemDomainStatistics.aspx") });
			VirtualMenuItem.BuildMenu("Help", menu, new VirtualMenuItem[] { new VirtualMenuItem("Help", GetHelpURL()) });
		}

		public static ICollection GetUserMailboxMenu()
		{
			string path = WebPath.VirtualAppPath;
			return new VirtualMenuItem[] {
				new VirtualMenuItem("Inbox", path + "Main/" + ZallaLioPaths.UserDefaultPage),
				new VirtualMenuItem("View All Folders", path + "Main/frmViewAllFolders.aspx"),
				new VirtualMenuItem("Add Folder", path + "Main/frmAddFolder.aspx") };
		}

		public static ICollection GetUserAddressBookMenu()
		{
			string path = WebPath.VirtualAppPath;
			return new VirtualMenuItem[] {
				new VirtualMenuItem("View Contacts", path + "Main/AddressBook/frmViewContacts.aspx"),
				new VirtualMenuItem("Add Contact", path + "Main/AddressBook/frmAddEditContact.aspx") };
		}

		public static ICollection GetUserConfigMenu()
		{
			string path = WebPath.VirtualAppPath;
			return new VirtualMenuItem[] {
				new VirtualMenuItem("My Settings", path + "Main/frmMySettings.aspx"),
				new VirtualMenuItem("Content Filtering", path + "Main/frmMyContentFiltering.aspx"),
				new VirtualMenuItem("My Statistics", path + "Main/frmMyStatistics.aspx") };
		}

		public static ICollection GetUserHelpMenu()
		{
			return new VirtualMenuItem[] { new VirtualMenuItem("Help", GetHelpURL()) };
		}
	}
}
