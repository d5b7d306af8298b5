// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

namespace Nevron.NChart
{
    /// <summary>
    /// The chart's lighting; a flat image has none, the scheme is kept only.
    /// </summary>
    public class NLightModel
    {
        public LightScheme Scheme;
        public bool EnableLighting;

        public void SetPredefinedScheme(LightScheme scheme)
        {
            Scheme = scheme;
        }
    }
}
