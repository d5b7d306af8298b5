namespace RenbeRix.HelperClasses.DropboxAccess
{
	/// <summary>
	/// The Dropbox sign-in of the connected services pages (the service's access token is the grant kept).
	/// </summary>
	public class DropboxProvider : OAuth2Provider
	{
		public DropboxProvider()
			: base("", "", OAuth2Endpoints.Url("dropbox/oauth2/token"), OAuth2Endpoints.Url("dropbox/oauth2/authorize"), "", new[] { "" })
		{
		}
	}
}
