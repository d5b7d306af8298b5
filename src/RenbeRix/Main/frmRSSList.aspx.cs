/*
 * Shows the user's RSS feed subscriptions in a grid and deletes the checked feeds. Deleting edits
 * two lists: the user's own feed list, and a main feed list. In the main list, each entry's
 * LastRefreshed string holds a number that goes down by one per removal. Once it drops below 1,
 * the entry and its cached .rss and .png files are removed. RSSItem is the serializable row type
 * and computes display text and an icon URL from the feed's refresh time and cached images. After
 * each render, a startup script asks the parent frame to reload its tree when the RSS section is
 * active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using EvbeDex.Common.Utilities;
using EvbeDex.Web;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RSSFeed = ZallaLio.RemoteInterface.DataClasses.RSSData;
using RSSFeedItem = ZallaLio.RemoteInterface.DataClasses.RSSFeedData;
using RenbeRix.HelperClasses.Users;
using SmartAssembly.Attributes;
using EvbeDex.Common.XSS;

namespace RenbeRix.Main
{
    public partial class frmRSSList : CustomPage
    {
        protected MenuBar menuRssList;
        protected MenuItem btnAdd;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuContext contextRssList;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        #region Nested Items

        [Serializable]
        [DoNotObfuscateType]
        private class RSSItem : IComparable<RSSItem>
        {
            private readonly string _theme;
            private DateTime _lastRefreshed;

            private string _title;

            /// <summary>
            /// A lastRefreshed of DateTime.MinValue marks a feed not yet fetched; Title and
            /// LastRefreshed then both show the updating text.
            /// </summary>
            public RSSItem(string guid, string name, string title, DateTime lastRefreshed, int articles, string theme)
            {
                _title = title;
                _theme = theme;

                Guid = guid;
                Name = name;
                _lastRefreshed = lastRefreshed;
                Articles = articles;
            }

            public string Guid { get; private set; }

            public string Name { get; private set; }

            public int Articles { get; private set; }

            public string Title
            {
                get
                {
                    if (this._lastRefreshed == DateTime.MinValue)
                    {
                        return GlobalStrings.CurrentlyUpdating;
                    }

                    return this._title;
                }
                set
                {
                    this._title = value;
                }

            }

            /// <summary>
            /// Formats the refresh time in the user's time zone relative to today. The same day
            /// shows only the time, the previous six days show weekday and time, and older dates
            /// show the short date.
            /// </summary>
            public string LastRefreshed
            {
                get
                {
                    if (this._lastRefreshed == DateTime.MinValue)
                    {
                        return GlobalStrings.CurrentlyUpdating;
                    }

                    var nowInUserTimezone = UserInformation.GetUsersLocalTime();
                    // ToUniversalTime treats Local and Unspecified kinds as local time and leaves
                    // Utc values unchanged, before conversion to the user's zone.
                    var refreshTimeInUserTimezone = UserInformation.ConvertUtcToLocal(this._lastRefreshed.ToUniversalTime());

                    if (refreshTimeInUserTimezone.Date == nowInUserTimezone.Date)
                    {
                        return refreshTimeInUserTimezone.ToString(@"t");
                    }

                    // Example: if today is Wednesday, a refresh last Thursday (six days back)
                    // shows as Thu plus the time, while one on the previous Wednesday (seven days
                    // back) shows the date.
                    if (nowInUserTimezone.AddDays(-6).Date <= refreshTimeInUserTimezone.Date)
                    {
                        return refreshTimeInUserTimezone.ToString(@"ddd") + @", " + refreshTimeInUserTimezone.ToString(@"t");
                    }

                    return refreshTimeInUserTimezone.ToString(@"d");
                }
            }

            /// <summary>
            /// Prefers the copy in MailProcessingPath and touches its write time when found.
            /// Otherwise it copies a non-empty App_Data\RSS image there and links to it, falling
            /// back to the theme's RSS.gif.
            /// </summary>
            public string FavIcon
            {
                get
                {
                    var md5HashFile = Path.Combine(RenbeRix.HelperClasses.ZallaLioPaths.MailProcessingPath, this.Guid + @".png");
                    var md5HashFileInfo = new FileInfo(md5HashFile);
                    if (md5HashFileInfo.Exists)
                    {
                        md5HashFileInfo.LastWriteTime = DateTime.Now;
                        return WebPath.VirtualAppPath + @"MailProcessing/" + this.Guid + @".png";
                    }

                    var path = Path.Combine(Path.Combine(WebPath.PhysicalAppPath, @"App_Data\RSS"), string.Format(@"{0}.png", this.Guid));

                    var file = new FileInfo(path);
                    if (file.Exists && file.Length > 0)
                    {
                        try
                        {
                            // A failed copy still returns the MailProcessing URL below.
                            File.Copy(path, md5HashFile, true);
                        }
                        catch
                        {
                            //Eat the error, this will just prevent the icon from caching locally in MailProcessing
                        }

                        return WebPath.VirtualAppPath + @"MailProcessing/" + Guid + @".png";
                    }

                    return WebPath.VirtualAppPath + @"App_Themes/" + _theme + @"/Images/Misc/RSS.gif";
                }
            }

            #region IComparable<RSSItem> Members

            /// <summary>
            /// Orders items by Name using the culture-sensitive string.Compare.
            /// </summary>
            public int CompareTo(RSSItem other)
            {
                return string.Compare(Name, other.Name);
            }

            #endregion
        }

        #endregion

        protected override void OnInit(EventArgs e)
        {
            btnDelete.Click += btnDelete_Click;
            lnkRefresh.Click += lnkRefresh_Click;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.contextRssList.CreateContext(this.HyperGrid1, null, this.btnEdit, this.btnDelete);

            if (!IsPostBack)
            {
                var folder = Request.QueryString[@"folder"];
                // The folder query value is HTML-sanitized before it becomes part of the title.
                this.Title = string.IsNullOrEmpty(folder) ? GlobalStrings.RootFolder : $@"{GlobalStrings.RootFolder}\{XSSHelper.SanitizeForHtml(folder)}";

                GenerateGrid();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registered on every render, postbacks included. The parent reloads only when it
            // defines UpdateSection and its current section is UserRSS.
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), @"refreshTree", @"if (parent.UpdateSection && parent.currentSection=='UserRSS') parent.UpdateSection('reload');", true);
        }

        /// <summary>
        /// Each checked row value is a feed UID.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (string row in this.HyperGrid1.CheckedRows)
            {
                DeleteFeed(row);
            }

            GenerateGrid();
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        /// <summary>
        /// Both lists are saved back even when the UID is not found in them.
        /// </summary>
        private void DeleteFeed(string uid)
        {
            var feeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);

            foreach (RSSFeedItem rssFeedItem in feeds.Feeds)
            {
                if (rssFeedItem.UID == uid)
                {

                    // The break right after Remove ends the foreach before the enumerator moves
                    // over the changed collection.
                    feeds.Feeds.Remove(rssFeedItem);
                    break;
                }
            }

            RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, feeds);

            feeds = RemoteWrapper.GetMainRSSFeeds();
            foreach (RSSFeedItem rssFeedItem in feeds.Feeds)
            {
                if (rssFeedItem.UID == uid)
                {
                    int count;
                    // LastRefreshed is used as a count here: "3" becomes "2" and the entry stays,
                    // while "1" becomes "0" and the entry is removed. A value that does not parse
                    // counts as 0, so that entry is removed too.
                    int.TryParse(rssFeedItem.LastRefreshed, out count);
                    rssFeedItem.LastRefreshed = (count - 1).ToString();
                    if (count - 1 < 1)
                    {
                        feeds.Feeds.Remove(rssFeedItem);
                        try
                        {
                            // The cached feed file and icon share the UID as base name, so both
                            // are deleted along with the entry.
                            var filePath = Path.Combine(Path.Combine(WebPath.PhysicalAppPath, @"App_Data\RSS"), rssFeedItem.UID);
                            File.Delete(filePath + @".rss");
                            File.Delete(filePath + @".png");
                        }
                        catch
                        {
                            //Eat exception, if file is already deleted or in use by another thread, not a huge deal
                        }
                    }

                    break;
                }
            }

            RemoteWrapper.UpdateMainRSSFeeds(feeds);
        }
    }
}
