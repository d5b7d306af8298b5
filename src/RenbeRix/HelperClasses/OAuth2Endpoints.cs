using System.Configuration;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Where the connected services' sign-in (OAuth2) endpoints are: under the site's
	/// "ConnectedServicesSignInUrl" setting, which the shipped web.config points at this machine.
	/// </summary>
	public static class OAuth2Endpoints
	{
		public static string Url(string path)
		{
			return (ConfigurationManager.AppSettings["ConnectedServicesSignInUrl"] ?? "http://127.0.0.1/").TrimEnd('/') + "/" + path;
		}
	}
}
