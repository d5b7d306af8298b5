using System;
using System.Text;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using Strings = RenbeRix.HelperClasses.Strings.Main.frmToday;

namespace RenbeRix.UserControls.TodayPageTemplates
{
	/// <summary>
	/// The today page's mail panel: unread and total messages of the inbox and the junk folder, and
	/// the disk space the mailbox uses against its limit.
	/// </summary>
	public class MessagesToday : System.Web.UI.UserControl
	{
		protected Literal litMessages;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			string email = Global.CurrentUser.EmailAddress;
			StringBuilder html = new StringBuilder("<h3>").Append(GlobalStrings.Email).Append("</h3><ul>");
			AppendFolder(html, GlobalStrings.Inbox, email, "Inbox");
			AppendFolder(html, Strings.JunkFolder, email, "Junk E-Mail");
			html.Append("</ul><h3>").Append(Strings.DiskSpaceLimits).Append("</h3><ul>");
			DiskSpaceUsage usage = RemoteWrapper.GetDiskSpaceForUser(Global.CurrentUser, email);
			html.AppendFormat("<li>{0}: {1:N0} KB</li>", Strings.CurrentlyUsed, usage.diskSpace / 1024);
			int limit = Global.CurrentUser.MaxMailboxSize;
			html.AppendFormat("<li>{0}: {1}</li></ul>", Strings.SpaceLimit, limit > 0 ? limit + " MB" : Strings.Unlimited);
			litMessages.Text = html.ToString();
		}

		private static void AppendFolder(StringBuilder html, string label, string email, string folderName)
		{
			Folder folder;
			try
			{
				folder = RemoteWrapper.GetFolder(Global.CurrentUser, email, folderName);
			}
			catch (Exception)
			{
				return;
			}
			if (folder != null)
				html.AppendFormat("<li>{0}: {1} / {2}</li>", label, folder.UnRead, folder.TotalMessages);
		}
	}
}
