using System.Web;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// DELETE (RFC 4918 9.6): removes the file the path names through its provider.
    /// </summary>
    public class DeleteCommand : CommandBase
    {
        public DeleteCommand(HttpApplication context, RequestSettings settings)
            : base(context, settings)
        {
        }

        public override void Parse()
        {
        }

        public override CommandResult Process()
        {
            return Provider.Delete(Context.Request.Path);
        }
    }
}
