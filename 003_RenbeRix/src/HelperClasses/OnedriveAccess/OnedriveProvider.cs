namespace RenbeRix.HelperClasses.OnedriveAccess
{
	/// <summary>
	/// The OneDrive sign-in of the connected services pages (the refresh token is the grant kept).
	/// </summary>
	public class OnedriveProvider : OAuth2Provider
	{
		public OnedriveProvider()
			: base("", "", OAuth2Endpoints.Url("onedrive/oauth20_token"), OAuth2Endpoints.Url("onedrive/oauth20_authorize"), "", new[] { "onedrive.readwrite offline_access" })
		{
		}
	}
}
