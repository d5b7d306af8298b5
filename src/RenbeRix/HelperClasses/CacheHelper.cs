using System;
using System.IO;
using System.Web;
using System.Web.Caching;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Text files of the site read once and kept in the application cache for a while.
	/// </summary>
	public static class CacheHelper
	{
		/// <summary>
		/// The text of the file at the virtual path, cached for the given minutes.
		/// </summary>
		public static string GetTextFileVirtual(string virtualPath, int minutes)
		{
			string key = "TextFile:" + virtualPath;
			string text = HttpRuntime.Cache[key] as string;
			if (text == null)
			{
				text = File.ReadAllText(HttpContext.Current.Server.MapPath(virtualPath));
				HttpRuntime.Cache.Insert(key, text, null, DateTime.Now.AddMinutes(minutes), Cache.NoSlidingExpiration);
			}
			return text;
		}
	}
}
