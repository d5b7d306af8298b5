// Stand-in for the Nevron charting library (Nevron .NET Vision: NChart, NChartServer, GraphicsCore,
// Utility), which cannot be had. Only the members EvbeDex.Web.ChartHelper calls; charts are drawn with
// System.Drawing.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Nevron.GraphicsCore;
using Nevron.NChart;

namespace Nevron.NChartServer
{
    /// <summary>
    /// Draws the control's first chart into an image file: a pie chart when it has a pie series,
    /// else its bar, area and line series over a value axis (bars side by side, stacked or one
    /// behind the other), with the axis labels, data labels and legend set.
    /// </summary>
    public class NImageExport
    {
        private static readonly Color[] Palette =
        {
            Color.FromArgb(79, 129, 189), Color.FromArgb(192, 80, 77), Color.FromArgb(155, 187, 89),
            Color.FromArgb(128, 100, 162), Color.FromArgb(75, 172, 198), Color.FromArgb(247, 150, 70),
            Color.FromArgb(44, 77, 117), Color.FromArgb(119, 44, 42), Color.FromArgb(95, 117, 48)
        };

        private readonly NChartServerControl control;

        public NImageExport(NChartServerControl control)
        {
            this.control = control;
        }

        /// <summary>
        /// Writes the chart as an image of the size and format to the file, creating its folder;
        /// quality applies to JPEG.
        /// </summary>
        public void SaveToImageFile(string fileName, Size size, PixelFormat pixelFormat, ImageFormat imageFormat, int quality, bool useWindowsFormsRenderer)
        {
            using (Bitmap bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height), PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    Draw(g, bitmap.Width, bitmap.Height);
                }
                string folder = Path.GetDirectoryName(fileName);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                if (imageFormat.Guid == ImageFormat.Jpeg.Guid)
                {
                    ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                    using (EncoderParameters parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                        bitmap.Save(fileName, codec, parameters);
                    }
                }
                else
                {
                    bitmap.Save(fileName, imageFormat);
                }
            }
        }

        internal void Draw(Graphics g, int width, int height)
        {
            g.SmoothingMode = control.Settings.EnableAntialiasing ? SmoothingMode.AntiAlias : SmoothingMode.None;
            g.Clear(control.Background.FillEffect.Color1);
            NChart.NChart chart = control.Charts.GetAt(0);
            RectangleF plot = new RectangleF(width * chart.Margins.X / 100f, height * chart.Margins.Y / 100f,
                width * chart.Margins.Width / 100f, height * chart.Margins.Height / 100f);

            using (Font font = new Font(FontFamily.GenericSansSerif, 7.5f))
            {
                NPieSeries pie = chart.Series.OfType<NPieSeries>().FirstOrDefault();
                if (pie != null)
                    DrawPie(g, font, pie, plot);
                else
                    DrawXY(g, font, chart, plot);

                if (control.Legends.GetAt(0).Mode == LegendMode.SeriesSymbols)
                    DrawLegend(g, font, chart, plot);
            }
        }

        private static string LabelText(NDataLabels labels, NDataPoint point, double total)
        {
            return labels.Format
                .Replace("<value>", point.Y.ToString("#,##0.##", CultureInfo.CurrentCulture))
                .Replace("<label>", point.Label ?? string.Empty)
                .Replace("<percent>", (total == 0 ? 0 : point.Y / total).ToString("P0", CultureInfo.CurrentCulture));
        }

        private static void DrawPie(Graphics g, Font font, NPieSeries series, RectangleF plot)
        {
            double total = series.Points.Sum(p => Math.Max(0, p.Y));
            if (total <= 0)
                return;
            float diameter = Math.Min(plot.Width, plot.Height);
            RectangleF circle = new RectangleF(plot.X + (plot.Width - diameter) / 2, plot.Y + (plot.Height - diameter) / 2, diameter, diameter);
            float angle = -90;
            using (Pen border = new Pen(series.PieBorder.Color, series.PieBorder.Width))
            using (Brush textBrush = new SolidBrush(Color.Black))
            {
                if (series.Shadow.Type != ShadowType.None)
                    using (Brush shadow = new SolidBrush(series.Shadow.Color))
                        g.FillEllipse(shadow, circle.X + series.Shadow.Offset.X * 2, circle.Y + series.Shadow.Offset.Y * 2, diameter, diameter);
                for (int i = 0; i < series.Points.Count; i++)
                {
                    NDataPoint point = series.Points[i];
                    float sweep = (float)(Math.Max(0, point.Y) / total * 360);
                    using (Brush fill = new SolidBrush(Palette[i % Palette.Length]))
                        g.FillPie(fill, circle.X, circle.Y, diameter, diameter, angle, sweep);
                    if (series.PieBorder.Width > 0)
                        g.DrawPie(border, circle.X, circle.Y, diameter, diameter, angle, sweep);

                    double middle = (angle + sweep / 2) * Math.PI / 180;
                    string text = LabelText(series.DataLabels, point, total);
                    SizeF textSize = g.MeasureString(text, font);
                    float radius = diameter / 2 + 6;
                    float x = circle.X + diameter / 2 + (float)Math.Cos(middle) * radius;
                    float y = circle.Y + diameter / 2 + (float)Math.Sin(middle) * radius;
                    if (Math.Cos(middle) < 0)
                        x -= textSize.Width;
                    g.DrawString(text, font, textBrush, x, y - textSize.Height / 2);
                    angle += sweep;
                }
            }
        }

        private static void DrawXY(Graphics g, Font font, NChart.NChart chart, RectangleF plot)
        {
            List<NSeriesBase> series = chart.Series.Where(s => !(s is NPieSeries)).ToList();
            List<NDataPoint> all = series.SelectMany(s => s.Points).ToList();
            NAxis xAxis = chart.Axis(StandardAxis.PrimaryX);
            NAxis yAxis = chart.Axis(StandardAxis.PrimaryY);
            bool useX = series.Any(s => s.UseXValues);
            bool stacked = series.OfType<NBarSeries>().Any(s => s.MultiBarMode == MultiBarMode.Stacked);
            int categories = Math.Max(1, series.Count == 0 ? 0 : series.Max(s => s.Points.Count));

            double yMax = all.Count == 0 ? 1 : all.Max(p => p.Y);
            double yMin = Math.Min(0, all.Count == 0 ? 0 : all.Min(p => p.Y));
            if (stacked)
                for (int i = 0; i < categories; i++)
                    yMax = Math.Max(yMax, series.OfType<NBarSeries>().Where(s => i < s.Points.Count).Sum(s => s.Points[i].Y));
            if (yMax <= yMin)
                yMax = yMin + 1;
            double xMin = useX && all.Count > 0 ? all.Min(p => p.X) : 0;
            double xMax = useX && all.Count > 0 ? all.Max(p => p.X) : categories - 1;
            if (xMax <= xMin)
                xMax = xMin + 1;

            Func<double, float> toY = v => plot.Bottom - (float)((v - yMin) / (yMax - yMin) * plot.Height);
            float categoryWidth = plot.Width / categories;
            Func<NDataPoint, int, float> toX = (p, i) => useX
                ? plot.Left + (float)((p.X - xMin) / (xMax - xMin) * plot.Width)
                : plot.Left + categoryWidth * (i + 0.5f);

            using (Pen axisPen = new Pen(Color.Gray))
            using (Pen gridPen = new Pen(Color.Gainsboro))
            using (Brush textBrush = new SolidBrush(Color.Black))
            {
                // Value axis with five steps.
                for (int step = 0; step <= 5; step++)
                {
                    double value = yMin + (yMax - yMin) * step / 5;
                    float y = toY(value);
                    g.DrawLine(gridPen, plot.Left, y, plot.Right, y);
                    string text = value.ToString("#,##0.##", CultureInfo.CurrentCulture);
                    SizeF size = g.MeasureString(text, font);
                    g.DrawString(text, font, textBrush, plot.Left - size.Width - 2, y - size.Height / 2);
                }
                if (!string.IsNullOrEmpty(yAxis.Title))
                    g.DrawString(yAxis.Title, font, textBrush, 2, Math.Max(0, plot.Top - 14));
                g.DrawLine(axisPen, plot.Left, plot.Top, plot.Left, plot.Bottom);
                g.DrawLine(axisPen, plot.Left, toY(Math.Max(yMin, 0)), plot.Right, toY(Math.Max(yMin, 0)));

                // Category or date labels.
                if (xAxis.ScaleMode == AxisScaleMode.DateTimeScale && useX)
                {
                    int ticks = Math.Max(2, xAxis.DateTimeScale.MaxTickCount);
                    for (int t = 0; t < ticks; t++)
                    {
                        double x = xMin + (xMax - xMin) * t / (ticks - 1);
                        string text = SafeDate(x);
                        SizeF size = g.MeasureString(text, font);
                        float left = plot.Left + (float)((x - xMin) / (xMax - xMin) * plot.Width) - size.Width / 2;
                        g.DrawString(text, font, textBrush, left, plot.Bottom + 3);
                    }
                }
                else
                {
                    List<string> labels = xAxis.DimensionScale.AutoLabels || xAxis.Labels.Count == 0
                        ? Enumerable.Range(0, categories).Select(i => series.Select(s => i < s.Points.Count ? s.Points[i].Label : null).FirstOrDefault(l => l != null) ?? (i + 1).ToString(CultureInfo.CurrentCulture)).ToList()
                        : xAxis.Labels;
                    for (int i = 0; i < labels.Count && i < categories; i++)
                    {
                        SizeF size = g.MeasureString(labels[i], font);
                        float stagger = xAxis.StaggerTexts && i % 2 == 1 ? size.Height : 0;
                        g.DrawString(labels[i], font, textBrush, plot.Left + categoryWidth * (i + 0.5f) - size.Width / 2, plot.Bottom + 3 + stagger);
                    }
                }

                // Series.
                List<NBarSeries> bars = series.OfType<NBarSeries>().ToList();
                int clustered = bars.Any(b => b.MultiBarMode == MultiBarMode.Clustered) ? bars.Count : 1;
                double[] stackBase = new double[categories];
                int index = 0;
                foreach (NSeriesBase s in series)
                {
                    Color color = Palette[index % Palette.Length];
                    NBarSeries bar = s as NBarSeries;
                    if (bar != null)
                    {
                        int barIndex = bars.IndexOf(bar);
                        float barWidth = categoryWidth * bar.WidthPercent / 100f / clustered;
                        for (int i = 0; i < bar.Points.Count; i++)
                        {
                            NDataPoint p = bar.Points[i];
                            double bottom = stacked ? stackBase[i] : 0;
                            double top = bottom + p.Y;
                            if (stacked)
                                stackBase[i] = top;
                            float left = plot.Left + categoryWidth * i + (categoryWidth - barWidth * clustered) / 2 + (clustered > 1 ? barWidth * barIndex : 0);
                            RectangleF rect = RectangleF.FromLTRB(left, Math.Min(toY(top), toY(bottom)), left + barWidth, Math.Max(toY(top), toY(bottom)));
                            if (rect.Height < 1)
                                rect.Height = 1;
                            if (bar.Shadow.Type != ShadowType.None)
                                using (Brush shadow = new SolidBrush(bar.Shadow.Color))
                                    g.FillRectangle(shadow, rect.X + bar.Shadow.Offset.X * 2, rect.Y + bar.Shadow.Offset.Y * 2, rect.Width, rect.Height);
                            using (Brush fill = SeriesBrush(bar.Appearance, bar.BarFillEffect, color, rect))
                                g.FillRectangle(fill, rect);
                            g.DrawRectangle(axisPen, rect.X, rect.Y, rect.Width, rect.Height);
                            if (bar.DataLabels.Mode != DataLabelsMode.None)
                                DrawCentered(g, font, textBrush, LabelText(bar.DataLabels, p, 0), rect.X + rect.Width / 2, rect.Y - 12);
                        }
                    }
                    else if (s.Points.Count > 0)
                    {
                        PointF[] points = s.Points.Select((p, i) => new PointF(toX(p, i), toY(p.Y))).ToArray();
                        NAreaSeries area = s as NAreaSeries;
                        if (area != null && points.Length > 1)
                        {
                            float baseline = toY(Math.Max(yMin, 0));
                            PointF[] polygon = points.Concat(new[] { new PointF(points.Last().X, baseline), new PointF(points.First().X, baseline) }).ToArray();
                            using (Brush fill = SeriesBrush(area.Appearance, area.AreaFillEffect, color, plot))
                                g.FillPolygon(fill, polygon);
                        }
                        using (Pen line = new Pen(color, 2))
                        {
                            if (points.Length > 1)
                                g.DrawLines(line, points);
                            else
                                g.DrawEllipse(line, points[0].X - 2, points[0].Y - 2, 4, 4);
                        }
                        if (s.DataLabels.Mode != DataLabelsMode.None)
                            for (int i = 0; i < points.Length; i++)
                                DrawCentered(g, font, textBrush, LabelText(s.DataLabels, s.Points[i], 0), points[i].X, points[i].Y - 12);
                    }
                    index++;
                }
            }
        }

        private static string SafeDate(double oaDate)
        {
            try
            {
                return DateTime.FromOADate(oaDate).ToShortDateString();
            }
            catch (ArgumentException)
            {
                return oaDate.ToString(CultureInfo.CurrentCulture);
            }
        }

        private static Brush SeriesBrush(NSeriesAppearance appearance, NFillEffect fill, Color color, RectangleF rect)
        {
            if (appearance.FillMode == AppearanceFillMode.Gradient && fill.IsGradient && rect.Width > 0 && rect.Height > 0)
                return new LinearGradientBrush(rect, fill.Color1, fill.Color2, LinearGradientMode.ForwardDiagonal);
            return new SolidBrush(color);
        }

        private static void DrawCentered(Graphics g, Font font, Brush brush, string text, float x, float y)
        {
            SizeF size = g.MeasureString(text, font);
            g.DrawString(text, font, brush, x - size.Width / 2, y);
        }

        private static void DrawLegend(Graphics g, Font font, NChart.NChart chart, RectangleF plot)
        {
            float y = plot.Top;
            int index = 0;
            using (Brush textBrush = new SolidBrush(Color.Black))
            {
                foreach (NSeriesBase s in chart.Series)
                {
                    using (Brush fill = new SolidBrush(Palette[index % Palette.Length]))
                        g.FillRectangle(fill, plot.Right + 8, y + 2, 8, 8);
                    g.DrawString(s.Name, font, textBrush, plot.Right + 20, y);
                    y += 14;
                    index++;
                }
            }
        }
    }
}
