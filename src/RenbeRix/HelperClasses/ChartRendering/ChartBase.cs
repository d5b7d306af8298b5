using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data;

using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.WebControls;

using Nevron.NChartServer;
using Nevron.NChart;
using Nevron.Standard;
using Nevron.GraphicsCore;

namespace RenbeRix.HelperClasses.ChartRendering
{
	/// <summary>
	/// Base class for charts 
	/// </summary>
    public partial class ChartBase
    {
        #region Constants

        /// <summary>
        /// Constant string representing perspective 3D
        /// </summary>
        public const string CHARTPERSPECTIVE3D_PERSPECTIVE = "P";

        /// <summary>
        /// Constant string representing perspective rotated 3D
        /// </summary>
        public const string CHARTPERSPECTIVE3D_PERSPECTIVEROTATED = "PR";

        /// <summary>
        /// Constant string representing perspective horizontal 3D
        /// </summary>
        public const string CHARTPERSPECTIVE3D_PERSPECTIVEHORIZONTALLEFT = "PHL";
        
        /// <summary>
        /// Constant string representing perspective tilted 3D
        /// </summary>
        public const string CHARTPERSPECTIVE3D_PERSPECTIVETILTED = "PT";

        /// <summary>
        /// Constant string representing JPEG
        /// </summary>
        public const string CHARTRENDERMETHOD_JPEG = "JPEG";

        /// <summary>
        /// Constant string representing SVG
        /// </summary>
        public const string CHARTRENDERMETHOD_SVG = "SVG";

        /// <summary>
        /// Constant string representing PNG
        /// </summary>
        public const string CHARTRENDERMETHOD_PNG = "PNG";

        #endregion
        
        /// <summary>
        /// Enumeration for label modes for chart output
        /// </summary>
        public enum LabelModes
        {
            /// <summary>
            /// Label by index count
            /// </summary>
            Index,

            /// <summary>
            /// Label by value in the select
            /// </summary>
            Value,

            /// <summary>
            /// Label by date value in the select
            /// </summary>
            Date,

            /// <summary>
            /// Label by weekday name
            /// </summary>
            DayOfWeek,

            /// <summary>
            /// Label by response code value in the select
            /// </summary>
            ResponseCodes
        }

        #region Member Variables

        /// <summary>
        /// Chart control being rendered
        /// </summary>
        protected NChartServerControl chartControl;

        /// <summary>
        /// Dimensions of chart to save
        /// </summary>
        public Size ChartDimensions;

        /// <summary>
        /// Colors of series in the chart
        /// </summary>
        public Color[] SeriesColors;

        /// <summary>
        /// Random object used for generating random colors on request - will not generate if SeriesColor is preset
        /// </summary>
        private Random r;

        /// <summary>
        /// 3D perspective of the chart
        /// </summary>
        public string Perspective3D;

        /// <summary>
        /// Sets whether the chart is 2D or 3D
        /// </summary>
        public bool Is3D;

        /// <summary>
        /// Labeling mode for axis
        /// </summary>
        public LabelModes LabelMode;

        /// <summary>
        /// Format of labeled axis
        /// </summary>
        public string LabelFormatString;

        /// <summary>
        /// Strings for day of the week
        /// </summary>
        private string[] DaysOfWeek;

        #endregion

        /// <summary>
        /// CleanUp any used resources
        /// </summary>
        public virtual void CleanUp()
        {
            // Destroy the control
            chartControl.Dispose();
        }

        /// <summary>
        /// Sets up average rendering settings in the chartControl
        /// </summary>
        public virtual void SetupChartObject()
        {
            // Make sure there are series colors in the object - add some random ones if not.
            if (SeriesColors.Length == 0)
                SeriesColors = new Color[]
					{
						Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)),
						Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)),
						Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)),
						Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)),
						Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)),
						Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)),
						Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)),
						Color.FromArgb(r.Next(255), r.Next(255), r.Next(255))
					};

            // This device is only a starting value; it is set again below once the projection is
            // known.
            chartControl.Settings.RenderDevice = RenderDevice.GDI;

            // Set the NChartControl's background color to white.
            chartControl.Background.FillEffect.SetSolidColor(Color.FromArgb(255, 255, 255));

            // Set the NChartControl's font.
            chartControl.Font.Bold = false;
            chartControl.Font.Italic = false;
            chartControl.Font.Name = "Arial";
            chartControl.Font.Size = new FontUnit(new Unit(9, UnitType.Pixel));
            chartControl.Font.Underline = false;
            chartControl.Font.Strikeout = false;

            // Set the size of the chart
            chartControl.Width = new Unit(ChartDimensions.Width, UnitType.Pixel);
            chartControl.Height = new Unit(ChartDimensions.Height, UnitType.Pixel);

            NStandardFrame frame = new NStandardFrame();
            frame.Border.Width = 0;
            frame.OuterStyle = FrameBevelStyle.None;
            frame.InnerStyle = FrameBevelStyle.None;
            chartControl.Background.StandardFrame = frame;
            chartControl.Settings.EnableAntialiasing = true;

            // Turn off legend shadows.
            chartControl.Legends[0].Backplane.Shadow.Type = ShadowType.None;

            // Turn off the legend's horizontal gridlines.
            chartControl.Legends[0].Data.HorizontalLinesProps.Width = 0;

            // Get chart object
            NChart chart = chartControl.Charts.GetAt(0);

            // Setup lighting models
            chart.LightModel.EnableLighting = true;
            chart.Wall(ChartWallType.Front).Width = 0;
            chart.Wall(ChartWallType.Left).Width = 0;
            chart.LightModel.SetPredefinedScheme(LightScheme.Default);

            // Do additional chart-based stuff
            chart.Axis(StandardAxis.Depth).Visible = false;

            // Narrow charts get fewer value-axis ticks so the labels do not overlap; 300 px wide
            // or less allows at most 4.
            if (ChartDimensions.Width <= 300)
            {
                chart.Axis(StandardAxis.PrimaryValue).NumericScale.MaxTickCount = 4;
            }
            else
            {
                chart.Axis(StandardAxis.PrimaryValue).NumericScale.MaxTickCount = 7;
            }

            chart.Axis(StandardAxis.PrimaryCategory).SetMajorShowAtWall(ChartWallType.Back, true);

            // Clear the series collection
            chart.Series.Clear();

            // Setup font of the axes
            chart.Axis(StandardAxis.PrimaryCategory).Text.Font = new Font("Arial", 8f, GraphicsUnit.Point);
            chart.Axis(StandardAxis.PrimaryValue).Text.Font = new Font("Arial", 8f, GraphicsUnit.Point);

            // Setup legend font
            chartControl.Legends.GetAt(0).Data.TextProps.Font = new Font("Arial", 8f, GraphicsUnit.Point);
            chartControl.Legends.GetAt(0).Header.TextProps.Font = new Font("Arial", 8f, GraphicsUnit.Point);

            // Turn off the background plane of the legend.
            chartControl.Legends.GetAt(0).Backplane.FillEffect.SetTransparencyPercent(0);

            // Perspective3D is read only when Is3D is true; an unknown code falls back to the
            // rotated projection.
            if (Is3D)
            {
                switch (Perspective3D)
                {
                    case CHARTPERSPECTIVE3D_PERSPECTIVE:
                        chart.View.SetPredefinedProjection(PredefinedProjection.Perspective);
                        break;
                    case CHARTPERSPECTIVE3D_PERSPECTIVEROTATED:
                        chart.View.SetPredefinedProjection(PredefinedProjection.PerspectiveRotated);
                        break;
                    case CHARTPERSPECTIVE3D_PERSPECTIVETILTED:
                        chart.View.SetPredefinedProjection(PredefinedProjection.PerspectiveTilted);
                        break;
                    case CHARTPERSPECTIVE3D_PERSPECTIVEHORIZONTALLEFT:
                        chart.View.SetPredefinedProjection(PredefinedProjection.PerspectiveHorizontalLeft);
                        break;
                    default:
                        chart.View.SetPredefinedProjection(PredefinedProjection.PerspectiveRotated);
                        break;
                }
            }
            else
            {
                chart.View.SetPredefinedProjection(PredefinedProjection.Orthogonal);
            }
        
            double dImageWidth = ChartDimensions.Width;
            double dImageHeight = ChartDimensions.Height;

            // Change rendering device for 3D - GDI rendering isn't very nice
            // for 3D (low-res, really chunky) although it does provide lower
            // memory consumption, so only do this check for 3D.
            if (chart.View.Projection == Nevron.GraphicsCore.ProjectionType.Orthogonal)
            {
                chartControl.Settings.RenderDevice = RenderDevice.GDI;

                // Setup default margins
                double dReferenceWidth = 100;
                double dReferenceHeight = 40;
                // Margins are percentages of the image, so a fixed pixel reference shrinks as the
                // image grows; 100 * 50 / 500 px = 10%, giving a plot 80% wide. At 50 px wide or
                // less the width becomes zero or negative.
                double dMarginX = (dReferenceWidth * 50) / dImageWidth;
                double dMarginY = (dReferenceHeight * 50) / dImageHeight;
                chart.Margins = new RectangleF(
                    (float)dMarginX,
                    (float)dMarginY,
                    100 - 2 * (float)dMarginX,
                    100 - 2 * (float)dMarginY);
            }
            else
            {
                chartControl.Settings.RenderDevice = RenderDevice.OpenGL;

                // Setup default margins
                double dReferenceWidth = 120;
                double dReferenceHeight = 50;
                // Same rule with a wider reference for 3D; 120 * 50 / 400 px = 15% on each side,
                // 70% left for the plot.
                double dMarginX = (dReferenceWidth * 50) / dImageWidth;
                double dMarginY = (dReferenceHeight * 50) / dImageHeight;
                chart.Margins = new RectangleF(
                    (float)dMarginX,
                    (float)dMarginY,
                    100 - 2 * (float)dMarginX,
                    100 - 2 * (float)dMarginY);
            }

            // Use exactly the specified value
            chart.MarginMode = MarginMode.Exact;

            // Get the primary category axis
            NAxis cat2Axis = chart.Axis(StandardAxis.PrimaryCategory);
            // Labels are added by hand in FillChart, so automatic labels would clash with them.
            cat2Axis.DimensionScale.AutoLabels = false;

            // Set the predefined angle style for the category axis ticker
            cat2Axis.SetPredefinedTextLayout(PredefinedTextLayout.Auto);
        }

        /// <summary>
        /// Adds data to the chart being rendered
        /// </summary>
        /// <param name="dt">the data for the chart</param>
        /// <param name="xColumn">the dataset column that will be the x axis</param>
        /// <param name="yColumns">the dataset column(s) that the data will come from</param>
        /// <param name="yColumnNames">the names of the series</param>
        public virtual void FillChart(DataTable dt, string xColumn, string[] yColumns, string[] yColumnNames)
        {
            NChart ch = chartControl.Charts.GetAt(0);
            NAxis catAxis = ch.Axis(StandardAxis.PrimaryCategory);
            int colorIndex = 0;

            // A single series gets a fixed depth of 7.
            if (yColumns.Length == 1)
                ch.Depth = 7;
            for (int yColumnLoop = 0; yColumnLoop < yColumns.Length; yColumnLoop++)
            {
                string yColumn = yColumns[yColumnLoop];
                NBarSeries ser = (NBarSeries)ch.Series.Add(SeriesType.Bar);
                if (yColumnLoop < yColumnNames.Length)
                    ser.Name = yColumnNames[yColumnLoop];
                else
                    ser.Name = yColumn;

                ser.DataLabels.Mode = DataLabelsMode.None;

                Color clr;
                // One color per series; SeriesColors needs at least as many entries as yColumns,
                // or GetValue throws. The random default has 8.
                clr = (Color)SeriesColors.GetValue(colorIndex);
                if (!Is3D)
                {
                    // In 2D every series after the first is clustered beside the earlier ones
                    // instead of drawn over them.
                    if (colorIndex > 0)
                        ser.MultiBarMode = MultiBarMode.Clustered;
                    ser.BarBorder.Color = Color.Black;
                    ser.BarBorder.Width = 1;
                }
                ser.BarFillEffect.SetGradient(GradientStyle.DiagonalUp, GradientVariant.Variant1, clr, Color.White);
                
                int i = 0;
                int showLabelModulus = 1;
                int max = 5;
                // Charts under 350 px wide show at most 3 date labels instead of 5.
                if (chartControl.Width.Value < 350)
                    max = 3;
                if (dt.Rows.Count >= max && LabelMode == LabelModes.Date)
                    showLabelModulus = (dt.Rows.Count / max) + 1;
                foreach (DataRow dr in dt.Rows)
                {
                    i++;
                    // Non-date modes plot at most 10 rows; date mode plots all of them.
                    if (i > 10 && LabelMode != LabelModes.Date)
                        break;
                    ser.Add(Convert.ToDouble(dr[yColumn]));
                    if ((i - 1) % showLabelModulus == 0)
                        catAxis.Labels.Add((object)GetAxisLabel(dr, xColumn, i));
                    else
                        catAxis.Labels.Add((object)"");
                }
                colorIndex++;
            }
        }

        #region Get Render Filename

        /// <summary>
        /// Set the labeling information for the axis
        /// </summary>
        /// <param name="labelMode">type of labeling for the axis</param>
        /// <param name="formatString">format string for when using DateTypes</param>
        public virtual void SetLabelMode(LabelModes labelMode, string formatString)
        {
            LabelMode = labelMode;
            LabelFormatString = formatString;
        }

        /// <summary>
        /// Gets the main chart
        /// </summary>
        public NChart MainChart
        {
            get { return chartControl.Charts.GetAt(0); }
        }

        /// <summary>
        /// Fills the names of the days of the week
        /// </summary>
        private void SetDaysOfWeek()
        {
            // The names are built once and kept; a later change to LabelFormatString does not
            // rebuild them.
            if (DaysOfWeek == null)
            {
                DaysOfWeek = new string[7];
                for (int i=0; i<7; i++)
                    DaysOfWeek[i] = new DateTime(2005, 6, 26).AddDays(i).ToString(LabelFormatString);
            }
        }

        /// <summary>
        /// Gets the appropriately formatted label given on the current labeling mode
        /// </summary>
        /// <param name="row">the row of data to pull the label from</param>
        /// <param name="xColumn">the column that holds the axis data</param>
        /// <param name="rowCounter">the ordinal of the row to display</param>
        /// <returns>the axis label</returns>
        public string GetAxisLabel(DataRow row, string xColumn, int rowCounter)
        {
            SetDaysOfWeek();
            switch (LabelMode)
            {
                case LabelModes.ResponseCodes:
                    // With no x column, a row ordinal is shown instead of a resource lookup.
                    if (xColumn == "")
                        return rowCounter.ToString();
                    else
                        return EvbeDex.Common.ResourceManager.GetGlobalResourceStringNoReplaceIfNotPresent("@ResultCode_" + row[xColumn].ToString());
                case LabelModes.Date:
                    // The x column must hold DateTime values; any other type throws an invalid
                    // cast.
                    return ((DateTime)row[xColumn]).ToString(LabelFormatString);
                case LabelModes.DayOfWeek:
                    // rowCounter is 1-based, so it must be 1 to 7; an eighth row would index past
                    // the array.
                    return DaysOfWeek[rowCounter - 1];
                case LabelModes.Index:
                    return rowCounter.ToString();
                case LabelModes.Value:
                    if (xColumn == "")
                        return rowCounter.ToString();

                    string value = row[xColumn].ToString();
                    return value;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Renders the chart to the temp directory
        /// </summary>
        /// <param name="type">the type of file to render</param>
        /// <returns>the filename rendered in the temp directory</returns>
        public virtual string RenderToTempFolder(RenderType type)
        {
            // Get filename
            string filename = GetRenderFilename(type);

            // Build full file path in temp folder
            string fullPath = EvbeDex.Web.WebPath.PhysicalAppPath + @"Temp\" + filename;

            switch (type)
            {
                case RenderType.Gif:
                    chartControl.ImageExport.SaveToImageFile(fullPath, ChartDimensions, PixelFormat.Format24bppRgb, System.Drawing.Imaging.ImageFormat.Gif, 90, false);
                    break;
                case RenderType.Jpeg:
                    chartControl.ImageExport.SaveToImageFile(fullPath, ChartDimensions, PixelFormat.Format24bppRgb, System.Drawing.Imaging.ImageFormat.Jpeg, 90, false);
                    break;
                case RenderType.Png:
                    chartControl.ImageExport.SaveToImageFile(fullPath, ChartDimensions, PixelFormat.Format24bppRgb, System.Drawing.Imaging.ImageFormat.Png, 90, false);
                    break;
                case RenderType.Svg:
                    // SVG is always drawn flat with GDI, whatever the 3D settings were; this
                    // changes the control, so a later raster render is also flat.
                    chartControl.Settings.RenderDevice = RenderDevice.GDI;
                    foreach(NChart chart in chartControl.Charts)
                        chart.View.SetPredefinedProjection(PredefinedProjection.Orthogonal);
                    NSVGRenderSettings rs = new NSVGRenderSettings();
                    rs.EmbedImagesInSVG = true;
                    rs.EmbeddedImageDescription = new NJPEGDescription();
                    rs.EnableInteractivity = true;
                    rs.Attributes = new System.Collections.Hashtable();
                    rs.Attributes["enableZoomAndPanControls"] = "false";
                    rs.Attributes["preserveAspectRatio"] = "xMidYMid meet";
                    // The file name from GetRenderFilename ends in ".svgz" for this type.
                    chartControl.ImageExport.SaveToSVGFile(fullPath, ChartDimensions, true, rs);
                    break;
            }

            // Only the file name is returned; callers must add the Temp folder path themselves.
            return filename;
        }

        /// <summary>
        /// Gets the filename that will be associated with this chart for an arbitrary render type
        /// </summary>
        /// <param name="type">the type of file the chart is being rendered as</param>
        /// <returns>the name of the file</returns>
        protected string GetRenderFilename(RenderType type)
        {
            // Throw a guid into the filename
            string filename = Guid.NewGuid().ToString("N");

            // Set extension based on file type to render
            switch (type)
            {
                case RenderType.Gif:
                    return filename + ".gif";
                case RenderType.Jpeg:
                    return filename + ".jpg";
                case RenderType.Png:
                    return filename + ".png";
                case RenderType.Svg:
                    return filename + ".svgz";
                default:
                    // Unknown render types get a ".jpg" name, but RenderToTempFolder writes no
                    // file for them.
                    return filename + ".jpg";
            }

        }
        #endregion
    }
}
