// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System.Web.UI.WebControls;
using Nevron.NChart;

namespace Nevron.NChartServer
{
    /// <summary>
    /// A chart holder: one chart and one legend, its background, and the export to an image file.
    /// </summary>
    public class NChartServerControl : WebControl
    {
        public NBackground Background = new NBackground();
        public NServerConfiguration ServerConfiguration = new NServerConfiguration();
        public NRenderSettings Settings = new NRenderSettings();
        public NChartCollection Charts = new NChartCollection();
        public NLegendCollection Legends = new NLegendCollection();
        public NImageExport ImageExport;

        public NChartServerControl()
        {
            Charts.Add(new Nevron.NChart.NChart());
            Legends.Add(new NLegend());
            ImageExport = new NImageExport(this);
        }
    }
}
