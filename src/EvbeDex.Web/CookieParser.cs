using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using EvbeDex.HyperControls;

namespace EvbeDex.Web
{
    /// <summary>
    /// Values kept in a cookie as one JSON object of names to values (the client scripts' hash
    /// cookie "STHashCookie" by default).
    /// </summary>
    public static class CookieParser
    {
        public const string HashCookieName = "STHashCookie";

        private static Dictionary<string, string> Read(HttpCookie cookie)
        {
            try
            {
                string json = HyperPane.GetCookieValue(cookie);
                if (json != null)
                    return new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
            }
            catch (ArgumentException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// The value of the name in the hash cookie, or null.
        /// </summary>
        public static string GetCookieHashValue(HttpRequest request, string name)
        {
            string value;
            return Read(request.Cookies[HashCookieName]).TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// The cookie of the request with the name set to the value (added when missing), for the
        /// response to set; the cookie's other values stay.
        /// </summary>
        public static HttpCookie ModifyValueInCookie(HttpRequest request, string cookieName, string name, string value)
        {
            Dictionary<string, string> values = Read(request.Cookies[cookieName]);
            values[name] = value;
            return new HttpCookie(cookieName, new JavaScriptSerializer().Serialize(values)) { Path = WebPath.VirtualAppPath };
        }

        /// <summary>
        /// Sets the name to the value in the hash cookie of the response.
        /// </summary>
        public static void SetCookieHashValue(HttpContext context, string name, string value)
        {
            context.Response.Cookies.Set(ModifyValueInCookie(context.Request, HashCookieName, name, value));
        }
    }
}
