namespace RenbeRix.HelperClasses.GoogleDrive
{
	/// <summary>
	/// The Google Drive sign-in of the connected services pages; a removed account's grant is revoked.
	/// </summary>
	public class GoogleDriveProvider : OAuth2Provider
	{
		public GoogleDriveProvider()
			: base("", "", OAuth2Endpoints.Url("google/token"), OAuth2Endpoints.Url("google/auth"), OAuth2Endpoints.Url("google/revoke"), new[] { "https://www.googleapis.com/auth/drive" })
		{
		}
	}
}
