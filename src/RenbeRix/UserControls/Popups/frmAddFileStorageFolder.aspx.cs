/*
 * Creates a file storage folder or renames and moves one, for the current user. Each load fetches
 * the user's file store. The first load fills a dropdown with the root folder and an indented,
 * name-sorted tree of subfolders. The "edit" query value is the full path of the folder being
 * renamed, and "parent" preselects the parent folder. On save, the name is checked, then the
 * folder is renamed or added remotely. Startup script then reloads the left bar and closes the
 * popup, while a duplicate folder is reported as an error.
 */
using System;
using System.Text;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.Config.FileStorage;
using EvbeDex.Common.Utilities;
using EvbeDex.Web;
using EvbeDex.Common.XSS;
using EvbeDex.Web.Rendering;
using System.Web.UI.WebControls;

namespace RenbeRix.UserControls.Popups
{
	/// <summary>
	/// This control allows you to create or edit a new file stoarage folder.
	/// </summary>
    public partial class frmAddFileStorageFolder : CustomPage
	{
		/// <summary>
		/// On page init.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			SaveButton.Click += SaveButtonOnClick;
		}

		/// <summary>
		/// On page load.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.Folder;
			txtFolderName.Focus();

			FileStoreData storeData = RemoteWrapper.GetFileStore(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
			// This is registered on every request, postbacks included, so the client resize runs
			// after each response.
			ScriptManager.RegisterStartupScript(Page, GetType(), "ResizeWindow", "document.ResizeEvent();", true);

			if (!IsPostBack)
			{
				// The list and the selection are built only on the first load; on postbacks they
				// come back from view state.
				SetupFolders(storeData);

				if (Request.QueryString["edit"] != null)
				{
                    // strip off the trailing slash
                    lblOldFolderName.Visible = true;
				    // For example, edit "Root\Docs\Old\" becomes "Root\Docs\Old" here, and the
				    // label then shows "Old".
				    var path = Request.QueryString["edit"].TrimEnd(new[] {'\\'});

                    // get just the name
				    lblOldFolderName.Text = path;
                    if (lblOldFolderName.Text.Contains("\\"))
                    {
                        int lastLocation = lblOldFolderName.Text.LastIndexOf('\\');
                        string folderName = lblOldFolderName.Text.Substring(lastLocation + 1);
                        lblOldFolderName.Text = folderName;
                    }

					// after getting the short name, encode it
					lblOldFolderName.Text = XSSHelper.SanitizeForHtml(lblOldFolderName.Text);
					
					// Select the correct parent
                    ddFolders.SelectedValue = Request.QueryString["parent"];
				}
				else if (Request.QueryString["parent"] != null)
				{
					// Each item value is compared with the lowercased parent. If several items
					// match, the last one stays selected.
					string parentName = Request.QueryString["parent"].ToLowerInvariant();

					foreach (ListItem child in ddFolders.Items)
					{
                        if (child.Value.EqualsInvariant(parentName))
						{
							ddFolders.SelectedValue = child.Value;
						}
					}
				}
			}
		}

		/// <summary>
		/// On the Save button click
		/// </summary>
		private void SaveButtonOnClick(object sender, EventArgs args)
		{
			if (!ValidateSettingsAndResize()) return;

			string folderName = txtFolderName.Text.Trim();
            // ".", ".." and names that are empty after trimming are rejected before any remote
            // call.
            if (folderName.EqualsInvariant("..") || folderName.EqualsInvariant(".") || folderName.IsNullOrEmpty())
			{
                ResultFailure = Strings.UserControls.Popups.frmAddFileStorageFolder.Error_InvalidFolderName;
                return;
			}

            try
            {
                if (Request.QueryString["edit"] != null)
                {
                    string fromPath = Request.QueryString["edit"]; // old fully-qualified path
                    string newName = txtFolderName.Text.Trim();
                    string parentPath = ddFolders.SelectedValue;
                    string stripped = fromPath.TrimEnd(new[] { '\\' });
                    // For example, "Root\Docs\Old\" is stripped to "Root\Docs\Old", which gives
                    // the old name "Old".
                    string oldFolderName = stripped.Substring(stripped.LastIndexOf("\\") + 1);

                    if (newName.IsNullOrEmpty()) newName = oldFolderName;

                    RemoteWrapper.RenameStorageFolder(Global.CurrentUser, Global.CurrentUser.Domain,
                        Global.CurrentUser.UserName, fromPath, newName, parentPath);
                    // The parent path and the new name are joined with no separator added here, so
                    // the form of the new path depends on how the parent value ends.
                    var newParentPath = parentPath + newName;

                    // The client receives the old path and the stored-files URL for the new path,
                    // both escaped for a script string, and then reloads the left bar and closes
                    // the popup.
                    ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow",
                        string.Format(
                            "parent.ChangeStorageFoldersIfNeccesary('{0}','{1}Main/frmStoredFiles.aspx?path={2}'); ReloadLeftBar(); ClosePopup();",
                            fromPath.SanitizeForScript(), WebPath.VirtualAppPath, newParentPath.SanitizeForScript()), true);
                }
                else
                {
                    RemoteWrapper.AddStorageFolder(Global.CurrentUser, Global.CurrentUser.Domain,
                        Global.CurrentUser.UserName, ddFolders.SelectedValue, txtFolderName.Text.Trim());
                    ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow",
                        "ReloadLeftBar(); ClosePopup();", true);
                }
            }
            catch (DirectoryAlreadyExistsException)
            {
                ResultFailure = Strings.UserControls.Popups.frmAddFileStorageFolder.Error_FolderAlreadyExists;
            }
		}

		/// <summary>
		/// Perform setup on folders.
		/// </summary>
		private void SetupFolders(FileStoreData storeData)
		{
			// The root entry shows the root's name and uses its full path as the value. Subfolders
			// start at nesting level 1.
			string rootFolder = storeData.RootFolder.GetPath();
			ddFolders.Items.Clear();
            ddFolders.Items.Add(new ListItem(storeData.RootFolder.Name, rootFolder));
			SetupSubFolders(storeData.RootFolder, 1);
		}

		/// <summary>
		/// Perform setup nested on subfolders.
		/// </summary>
		private void SetupSubFolders(StoredFolderData folder, int nesting)
		{
			// Each level's subfolders are sorted in place by name with culture-sensitive CompareTo
			// before being listed.
			folder.Subfolders.Sort((lhs, rhs) => lhs.Name.CompareTo(rhs.Name));

			foreach (StoredFolderData subfolder in folder.Subfolders)
			{
				string oldPath = Request.QueryString["edit"]; // old fully-qualified path
				string fullPath = subfolder.GetPath();
				StringBuilder sb = new StringBuilder();

				// The prefix is a bar, two dashes per level and a space, so a folder "Pics" at
				// level 2 reads "|---- Pics".
				if (nesting > 0) sb.Append("|");
				for (int i = 0; i < nesting; i++) sb.Append("--");
				if (nesting > 0) sb.Append(" ");

                sb.Append(subfolder.Name);
				// The folder being edited is left out of the list, but its own subfolders are
				// still added by the recursion below.
				if (oldPath == null || fullPath != oldPath)
				{
                    ddFolders.Items.Add(new ListItem(sb.ToString(), fullPath));
				}
                if (subfolder.Subfolders.Count > 0)
				{
                    SetupSubFolders(subfolder, nesting + 1);
				}
			}
		}
	}
}
