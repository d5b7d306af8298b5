using System;

namespace RenbeRix.HelperClasses.Weather
{
	/// <summary>
	/// Type of weather condition
	/// </summary>
	[Serializable]
	public class WeatherCondition
	{
		/// <summary>
		/// Type of weather condition
		/// </summary>
		public WeatherConditionType Type;
		/// <summary>
		/// Chance of the weather occurring
		/// </summary>
		public WeatherChance Chance = WeatherChance.Chance;
		/// <summary>
		/// How severe the weather may be
		/// </summary>
		public WeatherIntensity Intensity = WeatherIntensity.None;
	}
}
