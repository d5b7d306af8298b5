// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

namespace Nevron.NChart
{
    public class NSeriesAppearance
    {
        public AppearanceFillMode FillMode = AppearanceFillMode.UserSeriesFillEffect;
        public AppearanceLineMode LineMode = AppearanceLineMode.NeverUserSeriesLineStyle;
        public System.Collections.Generic.List<Nevron.GraphicsCore.NFillEffect> FillEffects = new System.Collections.Generic.List<Nevron.GraphicsCore.NFillEffect>();
    }
}
