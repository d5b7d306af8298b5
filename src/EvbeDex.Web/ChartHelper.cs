using System;
using System.Web;
using Nevron.NChart;
using Nevron.NChartServer;
using Nevron.GraphicsCore;
using System.Data;
using System.Web.UI.WebControls;
using System.Drawing.Imaging;
using Nevron.Utility;
using System.IO;
using System.Drawing;
using System.Globalization;
using EvbeDex.Common;

namespace EvbeDex.Web
{
	/// <summary>
	/// Helper to create charts
	/// </summary>
	public sealed class ChartHelper
	{
		private ChartHelper()
		{
		}

	    /// <summary>
	    /// Combined as VR + OutputVirtualDir + "/" + file name, which is why the value must not
	    /// start or end with a slash.
	    /// </summary>
	    private static string outputVirtualDir = "MailProcessing";
	    /// <summary>
	    /// Gets or sets the directory for outputting the chart image file relative to the website.
	    /// Paths must not start with a / but must only contain folders and no file.
	    /// </summary>
	    public static string OutputVirtualDir
	    {
	    	get { return ChartHelper.outputVirtualDir; }
	    	set 
	    	{ 
				lock (ChartHelper.outputVirtualDir)
				{
	    			ChartHelper.outputVirtualDir = value; 
				}
	    	}
	    }
		
	    private static DateTime dateLastClean = DateTime.MinValue;

        /// <summary>
        /// Calculate the appropriate virtual root for this request
        /// </summary>
        /// <returns>The portion of the URL corresponding to the website's root virtual directory</returns>
	    static private String VR
	    {
	        get
	        {
                // ApplicationPath is "/" for a site root and "/app" for a virtual directory. The
                // slash is added only when missing, so both give a usable prefix like "/" or
                // "/app/".
                String vr = HttpContext.Current.Request.ApplicationPath;
	            if (!vr.EndsWith("/"))
	                vr += "/";
	            return vr;
	        }
	    }

		private const int MINUTES_BEFORE_CHARTS_DELETED = 60;


		/// <summary>
		/// Define a template for a Pie Chart
		/// </summary>
		public enum PieChartTemplate
		{
			/// <summary>A pie chart</summary>
			Standard,
			/// <summary>The sidebar folder list's pie (drawn as Standard)</summary>
			SidebarFolderList
		}


		/// <summary>
		/// Define a template for an Area Chart
		/// </summary>
		public enum AreaChartTemplate
		{
			/// <summary>An Area Chart</summary>
			Standard,
			/// <summary>An Area Chart that draws dates on the X axis</summary>
			DateOnX
		}


		/// <summary>
		/// Define a template for a Bar Chart
		/// </summary>
		public enum BarChartTemplate
		{
			/// <summary>A Bar Chart</summary>
			Standard,
			/// <summary>A Stacked Bar Chart</summary>
			Stacked,
			/// <summary>A Bar Chart that is drawn side by side</summary>
			SideBySide,
			/// <summary>A Standard Bar Chart that has the major axis labels as disk space</summary>
			StandardDiskSize,
			/// <summary>A Standard Bar Chart that has the major axis labels as disk space in short label format</summary>
			StandardDiskSizeShort,
			/// <summary>A Standard Bar Chart that has the major axis labels with a reduced displayable number</summary>
			StandardReduceNumbers,
			/// <summary>The statistics pages' bar charts, drawn as Standard: flat, seen from the side,
			/// heavy 3D, vertical, horizontal with data, ten value-axis steps (with the domain, or the
			/// estimated MB received)</summary>
			Flat,
			Side,
			Heavy3D,
			Vertical,
			HorizontalWithData,
			TenYAxisWDomain,
			TenYAxisEstMBsReceived
		}

		/// <summary>
		/// Define a template for a Line Chart
		/// </summary>
		public enum LineChartTemplate
		{
			/// <summary>A Line Chart</summary>
			Standard,
			/// <summary>A Line Chart that draws dates on the X axis</summary>
			DateOnX
		}

        /// <summary>
        /// Deletes old chart images.
        /// </summary>
        private static void CleanImages()
        {
            // Runs at most once an hour per application domain. dateLastClean starts at
            // DateTime.MinValue, so the first chart request after start-up always cleans.
            TimeSpan tsLastDeleted = DateTime.Now.Subtract(dateLastClean);
            if (tsLastDeleted.TotalHours >= 1)
            {
                // The timestamp is set before the folder is scanned, so a pass that throws is not
                // retried for another hour.
                dateLastClean = DateTime.Now;
                try
                {
                    // Needs HttpContext.Current, so this can only run inside a request.
                    System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(HttpContext.Current.Server.MapPath(VR + OutputVirtualDir));
                    System.IO.FileInfo[] files = dir.GetFiles();

                    foreach (System.IO.FileInfo fi in files)
                    {
                        TimeSpan ts = DateTime.Now.Subtract(fi.LastWriteTime);
                        // Only files older than MINUTES_BEFORE_CHARTS_DELETED are removed, and the
                        // folder note file is always kept. The name-length test is the only check
                        // on which files count as charts. It matches a 36-character GUID name or
                        // an "NChart_" plus 32-character name, each followed by a four-character
                        // extension such as ".png" or ".jpg". Any other file of the same length is
                        // deleted too.
                        if (string.Compare(fi.Name, "aboutthisfolder.txt", true, CultureInfo.InvariantCulture) != 0 && ts.TotalMinutes > MINUTES_BEFORE_CHARTS_DELETED && (fi.Name.Length == ("6dc29266-1556-4d98-933d-d6a2cccf6f51.png").Length || fi.Name.Length == ("NChart_0a34608e227d49509354e37bd4c1501e.png").Length))
                        {
                            try
                            {
                                fi.Delete();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch 
                { 
                }
            }
        }

		/// <summary>
		/// A method called to allow custom settings on a chart before it is saved.
		/// </summary>
        /// <param name="chartControl">The control that renders the chart.</param>
        /// <param name="chart">The chart being generated.</param>
		[CLSCompliant(false)]
		public delegate void SetCustomChartProperties(NChartServerControl chartControl, Nevron.NChart.NChart chart);

		/// <summary>
		/// Generate a Pie Chart based on the passed values
		/// </summary>
        /// <param name="template">The predefined format to use for the chart.</param>
		/// <param name="dt">The DataTable that will be the source of the chart's data</param>
		/// <param name="labelField">The field name that will be used for the category of data. eg: 'label'</param>
		/// <param name="valueField">The field name that will be used for the value of data. eg: 'size'</param>
		/// <param name="sz">The size of the chart. eg: new Size(400,400)</param>
		/// <param name="imageFormat">The extension to use for the image. eg: 'png', 'jpg'</param>
		/// <param name="itemsToShow">The maximum number of items to show. 0 for no max.</param>
        /// <param name="callbackSetProperties">A method to call to allow custom settings.</param>
		/// <returns>The filename of the chart that was generated. eg: '8793f2f4-3301-4e9a-9c3d-bc929ff11aa2.png'</returns>
		[CLSCompliant(false)]
        public static string GeneratePieChart(PieChartTemplate template, Size sz, DataTable dt, string labelField, string valueField, int itemsToShow, SetCustomChartProperties callbackSetProperties, string imageFormat)
        {
            if (dt == null)
                throw new ArgumentNullException("dt");

            // A null or empty format falls back to "jpg". Any other unknown extension is still
            // used in the file name.
            if (imageFormat == null || imageFormat.Length == 0)
                imageFormat = "jpg";


            CleanImages();
			
			
			//Set the file to return to output.aspx the name of the file that was created
			string chartFile = VR + OutputVirtualDir + "/" + Guid.NewGuid().ToString() + "." + imageFormat;
			
			//Now, create the chart
			NChartServerControl ns = new NChartServerControl();
			ns.Background.FillEffect.SetSolidColor(Color.FromArgb(243, 243, 243));
		    using (ns)
		    {
                // Auto-delete is turned off because this class does its own cleanup through
                // CleanImages. Files written here must match its name-length rule to be removed.
                ns.ServerConfiguration.GeneralSettings.EnableAutoDelete = false;
                ns.Settings.EnableAntialiasing = true;
                ns.Settings.EnableJittering = true;
                ns.ServerConfiguration.GeneralSettings.EnableAutoDelete = false;

                // Points the control's temporary output at the same folder that CleanImages scans.
                ns.ServerConfiguration.GeneralSettings.TempDirectory = VR + OutputVirtualDir;

                ns.ServerConfiguration.Responses.Clear();
                ns.Background.StandardFrame.Border.Width = 0;

                NChart NChart1 = ns.Charts.GetAt(0) as NChart;
                NChart1.MarginMode = MarginMode.Explicit;
                NChart1.Margins = new Rectangle(15, 10, 70, 80);
                NChart1.LightModel.SetPredefinedScheme(LightScheme.Blue);

                NPieSeries series1 = NChart1.Series.Add(SeriesType.Pie) as NPieSeries;
                series1.Legend.Mode = SeriesLegendMode.Never;

                series1.Appearance.FillMode = AppearanceFillMode.UserSeriesFillEffect;
                series1.Appearance.LineMode = AppearanceLineMode.NeverUserSeriesLineStyle;
                series1.PieBorder.Color = Color.Black;
                series1.PieBorder.Pattern = LinePattern.Solid;
                series1.PieBorder.Width = 1;
                series1.LabelMode = PieLabelMode.LabelPlaceOutsideLabelArc;
                series1.PieStyle = PieStyle.FlatExploded;
                series1.DataLabels.Format = "<label> (<percent>)";
                series1.Shadow.Type = ShadowType.DoubleShadow;
                series1.Shadow.Color = Color.Gray;
                series1.Shadow.Offset = new PointF(1, 1);


                DataView dv = dt.DefaultView;
                // Row order, and so which rows survive the itemsToShow cut, follows the table's
                // primary key when one is set.
                dv.ApplyDefaultSort = true;

                int nCount = 0;
                // nCount counts every row, including those past the limit. itemsToShow of 0 shows
                // all rows, and a negative value shows none. With itemsToShow = 3 and 10 rows,
                // only the first three rows in view order become slices.
                foreach (DataRowView gRow in dv)
                {
                    nCount += 1;
                    // Each value is converted with the invariant culture, so string values must
                    // use "." as the decimal separator. DBNull or non-numeric values throw here.
                    if (nCount <= itemsToShow || itemsToShow == 0) series1.AddPie(Convert.ToDouble(gRow[valueField], CultureInfo.InvariantCulture), 0, gRow[labelField].ToString());
                }

                // The callback runs after all data is added and before the image is saved, so it
                // can override any setting made above.
                if (callbackSetProperties != null)
                {
                    callbackSetProperties(ns, NChart1);
                }

                // Only "jpg" and "gif" get their own encoders; every other format is saved as PNG
                // under the requested extension.
                switch (imageFormat.ToLower(CultureInfo.InvariantCulture))
                {
                    case "jpg":
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format24bppRgb, ImageFormat.Jpeg, 90, false);
                        break;
                    case "gif":
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format32bppRgb, ImageFormat.Gif, 100, false);
                        break;

                    case "png":
                    default:
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format24bppRgb, ImageFormat.Png, 90, false);
                        break;
                }
            }

			return chartFile;
		}


		/// <summary>
		/// Generate a Bar Chart based on the passed values
		/// </summary>
        /// <param name="template">The predefined format to use for the chart.</param>
		/// <param name="dt">The DataTable that will be the source of the chart's data</param>
		/// <param name="labelField">The field name that will be used for the category of data. eg: 'label'</param>
        /// <param name="valueFields">The field names that will be used for the value of data. eg: 'received,sent'</param>
		/// <param name="sz">The size of the chart. eg: new Size(400, 400)</param>
        /// <param name="imageFormat">The extension to use for the image. eg: 'png', 'jpg'</param>
		/// <param name="itemsToShow">The maximum number of items to show. 0 for no max.</param>
        /// <param name="callbackSetProperties">A method to call to allow custom settings.</param>
		/// <returns>The filename of the chart that was generated. eg: '8793f2f4-3301-4e9a-9c3d-bc929ff11aa2.png'</returns>
		[CLSCompliant(false)]
		public static string GenerateBarChart(BarChartTemplate template, Size sz, DataTable dt, string labelField, string valueFields, int itemsToShow, SetCustomChartProperties callbackSetProperties, string imageFormat)
		{
            if (dt == null)
                throw new ArgumentNullException("dt");

		    if (imageFormat == null || imageFormat.Length == 0)
		        imageFormat = "jpg";

            if (valueFields == null)
                throw new ArgumentNullException("valueFields");

			// Each comma-separated name becomes one bar series. Spaces are not trimmed, so "a, b"
			// looks up a column named " b".
			string[] valueFieldsArray = valueFields.Split(',');
			CleanImages();

	
			//Set the file to return to output.aspx the name of the file that was created
			string chartFile = VR + OutputVirtualDir + "/" + Guid.NewGuid().ToString() + "." + imageFormat;
			
			//Now, create the chart
			NChartServerControl ns = new NChartServerControl();
			ns.BorderStyle = BorderStyle.Solid;
			ns.Background.FillEffect.SetSolidColor(Color.FromArgb(243, 243, 243));
		    using (ns)
		    {
                ns.ServerConfiguration.GeneralSettings.EnableAutoDelete = false;
                ns.Settings.EnableAntialiasing = true;
                ns.Settings.EnableJittering = true;
                ns.ServerConfiguration.GeneralSettings.EnableAutoDelete = false;

                ns.ServerConfiguration.GeneralSettings.TempDirectory = VR + OutputVirtualDir;

                ns.ServerConfiguration.Responses.Clear();
                ns.Width = Unit.Pixel(sz.Width);
                ns.Height = Unit.Pixel(sz.Height);
                // A non-zero border draws outside the given size.
                ns.BorderWidth = Unit.Pixel(0); //'Need to make border zero because it is drawing outside of the size given
                ns.Background.StandardFrame.Border.Width = 0;

                NChart NChart2 = ns.Charts.GetAt(0) as NChart;
                NChart2.MarginMode = MarginMode.AutoWalls;
                NChart2.Margins = new Rectangle(15, 10, 70, 70);
                NChart2.LightModel.SetPredefinedScheme(LightScheme.Blue);
                NChart2.Axis(StandardAxis.PrimaryX).DimensionScale.AutoLabels = false;

                NChart2.Axis(StandardAxis.PrimaryX).Labels.Clear();
                // Uses the total row count, not itemsToShow. A table with 10 rows staggers its
                // labels even when only 3 are shown, and the bottom margin grows from 70 to 75.
                if (dt.Rows.Count >= 5)
                {
                    NChart2.Axis(StandardAxis.PrimaryX).StaggerTexts = true;
                    NChart2.Margins = new Rectangle(15, 10, 70, 75);
                }

                //Add each bar in
                int nColumnCount = 0;
                foreach (string columnName in valueFieldsArray)
                {
                    nColumnCount++;
                    NBarSeries series1 = NChart2.Series.Add(SeriesType.Bar) as NBarSeries;
                    series1.Name = columnName.Replace("_", " ");
                    series1.BarStyle = BarStyle.Bar;
                    series1.Legend.Mode = SeriesLegendMode.Never;
                    series1.Appearance.LineMode = AppearanceLineMode.NeverUserSeriesLineStyle;
                    series1.DataLabels.Format = "<value>";
                    series1.Shadow.Type = ShadowType.DoubleShadow;
                    series1.Shadow.Color = Color.Gray;
                    series1.Shadow.Offset = new PointF(1, 1);

                    switch (template)
                    {
                        case BarChartTemplate.Stacked:
                            // The first series is left at its default mode so that later series
                            // stack or cluster onto it.
                            if (nColumnCount > 1) series1.MultiBarMode = MultiBarMode.Stacked;
                            series1.Legend.Mode = SeriesLegendMode.ValuesInOrder;
                            ns.Legends.GetAt(0).Mode = LegendMode.SeriesSymbols;
                            series1.DataLabels.Mode = DataLabelsMode.InsideEnd;
                            break;
                        case BarChartTemplate.SideBySide:
                            if (nColumnCount > 1) series1.MultiBarMode = MultiBarMode.Clustered;
                            series1.Legend.Mode = SeriesLegendMode.ValuesInOrder;
                            ns.Legends.GetAt(0).Mode = LegendMode.SeriesSymbols;
                            series1.DataLabels.Mode = DataLabelsMode.InsideEnd;
                            break;
                    }

                    series1.BarEdgePercent = 15;
                    series1.BarStyle = BarStyle.Bar;
                    series1.DepthPercent = 50;
                    series1.GapPercent = 0;
                    series1.WidthPercent = 40;
                    series1.Appearance.FillMode = AppearanceFillMode.Gradient;
                    // Colours cycle every three series: 1st, 4th, 7th get the yellow gradient, 2nd
                    // and 5th the pink one, 3rd and 6th red.
                    switch (nColumnCount % 3)
                    {
                        case 1:
                            series1.BarFillEffect.SetGradient(GradientStyle.ForwardDiagonal, GradientVariant.Variant1, Color.White, Color.FromArgb(255, 255, 128));
                            break;
                        case 2:
                            series1.BarFillEffect.SetGradient(GradientStyle.ForwardDiagonal, GradientVariant.Variant1, Color.White, Color.FromArgb(255, 128, 255));
                            break;
                        case 0:
                            series1.BarFillEffect.SetGradient(GradientStyle.ForwardDiagonal, GradientVariant.Variant1, Color.White, Color.Red);
                            break;
                    }

                    NChart2.Axis(StandardAxis.Secondary_Y).Visible = false;
                    NChart2.Walls.GetWall(ChartWallType.BottomWall).Width = 0;
                    NChart2.Walls.GetWall(ChartWallType.Floor).Width = 0;
                    series1.InflateMargins = true;

                    DataView dv = dt.DefaultView;
                    string sizeDescription = "";
                    string sizeFormat = "";
                    //'If using a Disk Space type graph, adjust the y axis according to the size of the total values in the table
                    if (template == BarChartTemplate.StandardDiskSize || template == BarChartTemplate.StandardDiskSizeShort || template == BarChartTemplate.StandardReduceNumbers)
                    {
                        // The maximum is taken over every row of this column, including rows
                        // beyond itemsToShow, so hidden rows can change the chosen unit.
                        double nMaxSize = 0;
                        foreach (DataRowView gRow in dv)
                        {
                            Double size = Convert.ToDouble(gRow[columnName], CultureInfo.InvariantCulture);
                            if (size > nMaxSize) nMaxSize = size;
                        }

                        if (template == BarChartTemplate.StandardDiskSize)
                        {
                            // Units switch at twice the decimal step, while the values are divided
                            // by a binary power below. A maximum of 5,000,000 picks "MB", and each
                            // value is divided by 1,048,576, so 5,000,000 plots as about 4.77.
                            if (nMaxSize >= (1000 * 1000 * 1000 * 2))
                            {
                                sizeDescription = ResourceManager.GetGlobalResourceString("@GB_long");
                                sizeFormat = "GB";
                            }
                            else if (nMaxSize >= (1000 * 1000 * 2))
                            {
                                sizeDescription = ResourceManager.GetGlobalResourceString("@MB_long");
                                sizeFormat = "MB";
                            }
                            else if (nMaxSize >= 1000 * 2)
                            {
                                sizeDescription = ResourceManager.GetGlobalResourceString("@KB_long");
                                sizeFormat = "KB";
                            }
                            else
                            {
                                // Below the KB threshold, sizeFormat stays empty and values are
                                // plotted unscaled.
                                sizeDescription = ResourceManager.GetGlobalResourceString("@Bytes");
                            }
                        }
                        else if (template == BarChartTemplate.StandardDiskSizeShort)
                        {
                            if (nMaxSize >= (1000 * 1000 * 1000 * 2))
                            {
                                sizeDescription = ResourceManager.GetGlobalResourceString("@GB");
                                sizeFormat = "GB";
                            }
                            else if (nMaxSize >= (1000 * 1000 * 2))
                            {
                                sizeDescription = ResourceManager.GetGlobalResourceString("@MB");
                                sizeFormat = "MB";
                            }
                            else if (nMaxSize >= 1000 * 2)
                            {
                                sizeDescription = ResourceManager.GetGlobalResourceString("@KB");
                                sizeFormat = "KB";
                            }
                            else
                            {
                                sizeDescription = "";
                            }
                        }
                        else
                        {
                            // StandardReduceNumbers reuses the "KB"/"MB"/"GB" format codes with
                            // thousands, millions and billions titles, so its values are still
                            // divided by 1024, 1048576 and 1073741824.
                            if (nMaxSize >= (1000 * 1000 * 1000 * 2))
                            {
                                sizeDescription = ResourceManager.GetGlobalResourceString("@Billions");
                                sizeFormat = "GB";
                            }
                            else if (nMaxSize >= (1000 * 1000 * 2))
                            {
                                sizeDescription = ResourceManager.GetGlobalResourceString("@Millions");
                                sizeFormat = "MB";
                            }
                            else if (nMaxSize >= 1000 * 2)
                            {
                                sizeDescription = ResourceManager.GetGlobalResourceString("@Thousands");
                                sizeFormat = "KB";
                            }
                            else
                            {
                                sizeDescription = "";
                            }
                        }

                        // The axis title is set once per series, so the unit chosen for the last
                        // column is the one shown.
                        NChart2.Axis(StandardAxis.PrimaryY).Title = sizeDescription;
                    }

                    //Add data to each bar
                    int nCount = 0;
                    foreach (DataRowView gRow in dv)
                    {
                        nCount += 1;
                        if (nCount <= itemsToShow || itemsToShow == 0)
                        {
                            // Category labels are added only while filling the first series, so
                            // the X axis gets one label per row rather than one per series.
                            if (nColumnCount == 1) NChart2.Axis(StandardAxis.PrimaryX).Labels.Add(gRow[labelField].ToString());

                            Double size = Convert.ToDouble(gRow[columnName], CultureInfo.InvariantCulture);
                            // sizeFormat is computed separately for each column, so two series in
                            // one chart can be scaled by different divisors.
                            switch (sizeFormat)
                            {
                                case "KB":
                                    series1.Add(size / 1024, gRow[labelField].ToString());
                                    break;
                                case "MB":
                                    series1.Add(size / 1048576, gRow[labelField].ToString());
                                    break;
                                case "GB":
                                    series1.Add(size / 1073741824, gRow[labelField].ToString());
                                    break;
                                default:
                                    series1.Add(size, gRow[labelField].ToString());
                                    break;
                            }
                        }
                    }
                }

                if (callbackSetProperties != null)
                {
                    callbackSetProperties(ns, NChart2); //Here is where we can set custom properties based on the current template.
                }

                switch (imageFormat.ToLower(CultureInfo.InvariantCulture))
                {
                    case "jpg":
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format24bppRgb, ImageFormat.Jpeg, 90, false);
                        break;
                    case "gif":
                        // The GIF case here uses 24 bpp, while the pie chart uses 32 bpp for GIF.
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format24bppRgb, ImageFormat.Gif, 90, false);
                        break;
                    case "png":
                    default:
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format24bppRgb, ImageFormat.Png, 90, false);
                        break;
                }

            }

			return chartFile;
		}

        /// <summary>
        /// Generate a Area Chart based on the passed values
        /// </summary>
        /// <param name="template">The predefined format to use for the chart.</param>
        /// <param name="dt">The DataTable that will be the source of the chart's data</param>
        /// <param name="labelField">The field name that will be used for the category of data. eg: 'label'</param>
        /// <param name="fieldXColumn">The field name that will be the X axis value. eg: 'ScandateUtc'</param>
        /// <param name="fieldYColumn">The field name that will be the Y axis value. eg: 'messagessizey'</param>
        /// <param name="sz">The size of the chart. eg: new Size(400, 400)</param>
        /// <param name="imageFormat">The extension to use for the image. eg: 'png', 'jpg'</param>
        /// <param name="numberToShow">The maximum number of items to show. 0 for no max.</param>
        /// <param name="callbackSetProperties">A method to call to allow custom settings.</param>
        /// <returns>The filename of the chart that was generated. eg: '8793f2f4-3301-4e9a-9c3d-bc929ff11aa2.png'</returns>
        [CLSCompliant(false)]
        public static string GenerateAreaChart(AreaChartTemplate template, Size sz, DataTable dt, string labelField, string fieldXColumn, string fieldYColumn, int numberToShow, SetCustomChartProperties callbackSetProperties, string imageFormat)
        {
            if (dt == null)
                throw new ArgumentNullException("dt");

            if (imageFormat == null || imageFormat.Length == 0)
                imageFormat = "jpg";

            CleanImages();


            //Set the file to return to output.aspx the name of the file that was created
            string chartFile = VR + OutputVirtualDir + "/" + Guid.NewGuid().ToString() + "." + imageFormat;

            //Now, create the chart
            NChartServerControl ns = new NChartServerControl();
            ns.Background.FillEffect.SetSolidColor(Color.FromArgb(243, 243, 243));
            // The control is sized before the using block, the same as for the save size passed
            // below.
            ns.Width = Unit.Pixel(sz.Width);
            ns.Height = Unit.Pixel(sz.Height);

            using (ns)
            {
                ns.ServerConfiguration.GeneralSettings.EnableAutoDelete = false;
                ns.Settings.EnableAntialiasing = true;
                ns.Settings.EnableJittering = true;
                ns.ServerConfiguration.GeneralSettings.EnableAutoDelete = false;

                ns.ServerConfiguration.GeneralSettings.TempDirectory = VR + OutputVirtualDir;

                ns.ServerConfiguration.Responses.Clear();
                ns.Background.StandardFrame.Border.Width = 0;

                NChart NChart3 = ns.Charts.GetAt(0) as NChart;
                NChart3.MarginMode = MarginMode.AutoWalls;
                NChart3.Margins = new Rectangle(15, 10, 70, 70);
                NChart3.LightModel.SetPredefinedScheme(LightScheme.Blue);

                NAreaSeries series2 = NChart3.Series.Add(SeriesType.Area) as NAreaSeries;
                series2.Legend.Mode = SeriesLegendMode.Never;
                series2.Appearance.LineMode = AppearanceLineMode.NeverUserSeriesLineStyle;
                series2.DataLabels.Format = "<value>";

                series2.DepthPercent = 50;
                series2.Appearance.FillMode = AppearanceFillMode.Gradient;
                series2.AreaFillEffect.SetGradient(GradientStyle.ForwardDiagonal, GradientVariant.Variant1, Color.White, Color.FromArgb(255, 255, 128));

                NChart3.Axis(StandardAxis.Secondary_Y).Visible = false;
                NChart3.Walls.GetWall(ChartWallType.BottomWall).Width = 0;
                NChart3.Walls.GetWall(ChartWallType.Floor).Width = 0;
                series2.InflateMargins = false;

                switch (template)
                {
                    case AreaChartTemplate.DateOnX:
                        NChart3.Axis(StandardAxis.PrimaryX).SetPredefinedTextLayout(PredefinedTextLayout.LineUp);
                        NChart3.Axis(StandardAxis.PrimaryX).ScaleMode = AxisScaleMode.DateTimeScale;
                        NChart3.Axis(StandardAxis.PrimaryX).ValueFormat.Format = ValueFormat.DateTime;
                        NChart3.Axis(StandardAxis.PrimaryX).DateTimeScale.MajorTickMode = MajorTickModeDateTime.Year;
                        NChart3.Axis(StandardAxis.PrimaryX).DateTimeScale.MaxTickCount = 5;
                        // With UseXValues the X column must hold numbers the date-time scale can
                        // read. Values are converted to double below.
                        series2.UseXValues = true;
                        break;
                }

                DataView dv = dt.DefaultView;
                dv.ApplyDefaultSort = true;

                int nCount = 0;
                foreach (DataRowView gRow in dv)
                {
                    nCount += 1;
                    // numberToShow follows the same rule as itemsToShow: 0 means all rows and a
                    // negative value means none.
                    if (nCount <= numberToShow || numberToShow == 0)
                    {
                        switch (template)
                        {
                            case AreaChartTemplate.DateOnX:
                                // AddXY takes the Y value first and the X value second, so
                                // fieldYColumn is passed before fieldXColumn. DateOnX adds no text
                                // label.
                                series2.AddXY(Convert.ToDouble(gRow[fieldYColumn], CultureInfo.InvariantCulture), Convert.ToDouble(gRow[fieldXColumn], CultureInfo.InvariantCulture));
                                break;
                            default:
                                // The Standard template also attaches the label text to each
                                // point.
                                series2.AddXY(Convert.ToDouble(gRow[fieldYColumn], CultureInfo.InvariantCulture), Convert.ToDouble(gRow[fieldXColumn], CultureInfo.InvariantCulture), gRow[labelField].ToString());
                                break;
                        }
                    }
                }

                if (callbackSetProperties != null)
                {
                    callbackSetProperties(ns, NChart3);
                }

                switch (imageFormat.ToLower(CultureInfo.InvariantCulture))
                {
                    case "jpg":
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format24bppRgb, ImageFormat.Jpeg, 90, false);
                        break;
                    // "gif" and any other format besides "jpg" are saved as PNG data under the
                    // requested extension.
                    case "gif":
                    default:
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format24bppRgb, ImageFormat.Png, 90, false);
                        break;
                }
            }

            return chartFile;
        }


        /// <summary>
        /// Generate a Line Chart based on the passed values
        /// </summary>
        /// <param name="template">The predefined format to use for the chart.</param>
        /// <param name="dt">The DataTable that will be the source of the chart's data</param>
        /// <param name="labelField">The field name that will be used for the category of data. eg: 'label'</param>
        /// <param name="fieldXColumn">The field name that will be the X axis value. eg: 'ScandateUtc'</param>
        /// <param name="fieldYColumns">The fields that will be the Y axis values. eg: 'messagessizey'</param>
        /// <param name="sz">The size of the chart. eg: new Size(400, 400)</param>
        /// <param name="imageFormat">The extension to use for the image. eg: 'png', 'jpg'</param>
        /// <param name="itemsToShow">The maximum number of items to show. 0 for no max.</param>
        /// <param name="callbackSetProperties">A method to call to allow custom settings.</param>
        /// <returns>The filename of the chart that was generated. eg: '8793f2f4-3301-4e9a-9c3d-bc929ff11aa2.png'</returns>
        [CLSCompliant(false)]
        public static string GenerateLineChart(LineChartTemplate template, Size sz, DataTable dt, string labelField, string fieldXColumn, string fieldYColumns, int itemsToShow, SetCustomChartProperties callbackSetProperties, string imageFormat)
        {
            if (dt == null)
                throw new ArgumentNullException("dt");

            if (imageFormat == null || imageFormat.Length == 0)
                imageFormat = "jpg";

            // The X column is needed for every line point, so a missing name is rejected before
            // any work or cleanup starts.
            if (fieldXColumn == null)
                throw new ArgumentNullException("fieldXColumn");
            
            if (fieldYColumns == null)
                throw new ArgumentNullException("fieldYColumns");

            string[] valueFieldsArray = fieldYColumns.Split(',');
            CleanImages();


            //Set the file to return to output.aspx the name of the file that was created
            string chartFile = VR + OutputVirtualDir + "/" + Guid.NewGuid().ToString() + "." + imageFormat;

            //Now, create the chart
            NChartServerControl ns = new NChartServerControl();
            ns.Background.FillEffect.SetSolidColor(Color.FromArgb(243, 243, 243));
            ns.Width = Unit.Pixel(sz.Width);
            ns.Height = Unit.Pixel(sz.Height);
            ns.Background.StandardFrame.Border.Width = 0;
            using (ns)
            {
                ns.ServerConfiguration.GeneralSettings.EnableAutoDelete = false;
                ns.Settings.EnableAntialiasing = true;
                ns.Settings.EnableJittering = true;
                ns.ServerConfiguration.GeneralSettings.EnableAutoDelete = false;

                ns.ServerConfiguration.GeneralSettings.TempDirectory = VR + OutputVirtualDir;

                ns.ServerConfiguration.Responses.Clear();

                NChart NChart5 = ns.Charts.GetAt(0) as NChart;
                NChart5.MarginMode = MarginMode.AutoWalls;
                NChart5.Margins = new Rectangle(15, 10, 70, 80);
                NChart5.LightModel.SetPredefinedScheme(LightScheme.Blue );
                NChart5.Axis(StandardAxis.PrimaryX).DimensionScale.AutoLabels = false;

                NChart5.Axis(StandardAxis.PrimaryX).Labels.Clear();
                // Only the Standard template staggers labels. DateOnX relies on the date-time
                // scale's own labels, but the margin still grows for tables of five or more rows.
                if (dt.Rows.Count >= 5)
                {
                    switch (template)
                    {
                        case LineChartTemplate.Standard:
                            NChart5.Axis(StandardAxis.PrimaryX).StaggerTexts = true;
                            break;
                        default:
                            NChart5.Axis(StandardAxis.PrimaryX).StaggerTexts = false;
                            break;
                    }
                    NChart5.Margins = new Rectangle(15, 10, 70, 75);
                }

                //Add each line in
                int nColumnCount = 0;
                foreach (string columnName in valueFieldsArray)
                {
                    nColumnCount++;
                    NLineSeries series3 = NChart5.Series.Add(SeriesType.Line) as NLineSeries;
                    series3.Name = columnName.Replace("_", " ");
                    series3.LineStyle = LineSeriesStyle.Line;
                    series3.Legend.Mode = SeriesLegendMode.ValuesInOrder;
                    series3.DataLabels.Format = "<value>";

                    switch (template)
                    {
                        case LineChartTemplate.Standard:
                            ns.Legends.GetAt(0).Mode = LegendMode.SeriesSymbols;
                            series3.DataLabels.Mode = DataLabelsMode.InsideEnd;
                            break;
                        case LineChartTemplate.DateOnX:
                            // These axis settings are repeated for every series. They apply to the
                            // shared X axis, so the last write wins.
                            NChart5.Axis(StandardAxis.PrimaryX).ScaleMode = AxisScaleMode.DateTimeScale;
                            NChart5.Axis(StandardAxis.PrimaryX).ValueFormat.Format = ValueFormat.DateTime;
                            NChart5.Axis(StandardAxis.PrimaryX).DateTimeScale.MajorTickMode = MajorTickModeDateTime.Year;
                            NChart5.Axis(StandardAxis.PrimaryX).DateTimeScale.MaxTickCount = 5;
                            series3.UseXValues = true;
                            ns.Legends.GetAt(0).Mode = LegendMode.SeriesSymbols;
                            series3.DataLabels.Mode = DataLabelsMode.InsideEnd;
                            break;

                    }


                    series3.DepthPercent = 50;

                    NChart5.Axis(StandardAxis.Secondary_Y).Visible = false;
                    NChart5.Walls.GetWall(ChartWallType.BottomWall).Width = 0;
                    NChart5.Walls.GetWall(ChartWallType.Floor).Width = 0;
                    series3.InflateMargins = true;

                    DataView dv = dt.DefaultView;
                    // Setting ApplyDefaultSort on each pass keeps every series in the same
                    // primary-key order, so points line up across lines.
                    dv.ApplyDefaultSort = true;

                    int nCount = 0;
                    foreach (DataRowView gRow in dv)
                    {
                        nCount += 1;
                        if (nCount <= itemsToShow || itemsToShow == 0)
                        {
                            if (nColumnCount == 1)
                            {
                                switch (template)
                                {
                                    case LineChartTemplate.Standard:
                                        // Only the Standard template fills the text label list,
                                        // and only on the first series. DateOnX uses numeric X
                                        // values instead.
                                        NChart5.Axis(StandardAxis.PrimaryX).Labels.Add(gRow[labelField].ToString());
                                        break;
                                }
                            }
                            switch (template)
                            {
                                case LineChartTemplate.DateOnX:
                                    // The X value is converted with the invariant culture, so
                                    // dates stored as DateTime objects do not convert here. The
                                    // X value must already be numeric.
                                    series3.AddXY(Convert.ToDouble(gRow[columnName], CultureInfo.InvariantCulture), Convert.ToDouble(gRow[fieldXColumn], CultureInfo.InvariantCulture));
                                    break;
                                default:
                                    series3.AddXY(Convert.ToDouble(gRow[columnName], CultureInfo.InvariantCulture), Convert.ToDouble(gRow[fieldXColumn], CultureInfo.InvariantCulture), gRow[labelField].ToString());
                                    break;
                            }
                        }
                    }
                }

                if (callbackSetProperties != null)
                {
                    callbackSetProperties(ns, NChart5);
                }

                switch (imageFormat.ToLower(CultureInfo.InvariantCulture))
                {
                    case "jpg":
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format24bppRgb, ImageFormat.Jpeg, 90, false);
                        break;
                    case "gif":
                    default:
                        ns.ImageExport.SaveToImageFile(HttpContext.Current.Server.MapPath(chartFile), sz, PixelFormat.Format24bppRgb, ImageFormat.Png, 90, false);
                        break;
                }
            }

            return chartFile;
        }
	}
}
