using System;
using System.IO;
using System.Web;

namespace EvbeDex.Web
{
    /// <summary>
    /// The paths of the web application: virtual ones ("/" or "/app/", always ending in a slash)
    /// for addresses, physical ones (ending in the directory separator) for files.
    /// </summary>
    public static class WebPath
    {
        /// <summary>
        /// The application's virtual root, ending in "/".
        /// </summary>
        public static string VirtualAppPath
        {
            get
            {
                string path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
                if (!path.StartsWith("/"))
                    path = "/" + path;
                if (!path.EndsWith("/"))
                    path += "/";
                return path;
            }
        }

        /// <summary>
        /// The application's virtual root without the closing "/" ("" at the site root).
        /// </summary>
        public static string VirtualAppPathNS
        {
            get { return VirtualAppPath.TrimEnd('/'); }
        }

        /// <summary>
        /// The application's folder, ending in the directory separator.
        /// </summary>
        public static string PhysicalAppPath
        {
            get
            {
                string path = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
                if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()) && !path.EndsWith("/"))
                    path += Path.DirectorySeparatorChar;
                return path;
            }
        }

        /// <summary>
        /// The skins (themes) folder's address, ending in "/".
        /// </summary>
        public static string VirtualSkinPath
        {
            get { return VirtualAppPath + "App_Themes/"; }
        }

        public static string PhysicalSkinPath
        {
            get { return Path.Combine(PhysicalAppPath, "App_Themes") + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// The folder of the users' spell-check dictionaries.
        /// </summary>
        public static string PhysicalSpellPath
        {
            get { return Path.Combine(PhysicalAppPath, "App_Data", "Dictionaries") + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// The images folder of a skin, ending in "/".
        /// </summary>
        public static string ImagesPath(string theme)
        {
            return VirtualSkinPath + theme + "/Images/";
        }

        /// <summary>
        /// The application's absolute address as the request reached it ("http://host:port/app/").
        /// </summary>
        public static string HttpAbsoluteRootPath
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                    return VirtualAppPath;
                Uri url = context.Request.Url;
                return url.Scheme + "://" + url.Authority + VirtualAppPath;
            }
        }

        /// <summary>
        /// The application's absolute address with the host the client named in its Host header.
        /// </summary>
        public static string HttpAbsoluteRootPathFromHeader
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                    return VirtualAppPath;
                string host = context.Request.Headers["Host"];
                if (string.IsNullOrEmpty(host))
                    return HttpAbsoluteRootPath;
                return context.Request.Url.Scheme + "://" + host + VirtualAppPath;
            }
        }

        /// <summary>
        /// Joins address parts with single slashes.
        /// </summary>
        public static string Combine(params string[] parts)
        {
            string result = string.Empty;
            foreach (string part in parts)
            {
                if (string.IsNullOrEmpty(part))
                    continue;
                if (result.Length == 0)
                    result = part;
                else
                    result = result.TrimEnd('/') + "/" + part.TrimStart('/');
            }
            return result;
        }

        /// <summary>
        /// Creates the data folders the web interface writes into, where missing.
        /// </summary>
        public static void EnsureAllCreated()
        {
            string data = Path.Combine(PhysicalAppPath, "App_Data");
            foreach (string folder in new[] { "Temp", "Logs", "Dictionaries", "RSS" })
                Directory.CreateDirectory(Path.Combine(data, folder));
        }
    }
}
