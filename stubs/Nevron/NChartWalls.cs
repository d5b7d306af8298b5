// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System.Collections.Generic;

namespace Nevron.NChart
{
    public class NChartWalls
    {
        private readonly Dictionary<ChartWallType, NChartWall> walls = new Dictionary<ChartWallType, NChartWall>();

        public NChartWall GetWall(ChartWallType type)
        {
            NChartWall wall;
            if (!walls.TryGetValue(type, out wall))
                walls[type] = wall = new NChartWall();
            return wall;
        }
    }
}
