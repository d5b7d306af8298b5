/*
 * Renders one RSS article for the preview pane: the ID query value selects the user's feed and
 * Show selects the item within it. The item is found by hashing each item's title, description and
 * date string and comparing the hash text with Show. Plain fields are HTML-encoded, the article
 * body goes through XSSHelper.SanitizeForHtml, and the item link is emitted only for absolute http
 * or https addresses.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using RSSFeed = ZallaLio.RemoteInterface.DataClasses.RSSData;
using RSSFeedItem = ZallaLio.RemoteInterface.DataClasses.RSSFeedData;
using EvbeDex.Common.RSS;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using EvbeDex.Common.XSS;

namespace RenbeRix.Main
{
	public class frmRss_Body : CustomPage
	{
    protected ButtonBarIcon btnPlaceholder;
    protected Literal litTitle;
    protected Literal litDesc;
    protected Literal litSub;
    protected Literal litDate;
    protected Literal litArticle;

    public string PassedID { get; set; }
    public string PassedShow { get; set; }

    protected override void OnInit(EventArgs e)
    {
      // Missing values become empty strings, so Load can test both with plain comparisons.
      PassedID = Request.QueryString["ID"] ?? "";
      PassedShow = Request.QueryString["Show"] ?? "";
      this.Load += new System.EventHandler(this.frmRss_Body_Load);
      base.OnInit(e);
    }

    private void frmRss_Body_Load(object sender, EventArgs e)
    {
      Title = GlobalStrings.RssFeed;
      // If either value is missing, the page has only its title.
      if (PassedID == "" || PassedShow == "")
        return;

      RSSFeed feed = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
      RSSFeedItem item = feed.Feeds.Cast<RSSFeedItem>().FirstOrDefault(p => p.UID == PassedID);
      if (item != null)
        ShowArticle(item);
    }

	  private void ShowArticle(RSSFeedItem item)
	  {
      try
      {
        string rssPath = System.IO.Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, @"App_Data\RSS");
        if (!System.IO.Directory.Exists(rssPath))
          System.IO.Directory.CreateDirectory(rssPath);

        EvbeDex.Common.RSS.RSS rss = UserCache.RSSFeed(item.UID, item.Data);
        // A null feed is turned into an exception so that the catch below leaves the literals
        // empty, as with any other failure.
        if (rss == null)
          throw new Exception("InvalidRSSFeed");

        // The first item whose hash, as text, equals Show is chosen, so items with identical
        // title, description and date cannot be told apart.
        RSSItem rssItem = rss.Items.Select(ri => new { ri, hash = TextHelper.HashString(ri.Title + ri.Description + ri.DateString) }).Where(a => a.hash.ToString() == PassedShow).Select(a => a.ri).FirstOrDefault();
        if (rssItem != null)
        {
          // Header fields are filled only when the master page is an InnerPreview; the literals
          // are set either way.
          InnerPreview master = Master as InnerPreview;
          if (master != null)
          {
            master.PrimaryText = System.Web.HttpUtility.HtmlEncode(rss.Title);
            if (rss.Description.HasValue())
              master.PrimaryText += " - " + System.Web.HttpUtility.HtmlEncode(rss.Description);
            master.SecondaryText.Add(FormatItemLink(rssItem));
            if (rssItem.DateString.HasValue())
              master.SecondaryText.Add(System.Web.HttpUtility.HtmlEncode(rssItem.DateString));
          }

          //Passed to the outer control
          litTitle.Text = System.Web.HttpUtility.HtmlEncode(rss.Title);
          litDesc.Text = System.Web.HttpUtility.HtmlEncode(rss.Description);
          litSub.Text = FormatItemLink(rssItem);
          litDate.Text = System.Web.HttpUtility.HtmlEncode(rssItem.DateString);
          litArticle.Text = XSSHelper.SanitizeForHtml(rssItem.Description);
        }
      }
      catch { }
	  }

    private static string FormatItemLink(RSSItem rssItem)
    {
      string href = "#";
      Uri uri;
      // The link is trimmed and must parse as an absolute http or https URI. An empty link or an
      // ftp link leaves href as "#", and the title is always HTML-encoded.
      if (!String.IsNullOrEmpty(rssItem.Link) && Uri.TryCreate(rssItem.Link.Trim(), UriKind.Absolute, out uri) &&
          (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        href = uri.AbsoluteUri;
      return String.Format("<a href=\"{0}\" target=\"_blank\">{1}</a>", System.Web.HttpUtility.HtmlAttributeEncode(href), System.Web.HttpUtility.HtmlEncode(rssItem.Title));
    }
	}
}
