using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace EvbeDex.Web.HttpHandlers
{
    /// <summary>
    /// Serves the shared style sheets under Common/CSS/ (CommonCssHandler.ashx?file=NAMES, see
    /// <see cref="CommonFiles"/>) and links them into pages' heads.
    /// </summary>
    public class CommonCssHandler : IHttpHandler
    {
        public const string HandlerPath = "CommonCssHandler.ashx";

        /// <summary>
        /// The address of the shared style sheets of the given folders (";"-separated), for a page's link tag.
        /// </summary>
        public static string GetCommonCssFile(System.Web.UI.Page page, string files)
        {
            return WebPath.VirtualAppPath + HandlerPath + "?file=" + HttpUtility.UrlEncode(files);
        }

        public class CssGuidEventArgs : EventArgs
        {
            public string CssGuid { get; set; }
        }

        /// <summary>
        /// Asks for the current skin's ID, added to the style links so that a changed skin loads
        /// anew.
        /// </summary>
        public static event EventHandler<CssGuidEventArgs> OnGetSkinGuid;

        public static string PhysicalFolder
        {
            get { return System.IO.Path.Combine(WebPath.PhysicalAppPath, "Common", "CSS"); }
        }

        public static string GetCommonCssLink(string fileName, string color = "")
        {
            CssGuidEventArgs args = new CssGuidEventArgs { CssGuid = string.Empty };
            if (OnGetSkinGuid != null)
                OnGetSkinGuid(null, args);
            string link = WebPath.VirtualAppPath + HandlerPath + "?file=" + HttpUtility.UrlEncode(fileName);
            if (!string.IsNullOrEmpty(color))
                link += "&color=" + HttpUtility.UrlEncode(color);
            if (!string.IsNullOrEmpty(args.CssGuid))
                link += "&g=" + HttpUtility.UrlEncode(args.CssGuid);
            return link;
        }

        /// <summary>
        /// Links the style sheet into the head of the control's page, once a page.
        /// </summary>
        public static void RegisterCommonCssFile(Control control, string fileName, string color = "")
        {
            Page page = control as Page ?? control.Page;
            if (page == null || page.Header == null)
                return;
            string key = "CommonCss:" + fileName + ":" + color;
            if (page.Items.Contains(key))
                return;
            page.Items[key] = true;
            HtmlLink link = new HtmlLink { Href = GetCommonCssLink(fileName, color) };
            link.Attributes["rel"] = "stylesheet";
            link.Attributes["type"] = "text/css";
            page.Header.Controls.Add(link);
        }

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            CommonFiles.Write(context, CommonFiles.Read(PhysicalFolder, context.Request.QueryString["file"], ".css"), "text/css");
        }
    }
}
