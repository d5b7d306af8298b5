// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System.Collections.Generic;
using System.Drawing;

namespace Nevron.NChart
{
    /// <summary>
    /// A chart: its series, axes and plot area. Margins are percentages of the image: left, top,
    /// width and height of the plot area.
    /// </summary>
    public class NChart
    {
        public MarginMode MarginMode = MarginMode.AutoWalls;
        public RectangleF Margins = new RectangleF(10, 10, 80, 80);
        public float Width = 1, Height = 1;
        public NChart3DView Chart3DView = new NChart3DView();
        public NLightModel LightModel = new NLightModel();
        public NSeriesCollection Series = new NSeriesCollection();
        public NChartWalls Walls = new NChartWalls();

        private readonly Dictionary<StandardAxis, NAxis> axes = new Dictionary<StandardAxis, NAxis>();

        public NChartWall Wall(ChartWallType type)
        {
            return Walls.GetWall(type);
        }

        public NAxis Axis(StandardAxis axis)
        {
            NAxis result;
            if (!axes.TryGetValue(axis, out result))
                axes[axis] = result = new NAxis();
            return result;
        }
    }
}
