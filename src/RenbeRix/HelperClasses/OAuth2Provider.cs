/*
 * Runs the OAuth 2.0 authorization-code flow against a configurable provider, then calls its APIs
 * with the resulting bearer token. A caller first sends the browser to the authorization endpoint
 * with one of the Authenticate methods, then trades the returned code for tokens with
 * ExchangeCodeForToken; later requests can restore access instead by refreshing the stored refresh
 * token of a connected account through IsAuthed. Both paths leave the tokens in the AccessToken
 * and RefreshToken fields, which CallService reads, so one of them must succeed before any call.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.SessionState;

using DotNetOpenAuth.OAuth2;

using Newtonsoft.Json;

using RenbeRix.HelperClasses.GoogleDrive;

namespace RenbeRix.HelperClasses
{
    public class OAuth2Provider
    {
        /// <summary>
        /// The library client is used only for refreshing tokens in IsAuthed; the authorization
        /// redirect and the code exchange build their requests by hand.
        /// </summary>
        private readonly WebServerClient _client;
        /// <summary>
        /// Sent as the User-Agent on every request this class builds by hand.
        /// </summary>
        protected const string UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) ZallaLio/15.7";

        /// <summary>
        /// AccessToken and RefreshToken are the grant state shared by the instance: written by
        /// IsAuthed and ExchangeCodeForToken, read by CallService.
        /// </summary>
        public string CLIENT_ID, CLIENT_SECRET, TOKEN_ENDPOINT, AUTH_ENDPOINT, REVOKE_ENDPOINT,AccessToken,RefreshToken;
        public string[] SCOPES;

        public OAuth2Provider(string clientID, string clientSecret, string tokenEndpoint, string authEndpoint, string revokeURL, string[] scopes)
        {
            CLIENT_ID = clientID;
            CLIENT_SECRET = clientSecret;
            TOKEN_ENDPOINT = tokenEndpoint;
            AUTH_ENDPOINT = authEndpoint;
            REVOKE_ENDPOINT = revokeURL;
            SCOPES = scopes;

            // new Uri throws on a null or malformed endpoint, so a bad configuration fails here at
            // construction rather than at first use.
            var desc = new AuthorizationServerDescription
            {
                AuthorizationEndpoint = new Uri(AUTH_ENDPOINT),
                TokenEndpoint = new Uri(TOKEN_ENDPOINT),
                ProtocolVersion = ProtocolVersion.V20
            };


            // PostParameter puts the client secret in the body of token requests rather than in an
            // Authorization header.
            var client = new WebServerClient(desc)
            {
                ClientIdentifier = CLIENT_ID,
                ClientCredentialApplicator = ClientCredentialApplicator.PostParameter(CLIENT_SECRET)
            };

            _client = client;
        }

        public void Revoke(string token)
        {
            // Without a revocation endpoint, revoking does nothing and reports nothing.
            if(string.IsNullOrEmpty(REVOKE_ENDPOINT))
            {
                return;
            }
            var req = (HttpWebRequest)WebRequest.Create(REVOKE_ENDPOINT + "?token=" + token);
            req.Method = "GET";
            req.Host = "accounts.google.com";
            req.UserAgent = UserAgent;
        
            // Fetching the response sends the request; the response is disposed at once without
            // being read, and an error status reaches the caller as a WebException.
            using (var resp = req.GetResponse()) ;
            // no need to handle response
        }
        

        public virtual bool IsAuthed(string id)
        {
            String refreshToken = "";
            // Finds the current user's connected account whose ID, as a string, equals id; with no
            // match the refresh token stays empty and the method returns false without a network
            // call.
            ZallaLio.Common.Config.ConnectedServices.ConnectedServiceAccount account = RemoteWrapper.GetUsersConnectedServiceAccounts(Global.CurrentUser).FirstOrDefault(o => o.ID.ToString() == id);
            if(account != null)
            {
                refreshToken = account.OAuthRefreshToken;
            }

            if (String.IsNullOrEmpty(refreshToken) == false)
            {
                try
                {
                    var state = new AuthorizationState(SCOPES);
                    state.RefreshToken = refreshToken;

                    // Sends the stored refresh token to the token endpoint; on success the new
                    // tokens are copied into the shared fields for CallService, and any failure is
                    // swallowed by the empty catch and reported as false.
                    _client.RefreshAuthorization(state);
                    AccessToken = state.AccessToken;
                    RefreshToken = state.RefreshToken;
                    return true;
                }
                catch
                { }
            }

            return false;
        }
        
        
        public virtual void Authenticate(string redirectUri, HttpResponse resp)
        {
            // Only SCOPES[0] is requested, so an empty array throws here; the caller's redirectUri
            // travels as the state value, redirect_uri is a fixed address, and access_type=offline
            // asks for a refresh token.
            var query = string.Format(
                "scope={0}&state={1}&redirect_uri={2}&response_type={3}&client_id={4}&access_type=offline",
                    HttpUtility.UrlEncode(SCOPES[0]),
                    HttpUtility.UrlEncode(redirectUri),
                    HttpUtility.UrlEncode("https://oauth.vendor.example/"),
                    HttpUtility.UrlEncode("code"),
                    HttpUtility.UrlEncode(CLIENT_ID));
            // Redirect with one argument also ends the response, so nothing after this call runs
            // in the request.
            resp.Redirect(AUTH_ENDPOINT + "?" + query);
        }

        public void Authenticate2(string redirectUri, HttpResponse resp)
        {
            string scopes = "";
            foreach(String s in SCOPES)
            {
                scopes = scopes + " " + s;
            }
            // The loop puts a space before each scope and Substring drops the first one, so
            // {"a","b"} gives " a b" and then "a b"; with no scopes the string stays empty and
            // Substring(1, -1) throws.
            scopes = scopes.Substring(1, scopes.Length-1);

            // This is the same request as in Authenticate but with every scope, and
            // approval_prompt=force asks the provider to show consent again.
            var query = string.Format(
                "scope={0}&state={1}&redirect_uri={2}&response_type={3}&client_id={4}&access_type=offline&approval_prompt=force",
                    HttpUtility.UrlEncode(scopes),
                    HttpUtility.UrlEncode(redirectUri),
                    HttpUtility.UrlEncode("https://oauth.vendor.example/"),
                    HttpUtility.UrlEncode("code"),
                    HttpUtility.UrlEncode(CLIENT_ID));
            resp.Redirect(AUTH_ENDPOINT + "?" + query);
        }

        public bool ExchangeCodeForToken(string code, int provider=0)
        {
            string host = "", redirect = "";
            // Provider 0 or 1 picks the Host header; the redirect value must equal the
            // redirect_uri of the authorization request, as OAuth 2.0 requires, and any other
            // provider number leaves both strings empty.
            switch(provider)
            {
                case 0:
                    host = "accounts.google.com";
                    redirect = "https://oauth.vendor.example/";
                    break;
                case 1:
                    host = "api.dropbox.com";
                    redirect = "https://oauth.vendor.example/";
                    break;
            }

            try
            { 
                var query = string.Format(
                    "code={0}&client_id={1}&client_secret={2}&redirect_uri={3}&grant_type={4}",
                        HttpUtility.UrlEncode(code),
                        HttpUtility.UrlEncode(CLIENT_ID),
                        HttpUtility.UrlEncode(CLIENT_SECRET),
                        HttpUtility.UrlEncode(redirect),
                        HttpUtility.UrlEncode("authorization_code"));

                // ContentLength has to be set to the UTF-8 byte count before the request stream is
                // opened.
                byte[] requestData = Encoding.UTF8.GetBytes(query);
                var req = (HttpWebRequest)WebRequest.Create(TOKEN_ENDPOINT);

                req.Method = "POST";
                req.Host = host;
                req.UserAgent = UserAgent;
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = requestData.Length;

                // Writing post data
                var stream = req.GetRequestStream();
                stream.Write(requestData, 0, requestData.Length);
                stream.Close();

                using (var sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    // An answer that is not valid JSON throws an exception that is not a
                    // WebException, so it isn't caught here and reaches the caller.
                    var response = JsonConvert.DeserializeObject<TokenResponse>(sr.ReadToEnd());
                    AccessToken = response.access_token;
                    RefreshToken = response.refresh_token;
                }
            }
            catch(WebException ex)
            {
                // No response means the server was never reached, for example on a DNS or
                // connection failure, so there is nothing to log.
                if (ex.Response == null)
                {
                    return false;
                }
                // An error status still carries a body, whose status code and text are written to
                // the console before returning false.
                using (WebResponse response = ex.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)response;
                    Console.WriteLine("Error code: {0}", httpResponse.StatusCode);
                    using (Stream data = response.GetResponseStream())
                    using (var reader = new StreamReader(data))
                    {
                        string text = reader.ReadToEnd();
                        Console.WriteLine(text);
                    }
                }
                return false;
            }
            

            return true;
        }

        /// <summary>
        /// Calls the service with the grant's access token: a GET, or a POST of the JSON given. Its answer's text, or
        /// null where the service can't be reached or refuses.
        /// </summary>
        protected string CallService(string url, string json = null)
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.UserAgent = UserAgent;
                // Relies on AccessToken having been set by IsAuthed or ExchangeCodeForToken;
                // otherwise the header carries only "Bearer ".
                req.Headers[HttpRequestHeader.Authorization] = "Bearer " + AccessToken;
                // A null json keeps the default GET; any other string, even an empty one, makes a
                // POST.
                if (json != null)
                {
                    byte[] requestData = Encoding.UTF8.GetBytes(json);
                    req.Method = "POST";
                    req.ContentType = "application/json";
                    // The body must be written and its stream closed before GetResponse sends the
                    // request.
                    using (var stream = req.GetRequestStream())
                        stream.Write(requestData, 0, requestData.Length);
                }
                using (var sr = new StreamReader(req.GetResponse().GetResponseStream()))
                    return sr.ReadToEnd();
            }
            catch (WebException)
            {
                // Error statuses and connection failures both arrive as WebException; other
                // exceptions are not caught.
                return null;
            }
        }
    }
}
