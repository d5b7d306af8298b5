namespace RenbeRix.HelperClasses.Weather
{
	/// <summary>
	/// Kind of weather a forecast period names (weather.gov weather-type); None when the period names none.
	/// </summary>
	public enum WeatherConditionType
	{
		None,
		Rain,
		Snow,
		Thunderstorms,
		Fog
	}
}
