// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.IO;
using System.Web;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A file of the current upload, over the request's posted file.
    /// </summary>
    public class UploadedFile
    {
        private readonly HttpPostedFile file;

        public UploadedFile(HttpPostedFile file)
        {
            this.file = file;
        }

        public string FileName { get { return file.FileName; } }
        public int ContentLength { get { return file.ContentLength; } }

        public void SaveAs(string fileName)
        {
            file.SaveAs(fileName);
        }
    }
}
