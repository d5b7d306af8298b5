using System.Web;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// PUT (RFC 4918 9.7): stores the body as the file the path names. "If-None-Match: *" asks
    /// to create only; "If-Match" gives the ETag the stored file must still have.
    /// </summary>
    public class PutCommand : CommandBase
    {
        private string _content;
        private bool _create;
        private string _ifMatch;

        public PutCommand(HttpApplication context, RequestSettings settings)
            : base(context, settings)
        {
        }

        public override void Parse()
        {
            _content = ReadBody();
            _create = (Context.Request.Headers["If-None-Match"] ?? "").Trim() == "*";
            string ifMatch = Context.Request.Headers["If-Match"];
            // The ETags the resources report carry no quotes.
            _ifMatch = ifMatch.HasValue() ? ifMatch.Trim().Trim('"') : null;
        }

        public override CommandResult Process()
        {
            return Provider.Put(Context.Request.Path, _content, _create, _ifMatch);
        }
    }
}
