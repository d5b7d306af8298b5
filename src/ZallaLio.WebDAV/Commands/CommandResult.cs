namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// The answer of a command: the HTTP status and one body. The module writes ResultXML if it has
    /// a value, else ResultText, else ResultError.
    /// </summary>
    public class CommandResult
    {
        /// <summary>
        /// HTTP status code of the response
        /// </summary>
        public int ResultCode { get; set; }

        /// <summary>
        /// XML body (a multistatus answer), sent as text/xml
        /// </summary>
        public string ResultXML { get; set; }

        /// <summary>
        /// Plain body, such as the content of a file for GET
        /// </summary>
        public string ResultText { get; set; }

        /// <summary>
        /// Short error text for a failed command
        /// </summary>
        public string ResultError { get; set; }
    }
}
