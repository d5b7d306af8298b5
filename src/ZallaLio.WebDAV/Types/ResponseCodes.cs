namespace ZallaLio.WebDAV.Types
{
    /// <summary>
    /// Pre built HTTP Reponse codes
    /// </summary>
    public class ResponseCodes
    {
        /// <summary>
        /// HTTP 409 Response code.  Returns the string "HTTP/1.1 409 Conflict"
        /// </summary>
        public const string _409 = "HTTP/1.1 409 Conflict";
        /// <summary>
        /// HTTP 404 Response code.  Returns the string "HTTP/1.1 404 Not Found"
        /// </summary>
        public const string _404 = "HTTP/1.1 404 Not Found";
        /// <summary>
        /// HTTP 200 Response code.  Returns the string "HTTP/1.1 200 OK"
        /// </summary>
        public const string _200 = "HTTP/1.1 200 OK";

    }
}
