// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

namespace Nevron.NChart
{
    public class NLineSeries : NSeriesBase
    {
        public LineSeriesStyle LineStyle;

        public void AddXY(double y, double x)
        {
            AddPoint(y, x, null);
        }

        public void AddXY(double y, double x, string label)
        {
            AddPoint(y, x, label);
        }
    }
}
