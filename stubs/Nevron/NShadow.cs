// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System.Drawing;

namespace Nevron.GraphicsCore
{
    /// <summary>
    /// A shadow drawn Offset behind the series' shapes when Type is not None.
    /// </summary>
    public class NShadow
    {
        public ShadowType Type = ShadowType.None;
        public Color Color = Color.Gray;
        public PointF Offset = new PointF(1, 1);
    }
}
