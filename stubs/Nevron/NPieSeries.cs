// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using Nevron.GraphicsCore;

namespace Nevron.NChart
{
    public class NPieSeries : NSeriesBase
    {
        public NLineProperties PieBorder = new NLineProperties();
        public PieLabelMode LabelMode;
        public PieStyle PieStyle;

        public NPieSeries()
        {
            DataLabels.Mode = DataLabelsMode.InsideEnd;
        }

        /// <summary>
        /// Adds a slice; detachment (its distance from the centre) is not drawn.
        /// </summary>
        public void AddPie(double value, double detachment, string label)
        {
            AddPoint(value, Points.Count, label);
        }
    }
}
