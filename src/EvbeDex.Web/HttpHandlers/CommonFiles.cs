using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace EvbeDex.Web.HttpHandlers
{
    /// <summary>
    /// Reads the shared style and script files of the site for the handlers: a name is a file
    /// under the folder without its extension ("Specific/_jquery"), or, ending in "/", every such
    /// file of that folder in name order; several names are separated by ";". A name that leaves
    /// the folder, or names no file, adds nothing.
    /// </summary>
    internal static class CommonFiles
    {
        public static string Read(string folder, string names, string extension)
        {
            string root = Path.GetFullPath(folder);
            StringBuilder text = new StringBuilder();
            foreach (string name in (names ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (string file in Files(root, name.Trim(), extension))
                {
                    text.Append(File.ReadAllText(file));
                    text.Append("\n");
                }
            }
            return text.ToString();
        }

        private static IEnumerable<string> Files(string root, string name, string extension)
        {
            string path = Path.GetFullPath(Path.Combine(root, name.Replace('/', Path.DirectorySeparatorChar)));
            if (!path.StartsWith(root, StringComparison.Ordinal))
                return new string[0];
            if (name.EndsWith("/"))
                return Directory.Exists(path) ? Directory.GetFiles(path, "*" + extension).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
            return File.Exists(path + extension) ? new[] { path + extension } : new string[0];
        }

        /// <summary>
        /// Writes the text with its content type, cacheable by the browser (the links carry the
        /// names, so a changed set gets a new address).
        /// </summary>
        public static void Write(HttpContext context, string text, string contentType)
        {
            context.Response.ContentType = contentType;
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            context.Response.Cache.SetExpires(DateTime.Now.AddDays(1));
            context.Response.Write(text);
        }
    }
}
