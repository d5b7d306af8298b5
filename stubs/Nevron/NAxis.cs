// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System.Collections.Generic;
using Nevron.Utility;

namespace Nevron.NChart
{
    /// <summary>
    /// One axis: its title, category labels, scale (numbers or dates, OLE automation dates on a
    /// date scale) and whether it shows.
    /// </summary>
    public class NAxis
    {
        public NDimensionScale DimensionScale = new NDimensionScale();
        public List<string> Labels = new List<string>();
        public bool StaggerTexts;
        public bool Visible = true;
        public string Title = string.Empty;
        public AxisScaleMode ScaleMode = AxisScaleMode.Dimension;
        public NValueFormatting ValueFormat = new NValueFormatting();
        public NDateTimeScale DateTimeScale = new NDateTimeScale();
        public PredefinedTextLayout TextLayout;
        public Nevron.GraphicsCore.NLineProperties MinorTickLine = new Nevron.GraphicsCore.NLineProperties();
        public Nevron.GraphicsCore.NLineProperties OuterTickLine = new Nevron.GraphicsCore.NLineProperties();
        public NAxisText Text = new NAxisText();
        public NNumericScale NumericScale = new NNumericScale();

        public void SetMajorShowAtWall(ChartWallType wall, bool show)
        {
        }

        public void SetPredefinedTextLayout(PredefinedTextLayout layout)
        {
            TextLayout = layout;
        }
    }
}
