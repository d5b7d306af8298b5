/*
 * Builds a date string from the current local time, followed by a four-digit UTC offset that the
 * static constructor computes once for the process.
 */
using System;
using EvbeDex.Compression;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	public class RFC2822Formatter
	{
		static string gmtOffsetStr;

		static RFC2822Formatter()
		{
			gmtOffsetStr = "";

			TimeSpan gmtOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			gmtOffsetStr = String.Format("{0:d2}{1:d2}", gmtOffset.Hours, Math.Abs(gmtOffset.Minutes));
		}

		public static string FormatDate(DateTime date)
		{
			return string.Format("{0} {1}", DateTime.Now.ToString("ddd, dd MMM yyyy HH:mm:ss"), gmtOffsetStr);
		}
	}
}
