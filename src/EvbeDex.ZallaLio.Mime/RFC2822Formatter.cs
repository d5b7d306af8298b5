/*
 * Formats dates for RFC 2822 headers. The zone offset is computed once, in the static constructor,
 * from the local zone at that moment, and is appended unchanged to every date, which is itself
 * written without conversion.
 */
using System;

namespace EvbeDex.ZallaLio.Mime
{
	public class RFC2822Formatter
	{
		private static string gmtOffsetStr = "";

		static RFC2822Formatter()
		{
			TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			// RFC 2822 zone: a sign, then hours and minutes (+0000, -0500).
			gmtOffsetStr = string.Format("{0}{1:d2}{2:d2}", offset < TimeSpan.Zero ? "-" : "+", Math.Abs(offset.Hours), Math.Abs(offset.Minutes)); 
		}

		public static string FormatDate(DateTime date)
		{
			return string.Format("{0} {1}", date.ToString("ddd, dd MMM yyyy HH:mm:ss"), gmtOffsetStr);
		}
	}
}
