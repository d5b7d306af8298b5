using System;
using System.Web;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using ZallaLio.Config.FileStorage;
using RenbeRix.HelperClasses;
using Strings = RenbeRix.HelperClasses.Strings.Main.frmStoredFile;

namespace RenbeRix.Main
{
	/// <summary>
	/// One stored file (frmStoredFiles' rows link it with path and ID): its name, public access
	/// with an optional password, and the public download link while it is published.
	/// </summary>
	public class frmStoredFile : CustomPage
	{
		protected MenuBar menuStoredFile;
		protected MenuItem btnSave;
		protected MenuItem btnCancel;
		protected SettingsContainer settingsStoredFile;
		protected TextSetting txtFileName;
		protected CheckBoxSetting chkPublic;
		protected TextSetting txtPassword;
		protected TextSetting txtPublicUrl;

		private string _path;
		private StoredFileData _file;

		protected override void OnInit(EventArgs e)
		{
			btnSave.Click += btnSave_Click;
			Load += Page_Load;
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			_path = Request["path"] ?? "";
			Guid id;
			if (!Guid.TryParse(Request["ID"], out id)
				|| (_file = RemoteWrapper.GetStoredFileInFolder(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, _path, id)) == null)
			{
				Response.Redirect("frmStoredFiles.aspx?path=" + HttpUtility.UrlEncode(_path), true);
				return;
			}
			Title = _file.FileName;
			btnCancel.NavigateUrl = "frmStoredFiles.aspx?path=" + HttpUtility.UrlEncode(_path);
			chkPublic.Text = Strings.EnablePublicAccess;
			txtPassword.LabelText = Strings.Password;
			txtPublicUrl.LabelText = Strings.PublicUrl;
			if (IsPostBack)
				return;
			txtFileName.Text = _file.FileName;
			chkPublic.Checked = _file.Published;
			txtPassword.Text = _file.Password;
			txtPublicUrl.Text = _file.Published ? PublicUrl(_file) : "";
		}

		/// <summary>
		/// The download link, made as the link popup (frmPopupLinkFileFromStorage) makes it.
		/// </summary>
		private static string PublicUrl(StoredFileData file)
		{
			string token = CryptographyHelper.EncodeToBase64(0, frmPopupLinkFileFromStorage.DownloadLinkKey,
				string.Format("{0}|{1}|{2}", file.ID.ToString("n"), Global.CurrentUser.Domain, Global.CurrentUser.UserName));
			var storageUrl = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).FileStorageSettings.StorageUrl;
			return string.Format("{0}Public/downloadfile.aspx?f={1}|{2}", storageUrl.urlOverrideEnabled ? storageUrl.urlOverride : WebPath.HttpAbsoluteRootPath,
				HttpUtility.UrlEncode(token), file.FileName);
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			string name = txtFileName.Text.Trim();
			_file.Published = chkPublic.Checked;
			_file.Password = txtPassword.Text;
			if (name.Length > 0 && name != _file.FileName)
			{
				// The rename keeps the publishing given, and the file's id follows its new name:
				// the page opens again on the new id.
				RemoteWrapper.RenameStoredFile(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, _path, _file.ID, _file, name);
				_file = RemoteWrapper.GetStoredFilesInFolder(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, _path).Find(f => f.FileName == name);
				Response.Redirect("frmStoredFile.aspx?path=" + HttpUtility.UrlEncode(_path) + "&ID=" + _file.ID, true);
				return;
			}
			RemoteWrapper.UpdateStoredFile(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, _path, _file.ID, _file);
			txtPublicUrl.Text = _file.Published ? PublicUrl(_file) : "";
			ResultSuccess = GlobalStrings.SettingsSaved;
		}
	}
}
