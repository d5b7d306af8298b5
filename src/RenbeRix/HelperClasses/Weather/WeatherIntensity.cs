namespace RenbeRix.HelperClasses.Weather
{
	/// <summary>
	/// How severe the forecast weather is (weather.gov intensity); None when not given.
	/// </summary>
	public enum WeatherIntensity
	{
		None,
		Light,
		Moderate,
		Heavy
	}
}
