using System;

namespace RenbeRix.HelperClasses.Weather
{
	/// <summary>
	/// Weather for a given day
	/// </summary>
	[Serializable]
	public class WeatherForDay
	{
		/// <summary>
		/// Will be added if there is a low
		/// </summary>
		public bool HasLow;
		/// <summary>
		/// Will be added if there is a high
		/// </summary>
		public bool HasHigh;
		/// <summary>
		/// (LOW)
		/// Fahrenheit
		/// </summary>
		public int LowF;
		/// <summary>
		/// (LOW)
		/// Celsius
		/// </summary>
		public int LowC
		{
			// Integer arithmetic truncates toward zero: 75F gives 23C and 23C gives 73F, so a
			// round trip through LowC can shift LowF by a degree or two.
			get { return (LowF - 32) * 5 / 9; }
			set { LowF = (value * 9 / 5) + 32; }
		}
		/// <summary>
		/// (HIGH)
		/// Fahrenheit
		/// </summary>
		public int HighF;
		/// <summary>
		/// (HIGH)
		/// Celsius
		/// </summary>
		public int HighC
		{
			// Same truncating conversion as LowC; setting HighC overwrites HighF, which is the
			// only stored value.
			get { return (HighF - 32) * 5 / 9; }
			set { HighF = (value * 9 / 5) + 32; }
		}
		/// <summary>
		/// Weather Conditions
		/// </summary>
		public WeatherCondition Conditions = new WeatherCondition();
		/// <summary>
		/// Percentage of clouds
		/// </summary>
		public int CloudPercentage;
		/// <summary>
		/// Date the weather represents
		/// </summary>
		public DateTime Date;
	}
}
