/*
 * Lets the user add, edit or delete an RSS feed in their own feed list while keeping a shared main
 * feed list in step. On first load the folder dropdown is filled from the user's folders, and an
 * "edit" query value fills the form from the matching feed. Saving an edit first removes the old
 * entry and lowers its main-list count, then adds the feed to the user list and either raises the
 * count for a known URL or appends it to the main list. Deleting removes the user entry, and
 * removes the main entry and its cached files once its count drops below one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using RSSFeed = ZallaLio.RemoteInterface.DataClasses.RSSData;
using RSSFeedItem = ZallaLio.RemoteInterface.DataClasses.RSSFeedData;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.Main
{
    public class frmAddRss : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveNewFeed;
		protected EvbeDex.HyperControls.DropDownSetting ddFolders;
		protected EvbeDex.HyperControls.TextSetting NewFeedName;
		protected EvbeDex.HyperControls.TextSetting NewFeedURL;

		protected override void OnInit(EventArgs e)
		{
			Load += frmAddRss_Load;
			base.OnInit(e);
		}

		void frmAddRss_Load(object sender, EventArgs e)
		{
            Title = GlobalStrings.RssFeed;

			if (!IsPostBack)
			{

				RSSFeed addr = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
				ddFolders.Items.Clear();

				// Folders are listed in string order, so a parent path such as "A" comes before
				// "A\B".
				addr.Folders.Sort();

				// An empty value stands for the root folder.
				ddFolders.Items.Add(new ListItem(GlobalStrings.RootFolder, ""));
				foreach (string folder in addr.Folders)
				{
					StringBuilder text = new StringBuilder();
					int firstIndex = folder.IndexOf('\\');
					int lastIndex = firstIndex;
					// Depth is one plus the number of backslashes: "A" gives "|-- A", and "A\B"
					// gives "|---- B".
					int nests = 1;
					while (firstIndex != -1)
					{
						nests++;
						lastIndex = firstIndex;
						firstIndex = folder.IndexOf('\\', firstIndex + 1);
					}

					if (nests > 0)
						text.Append("|");
					for (int i = 0; i < nests; i++)
					{
						text.Append("--");
					}
					if (nests > 0)
						text.Append(" ");

					// Only the last path segment is shown, and the full path stays as the value so
					// it can match a feed's Folder.
					text.Append(lastIndex != -1 ? folder.Substring(lastIndex + 1) : folder);

					ddFolders.Items.Add(new ListItem(text.ToString(), folder));
				}

				if (!string.IsNullOrEmpty(Request.QueryString["edit"]))
				{
					string editId = Request.QueryString["edit"];
					// If no feed has this UID, the form keeps its default values.
					foreach (RSSFeedItem item in addr.Feeds)
					{
						if (item.UID == editId)
						{
							NewFeedName.Text = item.Name;
							NewFeedURL.Text = item.Data;
							ddFolders.SelectedValue = item.Folder;
							break;
						}
					}
				}
				else if (!string.IsNullOrEmpty(Request.QueryString["folder"]))
					ddFolders.SelectedValue = Request.QueryString["folder"];
			}
		}

		/// <summary>
		/// Removed a feed with the matching uid
		/// </summary>
		/// <param name="UID"></param>
		private void RemoveOldFeed(string UID)
		{
			RSSFeed addr = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
			foreach (RSSFeedItem item in addr.Feeds)
			{
				if (item.UID == UID)
				{
					// The loop stops right after the removal, so enumeration never continues over
					// the changed collection.
					addr.Feeds.Remove(item);
					break;
				}
			}

			RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, addr);
		}

		/// <summary>
		/// Updates the main rss file
		/// </summary>
		/// <param name="UID">The feed uid to update</param>
		/// <param name="value">Whether to add or subtract number of subscribers</param>
		private void UpdateMainFeeds(string UID, int value)
		{
			// In the main list, LastRefreshed holds the subscriber count as text.
			RSSFeed mainaddr = RemoteWrapper.GetMainRSSFeeds();

			foreach (RSSFeedItem mainitem in mainaddr.Feeds)
			{
				if (mainitem.UID == UID)
				{
					int count;
					// A missing or non-numeric count reads as 0.
					int.TryParse(mainitem.LastRefreshed, out count);
					mainitem.LastRefreshed = (count + value).ToString();
					// Example: "3" with -1 becomes "2" and is kept, while "1" with -1 becomes 0
					// and the entry is removed.
					if (count + value < 1)
						mainaddr.Feeds.Remove(mainitem);
					break;
				}
			}
			
			RemoteWrapper.UpdateMainRSSFeeds(mainaddr);
		}

		private RSSFeedItem CreateFeed(string name, string data, string uid)
		{
			RSSFeed addr = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);

			// The folder comes from the current dropdown selection.
			RSSFeedItem item = new RSSFeedItem
			{
				Name = name,
				Data = data,
				UID = uid,
				Folder = ddFolders.SelectedValue
			};
			addr.Feeds.Add(item);
			RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, addr);

			return item;
		}

		protected void SaveNewFeed_Click(object sender, EventArgs e)
		{
			if (!ValidateSettings())
				return;

			string UID;
			if (!string.IsNullOrEmpty(Request.QueryString["edit"]))
			{
				UID = Request.QueryString["edit"];
				RemoveOldFeed(UID);
				// An edit first drops the old entry and its subscription, then re-adds it below
				// under the same UID.
				UpdateMainFeeds(UID, -1); 
			}
			else
				UID = TextHelper.HashString(NewFeedURL.Text).ToString();
			
			RSSFeedItem newItem;
			RSSFeed mainaddr = RemoteWrapper.GetMainRSSFeeds();
			//Does it already exist?-START
			if (mainaddr.Feeds.Cast<RSSFeedItem>().Any(itr => (itr.Data ?? "").EqualsInvariant(NewFeedURL.Text)))
			{
				UpdateMainFeeds(UID, 1);
				newItem =CreateFeed(NewFeedName.Text, NewFeedURL.Text, UID);
			}
			else
			//Does it already exist?-END
			{
				newItem = CreateFeed(NewFeedName.Text, NewFeedURL.Text, UID);
				mainaddr.Feeds.Add(newItem);
				RemoteWrapper.UpdateMainRSSFeeds(mainaddr);
			}

			try
			{
				// Forces a refresh of the cached feed and waits up to ten seconds, polling every
				// 20 ms; any failure is ignored and the popup still closes.
				EvbeDex.Common.RSS.RSS feed = UserCache.RSSFeed(newItem.UID, newItem.Data);
				feed.UpdateNoMatterWhat();
				DateTime waituntil = DateTime.UtcNow.AddSeconds(10);
				while (feed.IsUpdating && DateTime.UtcNow < waituntil)
					Thread.Sleep(20);  // Give the file some time to update
			}
			catch { }

			ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ReloadLeftBar(); ClosePopup();", true);
		}

		protected void DeleteImageButton_Click(object sender, EventArgs e)
		{
			string editId = Request.QueryString["edit"];
			// Without an "edit" value there is nothing to delete.
			if (string.IsNullOrEmpty(editId)) return;
			RSSFeed addr = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
			foreach (RSSFeedItem item in addr.Feeds)
			{
				if (item.UID == editId)
				{
					addr.Feeds.Remove(item);
					break;
				}
			}

			RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, addr);


			addr = RemoteWrapper.GetMainRSSFeeds();

			foreach (RSSFeedItem item in addr.Feeds)
			{
				if (item.UID == editId)
				{
					int subscribers;
					try
					{
						subscribers = Int32.Parse(item.LastRefreshed);
					}
					catch { subscribers = 0; }
					item.LastRefreshed = (subscribers - 1).ToString();

					// Only remove it if noone is using it anymore
					if (subscribers - 1 < 1)
					{
						addr.Feeds.Remove(item);

						try
						{
							string rssFolder = Path.GetFullPath(Path.Combine(WebPath.PhysicalAppPath, @"App_Data\RSS"));
							string feedLocation = Path.GetFullPath(Path.Combine(rssFolder, item.UID));
							string rssFolderPrefix = rssFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
							// The .rss and .png files are deleted only when the resolved path lies
							// inside App_Data\RSS.
							if (feedLocation.StartsWith(rssFolderPrefix, StringComparison.OrdinalIgnoreCase))
							{
								System.IO.File.Delete(feedLocation + ".rss");
								System.IO.File.Delete(feedLocation + ".png");
							}
						}
						catch { }
					}
					break;
				}
			}

			RemoteWrapper.UpdateMainRSSFeeds(addr);
		}
	}
}
