// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

namespace Nevron.NChart
{
    /// <summary>
    /// SeriesSymbols draws each series' colour and name beside the plot area.
    /// </summary>
    public class NLegend
    {
        public LegendMode Mode = LegendMode.Disabled;
        public NLegendBackplane Backplane = new NLegendBackplane();
        public NLegendData Data = new NLegendData();
    }
}
