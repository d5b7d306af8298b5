/*
 * Base for weather sources that return per-day weather, keyed by date, for a zip code.
 */
using System;
using System.Collections.Generic;

namespace RenbeRix.HelperClasses.Weather
{
	public abstract class ProviderBase
	{
		public abstract Dictionary<DateTime, WeatherForDay> GetWeatherByZip(string zipCode);
	}
}
