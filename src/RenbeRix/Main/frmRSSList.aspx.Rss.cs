using System.Collections.Generic;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using RSSFeedItem = ZallaLio.RemoteInterface.DataClasses.RSSFeedData;

namespace RenbeRix.Main
{
    public partial class frmRSSList
    {
        /// <summary>
        /// One row per feed of the user in the "folder" query value (the root when absent),
        /// sorted by name; a row opens the feed's items.
        /// </summary>
        private void GenerateGrid()
        {
            string folder = Request.QueryString[@"folder"] ?? "";
            var rows = new List<RSSItem>();
            var feeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
            foreach (RSSFeedItem feed in feeds.Feeds)
            {
                if ((feed.Folder ?? "") != folder)
                    continue;
                EvbeDex.Common.RSS.RSS rss = UserCache.RSSFeed(feed.UID, feed.Data);
                rows.Add(new RSSItem(feed.UID, feed.Name, rss == null ? "" : rss.Title, rss == null ? System.DateTime.MinValue : rss.LastUpdate, rss == null ? 0 : rss.Items.Length, Theme));
            }
            rows.Sort();

            HyperGrid1.Columns = new List<HGDataColumn>
            {
                new HGUrlColumn("Guid", "frmRSS.aspx?id={0}"),
                new HGCheckBoxColumn("Guid"),
                new HGImageColumn("FavIcon", "{0}"),
                new HGDataColumn("Name", GlobalStrings.Name) { HtmlEncode = true },
                new HGDataColumn("Title", GlobalStrings.Title) { HtmlEncode = true },
                new HGDataColumn("Articles", GlobalStrings.Messages),
                new HGDataColumn("LastRefreshed", GlobalStrings.LastUpdated)
            };
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DataSource = rows;
            HyperGrid1.DataBind();
        }
    }
}
