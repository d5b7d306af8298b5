// Stand-in for the outside OAuth 2 client library DotNetOpenAuth.OAuth2 (not served by a package registry): the
// members RenbeRix's OAuth2Provider calls. A grant is refreshed over HTTP at the token endpoint the caller describes;
// where nothing answers there, the call fails as it does with an unreachable service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace DotNetOpenAuth.OAuth2
{
	public enum ProtocolVersion
	{
		V10,
		V20
	}

	/// <summary>Where the authorization server takes sign-ins and hands out tokens.</summary>
	public class AuthorizationServerDescription
	{
		public Uri AuthorizationEndpoint { get; set; }
		public Uri TokenEndpoint { get; set; }
		public ProtocolVersion ProtocolVersion { get; set; }
	}

	/// <summary>How the client's secret goes with a token request.</summary>
	public class ClientCredentialApplicator
	{
		internal string Secret { get; private set; }

		/// <summary>The secret as the client_secret form field.</summary>
		public static ClientCredentialApplicator PostParameter(string secret)
		{
			return new ClientCredentialApplicator { Secret = secret };
		}
	}

	/// <summary>A grant: its scopes and tokens.</summary>
	public class AuthorizationState
	{
		public AuthorizationState(IEnumerable<string> scopes)
		{
			Scope = new HashSet<string>(scopes ?? new string[0]);
		}

		public HashSet<string> Scope { get; private set; }
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
	}

	/// <summary>A web site's client of an authorization server.</summary>
	public class WebServerClient
	{
		private readonly AuthorizationServerDescription server;

		public WebServerClient(AuthorizationServerDescription server)
		{
			this.server = server;
		}

		public string ClientIdentifier { get; set; }
		public ClientCredentialApplicator ClientCredentialApplicator { get; set; }

		/// <summary>
		/// Trades the state's refresh token for a new access token (and a new refresh token where the
		/// server gives one); throws WebException where the server can't be reached or refuses.
		/// </summary>
		public bool RefreshAuthorization(AuthorizationState authorization)
		{
			string form = "grant_type=refresh_token&refresh_token=" + HttpUtility.UrlEncode(authorization.RefreshToken)
				+ "&client_id=" + HttpUtility.UrlEncode(ClientIdentifier)
				+ "&client_secret=" + HttpUtility.UrlEncode(ClientCredentialApplicator == null ? "" : ClientCredentialApplicator.Secret)
				+ "&scope=" + HttpUtility.UrlEncode(string.Join(" ", authorization.Scope));
			byte[] body = Encoding.UTF8.GetBytes(form);
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(server.TokenEndpoint);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			using (Stream stream = request.GetRequestStream())
				stream.Write(body, 0, body.Length);
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				Dictionary<string, object> token = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(reader.ReadToEnd());
				object value;
				if (!token.TryGetValue("access_token", out value))
					throw new WebException("The token response has no access token.", WebExceptionStatus.ProtocolError);
				authorization.AccessToken = Convert.ToString(value);
				if (token.TryGetValue("refresh_token", out value))
					authorization.RefreshToken = Convert.ToString(value);
			}
			return true;
		}
	}
}
