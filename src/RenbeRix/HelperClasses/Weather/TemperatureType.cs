namespace RenbeRix.HelperClasses.Weather
{
	/// <summary>
	/// Which daily temperature a weather.gov series holds.
	/// </summary>
	public enum TemperatureType
	{
		Min,
		Max
	}
}
