// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

namespace Nevron.NChart
{
    public enum StandardAxis
    {
        PrimaryX,
        PrimaryY,
        Secondary_Y,
        PrimaryZ,
        OrdinalX = PrimaryX,
        Primary = PrimaryY
    }
}
