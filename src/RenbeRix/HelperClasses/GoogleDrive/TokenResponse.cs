namespace RenbeRix.HelperClasses.GoogleDrive
{
	/// <summary>
	/// A token endpoint's answer to a code exchange (its JSON fields).
	/// </summary>
	public class TokenResponse
	{
		public string access_token;
		public string refresh_token;
		public string token_type;
		public int expires_in;
	}
}
