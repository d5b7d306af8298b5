// Stand-in for the NDFD REST service (graphical.weather.gov ndfdXMLclient.php), which cannot be
// reached from this machine. Every call fails; the web interface catches the failure and shows no
// weather for the zip code.

using System;
using System.Threading.Tasks;

namespace RenbeRix.HelperClasses.Weather.weather.gov.API
{
    /// <summary>
    /// The NDFD REST calls RenbeRix's WeatherGovProvider makes; each answers a faulted task.
    /// </summary>
    public static class RestAPI
    {
        /// <summary>
        /// The forecast XML (dwml) for a point and period; unit "e" is English units.
        /// </summary>
        public static Task<string> NDFDgen(decimal latitude, decimal longitude, string product, DateTime begin, DateTime end, string unit, string elements)
        {
            return Unreachable();
        }

        /// <summary>
        /// The XML holding the "latitude,longitude" list of a zip code.
        /// </summary>
        public static Task<string> LatLonListZipCode(string zipCode)
        {
            return Unreachable();
        }

        private static Task<string> Unreachable()
        {
            var result = new TaskCompletionSource<string>();
            result.SetException(new InvalidOperationException("The weather service (graphical.weather.gov) is not reachable from this machine."));
            return result.Task;
        }
    }
}
