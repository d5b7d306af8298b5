namespace RenbeRix.HelperClasses.Weather
{
	/// <summary>
	/// How likely the forecast weather is (weather.gov coverage).
	/// </summary>
	public enum WeatherChance
	{
		SlightChance,
		Chance,
		Likely,
		Definitely
	}
}
