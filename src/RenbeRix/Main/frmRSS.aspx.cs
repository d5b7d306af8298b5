/*
 * Shows one of the current user's RSS feeds as a grid of its items and marks which items were
 * already seen. On load, GenerateGrid fetches the user's feed list and picks the feed named by the
 * id query value, or the first feed when there is none. It hands that feed to PopulateGrid, which
 * refreshes the site icon, builds the grid columns and binds the items. The newest item's title is
 * written back to the feed entry and saved, while the value read on the first request stays in
 * view state so that postbacks mark items the same way. The force-update button refreshes the
 * cached feed before rebuilding the grid.
 */
using System;
using System.Linq;
using System.Web.UI;
using RSSFeed = ZallaLio.RemoteInterface.DataClasses.RSSData;
using RSSFeedItem = ZallaLio.RemoteInterface.DataClasses.RSSFeedData;
using EvbeDex.Common.RSS;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using EvbeDex.Common.XSS;
using Strings = RenbeRix.HelperClasses.Strings.Main.frmRSS;

namespace RenbeRix.Main
{
  public class frmRSS : CustomPage
  {
    protected MenuBar menuRss;
    protected MenuItem btnRead2;
    protected MenuItem btnRefresh;
    protected MenuContext contextRss;
    protected UpdatePanel UP1;
    protected HyperGrid HyperGrid1;

    protected override void OnInit(EventArgs e)
    {
        this.Load += new System.EventHandler(this.frmRSS_Load);
      base.OnInit(e);
    }

    private void frmRSS_Load(object sender, EventArgs e)
    {
      Title = GlobalStrings.RssFeed;
      ((InnerSplit)Master).HideFilterBar();

      // The context menu is tied to the grid on every request, postbacks included, not only on the
      // first one.
      contextRss.CreateContext(HyperGrid1, this.btnRead2);

      if (!IsPostBack)
      {
        // The startup script asks the parent frame to reload its section only if that frame has
        // UpdateSection and is showing the UserRSS section.
        if (!String.IsNullOrEmpty(Request.QueryString["refreshTree"]))
          ScriptManager.RegisterStartupScript(Page, GetType(), "refreshTree", "if (parent.UpdateSection && parent.currentSection=='UserRSS') parent.UpdateSection('reload');", true);
        HyperGrid1.UseAutoSelect = true;
        // The grid is built here only on the first request; later rebuilds come from the grid's
        // regenerate event or the force-update button.
        GenerateGrid();
      }
    }

    /// <summary>
    /// One session key is shared by every feed, and the property reads 0 when nothing has been
    /// stored; only the force-update button writes it, always with 0.
    /// </summary>
    private int SavedPageNum
    {
      get
      {
        if (Session["LastRSSSavedPageNum"] == null)
          return 0;
        return (int) Session["LastRSSSavedPageNum"];
      }
      set
      {
        Session["LastRSSSavedPageNum"] = value;
      }
    }

    public void GenerateGrid()
    {
      bool loadAll = false;
      string rssID = Request.QueryString["id"];
      // A missing id shows the first feed in the list, because the loop stops after its first
      // match; an empty id is not missing and matches only a feed whose UID is empty.
      if (rssID == null)
        loadAll = true;
      RSSFeed feed = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
      foreach (RSSFeedItem item in feed.Feeds)
      {
        if (item.UID == rssID || loadAll)
        {
          // This is captured only on the first request. PopulateGrid overwrites LastRefreshed with
          // the newest title, so reading it again on a postback would mark every item as read.
          if (!IsPostBack)
            ViewState["__lastread"] = item.LastRefreshed;
          PopulateGrid(item);
          // The whole list is saved so that the LastRefreshed value set in PopulateGrid persists
          // to the next visit; if no feed matches, nothing is bound or saved.
          RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, feed);
          break;
        }
      }
    }

    private void SetTitle(EvbeDex.Common.RSS.RSS rss, RSSFeedItem item)
    {
      TimeSpan span = DateTime.Now.Subtract(rss.LastUpdate);

      // An age over 1000 days is shown as currently updating rather than as a number of days.
      if (span.TotalDays > 1000)
        Title = XSSHelper.SanitizeForHtml(item.Name) + " (" + GlobalStrings.CurrentlyUpdating + ")";
      else
      {
        // Picks the largest unit whose total is above one. For 1 day 3 hours, TotalDays is 1.125,
        // so span.Days is 1 and the singular day format is used; for 90 minutes, TotalHours is
        // 1.5, so span.Hours is 1.
        var updateTime = span.TotalDays > 1 ? ResourceStringHelper.FormatItemCounter(span.Days, GlobalStrings.DayFormatString, GlobalStrings.DaysFormatString)
          : (span.TotalHours > 1 ? ResourceStringHelper.FormatItemCounter(span.Hours, GlobalStrings.HourFormatString, GlobalStrings.HoursFormatString)
          : ResourceStringHelper.FormatItemCounter(span.Minutes, GlobalStrings.MinuteFormatString, GlobalStrings.MinutesFormatString));

        // Under five minutes only the sanitized feed name is shown, with no age.
        Title = span.TotalMinutes < 5 ? XSSHelper.SanitizeForHtml(item.Name) : XSSHelper.SanitizeForHtml(item.Name) + " (" + String.Format(Strings.LastUpdated, updateTime) + ")";
      }
    }

    protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
    {
      GenerateGrid();
    }

    private void PopulateGrid(RSSFeedItem item)
    {
        #region Generate Favicon
        try
        {
            // Icon work runs first, and any failure, including a feed address that is not an
            // absolute URI, is swallowed so it never stops the grid from loading.
            string rssPath = System.IO.Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, @"App_Data\RSS");
            if (!System.IO.Directory.Exists(rssPath))
                System.IO.Directory.CreateDirectory(rssPath);

            Uri myUri = new Uri(item.Data);

            GetNewIconIfNeccesary(rssPath, myUri, item.UID);

        }
        catch { }

        #endregion
        // Missing view state gives an empty string.
        string lastread = ((string)ViewState["__lastread"]) ?? "";
        EvbeDex.Common.RSS.RSS rss = UserCache.RSSFeed(item.UID, item.Data);

        SetTitle(rss, item);
        //Convert Readonly Collection to IList
        var sortedItems = new System.Collections.Generic.List<RSSItem>(rss.Items);
        bool hasObjects = false;
        bool read_set = true;
        bool first = true;
        foreach (RSSItem ri in sortedItems)
        {
          // The first item's title becomes the feed's new LastRefreshed, which GenerateGrid saves
          // after this method returns.
          if (first)
            item.LastRefreshed = ri.Title;
          first = false;
          // Items before the one whose title equals lastread stay unread, and that item and all
          // later ones are read. With lastread B and items A, B, C, only A is unread; if no title
          // matches, all items are unread.
          if (lastread == ri.Title)
            read_set = false;
          ri.read = !read_set;
          // One item with a date is enough to add the date line to the title column.
          if (!string.IsNullOrEmpty(ri.DateString))
              hasObjects = true;
          // Double-click opens the item's own link, or the body page with the feed id and item UID
          // when the item has no link.
          ri.DblClickLink = !string.IsNullOrEmpty(ri.Link) ? ri.Link : "frmRSS_Body.aspx?ID=" + item.UID + "&show=" + ri.UID;
        }
        
        //Pretty much creates a new grid by generating data columns, so we clear the default columns
        HyperGrid1.Columns = new System.Collections.Generic.List<HGDataColumn>();
        HyperGrid1.PreviewUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("UID", "frmRSS_Body.aspx?ID=" + item.UID + "&show={0}"));
        HyperGrid1.PreviewPaneCallback = "NavPreviewPane";
        HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("DblClickLink", "{0}"));
        HyperGrid1.DoubleClickCallback = "NavToLink";
        if (!hasObjects)
          HyperGrid1.AddColumn(new HGMultiLineData("Title", new HGMultiLineData.HGMultiHeaderItem[] { new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Subject) }));
        else
          HyperGrid1.AddColumn(new HGMultiLineData("Title,DateString", new HGMultiLineData.HGMultiHeaderItem[] { new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Subject), new HGMultiLineData.HGMultiHeaderItem(" / "), new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Date) }));
        // These settings apply to the title column just added, which is the last column.
        HyperGrid1.Columns[HyperGrid1.Columns.Count-1].HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Left;
        HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].InsertWBRs = true;
        ((HGMultiLineData)HyperGrid1.Columns[HyperGrid1.Columns.Count - 1]).HideOverflow = true;
        HyperGrid1.FlagsColumn = new HGFlagsColumn("IsNew");
        HyperGrid1.DataSource = sortedItems;
        HyperGrid1.DataBind();
    }

        //Check if we need to create the icon, or refresh it.
        private static void GetNewIconIfNeccesary(string rssPath, Uri myUri, string uid)
        {
            try
            {
                // The icon file is named after the feed UID, giving one icon path per feed.
                string iconPath = System.IO.Path.Combine(rssPath, uid + @".png");

                bool createNewIcon = false;
                if (System.IO.File.Exists(iconPath))
                {
                    //Create a new icon if the icon is more then 7 days old, or the last edit time is in the future
                    System.IO.FileInfo iconInfo = new System.IO.FileInfo(iconPath);

                    if (iconInfo.LastWriteTime > DateTime.Now || iconInfo.LastWriteTime.AddDays(7) < DateTime.Now)
                        createNewIcon = true;
                }
                else
                {
                    //If it doesn't exist, create it
                    createNewIcon = true;
                }

                // Only the FavIcon constructor is called, with an http root URL built from the
                // feed's host and the .png path.
                if (createNewIcon)
                {
                    EvbeDex.Common.IO.Rss.FavIcon iconImageObject = new EvbeDex.Common.IO.Rss.FavIcon("http://" + myUri.Host + "/", iconPath);
                }
            }
            catch { }
        }

    protected void ForceUpdateButton_Click(object sender, EventArgs e)
    {
      var uid = "";

      // With no id, the first feed is used, as in GenerateGrid; an empty id matches only a feed with an empty UID.
      if (Request.QueryString["id"] != null && Request.QueryString["id"] != "")
        uid = Request.QueryString["id"];

      RSSFeed feed = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
      if (Request.QueryString["id"] == null && feed.Feeds.Count > 0)
        uid = ((RSSFeedItem)feed.Feeds[0]).UID;
      // SingleOrDefault throws if two feeds share the UID, and that exception is outside the try
      // below.
      RSSFeedItem item = feed.Feeds.Cast<RSSFeedItem>().SingleOrDefault(p => p.UID == uid);
      if (item != null)
      {
        try
        {
            EvbeDex.Common.RSS.RSS rss = UserCache.RSSFeed(uid, item.Data);
            TimeSpan span = DateTime.Now.Subtract(rss.LastUpdate);
            // A feed updated within the last minute is not forced again. Otherwise the update
            // starts and the request polls every 20 ms for up to 5 seconds, then continues whether
            // or not the update finished.
            if (span.TotalMinutes > 1)
            {
              rss.UpdateNoMatterWhat();
              DateTime start = System.DateTime.UtcNow.AddSeconds(5);
              while (rss.IsUpdating && DateTime.UtcNow < start)
                System.Threading.Thread.Sleep(20);
            }
        }
        catch { }
        // The page number is reset and the grid rebuilt even when the update failed, because the
        // try swallows errors.
        SavedPageNum = 0;
        GenerateGrid();
      }
      else
      {
        foreach (RSSFeedItem tempItem in feed.Feeds)
        {
          if (tempItem.UID == uid)
          {
            try
            {
                EvbeDex.Common.RSS.RSS rss = UserCache.RSSFeed(uid, tempItem.Data);
                TimeSpan span = DateTime.Now.Subtract(rss.LastUpdate);
                if (span.TotalMinutes > 1)
                {
                  rss.UpdateNoMatterWhat();
                  DateTime start = System.DateTime.UtcNow.AddSeconds(5);
                  while (rss.IsUpdating && DateTime.UtcNow < start)
                    System.Threading.Thread.Sleep(20);
                }
            }
            catch { }
            SavedPageNum = 0;
            GenerateGrid();
          }
        }
      }
    }
  }
}
