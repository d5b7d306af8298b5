/*
 * Handles mobile sign-in and sign-out through static members. Login checks the license and tries
 * the typed name with domains guessed from the request host. It rejects system admins and users
 * whose domain or mailbox is disabled, sets Global.CurrentUser or CurrentAdmin, and issues a
 * forms-authentication cookie. CurrentUser later rebuilds the user from that cookie or redirects
 * to the login page. Logout expires both mobile cookies and abandons the session. Login, Logout
 * and CurrentUser read HttpContext.Current and give up early without a request.
 */
using System;
using System.Web;
using System.Web.Security;
using EvbeDex.Common.Utilities;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Security;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using RenbeRix.HelperClasses.Weather;
using System.Net.Sockets;
using System.Runtime.Remoting;

namespace RenbeRix.Mobile.HelperClasses
{
    public class UserHelper : CustomPage
    {
        /// <summary>
        /// Marked Serializable so a counter can be kept in state that requires serialization.
        /// </summary>
        [Serializable]
        public class loginattempts
        {
            DateTime lastTick = DateTime.MinValue;
            int ticks = 0;
            public void Tick()
            {
                lastTick = DateTime.UtcNow;
                ticks++;
            }

            /// <summary>
            /// Resets the count once ts has passed since the last Tick, then reports suspended when
            /// ticks has reached count. With count 5 and ts of 15 minutes, a fifth Tick makes this
            /// return true, and a call 15 minutes after that last Tick resets ticks to zero and
            /// returns false. The window restarts on every Tick, so steady failures keep extending
            /// it.
            /// </summary>
            public bool Suspended(int count, TimeSpan ts)
            {
                if (DateTime.UtcNow - lastTick >= ts)
                    ticks = 0;

                if (ticks >= count)
                    return true;

                return false;
            }
        }
        #region Constants

        /// <summary>
        /// Name of the forms-authentication cookie for mobile pages: CurrentUser reads it, Login
        /// writes it, and Logout and a failed decryption expire it.
        /// </summary>
        private const string MobileCookieName = "MOBILE.ASPXAUTH";
        /// <summary>
        /// Key into HttpContext.Items that CurrentUser checks before it falls back to the cookie.
        /// </summary>
        private const string MobileUserKey = "{452901EC-CBBD-4585-BBBE-C8CFAEF64E03}";

        #endregion

        /// <summary>
        /// When true, failed logins return false with an empty message instead of the not-found or
        /// cannot-reach text.
        /// </summary>
        private static bool suppressErrorMessage = false;

        /// <summary>
        /// Return true if user is logged in
        /// </summary>
        public static bool IsAuthenticated
        {
            // Depends only on Global.CurrentUser, which Login sets for ordinary users and sets to
            // null for system admins.
            get { return Global.CurrentUser != null; }
        }

        /// <summary>
        /// Contains current authenticated user
        /// </summary>
        public static MobileUserEntity CurrentUser
        {
            // Looks in HttpContext.Items first, then decrypts the mobile cookie; any failure
            // expires the cookie, and on pages other than login and license-error it redirects to
            // the mobile login page.
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                {
                    // Logout returns at once when there is no context, so this does not recurse
                    // back into CurrentUser.
                    Logout();
                    return null;
                }

                object user = context.Items[MobileUserKey];

                try
                {
                    if (user == null)
                    {
                        HttpCookie cookie = context.Request.Cookies[MobileCookieName];
                        if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
                        {
                            FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
                            if (ticket != null)
                            {
                                // The ticket name is the Base64 username and Base64 password
                                // joined by '_', as Login writes it; only the first piece is
                                // decoded, and the password comes from UserData, still in the
                                // Base64 form the client sent.
                                string[] namePieces = ticket.Name.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                                if (namePieces.Length >= 1)
                                {
                                    user = new MobileUserEntity
                                    {
                                        UserName = MobilePage.FromBase64String(namePieces[0]),
                                        Password = ticket.UserData
                                    };
                                }
                            }
                        }
                    }
                }
                catch
                {
                    HttpCookie expCookie = context.Request.Cookies.Get(MobileCookieName);
                    if (expCookie != null)
                    {
                        // Setting Expires in the past and sending the cookie back makes the
                        // browser delete it, so a cookie that fails to decrypt is not tried again.
                        expCookie.Expires = DateTime.UtcNow.AddYears(-5);
                        context.Response.Cookies.Set(expCookie);
                    }
                }

                if (user == null)
                {

                    // when user is not exists - redirect to login page
                    if (!context.Request.FilePath.ContainsInvariant("login.aspx") &&
                        !context.Request.FilePath.ContainsInvariant("LicenseError.aspx"))
                    {
                        // Passing true ends the response here; on the login and license-error
                        // pages null is returned instead, so those pages can render.
                        context.Response.Redirect(string.Format("{0}Mobile/Login.aspx", WebPath.VirtualAppPath), true);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return (MobileUserEntity) user;
                }

                return null;
            }
        }


        /// <summary>
        /// Encrypt the string
        /// </summary>
        public static byte[] Encrypt(string key, string encryptStr)
        {
            // Encodes the text as UTF-8, then encrypts the bytes with the overload below.
            return Encrypt(key, System.Text.Encoding.UTF8.GetBytes(encryptStr));
        }


        /// <summary>
        /// Encrypt the given array of bytes
        /// </summary>
        public static byte[] Encrypt(string key, byte[] encryptBytes)
        {
            // Builds a fresh CryptographyHelper on each call, so no keyed state is shared between
            // callers.
            CryptographyHelper secureData = new CryptographyHelper(0);
            secureData.SetKey(key, null);
            return secureData.Encode(encryptBytes);
        }


        /// <summary>
        /// Log out user
        /// </summary>
        public static void Logout()
        {
            // Cookies are expired only when CurrentUser finds a user; if it finds none outside the
            // login page it redirects, which ends the request before the session is abandoned.
            HttpContext context = HttpContext.Current;
            if (context == null)
                return;

            // expire cookie
            if (CurrentUser != null)
            {
                HttpCookie cookie = context.Request.Cookies.Get(MobileCookieName);
                if (cookie != null)
                {
                    cookie.Expires = DateTime.UtcNow.AddYears(-5);
                    context.Response.Cookies.Set(cookie);
                }

                HttpCookie mobilesettings = context.Request.Cookies.Get("mobilesettings");
                if (mobilesettings != null)
                {
                    mobilesettings.Expires = DateTime.UtcNow.AddYears(-5);
                    // The settings cookie, which can hold saved sign-in details, is blanked as
                    // well as expired.
                    mobilesettings.Value = "empty";
                    context.Response.Cookies.Set(mobilesettings);
                }
            }

            // end the session
            context.Session.Abandon();
        }


        /// <summary>
        /// Log in the user
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Not-encrypted password</param>
        /// <param name="rememberMe">Bool indicating if the cookies are to be remembered</param>
        /// <param name="message">Message to display on the login screen</param>
        /// <returns>True if the user was logged in, false otherwise</returns>
        public static bool Login(string username, string password, bool rememberMe, out string message)
        {
            HttpContext context = HttpContext.Current;
            message = "";
            if (context == null)
            {
                message = RenbeRix.HelperClasses.GlobalStrings.Login_ErrorLoginFailure;
                return false;
            }

            // make sure we can return an error if the server isn't running
            if (!RemoteServers.GetLicenseInfo().isActivated)
            {
                message = RenbeRix.HelperClasses.GlobalStrings.Login_ErrorNotActivated;
                return false;
            }

            try
            {
                string ipAddress = HttpContext.Current.Request.UserHostAddress.Trim();
                RemoteWrapper.GetGlobalMailSettings(UserData.Empty);
                UserData ud = null;
                bool activated = false;
                // Names longer than 300 characters are cut to their first 300 before any lookup.
                if (username.Length > 300)
                    username = username.Substring(0, 300);

                activated = RemoteServers.GetLicenseInfo().isActivated;

                // make sure we are not coming back with a null password.
                if (password.Length == 0)
                {
                    // An empty password gets the same not-found text as an unknown name.
                    message = Strings.Login.ErrorUsernameNotFound;
                    return false;
                }

                // The password arrives Base64-encoded and is decoded as UTF-8 for the lookup; text
                // that is not valid Base64 throws FormatException, which no catch here handles, so
                // it reaches the caller.
                byte[] passwordBytes = Convert.FromBase64String(password);
                string thePassword = System.Text.Encoding.UTF8.GetString(passwordBytes);

                if (username.IndexOf('@') == -1)
                {
                    string domainName = context.Request.Url.Host.Replace("mail.", "").Replace("www.", "").Replace("email.", "");
                    ud = login(username + "@" + domainName, thePassword, ipAddress);
                }
                else
                    ud = login(username, thePassword, ipAddress);

                // A system admin found by this first attempt is turned away with the
                // mobile-specific message.
                if (ud != UserData.Empty && ud.SecurityFlags.IsSystemAdmin)
                {
                    message = RenbeRix.HelperClasses.GlobalStrings.ErrorSysAdminMobile;
                    return false;
                }

                // after trying to login with a full email or as an admin, try again with the current domain appended
                if (ud == UserData.Empty && username != "admin" && username.IndexOf("@") == -1)
                {
                    string domainName = HttpContext.Current.Request.Url.Host.Replace("mail.", "").Replace("www.", "").Replace("email.", "");
                    ud = login(username + "@" + domainName, thePassword, ipAddress);
                }

                // if we are still empty, try appending the last two parts of the host
                if (ud == UserData.Empty && username != "admin" && username.IndexOf("@") == -1)
                {
                    // Uses the last two labels of the host: a.b.c.d gives c.d, and a single-label
                    // host such as localhost is appended whole.
                    string[] hostPieces = HttpContext.Current.Request.Url.Host.Split('.');
                    if (hostPieces.Length > 1)
                    {
                        // [abc].[xyz].[tld]
                        string[] hostPieces2 = { hostPieces[hostPieces.Length - 2], hostPieces[hostPieces.Length - 1] };
                        ud = login(username + "@" + string.Join(".", hostPieces2), thePassword, ipAddress);
                    }
                    else
                    {
                        // [xyz].[tld]
                        ud = login(username + "@" + HttpContext.Current.Request.Url.Host, thePassword, ipAddress);
                    }
                }

                // Every lookup failed, so the login stops with the not-found message unless
                // messages are suppressed.
                if (ud == UserData.Empty)
                {
                    if (!suppressErrorMessage)
                    {
                        message = Strings.Login.ErrorUsernameNotFound;
                    }
                    return false;
                }
                else
                {
                    // system admins who logon will not be blocked by being disabled, etc.
                    if (!activated && !ud.SecurityFlags.IsSystemAdmin)
                    {
                        message = RenbeRix.HelperClasses.GlobalStrings.Login_ErrorNotActivated;
                        return false;
                    }

                    // Ordinary users are refused when either their domain or their own mailbox
                    // settings are disabled, and the domain is checked first.
                    if (!ud.SecurityFlags.IsSystemAdmin)
                    {
                        RemoteWrapper.GetPrimaryDomainAdmin(ud, ud.Domain);
                        DomainSettingsData dsd = UserCache.GetDomainSettings(ud, ud.Domain);
                        UserMailSettingsData mailSettings = RemoteWrapper.GetUsersMailSettings(ud, ud.EmailAddress);

                        if (!dsd.IsEnabled)
                        {
                            message = Strings.Login.ErrorDomainDisabled;
                            return false;
                        }
                        if (!mailSettings.IsEnabled)
                        {
                            message = Strings.Login.ErrorUserAccountDisabled;
                            return false;
                        }
                    }
                }


                if (ud != UserData.Empty)
                {
                    // One of Global.CurrentUser and Global.CurrentAdmin is given ud and the other
                    // is set to null, depending on the admin flag.
                    if (ud.SecurityFlags.IsSystemAdmin)
                    {
                        Global.CurrentUser = null;
                        Global.CurrentAdmin = ud;
                        LicensingHelper.RefreshVersionInfo();
                    }
                    else
                    {
                        Global.CurrentUser = ud;
                        Global.CurrentAdmin = null;
                    }

                    try
                    {
                        // Authentication format:
                        // [base64-encoded username]_[base64-encoded password]
                        // Create the cookie
                        DateTime now = DateTime.UtcNow;
                        HttpCookie authCookie = HttpContext.Current.Request.Cookies[MobileCookieName];
                        // A new ticket is issued only when no cookie exists or its ticket name
                        // differs from the one these credentials produce, so a repeat login keeps
                        // the existing cookie.
                        if (authCookie == null || string.IsNullOrEmpty(authCookie.Value) ||
                            !TicketMatches(authCookie.Value, MobilePage.ToBase64String(username) + "_" + MobilePage.ToBase64String(password)))
                        {
                            // Version 1 ticket named from the Base64 username and password, valid
                            // for six years and persistent when rememberMe is set, with the
                            // received password as user data for CurrentUser to read back.
                            FormsAuthenticationTicket authTicket = new FormsAuthenticationTicket(
                                    1,
                                    MobilePage.ToBase64String(username) + "_" + MobilePage.ToBase64String(password),
                                    now,
                                    now.AddYears(6),
                                    rememberMe,
                                    password);
                            // HttpOnly keeps the cookie out of reach of page scripts.
                            authCookie = new HttpCookie(MobileCookieName, FormsAuthentication.Encrypt(authTicket))
                            {
                                HttpOnly = true
                            };

                            // Remember-me gives the auth cookie a one-year expiry and adds a
                            // ten-year settings cookie that holds the name and password joined by
                            // '|', encoded and URL-escaped; admins store the typed name and other
                            // users their full email address.
                            if (rememberMe)
                            {
                                authCookie.Expires = DateTime.Now.AddYears(1);
                                HttpCookie cookie = new HttpCookie("mobilesettings");
                                string v;
                                if (Global.CurrentAdmin != null)
                                {
                                    v = HttpUtility.UrlEncode(EvbeDex.Common.CryptographyHelper.EncodeToBase64(0, 5280, string.Format("{0}|{1}", username, password)));
                                }
                                else
                                {
                                    v = HttpUtility.UrlEncode(EvbeDex.Common.CryptographyHelper.EncodeToBase64(0, 5280, string.Format("{0}|{1}", ud.EmailAddress, password)));
                                }
                                cookie.Value = v;
                                cookie.Expires = DateTime.Now.AddYears(10);
                                HttpContext.Current.Response.Cookies.Add(cookie);
                            }

                            HttpContext.Current.Response.Cookies.Add(authCookie);
                        }
                        else
                        {
                            if (rememberMe)
                            {
                                // save the login details to a cookie so that the user can relogin easier
                                HttpCookie cookie = HttpContext.Current.Request.Cookies["mobilesettings"];
                                if (cookie != null && cookie.Value != null)
                                {
                                    string enc = EvbeDex.Common.CryptographyHelper.DecodeFromBase64(0, 5280, HttpUtility.UrlDecode(cookie.Value));
                                    string user = enc.Split('|')[0];

                                    if (!user.EqualsInvariant(username))
                                    {
                                        string v = HttpUtility.UrlEncode(EvbeDex.Common.CryptographyHelper.EncodeToBase64(0, 5280, string.Format("{0}|{1}", ud.EmailAddress, password)));
                                        cookie.Value = v;
                                        cookie.Expires = DateTime.Now.AddYears(10);
                                        HttpContext.Current.Response.Cookies.Add(cookie);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // Cookie failures are swallowed by the empty catch above, so a successful
                    // lookup still returns true even when no cookie was written.
                    return true;
                }
                else
                {
                    if (!suppressErrorMessage)
                    {
                        message = Strings.Login.ErrorUsernameNotFound;
                    }
                    return false;
                }
            }
            catch (SocketException)
            {
                // A socket or remoting failure during the login calls is reported as the remote
                // service being unreachable.
                if (!suppressErrorMessage)
                {
                    message = Strings.Login.ErrorCannotReachService;
                }
                return false;
            }
            catch (RemotingException)
            {
                if (!suppressErrorMessage)
                {
                    message = Strings.Login.ErrorCannotReachService;
                }
                return false;
            }
        }


        /// <summary>
        /// Determine if cookies are supported
        /// </summary>
        /// <param name="context">HttpContext</param>
        /// <returns>True if the cookies are supported</returns>
        private static bool SupportsCookies(HttpContext context)
        {
            // Returns true only when the supportsCookies value read by CookieParser is "true"
            // under EqualsInvariant; a missing value or any exception gives false.
            try
            {
                // check to see if a test cookie exists...
                string hash = CookieParser.GetCookieHashValue(context.Request, "supportsCookies");
                if (!string.IsNullOrEmpty(hash) && hash.EqualsInvariant("true"))
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        private static bool TicketMatches(string cookieValue, string ticketName)
        {
            try
            {
                // Any decryption failure counts as no match, which makes Login issue a fresh
                // cookie.
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookieValue);
                return ticket != null && ticket.Name == ticketName;
            }
            catch
            {
                return false;
            }
        }

        private static UserData login(string email, string password, string visitorIpAddress)
        {
            // Ordinary logins always pass false for impersonationLogin.
            return login(email, password, false, visitorIpAddress);
        }
        private static UserData login(string email, string password, bool impersonationLogin, string visitorIpAddress)
        {
            // A null from DoLogin becomes UserData.Empty, so callers need only compare against
            // Empty.
            UserData ud = LoginHelper.DoLogin(email, password, impersonationLogin, visitorIpAddress);
            if (ud == null)
                return UserData.Empty;

            try
            {
                var umsd = UserCache.GetUsersMailSettings(ud, ud.EmailAddress);
                // When the user's calendar shows weather, the high temperature for their zip code
                // is requested and the result dropped; the catch ignores any failure here, so it
                // never blocks the login.
                if (umsd.CalendarSettings.ShowWeather)
                {
                    WeatherManager.GetHighTempForZip(umsd.CalendarSettings.ZipCode);
                }
            }
            catch { }

            return ud;
        }
    }
}
