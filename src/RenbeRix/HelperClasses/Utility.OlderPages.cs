using System.IO;
using EvbeDex.Web;

namespace RenbeRix.HelperClasses
{
	public partial class Utility
	{
		/// <summary>
		/// The site's paths and page names under the names the older pages use; the values are
		/// those of WebPath and ZallaLioPaths ("NS": without the closing separator).
		/// </summary>
		public static class WebSiteConstants
		{
			public static string VirtualAppPath { get { return WebPath.VirtualAppPath; } }
			public static string VirtualAppPathNS { get { return WebPath.VirtualAppPathNS; } }
			public static string PhysicalAppPathNS { get { return WebPath.PhysicalAppPath.TrimEnd(Path.DirectorySeparatorChar, '/'); } }
			public static string HttpAbsoluteRootPath { get { return WebPath.HttpAbsoluteRootPath; } }
			public static string MailProcessingPath { get { return ZallaLioPaths.MailProcessingPath; } }
			public static string MailProcessingWebPath { get { return ZallaLioPaths.MailProcessingWebPath; } }
			public static string MailProcessingWebPathNS { get { return ZallaLioPaths.MailProcessingWebPathNS; } }
			public static string MailListPageName { get { return ZallaLioPaths.MailListPageName; } }
		}
	}
}
