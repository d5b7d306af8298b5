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
			// The offset is computed once, when the type is first used; hours and minutes are taken as
			// absolute values after an explicit sign, so the offset shows exactly one sign.
			gmtOffsetStr = String.Format("{0}{1:d2}{2:d2}", gmtOffset < TimeSpan.Zero ? "-" : "+", Math.Abs(gmtOffset.Hours), Math.Abs(gmtOffset.Minutes));
		}

		public static string FormatDate(DateTime date)
		{
			// The result uses the date argument.
			return string.Format("{0} {1}", date.ToString("ddd, dd MMM yyyy HH:mm:ss"), gmtOffsetStr);
		}
	}
}
