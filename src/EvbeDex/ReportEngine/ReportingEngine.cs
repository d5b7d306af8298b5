using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using EvbeDex.ReportEngine.Definition;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// Holds the report definitions and makes reports from them; the host fills each report's
    /// data in its OnQueryData handler. Definitions are read from XML:
    /// Colors: &lt;Color DatColorHex="#rrggbb"/&gt; elements. DataItems: &lt;DataItem Column Title
    /// Align FormatString ColType/&gt; elements, the defaults of columns of that name. Defaults:
    /// &lt;Variable Name Value/&gt; elements every report gets unless it sets its own. A report list
    /// file names one report file a line (relative to ConfigDirectory); a report file holds
    /// &lt;Report ID FriendlyName Title&gt; with &lt;Variable Name Value/&gt;, &lt;Option Name Visible&gt; holding
    /// &lt;Value&gt; elements,
    /// &lt;Table DefaultRows Sort SortOrder&gt; and &lt;Chart ChartType LabelCol Sort SortOrder&gt; holding
    /// &lt;Column Name [Title Align FormatString ColType Color]/&gt;.
    /// </summary>
    public static class ReportingEngine
    {
        private static readonly Dictionary<string, ReportDefinition> definitions = new Dictionary<string, ReportDefinition>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Dictionary<string, string>> dataItems = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> globalDefaults = new Dictionary<string, string>();

        public static string TemporaryDirectory = "";
        public static string ConfigDirectory = "";
        public static string ProductName = "";
        public static Version ProductVersion;
        public static ColorWheel ColorWheel = new ColorWheel();

        public static event ReportQueryEventHandler OnQueryData;

        public static void AddColorWheel(string path)
        {
            ColorWheel wheel = new ColorWheel();
            foreach (XmlElement color in Load(path).GetElementsByTagName("Color"))
                wheel.RptColors.Add(new RptColor { DatColorHex = color.GetAttribute("DatColorHex") });
            ColorWheel = wheel;
        }

        public static void AddDataItems(string path)
        {
            foreach (XmlElement item in Load(path).GetElementsByTagName("DataItem"))
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (XmlAttribute attribute in item.Attributes)
                    attributes[attribute.Name] = attribute.Value;
                dataItems[item.GetAttribute("Column")] = attributes;
            }
        }

        public static void AddGlobalDefaults(string path)
        {
            foreach (XmlElement variable in Load(path).GetElementsByTagName("Variable"))
                globalDefaults[variable.GetAttribute("Name")] = variable.GetAttribute("Value");
        }

        /// <summary>
        /// Reads every report file the list names; blank lines and lines starting with # are
        /// passed over.
        /// </summary>
        public static void AddReportFromConfig(string listPath)
        {
            foreach (string line in File.ReadAllLines(listPath.Replace('\\', Path.DirectorySeparatorChar)))
            {
                string name = line.Trim();
                if (name.Length == 0 || name.StartsWith("#"))
                    continue;
                string path = Path.Combine(ConfigDirectory, name.Replace('\\', Path.DirectorySeparatorChar));
                ReportDefinition definition = ReadDefinition(Load(path).DocumentElement);
                definitions[definition.ReportID] = definition;
            }
        }

        public static Report GetReport(string reportId)
        {
            return GetReport(reportId, null, "");
        }

        public static Report GetReport(string reportId, Dictionary<string, object> vars)
        {
            return GetReport(reportId, vars, "");
        }

        /// <summary>
        /// A report of the definition with the given id, filled by the OnQueryData handlers.
        /// </summary>
        public static Report GetReport(string reportId, Dictionary<string, object> vars, string theme)
        {
            ReportDefinition definition;
            if (!definitions.TryGetValue(reportId, out definition))
                throw new ArgumentException("Unknown report " + reportId);

            Report report = new Report { UsedDefinition = definition.Clone(), Vars = vars ?? new Dictionary<string, object>(), Theme = theme ?? "" };
            report.Title = Translate(report.UsedDefinition.Title);
            object date;
            if (report.Vars.TryGetValue("StartDate", out date) && date is DateTime)
                report.StartDate = (DateTime)date;
            if (report.Vars.TryGetValue("EndDate", out date) && date is DateTime)
                report.EndDate = (DateTime)date;
            ReportQueryEventHandler handler = OnQueryData;
            if (handler != null)
                handler(null, new ReportQueryEventArgs(report));
            if (report.DT == null)
                report.DT = BuildDataTable(report.UsedDefinition, DateTime.MinValue, DateTime.MinValue);
            return report;
        }

        /// <summary>
        /// An empty table with a column for every column the definition's tables and charts
        /// show, typed by its ColType (INT, LONG, DOUBLE, DATETIME, otherwise text). The range
        /// is kept in the table's StartDate and EndDate extended properties.
        /// </summary>
        public static DataTable BuildDataTable(ReportDefinition definition, DateTime start, DateTime stop)
        {
            DataTable table = new DataTable(definition.ReportFriendlyName);
            foreach (ReportTableConfig config in definition.TableConfig)
                AddColumns(table, config.Data);
            foreach (ReportChartConfig config in definition.ChartConfig)
            {
                if (config.LabelCol.Length > 0 && !table.Columns.Contains(config.LabelCol))
                    table.Columns.Add(config.LabelCol, typeof(string));
                AddColumns(table, config.YDataItem);
            }
            table.ExtendedProperties["StartDate"] = start;
            table.ExtendedProperties["EndDate"] = stop;
            return table;
        }

        /// <summary>
        /// The period a report shows when none is chosen: its definition's TimeFrame variable
        /// (a named period such as "LAST7DAYS"), or empty when it names none.
        /// </summary>
        public static string GetReportTimeFrame(string reportId)
        {
            ReportDefinition definition;
            string timeFrame;
            if (definitions.TryGetValue(reportId, out definition) && definition.CustomVariables.TryGetValue("TimeFrame", out timeFrame))
                return timeFrame ?? string.Empty;
            return string.Empty;
        }

        /// <summary>
        /// One list item (title, report id) a report whose definition's variable
        /// <paramref name="variable"/> equals <paramref name="value"/> (ignoring case), by title
        /// when <paramref name="sortByTitle"/>; each item carries the report level it was listed
        /// for in its "level" attribute.
        /// </summary>
        public static List<System.Web.UI.WebControls.ListItem> GetReportListItems(bool sortByTitle, string variable, string value, string level)
        {
            var items = new List<System.Web.UI.WebControls.ListItem>();
            foreach (ReportDefinition definition in definitions.Values)
            {
                string setting;
                if (!definition.CustomVariables.TryGetValue(variable, out setting) || !string.Equals(setting, value, StringComparison.OrdinalIgnoreCase))
                    continue;
                var item = new System.Web.UI.WebControls.ListItem(definition.ReportTitle, definition.ReportID);
                item.Attributes["level"] = level;
                items.Add(item);
            }
            if (sortByTitle)
                items.Sort((a, b) => string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase));
            return items;
        }

        public static Dictionary<string, string> GetCustomVariables(string reportId)
        {
            ReportDefinition definition;
            return definitions.TryGetValue(reportId, out definition) ? definition.CustomVariables : new Dictionary<string, string>();
        }

        /// <summary>
        /// The translated title of the report with the given id, or the id when there is none.
        /// </summary>
        public static string GetReportTitle(string reportId)
        {
            ReportDefinition definition;
            return definitions.TryGetValue(reportId, out definition) ? definition.ReportTitle : reportId;
        }

        /// <summary>
        /// The translated title of a column of the report, or the column name.
        /// </summary>
        public static string GetReportTitle(Report report, string column)
        {
            foreach (ReportTableConfig config in report.UsedDefinition.TableConfig)
            {
                int index = config.Data.Column.IndexOf(column);
                if (index >= 0 && config.Data.Title[index].Length > 0)
                    return Translate(config.Data.Title[index]);
            }
            Dictionary<string, string> item;
            string title;
            if (dataItems.TryGetValue(column, out item) && item.TryGetValue("Title", out title) && title.Length > 0)
                return Translate(title);
            return column;
        }

        /// <summary>
        /// A resource id ("@..." or "~...") in the user's language; other text as it is.
        /// </summary>
        public static string Translate(string text)
        {
            if (!string.IsNullOrEmpty(text) && (text[0] == '@' || text[0] == '~'))
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString(text);
            return text ?? "";
        }

        private static void AddColumns(DataTable table, DataItemList items)
        {
            for (int i = 0; i < items.Column.Count; i++)
            {
                if (table.Columns.Contains(items.Column[i]))
                    continue;
                Type type;
                switch ((i < items.ColType.Count ? items.ColType[i] : "").ToUpperInvariant())
                {
                    case "INT": type = typeof(int); break;
                    case "LONG": type = typeof(long); break;
                    case "DOUBLE": type = typeof(double); break;
                    case "DATETIME": type = typeof(DateTime); break;
                    default: type = typeof(string); break;
                }
                table.Columns.Add(items.Column[i], type);
            }
        }

        private static XmlDocument Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path.Replace('\\', Path.DirectorySeparatorChar));
            return doc;
        }

        private static ReportDefinition ReadDefinition(XmlElement root)
        {
            ReportDefinition definition = new ReportDefinition
            {
                ReportID = root.GetAttribute("ID"),
                ReportFriendlyName = root.GetAttribute("FriendlyName"),
                Title = root.GetAttribute("Title")
            };
            foreach (KeyValuePair<string, string> variable in globalDefaults)
                definition.CustomVariables[variable.Key] = variable.Value;
            foreach (XmlNode child in root.ChildNodes)
            {
                XmlElement node = child as XmlElement;
                if (node == null)
                    continue;
                switch (node.Name)
                {
                    case "Variable":
                        definition.CustomVariables[node.GetAttribute("Name")] = node.GetAttribute("Value");
                        break;
                    case "Option":
                        UserOption option = new UserOption { Name = node.GetAttribute("Name"), Visible = node.GetAttribute("Visible") != "false" };
                        foreach (XmlElement value in node.GetElementsByTagName("Value"))
                            option.Values.Add(value.InnerText);
                        definition.RptOptions.Add(option);
                        break;
                    case "Table":
                        ReportTableConfig table = new ReportTableConfig { DefaultRows = node.GetAttribute("DefaultRows"), Sort = node.GetAttribute("Sort"), SortOrder = Or(node.GetAttribute("SortOrder"), "ASC") };
                        ReadColumns(node, table.Data, null);
                        definition.TableConfig.Add(table);
                        break;
                    case "Chart":
                        ReportChartConfig chart = new ReportChartConfig { ChartType = node.GetAttribute("ChartType"), LabelCol = node.GetAttribute("LabelCol"), Sort = node.GetAttribute("Sort"), SortOrder = Or(node.GetAttribute("SortOrder"), "ASC") };
                        ReadColumns(node, chart.YDataItem, chart.YValueColor);
                        definition.ChartConfig.Add(chart);
                        break;
                }
            }
            return definition;
        }

        private static void ReadColumns(XmlElement parent, DataItemList list, List<string> colors)
        {
            foreach (XmlElement column in parent.GetElementsByTagName("Column"))
            {
                string name = column.GetAttribute("Name");
                Dictionary<string, string> item;
                if (!dataItems.TryGetValue(name, out item))
                    item = new Dictionary<string, string>();
                list.Add(name, Attribute(column, item, "Title"), Or(Attribute(column, item, "Align"), "left"),
                    Or(Attribute(column, item, "FormatString"), "{0}"), Or(Attribute(column, item, "ColType"), "STRING"));
                if (colors != null)
                    colors.Add(Or(column.GetAttribute("Color"), ColorWheel.RptColors.Count > colors.Count ? ColorWheel.RptColors[colors.Count].DatColorHex : ""));
            }
        }

        private static string Attribute(XmlElement element, Dictionary<string, string> defaults, string name)
        {
            string value;
            return element.HasAttribute(name) ? element.GetAttribute(name) : defaults.TryGetValue(name, out value) ? value : "";
        }

        private static string Or(string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
