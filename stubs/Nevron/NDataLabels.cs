// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

namespace Nevron.NChart
{
    /// <summary>
    /// The text drawn at each data point when Mode is not None: Format with "&lt;value&gt;",
    /// "&lt;label&gt;" and "&lt;percent&gt;" put in.
    /// </summary>
    public class NDataLabels
    {
        public string Format = "<value>";
        public DataLabelsMode Mode = DataLabelsMode.None;
    }
}
