using System.Web;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// MKCALENDAR (RFC 4791 5.3.1). The providers create no calendar collections, so the request
    /// is refused with 403 Forbidden, as the RFC asks of a server that does not allow it there.
    /// </summary>
    public class MKCalendarCommand : CommandBase
    {
        public MKCalendarCommand(HttpApplication context, RequestSettings settings)
            : base(context, settings)
        {
        }

        public override void Parse()
        {
        }

        public override CommandResult Process()
        {
            Logging.LogDetailed("MKCALENDAR refused: " + Context.Request.Path, Settings.AuthenticationInfo.UserName, Context.GetHashCode().ToString());
            return new CommandResult() { ResultCode = 403, ResultError = "Forbidden" };
        }
    }
}
