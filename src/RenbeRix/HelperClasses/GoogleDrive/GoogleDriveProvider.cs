using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenbeRix.HelperClasses.GoogleDrive
{
	/// <summary>
	/// The Google Drive sign-in of the connected services pages; a removed account's grant is revoked. The file calls
	/// of the Google Drive picker (Drive API v2 under the same address).
	/// </summary>
	public class GoogleDriveProvider : OAuth2Provider
	{
		public GoogleDriveProvider()
			: base("", "", OAuth2Endpoints.Url("google/token"), OAuth2Endpoints.Url("google/auth"), OAuth2Endpoints.Url("google/revoke"), new[] { "https://www.googleapis.com/auth/drive" })
		{
		}

		/// <summary>The folder's files and folders ("root" is the root); null where the service fails.</summary>
		public DriveFile[] ListFiles(string id, string folder)
		{
			string answer = CallService(OAuth2Endpoints.Url("google/drive/v2/files?q=" + HttpUtility.UrlEncode("'" + folder + "' in parents and trashed=false")));
			return answer == null ? null : JObject.Parse(answer)["items"].ToObject<DriveFile[]>();
		}

		/// <summary>Lets anyone with the link read the file.</summary>
		public bool SetFilePermissions(string fileID)
		{
			return CallService(OAuth2Endpoints.Url("google/drive/v2/files/" + HttpUtility.UrlPathEncode(fileID) + "/permissions"), JsonConvert.SerializeObject(new { role = "reader", type = "anyone" })) != null;
		}

		/// <summary>The download link and name of a file of the folder; null where it isn't there.</summary>
		public string GetFileDownloadLink(string id, string folder, string fileID, out string fileName)
		{
			DriveFile file = (ListFiles(id, folder) ?? new DriveFile[0]).FirstOrDefault(f => f.id == fileID);
			fileName = file?.title;
			return file?.webContentLink;
		}
	}
}
