using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses
{
	/// <summary>
	/// Conversions of the spool statistic kinds that the spool pages pass in their query strings.
	/// </summary>
	public static class SpoolStatUtility
	{
		/// <summary>
		/// The kind named by the text, matched without regard to case ("outboundip" is OutboundIP). A
		/// name that is no kind throws ArgumentException.
		/// </summary>
		public static SpoolStatType StringToStatType(string value)
		{
			return (SpoolStatType)Enum.Parse(typeof(SpoolStatType), value.Trim(), true);
		}
	}
}
