using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using EvbeDex.ReportEngine.Definition;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// A report made from a definition: its own copy of the definition, the variables it was
    /// asked with and the data the query returned.
    /// </summary>
    public class Report
    {
        public string Title = "";
        public string Theme = "";
        public ReportDefinition UsedDefinition;
        public Dictionary<string, object> Vars;
        public DataTable DT;
        public DateTime StartDate = DateTime.MinValue;
        public DateTime EndDate = DateTime.MinValue;
        public string SecondaryTitle = "";
        public ReportTarget Target = ReportTarget.WebDisplay;
        public ReportPreSummary PreSummary = new ReportPreSummary();

        /// <summary>
        /// The rows shown under the table (LoadSummary makes it): SummaryName, SummaryCssClass and
        /// a "Summary" + column name cell for each column of DT.
        /// </summary>
        public DataTable SummaryDT;

        /// <summary>
        /// Adds the level the report is about (system, a domain, a user) to its title.
        /// </summary>
        public void AppendLevelToTitle(string level)
        {
            if (!string.IsNullOrEmpty(level))
                Title = Title + " - " + level;
        }

        /// <summary>
        /// Makes SummaryDT from DT: one "@Total" row holding the sum of each numeric column.
        /// </summary>
        public void LoadSummary()
        {
            SummaryDT = new DataTable("Summary");
            SummaryDT.Columns.Add("SummaryName", typeof(string));
            SummaryDT.Columns.Add("SummaryCssClass", typeof(string));
            if (DT == null)
                return;
            foreach (DataColumn column in DT.Columns)
                SummaryDT.Columns.Add("Summary" + column.ColumnName, typeof(string));

            DataRow total = SummaryDT.NewRow();
            total["SummaryName"] = ReportingEngine.Translate("@Total");
            total["SummaryCssClass"] = "FooterTotal";
            foreach (DataColumn column in DT.Columns)
            {
                if (!IsNumeric(column.DataType))
                    continue;
                double sum = 0;
                foreach (DataRow row in DT.Rows)
                    if (row[column] != DBNull.Value)
                        sum += Convert.ToDouble(row[column]);
                total["Summary" + column.ColumnName] = sum.ToString("N0");
            }
            SummaryDT.Rows.Add(total);
        }

        /// <summary>
        /// The report as HTML: with includeTitle its title and pre-summary (the date range, unless
        /// the definition's ShowDateRange is off) first, then each chart of its definition as an
        /// inline PNG image, then a table of
        /// the columns its definition's table shows (all of DT's when it has none), sorted and cut
        /// to the table's DefaultRows, then the SummaryDT rows. A File target gets the styles inline.
        /// </summary>
        public string Generate(bool includeTitle)
        {
            StringBuilder html = new StringBuilder();
            bool file = Target == ReportTarget.File;
            html.Append("<div class='report'>");
            if (includeTitle)
            {
                html.AppendFormat("<h2 class='reportTitle'>{0}</h2>", Encode(Title));
                if (!string.IsNullOrEmpty(SecondaryTitle))
                    html.AppendFormat("<h3 class='reportSubTitle'>{0}</h3>", Encode(SecondaryTitle));
                if (PreSummary.Visible && (UsedDefinition == null || UsedDefinition.ShowDateRange))
                {
                    html.Append("<table class='reportPreSummary'>");
                    foreach (SummaryItem item in PreSummary.SummaryItems)
                        html.AppendFormat("<tr><th>{0}</th><td>{1}</td></tr>", Encode(item.Name), Encode(item.Value));
                    html.Append("</table>");
                }
            }

            if (UsedDefinition != null && DT != null)
                foreach (ReportChartConfig chart in UsedDefinition.ChartConfig)
                    html.AppendFormat("<img class='reportChart' alt='{0}' src='data:image/png;base64,{1}' />", Encode(Title), Convert.ToBase64String(DrawChart(chart)));

            ReportTableConfig config = UsedDefinition != null && UsedDefinition.TableConfig.Count > 0 ? UsedDefinition.TableConfig[0] : null;
            List<string> columns = config != null
                ? config.Data.Column.Where(c => DT != null && DT.Columns.Contains(c)).ToList()
                : (DT == null ? new List<string>() : DT.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList());

            string cellStyle = file ? " style='border:1px solid #ccc;padding:2px 6px;'" : "";
            html.AppendFormat("<table class='reportTable'{0}><tr>", file ? " style='border-collapse:collapse;'" : "");
            foreach (string column in columns)
                html.AppendFormat("<th{0}>{1}</th>", cellStyle, Encode(ReportingEngine.GetReportTitle(this, column)));
            html.Append("</tr>");

            foreach (DataRow row in Rows(config))
            {
                html.Append("<tr>");
                foreach (string column in columns)
                {
                    int index = config == null ? -1 : config.Data.Column.IndexOf(column);
                    string format = index >= 0 && config.Data.FormatString[index].Length > 0 ? config.Data.FormatString[index] : "{0}";
                    string align = index >= 0 ? config.Data.Align[index] : "left";
                    html.AppendFormat("<td align='{0}'{1}>{2}</td>", align, cellStyle, Encode(string.Format(format, row[column])));
                }
                html.Append("</tr>");
            }

            if (SummaryDT != null)
            {
                foreach (DataRow row in SummaryDT.Rows)
                {
                    html.AppendFormat("<tr class='{0}'>", Encode(Convert.ToString(row["SummaryCssClass"])));
                    for (int i = 0; i < columns.Count; i++)
                    {
                        string name = "Summary" + columns[i];
                        object value = i == 0 && (!SummaryDT.Columns.Contains(name) || row[name] == DBNull.Value) ? row["SummaryName"]
                            : SummaryDT.Columns.Contains(name) ? row[name] : null;
                        html.AppendFormat("<td{0}>{1}</td>", cellStyle, Encode(Convert.ToString(value)));
                    }
                    html.Append("</tr>");
                }
            }
            html.Append("</table></div>");
            return html.ToString();
        }

        private IEnumerable<DataRow> Rows(ReportTableConfig config)
        {
            if (DT == null)
                return new DataRow[0];
            IEnumerable<DataRow> rows = DT.Rows.Cast<DataRow>();
            if (config != null && config.Sort.Length > 0 && DT.Columns.Contains(config.Sort))
            {
                DataView view = new DataView(DT) { Sort = config.Sort + (config.SortOrder.Equals("DESC", StringComparison.OrdinalIgnoreCase) ? " DESC" : " ASC") };
                rows = view.Cast<DataRowView>().Select(v => v.Row);
            }
            int max;
            if (config != null && int.TryParse(config.DefaultRows, out max) && max > 0)
                rows = rows.Take(max);
            return rows;
        }

        /// <summary>
        /// A line chart of the chart's columns over the rows of DT, one line a column in its colour,
        /// the rows' LabelCol values along the bottom.
        /// </summary>
        private byte[] DrawChart(ReportChartConfig chart)
        {
            const int width = 600, height = 250, left = 40, bottom = 30, top = 10;
            List<string> columns = chart.YDataItem.Column.Where(c => DT.Columns.Contains(c)).ToList();
            List<DataRow> rows = DT.Rows.Cast<DataRow>().ToList();
            double max = 1;
            foreach (DataRow row in rows)
                foreach (string column in columns)
                    max = Math.Max(max, Value(row[column]));
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.DrawLine(Pens.Gray, left, top, left, height - bottom);
                graphics.DrawLine(Pens.Gray, left, height - bottom, width - 10, height - bottom);
                graphics.DrawString(max.ToString("0.##"), font, Brushes.Black, 2, top);
                float step = rows.Count > 1 ? (width - 10 - left) / (float)(rows.Count - 1) : 0;
                for (int i = 0; i < rows.Count; i++)
                    if (chart.LabelCol.Length > 0 && DT.Columns.Contains(chart.LabelCol))
                        graphics.DrawString(Convert.ToString(rows[i][chart.LabelCol]), font, Brushes.Black, left + i * step - 10, height - bottom + 4);
                for (int c = 0; c < columns.Count; c++)
                {
                    Color color = c < chart.YValueColor.Count && chart.YValueColor[c].Length > 0 ? ColorTranslator.FromHtml(chart.YValueColor[c]) : Color.Black;
                    PointF[] points = rows.Select((row, i) => new PointF(left + i * step, (float)(height - bottom - Value(row[columns[c]]) / max * (height - bottom - top)))).ToArray();
                    using (Pen pen = new Pen(color, 2))
                        if (points.Length > 1)
                            graphics.DrawLines(pen, points);
                }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static double Value(object value)
        {
            double number;
            return double.TryParse(Convert.ToString(value), out number) ? number : 0;
        }

        private static bool IsNumeric(Type type)
        {
            return type == typeof(int) || type == typeof(long) || type == typeof(double) || type == typeof(decimal) || type == typeof(float) || type == typeof(uint) || type == typeof(ulong);
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? "");
        }
    }
}
