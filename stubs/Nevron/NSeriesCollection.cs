// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System.Collections.Generic;

namespace Nevron.NChart
{
    public class NSeriesCollection : List<NSeriesBase>
    {
        public NSeriesBase Add(SeriesType type)
        {
            NSeriesBase series;
            switch (type)
            {
                case SeriesType.Pie: series = new NPieSeries(); break;
                case SeriesType.Bar: series = new NBarSeries(); break;
                case SeriesType.Area: series = new NAreaSeries(); break;
                default: series = new NLineSeries(); break;
            }
            Add(series);
            return series;
        }
    }
}
