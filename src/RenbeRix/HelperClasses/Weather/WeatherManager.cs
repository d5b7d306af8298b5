/*
 * Fetches forecasts in the background and renders one day's forecast as HTML. GetHighTempForZip
 * answers from the user cache. On a miss it queues a fetch request and returns an empty dictionary
 * at once. A timer handler later drains the queue, and each WeatherFetcherInfo calls
 * WeatherGovProvider and stores the result, or an empty dictionary on failure, under the same key
 * for four hours. BuildWeatherText reads one day's WeatherForDay, picks an icon class and label
 * through GetWeatherIcon, and appends the temperatures. Request threads and the timer share the
 * queue and touch it only under its FullLock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using System.Web.Caching;
using EvbeDex.Common.ExtensionMethods;
using RenbeRix.HelperClasses.Users;
using RenbeRix.HelperClasses.Weather.weather.gov;

namespace RenbeRix.HelperClasses.Weather
{
	using UserCache = RenbeRix.HelperClasses.Users.UserCache;

	/// <summary>
	/// Weather manager responsible for handling weather updates
	/// </summary>
	public static class WeatherManager
	{
		private static readonly Queue<WeatherFetcherInfo> FetcherQueue = new Queue<WeatherFetcherInfo>();
		/// <summary>
		/// Boxed object used only as the monitor that keeps timer ticks from draining the queue at
		/// the same time.
		/// </summary>
		private static readonly object ProcessingLock = false;

		/// <summary>
		/// Timer elapsed for the weather updater
		/// </summary>
		public static void WeatherUpdaterTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// TryEnter does not wait: if an earlier tick is still fetching, this tick returns at
			// once instead of holding a timer thread.
			if (!System.Threading.Monitor.TryEnter(ProcessingLock))
				return;

			try
			{
				WeatherFetcherInfo item;
				// Each item is dequeued under the queue lock but fetched outside it, so callers
				// can keep enqueuing during slow network calls. An exception from a fetch ends
				// this tick's loop, and the remaining items wait for the next tick.
				while ((item = GetWorkItem()) != null)
					item.Fetch();

			}
			catch
			{ }
			finally
			{
				System.Threading.Monitor.Exit(ProcessingLock);
			}
		}

		private static WeatherFetcherInfo GetWorkItem()
		{
			using (FetcherQueue.FullLock())
				return FetcherQueue.Count > 0 ? FetcherQueue.Dequeue() : null;
		}

		/// <summary>
		/// Gets the weather for a zip
		/// </summary>
		public static Dictionary<DateTime, WeatherForDay> GetHighTempForZip(string zipCode)
		{
			if (zipCode.IsNullOrEmpty())
				return new Dictionary<DateTime, WeatherForDay>();

			string key = "WeatherForZip--" + zipCode;

			object o = UserCache.cache[key];

			// A cached empty dictionary from a failed fetch also counts as a hit, so the zip is
			// not requested again until that entry expires.
			if (o != null)
				return o as Dictionary<DateTime, WeatherForDay>;

			// Repeated misses for the same zip can enqueue duplicates; Fetch re-checks the cache,
			// so only the first of them does network work.
			using (FetcherQueue.FullLock())
			{
				FetcherQueue.Enqueue(new WeatherFetcherInfo()
				{
					Key = key,
					ZipCode = zipCode
				});
			}
			// The current request gets an empty result; data shows up on a later request, after
			// the timer has run.
			return new Dictionary<DateTime, WeatherForDay>();
		}

		/// <summary>
		/// Builds the weather text
		/// </summary>
		/// <param name="includeText">True to show the condition text</param>
		/// <param name="date">Date to show the weather for</param>
		public static string BuildWeatherText(bool includeText, DateTime date, string skinImages)
		{
			WeatherForDay wfd = UserCache.Weather[date];

			WeatherType type = GetWeatherIcon(wfd);

			string className, text;
			switch (type)
			{
				case WeatherType.Cloudy:
					className = "cloudy";
					text = GlobalStrings.Cloudy;
					break;
				case WeatherType.PartlyCloudy:
					className = "partlycloudy";
					text = GlobalStrings.PartlyCloudy;
					break;
				case WeatherType.Rain:
					className = "rain";
					text = GlobalStrings.Rain;
					break;
				case WeatherType.Snow:
					className = "snow";
					text = GlobalStrings.Snow;
					break;
				case WeatherType.ThunderStorms:
					className = "thunder";
					text = GlobalStrings.Thunderstorms;
					break;
				default:
					className = "sunny";
					text = GlobalStrings.Sunny;
					break;
			}

			StringBuilder send = new StringBuilder();
			send.AppendFormat("<span class='icon weather {0}'></span>", className);

			if (includeText)
				send.AppendFormat("<span class='condition'>{0}</span>", text);

			// Temperatures are printed from the Fahrenheit fields. Example: HasHigh and HasLow
			// with 75 and 58 give the high span, " | ", then the low span; with only a low, just
			// the low span.
			if (wfd.HasHigh)
				send.AppendFormat("<span class='hightemp'>{0}&deg;<small>F</small></span>", wfd.HighF);

			if (wfd.HasLow && wfd.HasHigh)
				send.AppendFormat(" | ");

			if (wfd.HasLow)
				send.AppendFormat("<span class='lowtemp'>{0}&deg;<small>F</small></span>", wfd.LowF);

			return send.ToString();
		}

		private enum WeatherType
		{
			Sunny,
			Cloudy,
			PartlyCloudy,
			ThunderStorms,
			Rain,
			Snow
		}

		private static WeatherType GetWeatherIcon(WeatherForDay wfd)
		{
			// Rain, snow and thunderstorms take priority over cloud cover for any chance other
			// than SlightChance; fog and other types fall through to the cloud thresholds.
			if (wfd.Conditions.Chance != WeatherChance.SlightChance)
			{
				if (wfd.Conditions.Type == WeatherConditionType.Rain)
					return WeatherType.Rain;
				if (wfd.Conditions.Type == WeatherConditionType.Snow)
					return WeatherType.Snow;
				if (wfd.Conditions.Type == WeatherConditionType.Thunderstorms)
					return WeatherType.ThunderStorms;
			}

			// Example: 20 gives Sunny, 33 or 65 give PartlyCloudy, and 66 or more gives Cloudy.
			if (wfd.CloudPercentage < 33)
				return WeatherType.Sunny;
			if (wfd.CloudPercentage < 66)
				return WeatherType.PartlyCloudy;

			return WeatherType.Cloudy;
		}

		[Serializable]
		[SmartAssembly.Attributes.DoNotObfuscateType]
		private class WeatherFetcherInfo
		{
			public string Key;
			public string ZipCode;

			/// <summary>
			/// Fetches the weather
			/// </summary>
			public void Fetch()
			{
				// Checked again here because several queued items may carry the same key.
				if (UserCache.cache[Key] != null)
					return;
				using (WeatherGovProvider provider = new WeatherGovProvider())
				{
					try
					{
						var data = provider.GetWeatherByZip(ZipCode);
						UserCache.cache.Insert(Key, data, null, DateTime.UtcNow.AddHours(4), Cache.NoSlidingExpiration);
					}
					catch
					{
						// Caching an empty dictionary on failure keeps the timer from retrying
						// this zip for four hours.
						UserCache.cache.Insert(Key, new Dictionary<DateTime, WeatherForDay>(), null, DateTime.UtcNow.AddHours(4), Cache.NoSlidingExpiration);
					}
				}
			}
		}
	}
}
