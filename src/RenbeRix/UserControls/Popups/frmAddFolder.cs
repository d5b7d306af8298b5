/*
 * Shows a popup form for creating a mail folder under a parent the user picks. On the first
 * request, Page_Load fills the parent drop-down with a root entry and then every folder from the
 * recursive listing, indenting each level. On save, the typed name is normalized and joined to the
 * chosen parent path. Each level of that path is then created in turn, so missing intermediate
 * folders are made along the way. Only a failure on the last level is reported back to the user.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.UserControls.Popups
{
	public class frmAddFolder : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveButton;
		protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
		protected EvbeDex.HyperControls.DropDownSetting drpFolderParent;
		protected EvbeDex.HyperControls.TextSetting txtFolderName;

		protected override void OnInit(EventArgs e)
		{
			SaveButton.Click += SaveTextImageButton_Click;
			Load += Page_Load;
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.Folder;
			
			txtFolderName.Focus();

			// The drop-down is filled only on the first request; on postback its items and
			// selection come back from view state.
			if (IsPostBack)
				return;

			var folders = RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			// The root entry has an empty value, so joining it with the new name in
			// SaveTextImageButton_Click leaves a leading backslash, which Trim('\\') then strips.
			drpFolderParent.Items.Add(new ListItem(GlobalStrings.RootFolder, ""));
			AddFolders(folders, "|--");
		}

		/// <summary>
		/// Adds each folder depth-first, so children appear directly under their parent, with
		/// levelText growing by "--" per level: "|--" at the top, "|----" one level down. Null
		/// entries in the array are skipped.
		/// </summary>
		private void AddFolders(ZallaLio.RemoteInterface.DataClasses.Folder[] folders, string levelText)
		{
			foreach (ZallaLio.RemoteInterface.DataClasses.Folder f in folders)
			{
				if (f == null)
					continue;

				drpFolderParent.Items.Add(new ListItem(levelText + FolderNameTranslater.UnTranslate(f.Name), FolderNameTranslater.UnTranslate(f.Path)));
				// Preselects the folder named by the "parent" query value; a match on the Inbox
				// path selects the root entry instead of the Inbox item itself.
				if (Request.QueryString["parent"].EqualsInvariant(f.Path))
				{
					if (f.Path == "Inbox")
						drpFolderParent.Items[0].Selected = true;
					else
						drpFolderParent.Items[drpFolderParent.Items.Count - 1].Selected = true;
				}

				if (f.SubFolders.Length > 0)
					AddFolders(f.SubFolders, levelText + "--");
			}
		}

		private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			// Normalizes the name before validation sees it: " /Work/Projects. " becomes
			// "\Work\Projects." after Replace, then "Work\Projects." after both trims, then
			// "Work\Projects".
			txtFolderName.Text = txtFolderName.Text.Replace("/", "\\").Trim().Trim('\\').TrimEnd('.');
			string folder = (drpFolderParent.SelectedValue + "\\" + txtFolderName.Text).Trim('\\');
			
			if (!ValidateSettings())
				return;

			string error = "";
			// With parent "Archive" and name "Work\Projects", the parts are Archive, Work and
			// Projects. The loop adds "Archive", "Archive\Work", then "Archive\Work\Projects".
			string[] folderParts = FolderNameTranslater.Translate(folder).Split('\\').Select(x => x.Trim()).ToArray();
			for (int x = 0; x < folderParts.Length; x++)
			{
				string parentPath = String.Join("\\", folderParts, 0, x + 1);
				try
				{
					RemoteWrapper.AddFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, parentPath, false);
				}
				catch (Exception ex)
				{
					// Errors on the intermediate levels are ignored, because those folders usually
					// exist already. Only the final level sets the error, choosing the "already
					// exists" text when the remote message contains that phrase.
					if (x == folderParts.Length - 1)
						error = (ex.Message.IndexOfInvariant(" already exists") > -1) ? Strings.UserControls.Popups.frmAddFolder.ErrorAlreadyExists : String.Format(Strings.UserControls.Popups.frmAddFolder.ErrorFailedToAdd, txtFolderName.Text);
				}
			}

			if (error.HasValue())
				ResultFailure = error;
			else
				ScriptManager.RegisterClientScriptBlock(Page, GetType(), "CloseWindow", "UpdateView();", true);
		}
	}
}
