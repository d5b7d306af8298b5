using System.Web;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// GET (RFC 4918 9.4): the content of the file the path names, from its provider.
    /// </summary>
    public class GetCommand : CommandBase
    {
        public GetCommand(HttpApplication context, RequestSettings settings)
            : base(context, settings)
        {
        }

        public override void Parse()
        {
        }

        public override CommandResult Process()
        {
            return Provider.Get(Context.Request.Path);
        }
    }
}
