// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

namespace Nevron.Utility
{
    public enum ValueFormat
    {
        Number,
        DateTime,
        Custom,
        Float,
        TwoFractions
    }
}
