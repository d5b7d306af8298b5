using System.Web;
using System.Web.UI;

namespace EvbeDex.Web.HttpHandlers
{
    /// <summary>
    /// Serves the shared scripts under Common/JS/ (CommonJSHandler.ashx?file=NAMES, see
    /// <see cref="CommonFiles"/>).
    /// </summary>
    public class CommonJSHandler : IHttpHandler
    {
        public const string HandlerPath = "CommonJSHandler.ashx";

        public static string PhysicalFolder
        {
            get { return System.IO.Path.Combine(WebPath.PhysicalAppPath, "Common", "JS"); }
        }

        /// <summary>
        /// The address of the named scripts ("Specific/_jquery;Specific/jQueryPlugins").
        /// </summary>
        public static string GetCommonJSLink(Page page, string fileNames)
        {
            return WebPath.VirtualAppPath + HandlerPath + "?file=" + HttpUtility.UrlEncode(fileNames);
        }

        /// <summary>
        /// Writes the script tags of jQuery and jQuery UI. They are served by this site (no
        /// outside address): Specific/_jquery and Specific/_jqueryui; the versions name no file.
        /// </summary>
        public static void GetJQueryCode(Page page, HtmlTextWriter output, string jqueryVersion, string jqueryUIVersion)
        {
            output.Write("<script type=\"text/javascript\" src=\"" + GetCommonJSLink(page, "Specific/_jquery") + "\"></script>");
            output.Write("<script type=\"text/javascript\" src=\"" + GetCommonJSLink(page, "Specific/_jqueryui") + "\"></script>");
        }

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            CommonFiles.Write(context, CommonFiles.Read(PhysicalFolder, context.Request.QueryString["file"], ".js"), "application/javascript");
        }
    }
}
