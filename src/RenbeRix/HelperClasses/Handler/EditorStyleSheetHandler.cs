using System.Web;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Handler
{
    /// <summary>
    /// The editor's style sheet (EditorStyleSheetHandler.ashx): the signed-in user's compose font
    /// and size; and the opening of the block a composed message's body is wrapped in.
    /// </summary>
    public class EditorStyleSheetHandler : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/css";
            UserMailSettingsData settings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            context.Response.Write(string.Format("body {{ font-family: {0}; font-size: {1}; }}", settings.ComposeFont, settings.ComposeFontSize));
        }

        /// <summary>
        /// The opening span, in the user's compose font and size; the caller closes it.
        /// </summary>
        public static string GetDivBlock()
        {
            UserMailSettingsData settings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            return string.Format("<span style=\"font-family: {0}; font-size: {1};\">", HttpUtility.HtmlAttributeEncode(settings.ComposeFont), HttpUtility.HtmlAttributeEncode(settings.ComposeFontSize));
        }
    }
}
