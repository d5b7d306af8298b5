using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Common.RSS;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using Strings = RenbeRix.HelperClasses.Strings.Main.frmToday;

namespace RenbeRix.UserControls.TodayPageTemplates
{
	/// <summary>
	/// The today page's news panel: the latest items of each of the user's feeds, each opening its
	/// article page.
	/// </summary>
	public class RSSToday : System.Web.UI.UserControl
	{
		private const int ItemsPerFeed = 3;

		protected Literal litNews;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			StringBuilder html = new StringBuilder("<h3>").Append(Strings.LatestRSS).Append("</h3>");
			int count = 0;
			foreach (ZallaLio.RemoteInterface.DataClasses.RSSFeedData feed in RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName).Feeds)
			{
				RSS rss;
				try
				{
					rss = UserCache.RSSFeed(feed.UID, feed.Data);
				}
				catch (Exception)
				{
					continue;
				}
				html.Append("<ul>");
				foreach (RSSItem item in rss.Items.Take(ItemsPerFeed))
				{
					html.AppendFormat("<li><a href=\"{0}Main/frmRSS_Body.aspx?ID={1}&amp;show={2}\">{3}</a></li>", EvbeDex.Web.WebPath.VirtualAppPath, feed.UID, item.UID, HttpUtility.HtmlEncode(item.Title));
					count++;
				}
				html.Append("</ul>");
			}
			litNews.Text = count == 0 ? "<h3>" + Strings.LatestRSS + "</h3><p>" + Strings.NoNews + "</p>" : html.ToString();
		}
	}
}
