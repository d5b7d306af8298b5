// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web;

namespace Telerik.Web.UI
{
    /// <summary>
    /// The files of the current request's upload. Current is null when the request carries no posted files
    /// (the callers then fall back to plain form handling).
    /// </summary>
    public class RadUploadContext
    {
        private RadUploadContext(HttpFileCollection files)
        {
            UploadedFiles = new UploadedFileCollection();
            for (int i = 0; i < files.Count; i++)
                UploadedFiles.Add(new UploadedFile(files[i]));
        }

        public UploadedFileCollection UploadedFiles { get; private set; }

        public static RadUploadContext Current
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null || context.Request.Files.Count == 0)
                    return null;
                return new RadUploadContext(context.Request.Files);
            }
        }
    }
}
