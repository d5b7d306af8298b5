using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenbeRix.HelperClasses.Onedrive.Data;

namespace RenbeRix.HelperClasses.OnedriveAccess
{
	/// <summary>
	/// The OneDrive sign-in of the connected services pages (the refresh token is the grant kept), and the file calls
	/// of the OneDrive picker (the drive API v1.0 under the same address).
	/// </summary>
	public class OnedriveProvider : OAuth2Provider
	{
		public OnedriveProvider()
			: base("", "", OAuth2Endpoints.Url("onedrive/oauth20_token"), OAuth2Endpoints.Url("onedrive/oauth20_authorize"), "", new[] { "onedrive.readwrite offline_access" })
		{
		}

		/// <summary>The folder's items ("root" is the root); null where the service fails.</summary>
		public List<Value> ListFiles(string id, string folder)
		{
			string answer = CallService(Item(folder) + "/children");
			return answer == null ? null : JsonConvert.DeserializeAnonymousType(answer, new { value = new List<Value>() }).value;
		}

		/// <summary>Makes the file's view link; null where the service fails.</summary>
		public string ShareFile(string fileID)
		{
			string answer = CallService(Item(fileID) + "/createLink", JsonConvert.SerializeObject(new { type = "view" }));
			return answer == null ? null : (string)JObject.Parse(answer)["link"]["webUrl"];
		}

		public string GetFileNameFromID(string fileID)
		{
			string answer = CallService(Item(fileID));
			return answer == null ? null : (string)JObject.Parse(answer)["name"];
		}

		private static string Item(string id)
		{
			return OAuth2Endpoints.Url("onedrive/v1.0/me/drive/items/" + HttpUtility.UrlPathEncode(id));
		}
	}
}
