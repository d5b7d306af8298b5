using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region MailListDigestSendTriggerType Enum
	/// <summary>
	/// Members carry implicit values from zero in this order, so new triggers belong at the end.
	/// </summary>
	public enum MailListDigestSendTriggerType
	{
		/// <summary>
		/// Daily
		/// </summary>
		Daily,
		
		/// <summary>
		/// Weekly
		/// </summary>
		Weekly,
		
		/// <summary>
		/// Biweekly
		/// </summary>
		Biweekly,
		
		/// <summary>
		/// Monthly
		/// </summary>
		Monthly,
		
		/// <summary>
		/// When the size of the digest exceeds a certain size
		/// </summary>
		SizeExceeds,
		
		/// <summary>
		/// User-defined
		/// </summary>
		UserDefined,
		
		/// <summary>
		/// Only manually sent
		/// </summary>
		Manual,

		// The same triggers under the names the older list pages use.
		DayInMinutes = Daily,
		WeekDay = Weekly,
		BiweekDay = Biweekly,
		MonthDay = Monthly,
		SizeInKB = SizeExceeds,
		DigestSize = SizeExceeds,
		UserDefinedDay = UserDefined,
		Days = UserDefined
	}
	#endregion
	
}
