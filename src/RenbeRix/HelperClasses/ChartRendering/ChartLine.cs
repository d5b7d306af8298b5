using System;

using System.Data;
using System.Drawing.Imaging;
using System.Drawing;

using System.Web.UI;

using Nevron.NChartServer;
using Nevron.GraphicsCore;
using Nevron.NChart;
using EvbeDex.Standards;

namespace RenbeRix.HelperClasses.ChartRendering
{
    /// <summary>
    /// Line chart
    /// </summary>
    public class ChartLine : ChartBase
    {
        private Random r = new Random();

        /// <summary>
        /// Initializes a new instance of the ChartLine class
        /// </summary>
        /// <param name="is3D">if the chart is to be 3D</param>
        public ChartLine(bool is3D) : base(is3D)
        {
        }

        #region LineChart Creation

        /// <summary>
        /// Sets up average rendering settings in the chartControl
        /// </summary>
        public override void SetupChartObject()
        {
            // The base settings run first; the changes below override its light scheme and
            // category grid lines.
            base.SetupChartObject();

            // Get chart object
            NChart chart = chartControl.Charts.GetAt(0);

            // Clear out gridlining
            chart.Axis(StandardAxis.PrimaryCategory).MinorGridLine.Color = Color.FromArgb(0, 0 ,0 ,0);
            // Alpha 0 makes the grid and tick lines fully transparent, so they are hidden while
            // staying enabled.
            chart.Axis(StandardAxis.PrimaryCategory).MajorGridLine.Color = Color.FromArgb(0, 0 ,0 ,0);
            chart.Axis(StandardAxis.PrimaryCategory).MinorTickLine.Color = Color.FromArgb(0, 0 ,0 ,0);

            // Set the light scheme
            chart.LightModel.SetPredefinedScheme(LightScheme.Bright);
        }

        /// <summary>
        /// Adds data to the chart being rendered
        /// </summary>
        /// <param name="dt">the data for the chart</param>
        /// <param name="xColumn">the dataset column that will be the x axis</param>
        /// <param name="yColumns">the dataset column(s) that the data will come from</param>
        /// <param name="yColumnNames">the names of the series</param>
        public override void FillChart(DataTable dt, string xColumn, string[] yColumns, string[] yColumnNames)
        {
            NChart ch = chartControl.Charts.GetAt(0);
            NAxis catAxis = ch.Axis(StandardAxis.PrimaryCategory);

            // Set modes to tell the chart to not automatically generate axis labels
            catAxis.DimensionScale.AutoLabels = false;
            catAxis.SetPredefinedTextLayout(PredefinedTextLayout.Auto);

            // Ensure chart has some depth - will make lines look better at small sizes
            ch.Depth = 7;

            int colorIndex = 0;
            for (int yColumnLoop = 0; yColumnLoop < yColumns.Length; yColumnLoop++)
            {
                string yColumn = yColumns[yColumnLoop];
                NLineSeries ser = (NLineSeries)ch.Series.Add(SeriesType.Line);
                if (yColumnLoop < yColumnNames.Length)
                    ser.Name = yColumnNames[yColumnLoop];
                else
                    ser.Name = yColumn;

                ser.DataLabels.Mode = DataLabelsMode.None;
                
                ser.LineStyle = LineSeriesStyle.Tape;
                // Series after the first overlap the earlier ones instead of being placed side by
                // side.
                if (colorIndex > 0)
                    ser.MultiLineMode = MultiLineMode.Overlapped;
                // The colored border is drawn in 2D and in the plain perspective view only; "P" is
                // CHARTPERSPECTIVE3D_PERSPECTIVE.
                if (!Is3D || Perspective3D == "P")
                {
                    // The series color index follows the column order; SeriesColors needs an entry
                    // for each y column.
                    ser.LineBorder.Color = (Color)SeriesColors.GetValue(colorIndex);
                    ser.LineBorder.Width = 2;
                }
                ser.DepthPercent = 45;
                ser.LineFillEffect.SetSolidColor((Color)SeriesColors.GetValue(colorIndex));
                
                int i = 0;
                int showLabelModulus = 1;
                int max = 5;
                if (chartControl.Width.Value < 350)
                    max = 3;
                if (dt.Rows.Count >= max && LabelMode == LabelModes.Date)
                    showLabelModulus = (dt.Rows.Count / max) + 1;
                
                foreach (DataRow dr in dt.Rows)
                {
                    i++;
                    // Non-date modes stop after 10 points, as in the bar chart.
                    if (i > 10 && LabelMode != LabelModes.Date)
                        break;

                    ser.Add(Convert.ToDouble(dr[yColumn]));
                    
                    if ((i - 1) % showLabelModulus == 0)
                        catAxis.Labels.Add((object)GetAxisLabel(dr, xColumn, i));
                    else
                        catAxis.Labels.Add((object)"");
                }

                // If only one column was added, fill in the marker for the line
                if (i <= 1)
                {
                    ser.Markers.FillEffect.SetSolidColor((Color)SeriesColors.GetValue(colorIndex));
                    ser.Markers.Style = PointStyle.Sphere;
                    ser.Markers.Visible = true;
                    ser.Markers.Border.Color = Color.Black;
                    ser.Markers.Depth = 5;
                    ser.Markers.Width = 3;
                    ser.Markers.Height = 3;
                }
                colorIndex++;
            }
        }

        #endregion

        #region GetUriFilename

        /// <summary>
        /// Renders the chart to the temp directory
        /// </summary>
        /// <param name="type">the type of file to render</param>
        /// <returns>the filename rendered in the temp directory</returns>
        public override string RenderToTempFolder(RenderType type)
        {
            return base.RenderToTempFolder(type);
        }

        #endregion
    }
}
