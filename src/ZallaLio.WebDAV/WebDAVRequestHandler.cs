/*
 * Maps the request's HTTP method to a command, calls its Parse then Process, and turns WebDAV
 * exceptions into result codes. OPTIONS is answered directly: the Allow and DAV headers go on the
 * response and a 200 result is returned without any command. A method with no case leaves the
 * command null and falls through to the final 400 result.
 */
using System;
using System.Web;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;

namespace ZallaLio.WebDAV
{
    /// <summary>
    /// Dispatches a request to the command that handles its HTTP method
    /// </summary>
    internal class WebDAVRequestHandler
    {
        internal CommandResult ProcessRequest(HttpApplication Context, RequestSettings Settings)
        {
            try
            {
                CommandBase command = null;
                // Upper-casing with the invariant culture makes matching case-insensitive, so
                // "propfind" selects the same command as "PROPFIND".
                switch (Context.Request.HttpMethod.ToUpperInvariant())
                {
                    case "OPTIONS":
                        // The headers are appended here, but the status code is set later by the
                        // caller from the returned ResultCode.
                        AddOptionsHeaders(Context);
                        return new CommandResult() { ResultCode = 200 };
                    case "PROPFIND":
                        command = new PropFindCommand(Context, Settings);
                        break;
                    case "PROPPATCH":
                        command = new PropPatchCommand(Context, Settings);
                        break;
                    case "REPORT":
                        command = new ReportCommand(Context, Settings);
                        break;
                    case "PUT":
                        command = new PutCommand(Context, Settings);
                        break;
                    case "DELETE":
                        command = new DeleteCommand(Context, Settings);
                        break;
                    case "GET":
                        command = new GetCommand(Context, Settings);
                        break;
                    case "MKCALENDAR":
                        command = new MKCalendarCommand(Context, Settings);
                        break;
                }
                if (command != null)
                {
                    // Parse runs before Process so the command has read the request before it acts
                    // on it.
                    command.Parse();
                    return command.Process();
                }
            }
            catch (WebDAVInvalidPathException ex)
            {
                Logging.LogException(String.Format("WebDAVInvalidPathException: {0}", ex.Message), "");
                // A bad path maps to 404, while the other WebDAV exceptions below map to 400.
                return new CommandResult() { ResultCode = 404, ResultError = "Not Found" };
            }
            catch (WebDAVBadCommandException ex)
            {
                Logging.LogException(String.Format("WebDAVBadCommandException: {0}", ex.Message), "");
                return new CommandResult() { ResultCode = 400, ResultError = "Bad command" };
            }
            catch (WebDAVException ex)
            {
                Logging.LogException(String.Format("WebDAVException: {0}", ex.Message), "");
                return new CommandResult() { ResultCode = 400, ResultError = "Bad command" };
            }
            catch (Exception ex)
            {
                // Any other exception is only logged and not returned from here, so control
                // reaches the generic 400 result below.
                Logging.LogException(String.Format("Exception: {0}", ex.Message), "");
            }
            // Also reached for an unmatched method, such as HEAD or POST, where no command was
            // created.
            return new CommandResult() { ResultCode = 400, ResultError = "Bad command" };
        }

        private static void AddOptionsHeaders(HttpApplication context)
        {
            context.Response.AppendHeader("Allow", "OPTIONS, PROPFIND, HEAD, GET, REPORT, PROPPATCH, PUT, DELETE, POST, MKCALENDAR");
            context.Response.AppendHeader("DAV", "1, access-control, addressbook, calendar-access");
        }
    }
}
