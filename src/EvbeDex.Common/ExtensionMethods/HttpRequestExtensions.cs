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

        /// <summary>
        /// The query string value as an int; defaultValue when it is absent or not a number.
        /// </summary>
        public static int QueryInt(this HttpRequest request, string name, int defaultValue = 0)
        {
            string value = request.QueryString[name];
            int result;
            if (value != null && int.TryParse(value.Trim(), out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// The query string value as a uint; defaultValue when it is absent or not a number.
        /// </summary>
        public static uint QueryUInt(this HttpRequest request, string name, uint defaultValue = 0)
        {
            string value = request.QueryString[name];
            uint result;
            if (value != null && uint.TryParse(value.Trim(), out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// The query string value as a Guid; null when it is absent or not a Guid.
        /// </summary>
        public static System.Guid? QueryGuid(this HttpRequest request, string name)
        {
            string value = request.QueryString[name];
            System.Guid result;
            if (value != null && System.Guid.TryParse(value.Trim(), out result))
                return result;
            return null;
        }

        /// <summary>
        /// The posted form value as a bool ("true"/"false" in any case); defaultValue when it is
        /// absent or neither.
        /// </summary>
        public static bool GetPostedBool(this HttpRequest request, string name, bool defaultValue = false)
        {
            string value = request.Form[name];
            bool result;
            if (value != null && bool.TryParse(value.Trim(), out result))
                return result;
            return defaultValue;
        }
    }
}
