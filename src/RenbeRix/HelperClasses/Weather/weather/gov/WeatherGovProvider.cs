/*
 * Downloads a week of forecast data from the weather.gov REST service and turns it into one
 * WeatherForDay per calendar date. GetWeatherByZip first resolves the zip to a coordinate through
 * GetLatitudeLongitudeByZip, then streams the forecast XML. Each time-layout, temperature, weather
 * and cloud-amount element goes to a reader helper that reads up to that element's end tag and
 * returns. The value series are then joined to their time layouts by layout key and merged by
 * date. Coordinates and results are kept in the process-wide MemoryCache, for thirty days and four
 * hours respectively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Xml;
using MailService.Weather.weather.gov;
using RenbeRix.HelperClasses.Weather.weather.gov.API;
using EvbeDex.Common.ExtensionMethods;

namespace RenbeRix.HelperClasses.Weather.weather.gov
{
	public class WeatherGovProvider : IDisposable
	{
		/// <summary>
		/// Static, so every instance shares it, and a new provider created for each fetch still
		/// finds earlier lookups.
		/// </summary>
		private static ObjectCache cache = MemoryCache.Default;
		#region Provider Methods

		/// <summary>
		/// Gets the weather for the next 7 days from a zip code
		/// </summary>
		public Dictionary<DateTime, WeatherForDay> GetWeatherByZip(string zipCode)
		{
			const string cacheKey = "WeatherForZip--";

			string key = cacheKey + zipCode;
			// A hit returns the same dictionary instance that the cache holds.
			if (cache[key] != null)
				return (Dictionary<DateTime, WeatherForDay>)cache[key];

			var today = DateTime.Now.Date;
			weatherParametersType WeatherParams = new weatherParametersType()
			{
				maxt = true,
				mint = true,
				wx = true,
				sky = true
			};
			// Get LatLon for zip
			var location = GetLatitudeLongitudeByZip(zipCode);
			// A zip with no coordinate yields an empty result, and that result is not cached here.
			if (location == null)
				return new Dictionary<DateTime, WeatherForDay>();

			// Blocks on the task's Result; a failed request surfaces as an exception to the
			// caller.
			var weatherXml = RestAPI.NDFDgen(location.Lat, location.Long, "time-series", today, today.AddDays(7), "e", "maxt=maxt&mint=mint&wx=wx&sky=sky").Result;
			List<TimeLayout> layouts = new List<TimeLayout>();
			Temperatures minTemp = null, maxTemp = null;
			WeatherConditions conditions = null;
			CloudConditions clouds = null;
			// With XmlResolver null, external resources referenced by the response are not loaded.
			using (XmlTextReader reader = new XmlTextReader(new StringReader(weatherXml)) { XmlResolver = null })
			{
				string key2 = "";
                // This loop does only the top-level dispatch: each helper reads on past its
                // element, so the loop resumes after that element's end tag. A later temperature
                // element of the same type replaces the earlier one.
                while (reader.Read())
                {
					if (reader.NodeType == XmlNodeType.Element)
					{
						key2 = reader.Name.ToLowerInvariant();
						switch (key2)
						{
							case "time-layout":
								layouts.Add(GetLayout(reader));
								break;
							case "temperature":
								Temperatures temp = GetTemp(reader);
								switch (temp.Type)
								{
									case TemperatureType.Min:
										minTemp = temp;
										break;
									case TemperatureType.Max:
										maxTemp = temp;
										break;
								}
								break;
							case "weather":
								conditions = GetWeather(reader);
								break;
							case "cloud-amount":
								clouds = GetClouds(reader);
								break;
						}
					}
				}
			}

			Dictionary<DateTime, WeatherForDay> send = new Dictionary<DateTime, WeatherForDay>();

			// Each series is indexed in step with the starts of the layout it names, so value idx
			// belongs to starts[idx]. Keys use only the Date part, so several periods on one day
			// merge into one entry. Every loop adds the dates it is missing, so a date from any
			// series appears in the result.
			TimeLayout conditionlayout = layouts.FirstOrDefault(l => l.key == conditions.LayoutKey);
			for (int idx = 0; idx < conditionlayout.starts.Count; idx++)
			{
				DateTime dt = conditionlayout.starts[idx].Date;
				if (!send.ContainsKey(dt))
					send[dt] = new WeatherForDay()
					{
						Date = dt
					};

				// A period with no weather keeps what an earlier period of the same day set;
				// otherwise the later period wins.
				if (conditions.Conditions[idx].Type != WeatherConditionType.None)
					send[dt].Conditions = conditions.Conditions[idx];

			}

			TimeLayout cloudlayout = layouts.FirstOrDefault(l => l.key == clouds.LayoutKey);
			for (int idx = 0; idx < cloudlayout.starts.Count; idx++)
			{
				DateTime dt = cloudlayout.starts[idx].Date;
				if (!send.ContainsKey(dt))
					send[dt] = new WeatherForDay()
					{
						Date = dt
					};
				// With several cloud periods per day, the last period of that day wins.
				send[dt].CloudPercentage = clouds.Conditions[idx];
			}

			TimeLayout layout = layouts.FirstOrDefault(l => l.key == minTemp.LayoutKey);

			for (int idx = 0; idx < layout.starts.Count; idx++)
			{
				DateTime dt = layout.starts[idx].Date;
				if (!send.ContainsKey(dt))
					send[dt] = new WeatherForDay()
					{
						Date = dt
					};
				send[dt].HasLow = true;

				// Celsius values go through the LowC setter with integer math: 21 gives 21*9/5 =
				// 37, plus 32 = 69.
				if (minTemp.Unit == TemperatureUnit.Fahrenheit)
					send[dt].LowF = minTemp.Values[idx];
				else
					send[dt].LowC = minTemp.Values[idx];
			}

			layout = layouts.FirstOrDefault(l => l.key == maxTemp.LayoutKey);

			for (int idx = 0; idx < layout.starts.Count; idx++)
			{
				DateTime dt = layout.starts[idx].Date;
				if (!send.ContainsKey(dt))
					send[dt] = new WeatherForDay()
					{
						Date = dt
					};
				send[dt].HasHigh = true;

				if (maxTemp.Unit == TemperatureUnit.Fahrenheit)
					send[dt].HighF = maxTemp.Values[idx];
				else
					send[dt].HighC = maxTemp.Values[idx];
			}

			// MemoryCache.Add does not replace an existing entry, so a result already stored by a
			// concurrent call stays in place.
			cache.Add(key, send, DateTime.Now.AddHours(4), null);
			return send;
        }

		public class CloudConditions
		{
			public string LayoutKey;
			public string Name;
			public List<int> Conditions = new List<int>();
		}

		public class Temperatures
		{
			public string LayoutKey;
			public string Name;
			public List<int> Values = new List<int>();
			public TemperatureType Type;
			public TemperatureUnit Unit;
		}

		public class WeatherConditions
		{
			public string LayoutKey;
			public string Name;
			public List<WeatherCondition> Conditions = new List<WeatherCondition>();
		}

		private WeatherConditions GetWeather(XmlTextReader reader)
		{
			WeatherConditions send = new WeatherConditions();
			// The time-layout attribute is read now, while the reader is still on the weather
			// element itself.
			send.LayoutKey = reader.GetAttribute("time-layout");

			string key = "";
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("weather"))
					break;
				if (reader.NodeType == XmlNodeType.Element)
				{
					key = reader.Name.ToLowerInvariant();
					switch (key)
					{
						case "weather-conditions":
							// An empty weather-conditions element still adds a default condition,
							// so the list stays aligned with the layout's start times.
							send.Conditions.Add(reader.IsEmptyElement ? new WeatherCondition() : GetCondition(reader));
							break;
					}
				}
				else if (reader.NodeType == XmlNodeType.Text && key == "name")
					send.Name = reader.Value;
			}
			return send;
		}
		private CloudConditions GetClouds(XmlTextReader reader)
		{
			CloudConditions send = new CloudConditions();
			send.LayoutKey = reader.GetAttribute("time-layout");

			string key = "";
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("cloud-amount"))
					break;
				if (reader.NodeType == XmlNodeType.Element)
				{
					key = reader.Name.ToLowerInvariant();


				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (key)
					{
						case "name":
							send.Name = reader.Value;
							break;
						case "value":
							// int.Parse throws on non-numeric text, and the exception reaches the
							// caller of GetWeatherByZip.
							send.Conditions.Add(int.Parse(reader.Value));
							break;
					}
				}
			}
			return send;
		}

		/// <summary>
		/// Starts on a weather-conditions element and stops at its end tag. When there are several
		/// value elements, each overwrites the fields the previous one set, so the last value wins.
		/// Coverage, type or intensity text that matches no case leaves that field at its earlier
		/// or default value.
		/// </summary>
		private WeatherCondition GetCondition(XmlTextReader reader)
		{
			WeatherCondition send = new WeatherCondition();

			string key = "";
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("weather-conditions"))
					break;
				if (reader.NodeType == XmlNodeType.Element)
				{
					key = reader.Name.ToLowerInvariant();
					switch (key)
					{
						case "value":
							string intensity = reader.GetAttribute("intensity");
							string weatherType = reader.GetAttribute("weather-type");

							switch (reader.GetAttribute("coverage").ToLowerInvariant())
							{
								case "slight chance":
									send.Chance = WeatherChance.SlightChance;
									break;
								case "chance":
									send.Chance = WeatherChance.Chance;
									break;
								case "likely":
									send.Chance = WeatherChance.Likely;
									break;
								case "definitely":
									send.Chance = WeatherChance.Definitely;
									break;
							}

							switch (weatherType.ToLowerInvariant())
							{
								case "thunderstorms":
									send.Type = WeatherConditionType.Thunderstorms;
									break;
								case "snow":
									send.Type = WeatherConditionType.Snow;
									break;
								case "fog":
									send.Type = WeatherConditionType.Fog;
									break;
								case "rain shower":
									send.Type = WeatherConditionType.Rain;
									break;
								case "rain showers":
									send.Type = WeatherConditionType.Rain;
									break;
							}

							switch (intensity.ToLowerInvariant())
							{
								case "light":
									send.Intensity = WeatherIntensity.Light;
									break;
								case "moderate":
									send.Intensity = WeatherIntensity.Moderate;
									break;
								case "heavy":
									send.Intensity = WeatherIntensity.Heavy;
									break;
							}

							break;
					}
				}
			}

			return send;
		}

		private Temperatures GetTemp(XmlTextReader reader)
		{
			// Any type other than "maximum" counts as Min, and any units other than "fahrenheit"
			// count as Celsius.
			Temperatures send = new Temperatures()
			{
				Type = reader.GetAttribute("type").EqualsInvariant("maximum") ? TemperatureType.Max : TemperatureType.Min,
				Unit = reader.GetAttribute("units").EqualsInvariant("fahrenheit") ? TemperatureUnit.Fahrenheit : TemperatureUnit.Celsius,
				LayoutKey = reader.GetAttribute("time-layout")
			};

			string key = "";
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("temperature"))
					break;
				if (reader.NodeType == XmlNodeType.Element)
				{
					key = reader.Name.ToLowerInvariant();
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (key)
					{
						case "name":
							send.Name = reader.Value;
							break;
						case "value":
							send.Values.Add(int.Parse(reader.Value));
							break;
					}
				}
			}
			return send;

		}
		/// <summary>
		/// starts and end fill independently, in document order; GetWeatherByZip reads only starts.
		/// </summary>
		public class TimeLayout
		{
			public List<DateTime> starts = new List<DateTime>();
			public List<DateTime> end = new List<DateTime>();
			public string key;
		}
		private TimeLayout GetLayout(XmlTextReader reader)
		{
			TimeLayout send = new TimeLayout();

			string key = "";
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("time-layout"))
					break;
				if (reader.NodeType == XmlNodeType.Element)
				{
					key = reader.Name.ToLowerInvariant();
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (key)
					{
						case "layout-key":
							send.key = reader.Value;
							break;
						case "start-valid-time":
							// DateTime.Parse turns a timestamp carrying an offset into server
							// local time, so the Date used for grouping is the local calendar day.
							send.starts.Add(DateTime.Parse(reader.Value));
							break;
						case "end-valid-time":
							send.end.Add(DateTime.Parse(reader.Value));
							break;
					}
				}
			}
			return send;
		}

		private LatitudeLongitude GetLatitudeLongitudeByZip(string zipCode)
		{
			const string cacheKey = "LatLongForZip--";

			var key = cacheKey + zipCode;

			// Coordinates are cached for thirty days, far longer than the forecasts.
			var cachedData = cache[key];

			if (cachedData != null)
				return cachedData as LatitudeLongitude;

			// Get the latitude/longitude for the zip
			var latLonXmlResult = RestAPI.LatLonListZipCode(zipCode).Result;


			using (XmlTextReader reader = new XmlTextReader(new StringReader(latLonXmlResult)) { XmlResolver = null })
			{
				string key2 = "";
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						key2 = reader.Name.ToLowerInvariant();
					}
					else if (reader.NodeType == XmlNodeType.Text && key2 == "latlonlist")
					{
						try
						{
							// Only the first latLonList text node is used; "38.99,-77.01" gives
							// Lat 38.99 and Long -77.01.
							string[] latLonList = reader.Value.Split(',');
							var send = new LatitudeLongitude()
							{
								Lat = decimal.Parse(latLonList[0]),
								Long = decimal.Parse(latLonList[1])
							};
							cache.Add(key, send, DateTime.Now.AddDays(30), null);
							return send;
						}
						catch
						{
							// A parse failure returns null and caches nothing, so the next call
							// asks the service again.
							return null;
						}
					}
				}
			}

			// Reached when the response has no latLonList text.
			return null;
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Disposes the provider
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Disposes of the weather provider
		/// </summary>
		public void Dispose()
		{
			// Dispose(bool) does no work, so disposal only suppresses finalization; a subclass can
			// override Dispose(bool) to release its own resources.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
