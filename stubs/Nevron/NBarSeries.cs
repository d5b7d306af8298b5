// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using Nevron.GraphicsCore;

namespace Nevron.NChart
{
    public class NBarSeries : NSeries
    {
        public BarStyle BarStyle;
        public MultiBarMode MultiBarMode = MultiBarMode.Series;
        public int BarEdgePercent;
        public int GapPercent;
        public int WidthPercent = 70;
        public NFillEffect BarFillEffect = new NFillEffect();
        public NLineProperties BarBorder = new NLineProperties();

        public void Add(double value, string label)
        {
            AddPoint(value, Points.Count, label);
        }
    }
}
