/*
 * Per-request holder for the parsed credentials, handed to handlers through
 * GetProviderRequestArgs.
 */
namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
	public class RequestSettings
	{
        /// <summary>
        /// Authentication information
        /// </summary>
        public AuthenticationInfo AuthenticationInfo { get; set; }
	}
}
