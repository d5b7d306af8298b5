// Stand-in for the Nevron charting library (Nevron .NET Vision), which cannot be had: the chart control
// and chart parts the older web pages (Charting.cs, the statistics pages) name. Only the members they
// call; a chart renders into a bitmap as NImageExport draws it, with System.Drawing.

using System;
using System.Drawing;
using Nevron.NChartServer;

namespace Nevron.NChart
{
    /// <summary>
    /// The chart control of the older pages: one chart and one legend, drawn into a bitmap.
    /// </summary>
    public class NChartControl : IDisposable
    {
        private readonly NChartServerControl control = new NChartServerControl();

        public NChartCollection Charts { get { return control.Charts; } }
        public NLegendCollection Legends { get { return control.Legends; } }
        public NBackground Background { get { return control.Background; } }
        public NRenderSettings Settings { get { return control.Settings; } }

        public void RenderToBitmap(Bitmap bitmap)
        {
            using (Graphics g = Graphics.FromImage(bitmap))
                control.ImageExport.Draw(g, bitmap.Width, bitmap.Height);
        }

        public void Dispose()
        {
            control.Dispose();
        }
    }

    /// <summary>A series of the older pages' charts (bars).</summary>
    public abstract class NSeries : NSeriesBase
    {
    }

    /// <summary>How a series' values are written.</summary>
    public class NSeriesValues
    {
        public Nevron.Utility.NValueFormatting ValueFormat = new Nevron.Utility.NValueFormatting();
    }

    public enum PredefinedProjection { Default, Orthogonal, Perspective }

    /// <summary>The chart's 3D view; a flat image keeps the projection only.</summary>
    public class NChart3DView
    {
        public PredefinedProjection Projection;

        public void SetPredefinedProjection(PredefinedProjection projection)
        {
            Projection = projection;
        }
    }

    public class NLegendBackplane
    {
        public bool HasShadow;
    }

    public class NLegendData
    {
        public Nevron.GraphicsCore.NLineProperties HorizontalLinesProps = new Nevron.GraphicsCore.NLineProperties();
    }

    public class NAxisText
    {
        public Color Color = Color.Black;
    }

    public class NNumericScale
    {
        public int MaxTickCount = 5;
    }
}
