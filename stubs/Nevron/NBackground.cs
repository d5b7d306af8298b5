// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using Nevron.GraphicsCore;

namespace Nevron.NChartServer
{
    public class NBackground
    {
        public NFillEffect FillEffect = new NFillEffect();
        public NStandardFrame StandardFrame = new NStandardFrame();
        public Nevron.Standard.NStandardBackgroundFrame Frame;
    }
}
