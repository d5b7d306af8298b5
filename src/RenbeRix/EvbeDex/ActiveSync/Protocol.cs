using System;
using System.Web;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The HTTP side of ActiveSync (MS-ASHTTP): which protocol version a request speaks, and what
    /// an OPTIONS request is told the server supports.
    /// </summary>
    public static class Protocol
    {
        /// <summary>
        /// The versions the server has handlers for (VersionHandler2_5 to VersionHandler14_0).
        /// </summary>
        private const string SupportedVersions = "2.5,12.0,12.1,14.0";

        /// <summary>
        /// The commands the server has command classes for.
        /// </summary>
        private const string SupportedCommands = "Sync,SendMail,SmartForward,GetAttachment,FolderSync,FolderCreate,FolderDelete,FolderUpdate,MoveItems,GetItemEstimate,MeetingResponse,Search,Settings,Ping,ItemOperations,Provision";

        public static void AddOptionsHeaders(HttpContext context)
        {
            context.Response.AddHeader("MS-Server-ActiveSync", "14.0");
            context.Response.AddHeader("MS-ASProtocolVersions", SupportedVersions);
            context.Response.AddHeader("MS-ASProtocolCommands", SupportedCommands);
            context.Response.AddHeader("Allow", "OPTIONS,POST");
            context.Response.AddHeader("Public", "OPTIONS,POST");
        }

        /// <summary>
        /// The version of the MS-ASProtocolVersion header, or, for a request whose query string is
        /// base64 encoded (12.1 and later), of its first byte (the version times ten).
        /// </summary>
        public static ProtocolVersion DetermineProtocolVersion(HttpContext context)
        {
            string version = context.Request.Headers["MS-ASProtocolVersion"];
            if (string.IsNullOrEmpty(version))
                version = VersionOfEncodedQuery(context.Request.QueryString.ToString());

            switch (version)
            {
                case "1.0":
                    return ProtocolVersion.ActiveSync_1_0;
                case "2.0":
                    return ProtocolVersion.V20;
                case "2.5":
                    return ProtocolVersion.Version2_5;
                case "12.0":
                    return ProtocolVersion.Version12;
                case "12.1":
                    return ProtocolVersion.Version12_1;
                case "14.0":
                case "14.1":
                    return ProtocolVersion.Version14;
                default:
                    throw new ActiveSyncBadRequestException("Unsupported ActiveSync protocol version: " + version);
            }
        }

        private static string VersionOfEncodedQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
                return null;
            try
            {
                byte[] parameters = Convert.FromBase64String(HttpUtility.UrlDecode(query).Replace(" ", "+"));
                if (parameters.Length == 0)
                    return null;
                return (parameters[0] / 10) + "." + (parameters[0] % 10);
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
