using System;
using System.Web;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
    /// <summary>
    /// Extension Methods for common objects
    /// </summary>
	public static class ExtensionMethods
	{
        /// <summary>
        /// Gets the full relative path of the application, starting and ending with '/'
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
		public static string VirtualAppPath(this HttpApplication context)
		{
			// Normalises the path so it both starts and ends with '/', e.g. "app" becomes "/app/"
			// and "/" stays "/".
			string text = context.Request.ApplicationPath;
			if (!text.StartsWith("/"))
			{
				text = "/" + text;
			}
			if (!text.EndsWith("/"))
			{
				text += "/";
			}
			return text;
		}
        /// <summary>
        /// Returns the relative path without a starting '/'
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
		public static string RelativePath(this HttpApplication context)
		{
			string appPath = context.VirtualAppPath();
			string requestPath = context.Request.Path;
			// Cuts the file name off and keeps the trailing '/', e.g. "/app/dav/a.vcf" gives
			// "/app/dav/", so the result below is "dav/".
			int lastSlash = requestPath.LastIndexOf('/');
			if (lastSlash >= 0)
			{
				requestPath = requestPath.Substring(0, lastSlash + 1);
			}
			// A path outside the application is returned whole, still with its leading '/'.
			if (!requestPath.StartsWith(appPath))
			{
				return requestPath;
			}
			return requestPath.Substring(appPath.Length);
		}
        /// <summary>
        /// Gets the relative path of the requested file without a starting '/'
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
		public static string RelativeFilePath(this HttpApplication context)
		{
			string appPath = context.VirtualAppPath();
			string requestPath = context.Request.Path;
			// Like RelativePath but keeps the file name, e.g. "/app/dav/a.vcf" gives "dav/a.vcf".
			if (!requestPath.StartsWith(appPath))
			{
				return requestPath;
			}
			return requestPath.Substring(appPath.Length);
		}
	}
}
