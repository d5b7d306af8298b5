namespace RenbeRix.HelperClasses.GoogleAccess
{
	/// <summary>
	/// The Google sign-in for a Gmail account's contacts and calendars (the account import page).
	/// </summary>
	public class GoogleAccessProvider : OAuth2Provider
	{
		public GoogleAccessProvider()
			: base("", "", OAuth2Endpoints.Url("google/token"), OAuth2Endpoints.Url("google/auth"), OAuth2Endpoints.Url("google/revoke"), new[] { "https://www.google.com/m8/feeds/", "https://www.googleapis.com/auth/calendar" })
		{
		}
	}
}
