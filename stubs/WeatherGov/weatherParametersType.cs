// Stand-in for the NDFD web reference (graphical.weather.gov ndfdXML), which cannot be reached from
// this machine. Only the members RenbeRix's WeatherGovProvider sets: which elements to ask for.

namespace MailService.Weather.weather.gov
{
    /// <summary>
    /// The NDFD elements a forecast request asks for: maximum and minimum temperature, weather and
    /// sky cover.
    /// </summary>
    public class weatherParametersType
    {
        public bool maxt;
        public bool mint;
        public bool wx;
        public bool sky;
    }
}
