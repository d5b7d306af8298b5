using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenbeRix.HelperClasses.DropboxAccess.Models;

namespace RenbeRix.HelperClasses.DropboxAccess
{
	/// <summary>
	/// The Dropbox sign-in of the connected services pages (the service's access token is the grant kept), and the
	/// file calls of the Dropbox picker (API v2 under the same address).
	/// </summary>
	public class DropboxProvider : OAuth2Provider
	{
		public DropboxProvider()
			: base("", "", OAuth2Endpoints.Url("dropbox/oauth2/token"), OAuth2Endpoints.Url("dropbox/oauth2/authorize"), "", new[] { "" })
		{
		}

		/// <summary>The folder's files and folders ("dropbox" is the root); null where the service fails.</summary>
		public List<MetaData> ListFiles(string folder)
		{
			string answer = CallService(OAuth2Endpoints.Url("dropbox/2/files/list_folder"), JsonConvert.SerializeObject(new { path = folder == "dropbox" ? "" : folder }));
			if (answer == null)
				return null;
			return JObject.Parse(answer)["entries"].Select(e => (string)e[".tag"] == "folder" ? (MetaData)e.ToObject<FolderMetadata>() : e.ToObject<FileMetadata>()).ToList();
		}

		/// <summary>The file's shared link; empty where it has none yet, null where the service fails.</summary>
		public string GetSharedLink(string fileID)
		{
			string answer = CallService(OAuth2Endpoints.Url("dropbox/2/sharing/list_shared_links"), JsonConvert.SerializeObject(new { path = fileID, direct_only = true }));
			if (answer == null)
				return null;
			return (string)JObject.Parse(answer)["links"].Select(l => l["url"]).FirstOrDefault() ?? "";
		}

		/// <summary>Makes the file's shared link; null where the service fails.</summary>
		public string CreateSharedLink(string fileID)
		{
			string answer = CallService(OAuth2Endpoints.Url("dropbox/2/sharing/create_shared_link_with_settings"), JsonConvert.SerializeObject(new { path = fileID }));
			return answer == null ? null : (string)JObject.Parse(answer)["url"];
		}
	}
}
