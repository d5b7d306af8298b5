// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System.Collections.Generic;
using Nevron.GraphicsCore;

namespace Nevron.NChart
{
    /// <summary>
    /// The data points of one series and how they are drawn.
    /// </summary>
    public abstract class NSeriesBase
    {
        public string Name = string.Empty;
        public NSeriesLegend Legend = new NSeriesLegend();
        public NSeriesAppearance Appearance = new NSeriesAppearance();
        public NDataLabels DataLabels = new NDataLabels();
        public NShadow Shadow = new NShadow();
        public int DepthPercent;
        public bool InflateMargins;
        public bool UseXValues;
        public NSeriesValues Values = new NSeriesValues();

        public readonly List<NDataPoint> Points = new List<NDataPoint>();

        protected void AddPoint(double y, double x, string label)
        {
            Points.Add(new NDataPoint { Y = y, X = x, Label = label });
        }
    }
}
