namespace RenbeRix.HelperClasses.Weather
{
	/// <summary>
	/// Unit of a weather.gov temperature series.
	/// </summary>
	public enum TemperatureUnit
	{
		Fahrenheit,
		Celsius
	}
}
