using System.Web;

namespace EvbeDex.Common.ExtensionMethods
{
    /// <summary>
    /// Typed reads of a request's query string.
    /// </summary>
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// The query string value as a bool ("true"/"false" in any case); defaultValue when it is
        /// absent or neither.
        /// </summary>
        public static bool QueryBool(this HttpRequest request, string name, bool defaultValue = false)
        {
            string value = request.QueryString[name];
            if (value == null)
                return defaultValue;
            bool result;
            if (bool.TryParse(value.Trim(), out result))
                return result;
            return defaultValue;
        }
    }
}
