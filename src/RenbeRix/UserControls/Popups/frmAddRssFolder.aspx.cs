/*
 * Creates an RSS folder or renames and moves one, where folders are a flat list of
 * backslash-separated paths and each feed carries its folder path. The first load builds a
 * dropdown with a root entry whose value is empty, plus indented entries, and preselects the
 * parent from "edit" or "parent". On save, fresh RSS data is read. An edit rewrites the folder,
 * every path under it and the matching feed folders. An add creates any missing ancestors and then
 * the folder itself. The whole RSS data is then written back, and the popup closes through startup
 * script.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RSSFeed = ZallaLio.RemoteInterface.DataClasses.RSSData;
using RSSFeedItem = ZallaLio.RemoteInterface.DataClasses.RSSFeedData;
using EvbeDex.Common.XSS;
using EvbeDex.Common.Utilities;

namespace RenbeRix.UserControls.Popups
{
	/// <summary>
	/// This control allows you to create a new rss folder.
	/// </summary>
    public partial class frmAddRssFolder : CustomPage
	{
		/// <summary>
		/// On page initializaiton.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			SaveButton.Click += SaveButton_Click;

			base.OnInit(e);
		}

		/// <summary>
		/// On page load.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.Folder;

			RSSFeed rd = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);

			if (!IsPostBack)
			{
				SetupFolders(rd);
				if (Request.QueryString["edit"] != null)
				{
					lblOldFolderName.Visible = true;
					lblOldFolderName.Text = Request.QueryString["edit"];
					if (lblOldFolderName.Text.Contains("\\"))
					{
						int lastLocation = lblOldFolderName.Text.LastIndexOf('\\');
						// For example, "News\Tech\Old" gives the parent path "news\tech", which is
						// then matched against the dropdown values.
						string folderPath = lblOldFolderName.Text.Substring(0, lastLocation).ToLowerInvariant();
                        foreach (System.Web.UI.WebControls.ListItem item in ddFolders.Items)
                        {
                            if (item.Value.EqualsInvariant(folderPath))
                            {
                                ddFolders.SelectedValue = item.Value;
                            }
                        }
					    lblOldFolderName.Text = lblOldFolderName.Text.Substring(lastLocation + 1);
					}

					lblOldFolderName.Text = XSSHelper.SanitizeForHtml(Request.QueryString["edit"]);
				}
				else if (Request.QueryString["parent"] != null)
				{
					string parentName = Request.QueryString["parent"].ToLowerInvariant();

                    foreach (System.Web.UI.WebControls.ListItem item in ddFolders.Items)
                    {
                        if (item.Value.EqualsInvariant(parentName))
                        {
                            ddFolders.SelectedValue = item.Value;
                        }
                    }
				}
			}
		}

		/// <summary>
		/// On save click.
		/// </summary>
		private void SaveButton_Click(object sender, EventArgs e)
		{
			if (!ValidateSettings()) return;

			if (Request.QueryString["edit"] != null)
			{
				// The data is reread on save rather than reusing the copy loaded in Page_Load.
				RSSFeed rdf = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
				string oldPath = Request.QueryString["edit"];
                // The trailing backslash makes "News\Tech" match "News\Tech\AI" but not
                // "News\Technology".
                string pathMatchString = oldPath + "\\";
				string newPath = ddFolders.SelectedValue + "\\" + txtFolderName.Text;

				// With the root selected (value ""), "\Sports" is trimmed to "Sports".
				newPath = newPath.Trim(new[] { '\\' });
				// The loop runs over a copy because Remove and Add change rdf.Folders, and
				// changing a List while enumerating it directly throws.
				foreach (string folder in new List<string>(rdf.Folders))
				{
                    // This one is the same folder
                    if (string.Compare(folder, oldPath, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        rdf.Folders.Remove(folder);
                        rdf.Folders.Add(newPath);
                        continue;
                    }

					// Change all subfolders of this folder
                    if (folder.StartsWithInvariant(pathMatchString))
					{
						rdf.Folders.Remove(folder);
                        // For example, with old path "News\Tech" and new path "Sports",
                        // "News\Tech\AI".Substring(9) gives "\AI", so the folder becomes
                        // "Sports\AI".
                        rdf.Folders.Add(newPath + folder.Substring(pathMatchString.Length - 1));
					}
				}

				// Move all feeds in these folders
				foreach (RSSFeedItem item in rdf.Feeds)
				{
                    // This is a subfolder of the search folder
                    if (item.Folder.StartsWithInvariant(pathMatchString))
					{
                        item.Folder = newPath + item.Folder.Substring(pathMatchString.Length - 1);
					}
                    // This is the exact search folder
                    else if (string.Compare(item.Folder, oldPath, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        item.Folder = newPath;
                    }
				}

				// The script runs on the client only after this response, which is sent after the
				// update below.
				ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ReloadLeftBar(); ClosePopup();", true);
				RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, rdf);
			}
			else
			{
                RSSFeed rdf = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
				string folder = ddFolders.SelectedValue + "\\" + txtFolderName.Text;
				folder = folder.Trim(new[] { '\\' });
				// Missing ancestors are added before the folder itself. The folder is added only
				// if no existing entry equals it.
				MakeSureParentExists(rdf.Folders, folder);

                bool exists = false;
                foreach (string existingFolder in rdf.Folders)
                {
                    if (existingFolder.EqualsInvariant(folder))
                    {
                        exists = true;
                    }
                }
                if (!exists)
                {
                    rdf.Folders.Add(folder);
                }
				ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ReloadLeftBar(); ClosePopup();", true);
				RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, rdf);
			}
		}

		/// <summary>
		/// Make sure the parent folders exist.
		/// This is used to create things like \Parent\Subfolder when only \Parent exists. 
		/// It will create \Parent\Subfolder and \Parent.
		/// </summary>
		private void MakeSureParentExists(List<string> folders, string folder)
		{
			// For "A\B\C", the recursion reaches "A", which has no separator and returns. On the
			// way back it adds "A" and then "A\B" if missing. The folder passed in is not added
			// here.
			int lastLocation = folder.LastIndexOf('\\');
			if (lastLocation == -1) return;
			string parentFolder = folder.Substring(0, lastLocation);

			MakeSureParentExists(folders, parentFolder);

            bool exists = false;
            foreach (string existingFolder in folders)
            {
                if (existingFolder.EqualsInvariant(parentFolder))
                {
                    exists = true;
                }
            }
            if (!exists)
            {
                folders.Add(parentFolder);
            }
		}

		/// <summary>
		/// Perform setup on folders.
		/// </summary>
		private void SetupFolders(RSSFeed rd)
		{
			ddFolders.Items.Clear();
			// The paths are sorted in place, so a folder precedes its own subfolders, because a
			// prefix sorts before its extensions.
			rd.Folders.Sort();

			// The root value is empty, which is why the save paths start with a backslash that is
			// then trimmed.
			ddFolders.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.RootFolder, ""));

			foreach (string folder in rd.Folders)
			{
				StringBuilder sb = new StringBuilder();
				int location = folder.IndexOf('\\');
				int lastLocation = location;
				int nesting = 1;
				// The nesting count is one more than the number of separators. "A" gives 1, shown
				// as "|-- A", and "A\B" gives 2, shown as "|---- B".
				while (location != -1)
				{
					nesting++;
					lastLocation = location;
					location = folder.IndexOf('\\', location + 1);
				}

				if (nesting > 0) sb.Append("|");
				for (int i = 0; i < nesting; i++) sb.Append("--");
				if (nesting > 0) sb.Append(" ");

				// Only the last path segment is displayed, while the item value keeps the full
				// path.
				sb.Append(lastLocation != -1 ? folder.Substring(lastLocation + 1) : folder);

				ddFolders.Items.Add(new System.Web.UI.WebControls.ListItem(sb.ToString(), folder));
			}
		}
	}
}
