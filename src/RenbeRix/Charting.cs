/*
 * Draws a 3D bar chart of one numeric column from a DataTable, saves it as a JPEG and returns its
 * file name. GenerateBarChart first reads the skin's "default" chart style and its "series1"
 * colours from SkinDefinition.xml, using the skin path held in the session. It then turns the
 * column name, which may end in " desc", into a legend label. Next it sets up the Nevron chart,
 * plots up to 20 rows labelled by their "rank" values and renders the chart to a bitmap. The
 * bitmap is written under a GUID-based name in the mail processing folder.
 */
using Nevron.NChart;
using Nevron.Standard;
using Nevron.GraphicsCore;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web;
using RenbeRix.HelperClasses;

namespace RenbeRix
{
    /// <summary>
    /// Summary description for Charting.
    /// </summary>
    public class Charting
    {
        /// <summary>
        /// Returns the saved file name, which is relative to
        /// Utility.WebSiteConstants.MailProcessingPath, when at least one row was plotted;
        /// otherwise it returns an empty string. The image file is written in both cases. dt must
        /// contain a "rank" column and the value column.
        /// </summary>
        public static string GenerateBarChart(DataTable dt, string chartName, string columnName, int width, int height)
        {
            // These three style references stay null unless the skin lookup finds them; each later
            // use checks for null and falls back to built-in colours or settings.
            HelperClasses.Configuration.SkinDefinition skinDef = null;
            HelperClasses.Configuration.SkinDefinitionChartStyle chartStyle = null;
            HelperClasses.Configuration.SkinDefinitionChartSeriesStyle series1Style = null;
            // Any exception here, such as no current HttpContext, no SkinPath in session or an
            // unreadable file, is swallowed, leaving whatever was assigned before the failure, for
            // example chartStyle set but series1Style still null.
            try
            {
                skinDef = HelperClasses.Configuration.SkinDefinition.Get(HttpContext.Current.Server.MapPath(HttpContext.Current.Session["SkinPath"] +"SkinDefinition.xml"));
                foreach (HelperClasses.Configuration.SkinDefinitionChartStyle tmpChartStyle in skinDef.ChartStyles)
                {
                    // The ToLower comparisons make the name match case-insensitive, and neither
                    // loop breaks, so with duplicate names the last "default" style and the last
                    // "series1" series found win.
                    if (tmpChartStyle.Name.ToLower() != "default")
                        continue;
                    chartStyle = tmpChartStyle;
                    foreach (HelperClasses.Configuration.SkinDefinitionChartSeriesStyle tmpSeriesStyle in chartStyle.SeriesStyles)
                    {
                        if (tmpSeriesStyle.Name.ToLower() == "series1")
                        {
                            series1Style = tmpSeriesStyle;
                        }
                    }
                }
            }
            catch{}

            string displayName = columnName;
            // Known sort keys get a spaced label; a name matching no case is used unchanged as
            // both the column name and the label.
            switch (columnName.ToLower())
            {
                case "bytesreceived":
                    displayName = "Bytes Received";
                    break;
                case "bytessent":
                    displayName = "Bytes Sent";
                    break;
                case "messagesreceived":
                    displayName = "Messages Received";
                    break;
                case "messagessent":
                    displayName = "Messages Sent";
                    break;
                case "spaceused":
                    displayName = "Space Used";
                    break;
                // The " desc" cases strip the sort suffix so columnName names a real DataTable
                // column: "spaceused desc" reads column "SpaceUsed" and shows "Space Used".
                case "bytesreceived desc":
                    columnName = "BytesReceived";
                    displayName = "Bytes Received";
                    break;
                case "bytessent desc":
                    columnName = "BytesSent";
                    displayName = "Bytes Sent";
                    break;
                case "messagesreceived desc":
                    columnName = "MessagesReceived";
                    displayName = "Messages Received";
                    break;
                case "messagessent desc":
                    columnName = "MessagesSent";
                    displayName = "Messages Sent";
                    break;
                case "spaceused desc":
                    columnName = "SpaceUsed";
                    displayName = "Space Used";
                    break;
                default:
                    break;
            }

            displayName += " ";

            // Set only once a row is actually plotted, and decides whether the file name or an
            // empty string is returned.
            bool goodData = false;

            NChartControl m_ChartControl1 = new NChartControl();

            NChart m_Chart = m_ChartControl1.Charts[0];

            // Grey fallback background, replaced just below by the skin's background colour when a
            // chart style was found.
            m_ChartControl1.Background.FillEffect.SetSolidColor(Color.FromArgb(224,224,224));

            if (chartStyle != null)
            {
                m_ChartControl1.Background.FillEffect.SetSolidColor(chartStyle.BackgroundColor);
            }

            // A zero-width frame with no bevels draws no border around the image.
            NStandardBackgroundFrame m_MyBackgroundFrame = new NStandardBackgroundFrame();
            m_MyBackgroundFrame.Width = 0;
            m_MyBackgroundFrame.OuterStyle = BevelStyle.None;
            m_MyBackgroundFrame.InnerStyle = BevelStyle.None;
            m_ChartControl1.Background.Frame = m_MyBackgroundFrame;
            m_ChartControl1.Settings.EnableAntialiasing = true;

            NLegend legend = m_ChartControl1.Legends[0];
            legend.Backplane.HasShadow = false;
            legend.Data.HorizontalLinesProps.Width = 0;

            m_Chart.LightModel.EnableLighting = true;
            m_Chart.LightModel.SetPredefinedScheme(LightScheme.RedGoldenRod);
            m_Chart.Chart3DView.SetPredefinedProjection(PredefinedProjection.Default);

            // Enum.Parse with ignoreCase true accepts the projection name in any case; an unknown
            // or null name throws, the catch keeps the default projection set above, and the axis
            // colours already applied stay.
            try
            {
                if (chartStyle != null)
                {
                    m_Chart.Axis(StandardAxis.OrdinalX).MinorTickLine.Color = chartStyle.AxisColor;
                    m_Chart.Axis(StandardAxis.OrdinalX).OuterTickLine.Color = chartStyle.AxisColor;
                    m_Chart.Axis(StandardAxis.OrdinalX).Text.Color = chartStyle.FontColor;
                    m_Chart.Axis(StandardAxis.PrimaryY).MinorTickLine.Color = chartStyle.AxisColor;
                    m_Chart.Axis(StandardAxis.PrimaryY).OuterTickLine.Color = chartStyle.AxisColor;
                    m_Chart.Axis(StandardAxis.PrimaryY).Text.Color = chartStyle.FontColor;
                    m_Chart.Chart3DView.SetPredefinedProjection((PredefinedProjection) Enum.Parse(typeof(PredefinedProjection), chartStyle.Projection, true));
                }
            }
            catch
            {
            }

            // Hiding the floor wall, the right wall and the Z axis leaves the bars standing
            // against the left wall only.
            m_Chart.Wall(ChartWallType.Floor).Width = 0;
            m_Chart.Wall(ChartWallType.Right).Width = 0;
            m_Chart.Axis(StandardAxis.PrimaryZ).Visible = false;

            m_Chart.Axis(StandardAxis.PrimaryY).NumericScale.MaxTickCount = 7;

            m_Chart.Axis(StandardAxis.OrdinalX).SetMajorShowAtWall(ChartWallType.Left,true);
            
            NBarSeries primaryArea = (NBarSeries)m_Chart.Series.Add(SeriesType.Bar);
            primaryArea.Name = displayName;
            primaryArea.GapPercent = 0;
            primaryArea.DepthPercent = 10;
            primaryArea.BarBorder.Width = 1;
            primaryArea.BarBorder.Color = Color.Black;
            primaryArea.BarStyle = BarStyle.Rectangular;
            primaryArea.Legend.Mode = SeriesLegendMode.SeriesLabels;
            primaryArea.DataLabels.Mode = DataLabelsMode.None;

            // With AutoLabels off, the X labels come only from the rank values added in the loop,
            // in the same order as the bars.
            m_Chart.Axis(StandardAxis.OrdinalX).DimensionScale.AutoLabels = false;


            // height/60 is integer division, so a 300- or 359-pixel height both give 5. The width
            // follows the bitmap's aspect ratio plus 0.2, so 400x300 gives Width 5*400/300+0.2.
            m_Chart.Height = height/60;
            m_Chart.Width = (float) (m_Chart.Height * width/height + .2);

            int intRowCount = dt.Rows.Count;
            if ( intRowCount >= 0)
            {
                // Plots at most the first 20 rows: 3 rows give 3 bars, 50 rows give 20, and an
                // empty table plots nothing and leaves goodData false.
                for(int i = 0; i < 20; i++)
                {
                    if (i < intRowCount)
                    {
                        string strLabel = dt.Rows[i]["rank"].ToString();
                        primaryArea.Add( Convert.ToDouble(dt.Rows[i][columnName]), strLabel);
                        m_Chart.Axis(StandardAxis.OrdinalX).Labels.Add(strLabel);
                        goodData = true;
                    }
                }
            }

            // fe gets the same gradient as the bars, either the skin's series1 colours or
            // LightGoldenrodYellow to Khaki, and replaces the series' appearance fill effects.
            NFillEffect fe = new NFillEffect();

            if (series1Style != null)
            {
                primaryArea.BarFillEffect.SetGradient(GradientStyle.ForwardDiagonal, GradientVariant.Variant1, series1Style.Color1, series1Style.Color2);
                fe.SetGradient(GradientStyle.ForwardDiagonal, GradientVariant.Variant1, series1Style.Color1, series1Style.Color2);
            }
            else
            {
                primaryArea.BarFillEffect.SetGradient(GradientStyle.ForwardDiagonal, GradientVariant.Variant1, Color.LightGoldenrodYellow, Color.Khaki);
                fe.SetGradient(GradientStyle.ForwardDiagonal, GradientVariant.Variant1, Color.LightGoldenrodYellow, Color.Khaki);
            }
            primaryArea.Appearance.FillEffects.Clear();
            primaryArea.Appearance.FillEffects.Add(fe);

            // The bitmap has exactly the requested pixel size; the chart sizes set above are in
            // the chart's own units.
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            m_ChartControl1.RenderToBitmap (bitmap);

            // A fresh GUID gives each render its own file name, so concurrent requests do not
            // overwrite each other's images.
            String strGuid = System.Guid.NewGuid().ToString();
            bitmap.Save(System.IO.Path.Combine(Utility.WebSiteConstants.MailProcessingPath, "chartwsu"+strGuid+".jpg"),ImageFormat.Jpeg);
            // The control and bitmap are released only after saving; the JPEG stays on disk
            // whatever goodData decides.
            m_ChartControl1.Dispose();
            bitmap.Dispose();

            if (goodData)
            {
                return "chartwsu"+strGuid+".jpg";
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
