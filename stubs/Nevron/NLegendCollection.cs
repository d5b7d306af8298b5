// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System.Collections.Generic;

namespace Nevron.NChart
{
    public class NLegendCollection : List<NLegend>
    {
        public NLegend GetAt(int index)
        {
            return this[index];
        }
    }
}
