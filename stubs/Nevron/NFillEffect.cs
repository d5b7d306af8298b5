// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System.Drawing;

namespace Nevron.GraphicsCore
{
    /// <summary>
    /// A solid or two-colour gradient fill.
    /// </summary>
    public class NFillEffect
    {
        public Color Color1 = Color.White;
        public Color Color2 = Color.White;
        public bool IsGradient;

        public NFillEffect()
        {
        }

        public NFillEffect(Color color)
        {
            SetSolidColor(color);
        }

        public void SetSolidColor(Color color)
        {
            Color1 = Color2 = color;
            IsGradient = false;
        }

        public void SetGradient(GradientStyle style, GradientVariant variant, Color beginColor, Color endColor)
        {
            Color1 = beginColor;
            Color2 = endColor;
            IsGradient = true;
        }
    }
}
